<%@ Page Language="C#" Inherits="Dotnet.Admin.Users_SetRight" %>
<%@ Register TagPrefix="cc1" Namespace="Dotnetcms.Controls" Assembly="Kbase" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title>设置角色</title></head>
<body>
    <form id="form1" runat="server">
        <h3><asp:Label ID="lbl_username" runat="server" /></h3>
        <cc1:xMover ID="ctlRoles" runat="server" />
        <asp:Button ID="Button1" runat="server" Text="保存" OnClick="Button1_Click" />
        <asp:Button ID="reset" runat="server" Text="重置" OnClick="reset_Click" Visible="false" />
    </form>
</body>
</html>
