<%@ Page Language="C#" Inherits="Kbase._default" %>
<!DOCTYPE html>
<html>
<head><title>知识库</title></head>
<body>
    <form id="form1" runat="server"></form>
</body>
</html>
