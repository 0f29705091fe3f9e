<%@ Page Language="C#" Inherits="Kbase.kbase.Edit" ValidateRequest="false" %>
<!DOCTYPE html>
<html>
<head><title>编辑</title></head>
<body>
    <form id="form1" runat="server">
        <h3><asp:TextBox ID="txt_title" runat="server" ReadOnly="true" /></h3>
        <p><asp:TextBox ID="contents" runat="server" TextMode="MultiLine" Rows="20" Columns="100" /></p>
        <p><button type="button" onclick="save()">提交审核</button></p>
    </form>
    <script>
        function save() {
            var x = new XMLHttpRequest(); x.open('POST', 'Edit.aspx', true); x.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
            x.onload = function () { alert('已提交，等待管理员审核'); };
            x.send('t=update&id=<%= HttpUtility.UrlEncode(id) %>&cnt=' + encodeURIComponent(document.getElementById('contents').value));
        }
    </script>
</body>
</html>
