<%@ Page Language="C#" Inherits="welrilix.welrilix._default" %>
<!DOCTYPE html>
<html>
<head id="head1" runat="server"><title>知识库</title></head>
<body>
    <div>
        <asp:PlaceHolder ID="ph_user" runat="server">欢迎，<asp:Label ID="lbl_user" runat="server" /> | <a href="../myprofile.aspx">个人资料</a> | <a href="../logout.aspx">退出</a></asp:PlaceHolder>
        <asp:PlaceHolder ID="ph_unlogin" runat="server"><a href="../login.aspx?ReturnUrl=%2fdefault.aspx">登录</a></asp:PlaceHolder>
        | <a href="search.aspx">搜索</a>
    </div>
    <div><asp:Label ID="lbl_home" runat="server" /></div>
</body>
</html>
