<%@ Page Language="C#" Inherits="Dotnet.Admin.UserDeptReset" %>
<!DOCTYPE html>
<html>
<head><title>重建部门</title></head>
<body>
    <form id="form1" runat="server">
        <p>按用户的部门重新生成部门列表</p>
        <asp:Button ID="Button2" runat="server" Text="重建部门" OnClick="Button1_Click" />
    </form>
</body>
</html>
