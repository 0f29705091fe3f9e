<%@ Page Language="C#" Inherits="ServiceDesk.Admin.UserRoles" %>
<!DOCTYPE html>
<html>
<head><title>角色</title>
<script>
    function chkAll(box) { var list = document.getElementsByName('hf_ids'); for (var i = 0; i < list.length; i++) { if (box) list[i].checked = box.checked; } }
    function reRender() { }
</script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:UpdatePanel ID="pnl1" runat="server"><ContentTemplate>
            角色 <asp:TextBox ID="txt_catname" runat="server" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txt_catname" ErrorMessage="请输入角色" ValidationGroup="add" />
            类型 <asp:TextBox ID="txt_roletype" runat="server" />
            <asp:Button ID="btn_save" runat="server" Text="添加" OnClick="btn_save_Click" ValidationGroup="add" />
        </ContentTemplate></asp:UpdatePanel>
        <asp:UpdatePanel ID="pnl2" runat="server"><ContentTemplate>
            <asp:Button ID="btn_del" runat="server" Text="删除选中" OnClick="btn_del_Click" OnClientClick="return confirm('确定删除？');" />
            <asp:ListView ID="lv_lists" runat="server" DataSourceID="sds">
                <LayoutTemplate>
                    <table>
                        <tr><th><input type="checkbox" onclick="chkAll(this)" /></th><th>角色</th><th>类型</th><th></th></tr>
                        <tr id="itemPlaceholder" runat="server" />
                    </table>
                </LayoutTemplate>
                <ItemTemplate>
                    <tr>
                        <td><input type="checkbox" name="hf_ids" value="<%# Eval("id") %>" /></td>
                        <td><%# Server.HtmlEncode(Eval("rolename").ToString()) %></td><td><%# Server.HtmlEncode(Eval("roletype").ToString()) %></td>
                        <td><a href="UserQuery.aspx?name=<%# Server.UrlEncode(Eval("rolename").ToString()) %>">成员</a></td>
                    </tr>
                </ItemTemplate>
            </asp:ListView>
        </ContentTemplate></asp:UpdatePanel>
        <asp:SqlDataSource ID="sds" runat="server" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
            SelectCommand="select id, rolename, roletype from users_roles order by rolename asc" />
    </form>
</body>
</html>
