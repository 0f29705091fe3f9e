<%@ Page Language="C#" Inherits="Admin.Wx_Users_TongBu" %>
<!DOCTYPE html>
<html>
<head><title>同步企业微信成员</title></head>
<body><form id="form1" runat="server"><asp:Button ID="btn_staff_tb" runat="server" Text="同步成员" OnClick="Button1_Click" /></form></body>
</html>
