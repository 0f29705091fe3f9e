<%@ Page Language="C#" MasterPageFile="Admin.Master" Inherits="Kbase.admin.Kb_sheet_New" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <script src="news.js"></script>
    <p>标题 <input type="text" id="catname" runat="server" /> 目录 <asp:DropDownList ID="ddl_cat2" runat="server" /> <asp:TextBox ID="txt_selcatid" runat="server" Visible="false" /></p>
    <p>表格数据（JSON）<br /><textarea id="sheet" rows="15" cols="100"></textarea></p>
    <asp:Panel ID="pnl_add" runat="server" Visible="false"><button type="button" onclick="save('addsheet')">保存</button></asp:Panel>
    <asp:Panel ID="pnl_edit" runat="server" Visible="false"><button type="button" onclick="save('updatesheet')">保存</button> <button type="button" onclick="save('delsheet')">删除</button></asp:Panel>
    <asp:PlaceHolder ID="config_new" runat="server" Visible="false"><script>document.getElementById('sheet').value = '[]';</script></asp:PlaceHolder>
    <asp:PlaceHolder ID="config_edit" runat="server" Visible="false">
        <script>
            document.getElementById('<%= ddl_cat2.ClientID %>').value = '<%= txt_selcatid.Text %>';
            var x = new XMLHttpRequest(); x.open('GET', 'ajax/GetSheet.aspx?id=<%= id %>', true);
            x.onload = function () { document.getElementById('sheet').value = x.responseText; }; x.send();
        </script>
    </asp:PlaceHolder>
    <script>
        function save(t) {
            saveNews(t, '<%= id %>', document.getElementById('<%= catname.ClientID %>').value, document.getElementById('<%= ddl_cat2.ClientID %>').value,
                document.getElementById('sheet').value, function () { location.href = 'Kb_article.aspx'; });
        }
    </script>
</asp:Content>
