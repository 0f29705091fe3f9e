<%@ Page Language="C#" Inherits="ServiceDesk.Admin.UserDept" %>
<!DOCTYPE html>
<html>
<head><title>部门</title>
<script>
    function chkAll(box) { var list = document.getElementsByName('hf_ids'); for (var i = 0; i < list.length; i++) { if (box) list[i].checked = box.checked; } }
    function reRender() { }
</script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:UpdatePanel ID="pnl1" runat="server"><ContentTemplate>
            部门 <asp:TextBox ID="txt_catname" runat="server" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txt_catname" ErrorMessage="请输入部门" ValidationGroup="add" />
            排序 <asp:TextBox ID="txt_orderid" runat="server" Text="0" />
            <asp:Button ID="btn_save" runat="server" Text="添加" OnClick="btn_save_Click" ValidationGroup="add" />
        </ContentTemplate></asp:UpdatePanel>
        <asp:UpdatePanel ID="pnl2" runat="server"><ContentTemplate>
            <asp:Button ID="btn_del" runat="server" Text="删除选中" OnClick="btn_del_Click" OnClientClick="return confirm('确定删除？');" />
            <asp:LinkButton ID="lb_update_order" runat="server" Text="保存排序" OnClick="lb_update_order_Click" />
            <asp:ListView ID="lv_lists" runat="server" DataSourceID="sds">
                <LayoutTemplate>
                    <table>
                        <tr><th><input type="checkbox" onclick="chkAll(this)" /></th><th>部门</th><th>排序</th></tr>
                        <tr id="itemPlaceholder" runat="server" />
                    </table>
                </LayoutTemplate>
                <ItemTemplate>
                    <tr>
                        <td><input type="checkbox" name="hf_ids" value="<%# Eval("id") %>" /><asp:HiddenField ID="hf_id" runat="server" Value='<%# Eval("id") %>' /></td>
                        <td><%# Server.HtmlEncode(Eval("catname").ToString()) %></td>
                        <td><asp:TextBox ID="txt_orderid" runat="server" Text='<%# Eval("orderid") %>' /></td>
                    </tr>
                </ItemTemplate>
            </asp:ListView>
        </ContentTemplate></asp:UpdatePanel>
        <asp:SqlDataSource ID="sds" runat="server" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
            SelectCommand="select id, catname, orderid from users_dept order by orderid asc, id asc" />
    </form>
</body>
</html>
