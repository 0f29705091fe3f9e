<%@ Page Language="C#" Inherits="Book.MyProfile" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title>个人资料</title></head>
<body>
    <form id="form1" runat="server">
        <h3>个人资料 <asp:Label ID="lbl_id" runat="server" /></h3>
        <% if (avtor != "") { %><img src="<%= HttpUtility.HtmlAttributeEncode(avtor) %>" width="100" alt="" /><% } %>
        <p>用户名 <asp:TextBox ID="username" runat="server" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="username" ErrorMessage="请输入用户名" /></p>
        <p>新密码 <asp:TextBox ID="password" runat="server" TextMode="Password" />（留空不修改）</p>
        <p>姓名 <asp:TextBox ID="txt_displayname" runat="server" /></p>
        <p>性别 <asp:DropDownList ID="ddl_sex" runat="server"><asp:ListItem Value="">未填</asp:ListItem><asp:ListItem Value="男">男</asp:ListItem><asp:ListItem Value="女">女</asp:ListItem></asp:DropDownList></p>
        <p>电话 <asp:TextBox ID="tel" runat="server" /> 传真 <asp:TextBox ID="fax" runat="server" /> 手机 <asp:TextBox ID="mobile" runat="server" /></p>
        <p>公司 <asp:TextBox ID="company" runat="server" /> 地址 <asp:TextBox ID="address" runat="server" /></p>
        <p>邮件 <asp:TextBox ID="email" runat="server" />
            <asp:RegularExpressionValidator ID="RegularExpressionValidator1" runat="server" ControlToValidate="email" ValidationExpression="\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*" ErrorMessage="邮件格式不正确" /></p>
        <p>部门 <asp:TextBox ID="department" runat="server" /> 办公室 <asp:TextBox ID="office" runat="server" /></p>
        <p>职务 <asp:TextBox ID="txt_title" runat="server" /> 工号 <asp:TextBox ID="txt_staffcode" runat="server" /></p>
        <p>头像 <asp:TextBox ID="image_small" runat="server" /> <asp:TextBox ID="image_big" runat="server" Visible="false" /> <a href="admin/Upload.aspx?self=1">上传头像</a></p>
        <p><asp:CheckBox ID="cb_isstaff" runat="server" Text="员工" /> <asp:CheckBox ID="cb_ismgr" runat="server" Text="经理" /> <asp:CheckBox ID="cb_issec" runat="server" Text="秘书" /></p>
        <p>简介 <asp:TextBox ID="txt_intro" runat="server" TextMode="MultiLine" /></p>
        <p><asp:Button ID="submit" runat="server" Text="保存" OnClick="submit_Click" /></p>
    </form>
</body>
</html>
