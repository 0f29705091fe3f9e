<%@ Page Language="C#" MasterPageFile="Admin.Master" Inherits="Kbase.admin.Kb_Mgr" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <div id="tree"></div>
    <p><a href="../kadmin/default.aspx">管理知识库目录</a></p>
    <script>
        function render(nodes) { var h = '<ul>'; (nodes || []).forEach(function (n) { h += '<li>' + n.text + render(n.nodes) + '</li>'; }); return h + '</ul>'; }
        var x = new XMLHttpRequest(); x.open('GET', 'TreeJson.aspx', true);
        x.onload = function () { document.getElementById('tree').innerHTML = render(JSON.parse(x.responseText)); }; x.send();
    </script>
</asp:Content>
