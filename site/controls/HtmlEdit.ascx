<%@ Control Language="C#" Inherits="Dotnet.Controls.HtmlEdit" %>
<asp:TextBox ID="content" runat="server" TextMode="MultiLine" Rows="20" Columns="100" />
