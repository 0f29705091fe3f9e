<%@ Page Language="C#" %>
<%@ Import Namespace="System.Data.SqlClient" %>
<%@ Import Namespace="DNHelper" %>
<script runat="server">
    // 取回密码邮件中的链接：uid 与 code 在 users_getpwd 中且未超过 24 小时，才可设置新密码
    bool CodeIsValid()
    {
        int uid;
        if (!int.TryParse(Request.QueryString["uid"], out uid) || string.IsNullOrEmpty(Request.QueryString["code"])) return false;
        object n = DBHelper.Instance.ExeScalar("select count(*) from users_getpwd where uid=@uid and display=@code and datediff(hh,createdate,getdate())<24",
            new SqlParameter[] { new SqlParameter("@uid", uid), new SqlParameter("@code", Request.QueryString["code"]) });
        return Convert.ToInt32(n) > 0;
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!CodeIsValid())
        {
            ph_form.Visible = false;
            lbl_result.Text = "链接无效或已过期";
        }
    }

    protected void btn_save_Click(object sender, EventArgs e)
    {
        if (txt_pwd.Text == "") { lbl_result.Text = "请输入新密码"; return; }
        int uid = int.Parse(Request.QueryString["uid"]);
        DBHelper.Instance.ExeNonquery("update users_users set password=@password where uid=@uid delete from users_getpwd where uid=@uid",
            new SqlParameter[] { new SqlParameter("@password", UsersHelper.HashPassword(txt_pwd.Text)), new SqlParameter("@uid", uid) });
        ph_form.Visible = false;
        lbl_result.Text = "密码已修改，请<a href=\"login.aspx\">登录</a>";
    }
</script>
<!DOCTYPE html>
<html>
<head><title>修改密码</title></head>
<body>
    <form id="form1" runat="server">
        <asp:PlaceHolder ID="ph_form" runat="server">
            <p>新密码 <asp:TextBox ID="txt_pwd" runat="server" TextMode="Password" /></p>
            <p><asp:Button ID="btn_save" runat="server" Text="保存" OnClick="btn_save_Click" /></p>
        </asp:PlaceHolder>
        <asp:Label ID="lbl_result" runat="server" />
    </form>
</body>
</html>
