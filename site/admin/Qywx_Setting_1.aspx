<%@ Page Language="C#" MasterPageFile="Admin.Master" Inherits="helpdesk.Admin.Qywx_Setting_1" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h3>企业微信设置</h3>
    <p>CorpID <asp:TextBox ID="txt_corpid" runat="server" /> 通讯录 Secret <asp:TextBox ID="txt_secret" runat="server" /></p>
    <p>应用 AgentId <asp:TextBox ID="txt_agentId" runat="server" /> 应用 Secret <asp:TextBox ID="txt_appSecret" runat="server" /></p>
    <p>登录回调地址 <asp:TextBox ID="txt_return_url" runat="server" Columns="60" /> 建议：<asp:Label ID="lbl_return_url" runat="server" /></p>
    <p>可信域名 <asp:TextBox ID="lbl_host" runat="server" ReadOnly="true" /> <asp:TextBox ID="lbl_host2" runat="server" ReadOnly="true" /> 主页 <asp:TextBox ID="lbl_url2" runat="server" ReadOnly="true" Columns="60" /></p>
    <asp:Button ID="btn_save" runat="server" Text="保存" OnClick="btn_save_Click" />
</asp:Content>
