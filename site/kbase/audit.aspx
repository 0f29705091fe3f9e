<%@ Page Language="C#" Inherits="Kbase.kbase.audit" %>
<!DOCTYPE html>
<html>
<head><title>审核</title></head>
<body>
    <form id="form1" runat="server">
    <asp:GridView ID="gv_lists" runat="server" AutoGenerateColumns="false">
        <Columns>
            <asp:BoundField DataField="kid" HeaderText="页面" />
            <asp:BoundField DataField="id" HeaderText="草稿" />
            <asp:TemplateField><ItemTemplate>
                <a href="Edit.aspx?id=<%# Eval("kid") %>">查看</a>
                <button type="button" onclick="op('pass', <%# Eval("kid") %>)">通过</button> <button type="button" onclick="op('deny', <%# Eval("kid") %>)">拒绝</button>
            </ItemTemplate></asp:TemplateField>
        </Columns>
    </asp:GridView>
    </form>
    <script>
        function op(t, id) { var x = new XMLHttpRequest(); x.open('POST', 'audit.aspx', true); x.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded'); x.onload = function () { location.reload(); }; x.send('t=' + t + '&id=' + id); }
    </script>
</body>
</html>
