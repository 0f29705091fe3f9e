<%@ Page Language="C#" Inherits="Kbase.Wiki.Update" ValidateRequest="false" %>
<!DOCTYPE html>
<html>
<head><title>编辑页面</title></head>
<body>
    <form id="form1" runat="server">
        <p>标题 <asp:TextBox ID="txt_title" runat="server" /></p>
        <p>标签 <asp:TextBox ID="txt_tags" runat="server" /></p>
        <p><asp:TextBox ID="txt_init" runat="server" TextMode="MultiLine" Rows="15" Columns="80" /></p>
        <asp:PlaceHolder ID="ph_op" runat="server" Visible="false">
            <p><button type="button" onclick="save()">保存</button></p>
        </asp:PlaceHolder>
    </form>
    <script>
        function save() {
            var q = 't=update&id=<%= HttpUtility.UrlEncode(id) %>&title=' + encodeURIComponent(encodeURIComponent(document.getElementById('txt_title').value)) +
                '&tags=' + encodeURIComponent(encodeURIComponent(document.getElementById('txt_tags').value)) + '&cnt=' + encodeURIComponent(document.getElementById('txt_init').value);
            var x = new XMLHttpRequest(); x.open('POST', 'Update.aspx', true); x.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
            x.onload = function () { alert(x.status == 200 ? '已保存' : '保存失败'); }; x.send(q);
        }
    </script>
</body>
</html>
