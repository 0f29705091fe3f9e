<%@ Page Language="C#" MasterPageFile="Admin.Master" Inherits="Kbase.admin.Kb_article" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <p>目录 <asp:DropDownList ID="ddl_cat" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddl_cat_SelectedIndexChanged" AppendDataBoundItems="true"><asp:ListItem Value="0">全部</asp:ListItem></asp:DropDownList>
       <a href="Kb_Article_New.aspx">新建文档</a> <a href="Kb_Doc_New.aspx">新建富文本</a> <a href="Kb_sheet_New.aspx">新建表格</a></p>
    <asp:ListView ID="list1" runat="server">
        <LayoutTemplate><table><tr><th></th><th>标题</th><th>目录</th><th>类型</th><th>点击</th></tr><tr id="itemPlaceholder" runat="server" /></table></LayoutTemplate>
        <ItemTemplate>
            <tr><td><input type="checkbox" name="hf_ids" value="<%# Eval("id") %>" /></td>
                <td><a class="article" href="<%# EditLink(Eval("types"), Eval("id")) %>"><%# Server.HtmlEncode(Eval("title").ToString()) %></a></td>
                <td><%# Server.HtmlEncode(Eval("catname").ToString()) %></td><td><%# Eval("types") %></td><td><%# Eval("click") %></td></tr>
        </ItemTemplate>
    </asp:ListView>
    <asp:DataPager ID="DataPager1" runat="server" PagedControlID="list1" PageSize="1000" />
    <p>移动到 <asp:DropDownList ID="ddl_cat2" runat="server" /> <asp:Button ID="btn_move" runat="server" Text="移动选中" OnClick="btn_move_Click" /></p>
</asp:Content>
