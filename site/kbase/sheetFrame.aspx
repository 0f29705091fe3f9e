<%@ Page Language="C#" Inherits="Kbase.kbase.sheetFrame" %>
<!DOCTYPE html>
<html>
<head><title>表格</title></head>
<body>
    <table id="sheet" border="1"></table>
    <script>
        var x = new XMLHttpRequest(); x.open('GET', '../admin/ajax/GetSheet.aspx?id=<%= int.Parse(Request.QueryString["kid"] ?? "0") %>', true);
        x.onload = function () {
            var rows = []; try { rows = JSON.parse(x.responseText); } catch (e) { }
            var h = ''; (rows || []).forEach(function (r) { h += '<tr>' + (r || []).map(function (c) { return '<td>' + String(c).replace(/</g, '&lt;') + '</td>'; }).join('') + '</tr>'; });
            document.getElementById('sheet').innerHTML = h;
        };
        x.send();
    </script>
</body>
</html>
