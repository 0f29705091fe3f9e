<%@ Page Language="C#" Inherits="Appform.Admin.Config_Email_EWS" %>
<!DOCTYPE html>
<html>
<head><title>Exchange 邮件设置</title></head>
<body>
    <form id="form1" runat="server">
        <h3>Exchange Web Services 设置 <asp:LinkButton ID="lb_switch" runat="server" Text="改用 SMTP" OnClick="lb_switch_Click" /></h3>
        <p><input type="checkbox" id="cb_issendmail" runat="server" /> 发送邮件通知</p>
        <p>用户名 <asp:TextBox ID="txt_ews_username" runat="server" /> 密码 <asp:TextBox ID="txt_ews_password" runat="server" TextMode="Password" />（留空不修改） 域 <asp:TextBox ID="txt_ews_domain" runat="server" /></p>
        <p>邮件地址 <asp:TextBox ID="txt_ews_mail" runat="server" /> 组织者 <asp:TextBox ID="txt_organizer" runat="server" /></p>
        <p>服务地址 <asp:TextBox ID="txt_ews_exchangewebservice" runat="server" Columns="60" /></p>
        <p>版本 <asp:DropDownList ID="ddl_ews_exchangeversion" runat="server">
            <asp:ListItem>Exchange2007_SP1</asp:ListItem><asp:ListItem>Exchange2010</asp:ListItem><asp:ListItem>Exchange2010_SP1</asp:ListItem>
            <asp:ListItem>Exchange2010_SP2</asp:ListItem><asp:ListItem>Exchange2013</asp:ListItem><asp:ListItem>Exchange2013_SP1</asp:ListItem></asp:DropDownList></p>
        <p><asp:Button ID="Button1" runat="server" Text="保存" OnClick="Button1_Click" /></p>
        <p>测试收件地址 <asp:TextBox ID="txt_text" runat="server" /> <asp:Button ID="btn_test" runat="server" Text="发送测试邮件" OnClick="btn_test_Click" /></p>
    </form>
</body>
</html>
