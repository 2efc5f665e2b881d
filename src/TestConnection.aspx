<%@ Page Language="C#" AutoEventWireup="false" Inherits="MyNewsList.NewsList" %>
<% TestConnection(); %>
