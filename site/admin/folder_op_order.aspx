<%@ Page Language="C#" MasterPageFile="Admin.Master" Inherits="edoc.admin.folder_op_order" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:ListView ID="ListView1" runat="server">
        <LayoutTemplate><ul id="sortlist"><li id="itemPlaceholder" runat="server" /></ul></LayoutTemplate>
        <ItemTemplate><li data-id="<%# Eval("id") %>"><%# Server.HtmlEncode(Eval("pagename").ToString()) %>
            <button type="button" onclick="up(this)">上移</button></li></ItemTemplate>
    </asp:ListView>
    <button type="button" onclick="save()">保存排序</button>
    <script>
        function up(b) { var li = b.parentNode; if (li.previousElementSibling) li.parentNode.insertBefore(li, li.previousElementSibling); }
        function save() {
            var ids = []; document.querySelectorAll('#sortlist li').forEach(function (li) { ids.push(li.getAttribute('data-id')); });
            var x = new XMLHttpRequest(); x.open('POST', 'folder_op_order.aspx', true); x.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
            x.onload = function () { alert('已保存'); }; x.send('action=order&uids=' + ids.join(','));
        }
    </script>
</asp:Content>
