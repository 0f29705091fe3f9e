<%@ Page Language="C#" Inherits="Kbase.kbase.search" %>
<!DOCTYPE html>
<html>
<head><title>搜索</title></head>
<body>
    <form method="get" action="search.aspx"><input name="key" value="<%= HttpUtility.HtmlAttributeEncode(hf_key.Value) %>" /> <button type="submit">搜索</button></form>
    <form id="form1" runat="server">
        <asp:HiddenField ID="hf_key" runat="server" />
        <p>找到 <asp:Label ID="lbl_count" runat="server" /> 篇</p>
        <asp:ListView ID="lv_lists" runat="server">
            <LayoutTemplate><ul><li id="itemPlaceholder" runat="server" /></ul></LayoutTemplate>
            <ItemTemplate><li><a class="article" href="t.aspx?kid=<%# Eval("id") %>"><%# Server.HtmlEncode(Eval("title").ToString()) %></a></li></ItemTemplate>
        </asp:ListView>
        <asp:DataPager ID="DataPager1" runat="server" PagedControlID="lv_lists" PageSize="100" />
    </form>
</body>
</html>
