<%@ Page Language="C#" Inherits="Admin.DingTalk_Dept_Tongbu" %>
<!DOCTYPE html>
<html>
<head><title>同步钉钉部门</title></head>
<body><form id="form1" runat="server"><asp:Button ID="btn_dept_tb" runat="server" Text="同步部门" OnClick="Button1_Click" /></form></body>
</html>
