<%@ Page Language="C#" Inherits="Kbase.kadmin.xx" %>
<!DOCTYPE html>
<html>
<head><title>无权访问</title></head>
<body><form id="form1" runat="server"><p>您没有此知识库的写入权限。</p><p><a href="default.aspx">返回</a></p></form></body>
</html>
