<%@ Page Language="C#" Inherits="Kbase.kbase.com" %>
<!DOCTYPE html>
<html>
<head><title>目录</title></head>
<body>
    <form id="form1" runat="server"><ul id="nav"></ul></form>
    <script>
        var x = new XMLHttpRequest(); x.open('GET', 'nav.aspx', true);
        x.onload = function () {
            var h = ''; JSON.parse(x.responseText).forEach(function (n) { h += '<li>' + (n.iscat ? n.name.replace(/</g, '&lt;') : '<a href="t.aspx?kid=' + (-n.id) + '">' + n.name.replace(/</g, '&lt;') + '</a>') + '</li>'; });
            document.getElementById('nav').innerHTML = h;
        };
        x.send();
    </script>
</body>
</html>
