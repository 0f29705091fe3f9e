<%@ Page Language="C#" Inherits="edoc.edoc.FolderSecrityAdd" %>
<!DOCTYPE html>
<html>
<head><title>添加权限</title><script>var layer = { closeAll: function () { } };</script></head>
<body>
    <form id="form1" runat="server">
        <asp:RadioButtonList ID="rpt_roletype" runat="server" RepeatDirection="Horizontal">
            <asp:ListItem Value="0" Selected="True">只读Read</asp:ListItem>
            <asp:ListItem Value="1">读写Write</asp:ListItem>
            <asp:ListItem Value="2">高级PowerUser</asp:ListItem>
        </asp:RadioButtonList>
        <p>用户或角色（以 ; 分隔）<asp:TextBox ID="txt_user" runat="server" /> <a href="#" onclick="window.open('../portal/Popup.aspx?type=<%= Request.QueryString["roletype"] == "group" ? "group" : "user" %>'); return false;">选择</a></p>
        <p><asp:CheckBox ID="cb_allowsub" runat="server" Text="包含子目录" /></p>
        <asp:LinkButton ID="Add" runat="server" Text="添加" OnClick="Add_Click" />
    </form>
    <script>function addValue(v) { var t = document.getElementById('txt_user'); t.value = (t.value ? t.value + ';' : '') + v; }</script>
</body>
</html>
