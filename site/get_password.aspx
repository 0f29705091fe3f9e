<%@ Page Language="C#" Inherits="Book.getpassword" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title>取回密码</title></head>
<body>
    <form id="form1" runat="server">
        <h3>取回密码</h3>
        <p>注册邮件 <asp:TextBox ID="myemail" runat="server" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="myemail" ErrorMessage="请输入邮件" EnableClientScript="false" />
            <asp:RegularExpressionValidator ID="RegularExpressionValidator1" runat="server" ControlToValidate="myemail" ValidationExpression="\S+@\S+" ErrorMessage="邮件格式不正确" EnableClientScript="false" /></p>
        <p><asp:Button ID="btn_getpassword" runat="server" Text="发送" OnClick="btn_getpassword_Click" /></p>
    </form>
</body>
</html>
