<%@ Page Language="C#" MasterPageFile="kadmin.Master" Inherits="Kbase.kadmin._default" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:ListView ID="ListView1" runat="server" OnSelectedIndexChanging="ListView1_SelectedIndexChanging" OnPagePropertiesChanging="ListView1_PagePropertiesChanging">
        <LayoutTemplate><ul><li id="itemPlaceholder" runat="server" /></ul></LayoutTemplate>
        <ItemTemplate>
            <li class="root"><a href="kmgr.aspx?rootid=<%# Eval("id") %>"><%# Server.HtmlEncode(Eval("catname").ToString()) %></a>
                <%# Server.HtmlEncode(Eval("intro").ToString()) %> (<%# Server.HtmlEncode(Eval("name").ToString()) %>)</li>
        </ItemTemplate>
        <EmptyDataTemplate><p>没有可管理的知识库</p></EmptyDataTemplate>
    </asp:ListView>
    <asp:DataPager ID="DataPager1" runat="server" PagedControlID="ListView1" PageSize="50" />
</asp:Content>
