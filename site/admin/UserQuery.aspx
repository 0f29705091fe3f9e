<%@ Page Language="C#" Inherits="Dotnet.Admin.UserQuery" %>
<!DOCTYPE html>
<html>
<head><title>角色成员</title></head>
<body>
    <form id="form1" runat="server">
        <asp:ListBox ID="lb_lists" runat="server" AutoPostBack="true" Rows="10" />
        <p>共 <asp:Literal ID="lt_number" runat="server" /> 人</p>
        <asp:GridView ID="GridView1" runat="server" DataSourceID="SqlDataSource1" AutoGenerateColumns="false">
            <Columns>
                <asp:BoundField DataField="username" HeaderText="用户名" />
                <asp:BoundField DataField="displayname" HeaderText="姓名" />
                <asp:BoundField DataField="department" HeaderText="部门" />
                <asp:HyperLinkField DataNavigateUrlFields="id" DataNavigateUrlFormatString="UserRemoveRole.aspx?id={0}" Text="移除" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:ConnectionString %>" OnSelected="SqlDataSource1_Selected"
            SelectCommand="select users_usersinroles.id, username, displayname, department from users_usersinroles inner join users_users on users_users.uid = users_usersinroles.uid where rolename = @rolename order by username">
            <SelectParameters>
                <asp:ControlParameter Name="rolename" ControlID="lb_lists" PropertyName="SelectedValue" Type="String" ConvertEmptyStringToNull="false" />
            </SelectParameters>
        </asp:SqlDataSource>
    </form>
</body>
</html>
