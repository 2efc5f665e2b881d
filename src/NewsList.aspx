<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="NewsList.aspx.cs" Inherits="MyNewsList.NewsList" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>新闻列表</title>
</head>
<body>
    <form id="form1" runat="server">
        <div id="news"></div>
        <div id="pager"></div>
    </form>
    <script>
        var count = parseInt("<%=pagecount %>", 10) || 0;
        // NewsHandler gives 10 articles a page.
        var pages = Math.ceil(count / 10);

        function loadPage(n) {
            var xhr = new XMLHttpRequest();
            xhr.open("GET", "ajax/NewsHandler.ashx?pageno=" + n + "&orderby=news_id");
            xhr.onload = function () {
                var list = document.getElementById("news");
                list.innerHTML = "";
                JSON.parse(xhr.responseText).News.forEach(function (item) {
                    var title = document.createElement("h3");
                    title.textContent = item.news_title;
                    var content = document.createElement("p");
                    content.textContent = item.news_content;
                    list.appendChild(title);
                    list.appendChild(content);
                });
            };
            xhr.send();
        }

        var pager = document.getElementById("pager");
        for (var i = 1; i <= pages; i++) {
            var link = document.createElement("a");
            link.href = "#";
            link.textContent = i;
            link.onclick = (function (n) {
                return function () { loadPage(n); return false; };
            })(i);
            pager.appendChild(link);
            pager.appendChild(document.createTextNode(" "));
        }
        if (count > 0)
            loadPage(1);
    </script>
</body>
</html>
