<%@ Page Language="C#" Inherits="helpdesk.Admin.UserImportsFromAD" %>
<!DOCTYPE html>
<html>
<head><title>从域导入用户</title></head>
<body><form id="form1" runat="server"><p>导入 app_data/ad.xml 中列出的域的用户</p><asp:Button ID="btn_import" runat="server" Text="导入" OnClick="btn_imports_Click" /></form></body>
</html>
