<%@ Page Language="C#" MasterPageFile="Admin.Master" Inherits="Kbase.admin.Kb_Article_New" ValidateRequest="false" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <script src="news.js"></script>
    <p>标题 <input type="text" id="catname" runat="server" /> 目录 <asp:DropDownList ID="ddl_cat" runat="server" /></p>
    <p><textarea id="cnts" runat="server" rows="20" cols="100"></textarea></p>
    <asp:Panel ID="pnl_add" runat="server" Visible="false"><button type="button" onclick="save('add')">保存</button></asp:Panel>
    <asp:Panel ID="pnl_edit" runat="server" Visible="false"><button type="button" onclick="save('update')">保存</button> <button type="button" onclick="save('del')">删除</button></asp:Panel>
    <script>
        function save(t) {
            saveNews(t, '<%= id %>', document.getElementById('<%= catname.ClientID %>').value, document.getElementById('<%= ddl_cat.ClientID %>').value,
                document.getElementById('<%= cnts.ClientID %>').value, function () { location.href = 'Kb_article.aspx'; });
        }
    </script>
</asp:Content>
