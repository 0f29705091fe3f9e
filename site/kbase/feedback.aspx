<%@ Page Language="C#" Inherits="Kbase.kbase.feedback" %>
<!DOCTYPE html>
<html>
<head><title>反馈</title></head>
<body>
    <form id="form1" runat="server">
        <p>标题 <asp:TextBox ID="txt_title" runat="server" /></p>
        <p><asp:TextBox ID="txt_contents" runat="server" TextMode="MultiLine" Rows="6" Columns="60" /></p>
        <asp:Button ID="txt_submits" runat="server" Text="提交" OnClick="txt_submits_Click" />
    </form>
</body>
</html>
