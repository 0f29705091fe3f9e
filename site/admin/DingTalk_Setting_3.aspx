<%@ Page Language="C#" MasterPageFile="Admin.Master" Inherits="Book.Admin.DingTalk_Setting_3" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h3>钉钉工作通知</h3>
    <p><input type="checkbox" id="cb_wx_notice" runat="server" /> 发送钉钉通知 <asp:Button ID="btn_save" runat="server" Text="保存" OnClick="btn_save_Click" /></p>
    <p>测试接收人 userid <asp:TextBox ID="txt_toUser" runat="server" /> <asp:Button ID="btn_test" runat="server" Text="发送测试通知" OnClick="btn_test_Click" /></p>
</asp:Content>
