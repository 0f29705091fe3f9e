<%@ Page Language="C#" Inherits="admin.admin.UserTb_Qywx" %>
<!DOCTYPE html>
<html>
<head><title>企业微信用户同步</title></head>
<body><form id="form1" runat="server"><asp:Button ID="tb_user" runat="server" Text="同步企业微信用户" OnClick="tb_user_Click" /> <asp:Label ID="lbl_result" runat="server" /></form></body>
</html>
