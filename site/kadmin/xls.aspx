<%@ Page Language="C#" Inherits="Kbase.kadmin.xls" %>
<!DOCTYPE html>
<html>
<head><title>表格</title></head>
<body>
    <form id="form1" runat="server">
        <input type="hidden" name="t" value="update" />
        <p>标题 <input name="title" value="<%= HttpUtility.HtmlAttributeEncode(_title) %>" /></p>
        <p>标签 <input name="tags" value="<%= HttpUtility.HtmlAttributeEncode(_tags) %>" /></p>
        <p><textarea name="cnt" rows="10" cols="80"></textarea></p>
        <asp:PlaceHolder ID="ph_op" runat="server" Visible="false"><p><button type="submit">保存</button></p></asp:PlaceHolder>
    </form>
</body>
</html>
