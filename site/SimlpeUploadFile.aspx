<%@ Page Language="C#" Inherits="SimlpeUploadFile" %>
<!DOCTYPE html>
<html>
<head><title>上传文件</title></head>
<body>
    <form id="form1" runat="server" enctype="multipart/form-data">
        <asp:FileUpload ID="f" runat="server" /> <asp:Button ID="Button1" runat="server" Text="上传" OnClick="Button1_Click" />
    </form>
</body>
</html>
