<%@ Page Language="C#" MasterPageFile="Admin.Master" Inherits="Kbase.admin.setting_dbback" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <p>备份文件保存在站点的 dbback 文件夹</p>
    <asp:Button ID="Button1" runat="server" Text="备份数据库" OnClick="Button1_Click" />
</asp:Content>
