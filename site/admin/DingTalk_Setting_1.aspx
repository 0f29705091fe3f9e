<%@ Page Language="C#" MasterPageFile="Admin.Master" Inherits="Book.Admin.DingTalk_Setting_1" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h3>钉钉应用设置</h3>
    <p>CorpID <asp:TextBox ID="txt_corpid" runat="server" /> AgentId <asp:TextBox ID="txt_agentId" runat="server" /></p>
    <p>AppKey <asp:TextBox ID="txt_appKey" runat="server" /> AppSecret <asp:TextBox ID="txt_appSecret" runat="server" /></p>
    <p>登录应用 appId <asp:TextBox ID="txt_Login_DingTalk_appID" runat="server" /> appSecret <asp:TextBox ID="txt_Login_DingTalk_appSecret" runat="server" /></p>
    <p>登录回调地址 <asp:TextBox ID="txt_Auto_Login_URL" runat="server" Columns="60" /></p>
    <p>应用首页 <asp:TextBox ID="txt_url" runat="server" ReadOnly="true" Columns="60" /> <asp:TextBox ID="txt_url2" runat="server" ReadOnly="true" Columns="60" /> <asp:Label ID="lbl_tip3" runat="server" /></p>
    <asp:Button ID="btn_save" runat="server" Text="保存" OnClick="btn_save_Click" />
</asp:Content>
