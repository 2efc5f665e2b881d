<%@ WebHandler Language="C#" CodeBehind="NewsHandler.ashx.cs" Class="MyNewsList.ajax.NewsHandler" %>
