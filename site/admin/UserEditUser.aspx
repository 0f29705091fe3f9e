<%@ Page Language="C#" Inherits="ServiceDesk.Admin.UserEditUser" %>
<!DOCTYPE html>
<html>
<head><title>编辑用户</title>
<script>function ResetImg(small, big) { var img = document.getElementById('img_avtor'); if (img && small) img.src = small; }</script>
</head>
<body>
    <form id="form1" runat="server">
        <img id="img_avtor" src="" alt="" width="80" />
        <p>用户名 <asp:TextBox ID="username" runat="server" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="username" ErrorMessage="请输入用户名" EnableClientScript="false" /></p>
        <asp:PlaceHolder ID="pl_pwd" runat="server">
            <p>密码 <asp:TextBox ID="password" runat="server" TextMode="Password" />
                <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="password" ErrorMessage="请输入密码" EnableClientScript="false" /></p>
        </asp:PlaceHolder>
        <p>头像 <asp:TextBox ID="image_small" runat="server" /><asp:TextBox ID="image_big" runat="server" Visible="false" /></p>
        <p>姓名 <asp:TextBox ID="displayname" runat="server" /> 性别 <asp:DropDownList ID="sex" runat="server"><asp:ListItem Value="">未填</asp:ListItem><asp:ListItem Value="男">男</asp:ListItem><asp:ListItem Value="女">女</asp:ListItem></asp:DropDownList></p>
        <p>邮件 <asp:TextBox ID="email" runat="server" /> 部门 <asp:TextBox ID="department" runat="server" /></p>
        <p>电话 <asp:TextBox ID="tel" runat="server" /> 手机 <asp:TextBox ID="mobile" runat="server" /> 传真 <asp:TextBox ID="fax" runat="server" /></p>
        <p>办公室 <asp:TextBox ID="office" runat="server" /> 职务 <asp:TextBox ID="title" runat="server" /> 工号 <asp:TextBox ID="staffcode" runat="server" /></p>
        <p>简介 <asp:TextBox ID="intro" runat="server" TextMode="MultiLine" /></p>
        <p><asp:Button ID="update" runat="server" Text="保存" OnClick="update_Click" />
           <asp:Button ID="add" runat="server" Text="添加" OnClick="add_Click" />
           <asp:Button ID="del" runat="server" Text="删除" OnClick="del_Click" CausesValidation="false" OnClientClick="return confirm('确定删除？');" /></p>
    </form>
</body>
</html>
