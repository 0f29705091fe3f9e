<%@ Page Language="C#" MasterPageFile="Admin.Master" Inherits="helpdesk.admin.DingTalk_Dept" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <p><a href="DingTalk_Dept_Tongbu.aspx">从钉钉同步</a> <asp:Button ID="btn_tongbu" runat="server" Text="导入为系统部门" OnClick="btn_tongbu_Click" /></p>
    <asp:GridView ID="GridView1" runat="server" DataSourceID="SqlDataSource1" AutoGenerateColumns="false">
        <Columns><asp:BoundField DataField="deptid" HeaderText="编号" /><asp:BoundField DataField="deptname" HeaderText="部门" /><asp:BoundField DataField="parentid" HeaderText="上级" /></Columns>
    </asp:GridView>
    <asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:ConnectionString %>" SelectCommand="select deptid, deptname, parentid from dd_dept order by id" />
</asp:Content>
