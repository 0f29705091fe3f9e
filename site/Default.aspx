<%@ Page Language="C#" Inherits="Kbase.WebForm1" %>
<!DOCTYPE html>
<html>
<head><title>拼音</title></head>
<body>
    <form id="form1" runat="server"></form>
</body>
</html>
