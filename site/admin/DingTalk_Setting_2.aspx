<%@ Page Language="C#" MasterPageFile="Admin.Master" Inherits="Book.Admin.DingTalk_Setting_2" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h3>钉钉登录</h3>
    <p>登录地址 <asp:TextBox ID="txt_Login_Book_Login_URL" runat="server" Columns="100" /> 回调：<asp:Label ID="lbl_return_url" runat="server" /></p>
    <asp:Button ID="btn_save" runat="server" Text="保存" OnClick="btn_save_Click" />
    <p>登录页标志 <asp:TextBox ID="txt_logo_img" runat="server" ReadOnly="true" /> <asp:FileUpload ID="f" runat="server" /> <asp:Button ID="btn_upload" runat="server" Text="上传" OnClick="btn_upload_Click" /></p>
</asp:Content>
