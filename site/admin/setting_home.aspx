<%@ Page Language="C#" MasterPageFile="Admin.Master" Inherits="Kbase.admin.setting_home" ValidateRequest="false" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <p>首页内容（HTML）</p>
    <asp:TextBox ID="txt_question" runat="server" TextMode="MultiLine" Rows="15" Columns="100" />
    <p><asp:Button ID="btn_save" runat="server" Text="保存" OnClick="btn_save_Click" /></p>
</asp:Content>
