<%@ Page Language="C#" Inherits="ServiceDesk.Admin.UserLists" %>
<!DOCTYPE html>
<html>
<head><title>用户列表</title>
<script>
    function chkAll(box) { var list = document.getElementsByName('hf_ids'); for (var i = 0; i < list.length; i++) { if (box) list[i].checked = box.checked; } }
    function reRender() { }
    function fixPop() { }
</script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:UpdatePanel ID="pn1" runat="server"><ContentTemplate>
            编号 <asp:TextBox ID="txt_id" runat="server" /> 用户名 <asp:TextBox ID="txt_username" runat="server" />
            电话 <asp:TextBox ID="txt_tel" runat="server" /> 邮件 <asp:TextBox ID="txt_email" runat="server" />
            部门 <asp:DropDownList ID="ddl_dept" runat="server" />
            <asp:LinkButton ID="lb_search" runat="server" Text="查询" />
        </ContentTemplate></asp:UpdatePanel>
        <asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate>
            <a href="UserEditUser.aspx">添加用户</a>
            <asp:Button ID="btn_del" runat="server" Text="删除选中" OnClick="btn_del_Click" OnClientClick="return confirm('确定删除？');" />
            共 <asp:Label ID="lbl_total" runat="server" /> 个用户
            <asp:ListView ID="lv_lists" runat="server" DataSourceID="SqlDataSource1">
                <LayoutTemplate>
                    <table>
                        <tr><th><input type="checkbox" onclick="chkAll(this)" /></th><th>编号</th><th>用户名</th><th>姓名</th><th>部门</th><th>电话</th><th>邮件</th><th></th></tr>
                        <tr id="itemPlaceholder" runat="server" />
                    </table>
                </LayoutTemplate>
                <ItemTemplate>
                    <tr>
                        <td><input type="checkbox" name="hf_ids" value="<%# Eval("uid") %>" /></td>
                        <td><%# Eval("uid") %></td><td class="username"><%# Server.HtmlEncode(Eval("username").ToString()) %></td>
                        <td><%# Server.HtmlEncode(Eval("displayname").ToString()) %></td><td><%# Server.HtmlEncode(Eval("department").ToString()) %></td>
                        <td><%# Server.HtmlEncode(Eval("tel").ToString()) %></td><td><%# Server.HtmlEncode(Eval("email").ToString()) %></td>
                        <td><a href="UserEditUser.aspx?id=<%# Eval("uid") %>">编辑</a> <a href="Users_SetRight.aspx?id=<%# Eval("uid") %>">角色</a></td>
                    </tr>
                </ItemTemplate>
            </asp:ListView>
            <asp:DataPager ID="DataPager1" runat="server" PagedControlID="lv_lists" PageSize="20">
                <Fields><asp:NextPreviousPagerField ShowFirstPageButton="true" ShowLastPageButton="true" /></Fields>
            </asp:DataPager>
        </ContentTemplate></asp:UpdatePanel>
        <asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:ConnectionString %>" OnSelected="SqlDataSource1_Selected"
            SelectCommand="select uid, username, displayname, department, tel, email from users_users where (@id = 0 or uid = @id) and username like '%' + @username + '%' and isnull(tel,'') like '%' + @tel + '%' and isnull(email,'') like '%' + @email + '%' and (@dept = '' or department = @dept) order by uid desc">
            <SelectParameters>
                <asp:ControlParameter Name="id" ControlID="txt_id" PropertyName="Text" Type="Int32" DefaultValue="0" />
                <asp:ControlParameter Name="username" ControlID="txt_username" PropertyName="Text" Type="String" ConvertEmptyStringToNull="false" />
                <asp:ControlParameter Name="tel" ControlID="txt_tel" PropertyName="Text" Type="String" ConvertEmptyStringToNull="false" />
                <asp:ControlParameter Name="email" ControlID="txt_email" PropertyName="Text" Type="String" ConvertEmptyStringToNull="false" />
                <asp:ControlParameter Name="dept" ControlID="ddl_dept" PropertyName="SelectedValue" Type="String" ConvertEmptyStringToNull="false" />
            </SelectParameters>
        </asp:SqlDataSource>
    </form>
</body>
</html>
