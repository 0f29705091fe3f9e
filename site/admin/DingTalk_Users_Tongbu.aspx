<%@ Page Language="C#" Inherits="Book.Admin.DingTalk_Users_Tongbu" %>
<!DOCTYPE html>
<html>
<head><title>同步钉钉员工</title></head>
<body><form id="form1" runat="server"><asp:Button ID="Button1" runat="server" Text="同步员工" OnClick="Button1_Click" /> <asp:Label ID="lbl_result" runat="server" /></form></body>
</html>
