<%@ Page Language="C#" Inherits="Helpdesk.Admin.Config_Email" %>
<!DOCTYPE html>
<html>
<head><title>邮件设置</title></head>
<body>
    <form id="form1" runat="server">
        <h3>SMTP 邮件设置 <asp:LinkButton ID="lb_switch" runat="server" Text="改用 Exchange" OnClick="lb_switch_Click" /></h3>
        <p><input type="checkbox" id="cb_issendmail" runat="server" /> 发送邮件通知</p>
        <p>用户名 <asp:TextBox ID="txt_username" runat="server" /> 密码 <asp:TextBox ID="txt_pwd" runat="server" /></p>
        <p>SMTP <asp:TextBox ID="txt_smtp" runat="server" /> 端口 <asp:TextBox ID="txt_port" runat="server" /> <input type="checkbox" id="cb_isssl" runat="server" /> SSL</p>
        <p>发件地址 <asp:TextBox ID="txt_mail" runat="server" /> 显示名 <asp:TextBox ID="txt_friendlyname" runat="server" /></p>
        <p>组织者 <asp:TextBox ID="txt_organizer" runat="server" /></p>
        <p><asp:Button ID="save" runat="server" Text="保存" OnClick="save_Click" /></p>
        <p>测试收件地址 <asp:TextBox ID="txt_testemail" runat="server" /> <asp:Button ID="test" runat="server" Text="发送测试邮件" OnClick="test_Click" /></p>
    </form>
</body>
</html>
