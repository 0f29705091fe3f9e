<%@ Page Language="C#" Inherits="Portal.Portal.Popup" %>
<%@ Register TagPrefix="cc1" Namespace="Dotnetcms.Controls" Assembly="Kbase" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title>选择</title></head>
<body>
    <form id="form1" runat="server">
        <asp:HiddenField ID="hf_types" runat="server" />
        <asp:TextBox ID="txtAD" runat="server" /> <asp:Button ID="Search" runat="server" Text="搜索" OnClick="Search_Click" />
        <cc1:xMover ID="BhMover1" runat="server" />
        <asp:Button ID="Close" runat="server" Text="确定" OnClick="Add_Click" />
    </form>
</body>
</html>
