<%@ Page Language="C#" MasterPageFile="Admin.Master" Inherits="Book.Admin.DingTalk_Users" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <p><a href="DingTalk_Users_Tongbu.aspx">从钉钉同步</a> <asp:LinkButton ID="btn_tongbu" runat="server" Text="导入为系统用户" OnClick="btn_tongbu_Click" /></p>
    <p>姓名 <asp:TextBox ID="txt_name" runat="server" /> <asp:Button ID="btn_query" runat="server" Text="查询" /></p>
    <asp:GridView ID="GridView1" runat="server" DataSourceID="SqlDataSource1" AutoGenerateColumns="false">
        <Columns>
            <asp:BoundField DataField="username" HeaderText="userid" /><asp:BoundField DataField="displayname" HeaderText="姓名" />
            <asp:BoundField DataField="department" HeaderText="部门" /><asp:BoundField DataField="mobile" HeaderText="手机" /><asp:BoundField DataField="email" HeaderText="邮件" />
        </Columns>
    </asp:GridView>
    <asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
        SelectCommand="select username, displayname, department, mobile, email from dd_users where displayname like '%' + @name + '%' order by username">
        <SelectParameters><asp:ControlParameter Name="name" ControlID="txt_name" PropertyName="Text" Type="String" ConvertEmptyStringToNull="false" /></SelectParameters>
    </asp:SqlDataSource>
</asp:Content>
