<%@ Page Language="C#" MasterPageFile="Admin.Master" Inherits="Kbase.admin.Default" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <p>版本 <asp:Label ID="lt_copyright" runat="server" /></p>
    <p>站点路径 <asp:Label ID="lb_path" runat="server" /></p>
    <p>公司名称 <asp:TextBox ID="txt_companyname" runat="server" /> <asp:Button ID="btn_companyname" runat="server" Text="保存" OnClick="btn_companyname_Click" /></p>
    <p><a href="Config_Email.aspx">邮件设置</a> | <a href="DB_Tool.aspx">数据库工具</a></p>
</asp:Content>
