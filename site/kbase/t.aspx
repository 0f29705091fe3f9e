<%@ Page Language="C#" Inherits="Kbase.kbase.t" %>
<!DOCTYPE html>
<html>
<head><title>文章</title></head>
<body>
    <form id="form1" runat="server">
        <h2 id="title"></h2><p id="info"></p><div id="contents"></div>
        <p><a href="feedback.aspx?kid=<%= HttpUtility.UrlEncode(Request.QueryString["kid"]) %>">反馈</a> | <a href="com.aspx">目录</a></p>
    </form>
    <script>
        var x = new XMLHttpRequest(); x.open('GET', '../data/detail.aspx?kid=<%= HttpUtility.UrlEncode(Request.QueryString["kid"]) %>', true);
        x.onload = function () {
            var d = JSON.parse(x.responseText);
            document.getElementById('title').textContent = d.title;
            document.getElementById('info').textContent = d.dt + ' 阅读 ' + d.click;
            if (d.types == 'sheet') document.getElementById('contents').innerHTML = '<iframe src="sheetFrame.aspx?kid=<%= HttpUtility.UrlEncode(Request.QueryString["kid"]) %>"></iframe>';
            else document.getElementById('contents').textContent = d.contents;
        };
        x.send();
    </script>
</body>
</html>
