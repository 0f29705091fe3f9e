<%@ Page Language="C#" MasterPageFile="Admin.Master" Inherits="Kbase.admin.SelectCat" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <p>目录 <asp:DropDownList ID="ddl_parent_cat" runat="server" /></p>
    <asp:PlaceHolder ID="ph_update" runat="server"><asp:Button ID="btn_add" runat="server" Text="移动" OnClick="btn_add_Click" /></asp:PlaceHolder>
    <asp:PlaceHolder ID="ph_new" runat="server"><p>选择新文章的目录</p></asp:PlaceHolder>
</asp:Content>
