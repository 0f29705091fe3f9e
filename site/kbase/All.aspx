<%@ Page Language="C#" Inherits="Kbase.kbase.All" %>
<!DOCTYPE html>
<html>
<head><title>全部文章</title></head>
<body>
    <form id="form1" runat="server">
        <asp:ListView ID="lv" runat="server" DataSourceID="sds">
            <LayoutTemplate><ul><li id="itemPlaceholder" runat="server" /></ul></LayoutTemplate>
            <ItemTemplate><li><a class="article" href="t.aspx?kid=<%# Eval("id") %>"><%# Server.HtmlEncode(Eval("title").ToString()) %></a> <%# Eval("click") %></li></ItemTemplate>
        </asp:ListView>
        <asp:DataPager ID="x" runat="server" PagedControlID="lv" PageSize="50"><Fields><asp:NumericPagerField /></Fields></asp:DataPager>
        <asp:SqlDataSource ID="sds" runat="server" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
            SelectCommand="select id, title, click from kb_news where isdeleted = 0 and ispass = 1 order by id desc" />
    </form>
</body>
</html>
