/*
 * Shows and saves the signed-in user's profile. Unauthenticated requests are sent to login.aspx;
 * otherwise uid comes from UserHelper.GetUserId, and the first GET fills the form from
 * UsersHelper.GetUserInfoById. Saving first writes the three role flags with a parameterized
 * update. It then passes the form fields to UsersHelper.UpdateUser and finally stores address on
 * its own, since UpdateUser takes no address argument.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Web.Mail;

namespace Book
{
    public partial class MyProfile : System.Web.UI.Page
    {
         /// <summary>
         /// Filled from the avtor column only on the first GET; on postback it stays empty.
         /// </summary>
         public string avtor="";
        /// <summary>
        /// 0 until Page_Load assigns it, which happens on every request before the click handler
        /// uses it.
        /// </summary>
        public int uid = 0;
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Request.IsAuthenticated)
            {
                // Response.Redirect ends the request here, so the uid lookup never runs for
                // anonymous users.
                Response.Redirect("login.aspx");
            }
           
             uid = UserHelper.GetUserId;

            if (!Page.IsPostBack)
            {
                DataTable dt = UsersHelper.GetUserInfoById(uid);
               
                if (dt.Rows.Count > 0)
                {
                    DataRow dr = dt.Rows[0];
                    username.Text = dr["username"].ToString();
                    lbl_id.Text = uid.ToString();
                    txt_displayname.Text = dr["displayname"].ToString();
                    tel.Text = dr["tel"].ToString();
                    company.Text = dr["company"].ToString();
                    address.Text = dr["address"].ToString();
                    email.Text = dr["email"].ToString();
                    department.Text = dr["department"].ToString();
                    office.Text = dr["office"].ToString();
                    txt_title.Text = dr["title"].ToString();
                    txt_staffcode.Text = dr["staffcode"].ToString();

                    avtor = image_small.Text = dr["avtor"].ToString();
                    try
                    {
                        // FindByValue returns null for a sex value that is not in the list; the
                        // empty catch then keeps the default selection.
                        ddl_sex.Items.FindByValue(dr["sex"].ToString()).Selected = true;
                    }
                    catch { }

                    txt_intro.Text = dr["intro"].ToString();
                    fax.Text = dr["fax"].ToString();
                    mobile.Text = dr["mobile"].ToString();
                    // The flags are stored as the strings "1" and "0"; anything else reads as
                    // unchecked.
                    cb_issec.Checked =dr["issec"].ToString()=="1";
                    cb_ismgr.Checked =dr["ismgr"].ToString()=="1";
                    cb_isstaff.Checked =dr["isstaff"].ToString()=="1";
            
                }
            }
        }
        protected void submit_Click(object sender, EventArgs e)
        {

            // Strips =, < and % from address, e.g. "a<b=c%" becomes "abc". The cleaned text is
            // also written back into the box shown after the postback.
            address.Text = address.Text.Replace("=", "").Replace("<", "").Replace("%", "");
            string isstaff = cb_isstaff.Checked ? "1" : "0";
            string ismgr = cb_ismgr.Checked ? "1" : "0";
            string issec = cb_issec.Checked ? "1" : "0";
            // The role flags are saved first and separately, with the same values in both branches
            // below.
            DBHelper.Instance.ExeNonquery("update users_users set isstaff=@isstaff,ismgr=@ismgr,issec=@issec where uid=@uid", new SqlParameter[] { new SqlParameter("@isstaff", isstaff), new SqlParameter("@ismgr", ismgr), new SqlParameter("@issec", issec), new SqlParameter("@uid", uid) });

            // Both branches save the same data; under Helper.IsUseAd only the result message
            // differs.
            if (Helper.IsUseAd)
            {
               UsersHelper.UpdateUser(uid, username.Text, password.Text, email.Text, department.Text, txt_displayname.Text, tel.Text, fax.Text, office.Text, txt_title.Text, txt_staffcode.Text, image_small.Text, ddl_sex.SelectedItem.Value, txt_intro.Text, mobile.Text,company.Text);          
              
                
                // Address is saved after UpdateUser, by uid, with single quotes doubled.
                DBHelper.Instance.ExeNonquery("update users_users set address='" + address.Text.Replace("'", "''") + "' where uid=" + uid.ToString());
                
                Helper.Result(this, "本地更新成功,但是在集成域AD模式下，windows server会在下次登录时，再次覆盖本次更新，请联系管理员在服务器上更新。");
            }
            else
            {
                 UsersHelper.UpdateUser(uid, username.Text, password.Text, email.Text, department.Text, txt_displayname.Text, tel.Text, fax.Text, office.Text, txt_title.Text, txt_staffcode.Text, image_small.Text, ddl_sex.SelectedItem.Value, txt_intro.Text, mobile.Text,company.Text);          
                
                  DBHelper.Instance.ExeNonquery("update users_users set address='"+address.Text.Replace("'", "''")+"' where uid="+uid.ToString());
                
                Helper.Result(this, "更新成功");
            }

        }
      
    }
}
