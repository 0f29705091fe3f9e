<%@ Page Language="C#" MasterPageFile="Admin.Master" Inherits="Kbase.admin.Kb_Doc_New" ValidateRequest="false" %>
<%@ Register Src="~/controls/HtmlEdit.ascx" TagPrefix="uc" TagName="HtmlEdit" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <script src="news.js"></script>
    <p>标题 <input type="text" id="catname" runat="server" /> 目录 <asp:DropDownList ID="ddl_cat" runat="server" /></p>
    <uc:HtmlEdit ID="contents" runat="server" />
    <asp:Panel ID="pnl_add" runat="server" Visible="false"><button type="button" onclick="save('adddoc')">保存</button></asp:Panel>
    <asp:Panel ID="pnl_edit" runat="server" Visible="false"><button type="button" onclick="save('updatedoc')">保存</button> <button type="button" onclick="save('deldoc')">删除</button></asp:Panel>
    <script>
        function save(t) {
            saveNews(t, '<%= id %>', document.getElementById('<%= catname.ClientID %>').value, document.getElementById('<%= ddl_cat.ClientID %>').value,
                document.getElementById('<%= contents.ClientID %>_content').value, function () { location.href = 'Kb_article.aspx'; });
        }
    </script>
</asp:Content>
