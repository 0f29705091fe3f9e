<%@ Page Language="C#" MasterPageFile="Admin.Master" Inherits="Car.admin.qywx_setting_3" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h3>企业微信事件回调</h3>
    <p>URL <asp:TextBox ID="txt_url" runat="server" ReadOnly="true" Columns="60" /></p>
    <p>Token <asp:TextBox ID="txt_token" runat="server" /> EncodingAESKey <asp:TextBox ID="txt_aes" runat="server" Columns="50" /></p>
    <asp:Button ID="btn_save" runat="server" Text="保存" OnClick="btn_save_Click" />
</asp:Content>
