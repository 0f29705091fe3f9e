<%@ Page Language="C#" MasterPageFile="basic.Master" Inherits="edoc.edoc.FolderSecurity" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:HiddenField ID="hf_menuid" runat="server" />
    <p><a href="?treeid=<%= HttpUtility.UrlEncode(treeid) %>&roletype=user">用户</a> | <a href="?treeid=<%= HttpUtility.UrlEncode(treeid) %>&roletype=group">角色</a>
       <asp:HyperLink ID="hl_addright" runat="server" Text="添加权限" /></p>
    <asp:GridView ID="GridView1" runat="server" DataSourceID="SqlDataSource1" DataKeyNames="id" AutoGenerateColumns="false">
        <Columns>
            <asp:BoundField DataField="name" HeaderText="名称" />
            <asp:BoundField DataField="roletype" HeaderText="类型" />
            <asp:TemplateField HeaderText="权限"><ItemTemplate><%# GetRightName(Eval("attribute")) %></ItemTemplate></asp:TemplateField>
            <asp:CommandField ShowDeleteButton="true" DeleteText="删除" />
        </Columns>
    </asp:GridView>
    <asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
        SelectCommand="select id, name, roletype, attribute from kb_security where treeid = @treeid order by roletype, name"
        DeleteCommand="delete from kb_security where id = @id">
        <SelectParameters><asp:QueryStringParameter Name="treeid" QueryStringField="treeid" Type="Int32" DefaultValue="0" /></SelectParameters>
        <DeleteParameters><asp:Parameter Name="id" Type="Int32" /></DeleteParameters>
    </asp:SqlDataSource>
</asp:Content>
