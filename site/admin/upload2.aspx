<%@ Page Language="C#" Inherits="Dotnet.Admin.Upload2" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title>裁剪图片</title></head>
<body>
    <form id="cropForm" runat="server">
        <% if (Session["orginFile"] != null) { %><img src="<%= HttpUtility.HtmlAttributeEncode(Session["orginFile"].ToString()) %>" alt="" /><% } %>
        <p>x1 <input type="text" name="x1" value="0" /> y1 <input type="text" name="y1" value="0" />
           x2 <input type="text" name="x2" value="200" /> y2 <input type="text" name="y2" value="200" /></p>
        <asp:Label ID="imgsmall" runat="server" /><asp:Label ID="imgbig" runat="server" />
        <asp:Button ID="Button1" runat="server" Text="裁剪" OnClick="Button1_Click" />
    </form>
</body>
</html>
