<%@ Page Language="C#" Inherits="news.admin.UploadFile" %>
<!DOCTYPE html>
<html>
<head><title>插入文件</title></head>
<body>
    <form id="form1" runat="server" enctype="multipart/form-data">
        <asp:FileUpload ID="f" runat="server" /> <asp:Button ID="btn_add" runat="server" Text="插入" OnClick="btn_add_Click" />
    </form>
</body>
</html>
