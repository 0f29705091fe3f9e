<%@ Page Language="C#" MasterPageFile="Admin.Master" Inherits="helpdesk.admin.Wx_Users" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <p><a href="Wx_Users_TongBu.aspx">从企业微信同步</a> <asp:LinkButton ID="btn_tongbu" runat="server" Text="导入为系统用户" OnClick="btn_tongbu_Click" /></p>
    <p>姓名 <asp:TextBox ID="txt_name" runat="server" /> <asp:Button ID="btn_query" runat="server" Text="查询" /></p>
    <asp:GridView ID="GridView1" runat="server" DataSourceID="SqlDataSource1" AutoGenerateColumns="false">
        <Columns>
            <asp:BoundField DataField="username" HeaderText="UserId" /><asp:BoundField DataField="displayname" HeaderText="姓名" />
            <asp:BoundField DataField="deptname" HeaderText="部门" /><asp:BoundField DataField="mobile" HeaderText="手机" /><asp:BoundField DataField="email" HeaderText="邮件" />
        </Columns>
    </asp:GridView>
    <asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
        SelectCommand="select username, displayname, deptname, mobile, email from qywx_users left join qywx_dept on qywx_users.deptid = qywx_dept.deptid where displayname like '%' + @name + '%' order by username">
        <SelectParameters><asp:ControlParameter Name="name" ControlID="txt_name" PropertyName="Text" Type="String" ConvertEmptyStringToNull="false" /></SelectParameters>
    </asp:SqlDataSource>
</asp:Content>
