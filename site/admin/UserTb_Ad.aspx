<%@ Page Language="C#" Inherits="Car.admin.UserTb_Ad" %>
<!DOCTYPE html>
<html>
<head><title>域用户同步</title></head>
<body><form id="form1" runat="server"><asp:Button ID="tb_user" runat="server" Text="同步域用户" OnClick="tb_user_Click" /> <asp:Label ID="lbl_result" runat="server" /></form></body>
</html>
