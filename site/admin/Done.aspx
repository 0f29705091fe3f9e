<%@ Page Language="C#" MasterPageFile="Admin.Master" Inherits="Kbase.admin.Done" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server"><p>操作完成。<a href="Kb_article.aspx">返回文章列表</a></p></asp:Content>
