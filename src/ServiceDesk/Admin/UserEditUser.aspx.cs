/*
 * Edit form for one user, closed through the parent page's layer dialogs. A missing or
 * non-positive id in the query string means add mode, with the password field and add button
 * shown. A positive id means edit mode: the user is loaded with UsersHelper.GetUserInfoById and
 * update and delete are shown. Update and add reload the parent and close its layers, while delete
 * returns to an empty add form.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Data;

using System.Web.UI.WebControls;

namespace ServiceDesk.Admin
{
    public class UserEditUser : System.Web.UI.Page
    {
        protected System.Web.UI.WebControls.TextBox username;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
        protected System.Web.UI.WebControls.PlaceHolder pl_pwd;
        protected System.Web.UI.WebControls.TextBox password;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
        protected System.Web.UI.WebControls.TextBox image_small;
        protected System.Web.UI.WebControls.TextBox image_big;
        protected System.Web.UI.WebControls.TextBox email;
        protected System.Web.UI.WebControls.TextBox department;
        protected System.Web.UI.WebControls.TextBox displayname;
        protected System.Web.UI.WebControls.TextBox tel;
        protected System.Web.UI.WebControls.TextBox office;
        protected System.Web.UI.WebControls.TextBox title;
        protected System.Web.UI.WebControls.TextBox mobile;
        protected System.Web.UI.WebControls.TextBox staffcode;
        protected System.Web.UI.WebControls.DropDownList sex;
        protected System.Web.UI.WebControls.TextBox fax;
        protected System.Web.UI.WebControls.TextBox intro;
        protected System.Web.UI.WebControls.Button update;
        protected System.Web.UI.WebControls.Button add;
        protected System.Web.UI.WebControls.Button del;

        /// <summary>
        /// Re-read from the query string on every request, postbacks included, so update and delete
        /// act on the id in the page address.
        /// </summary>
        public int uid = 0;
        protected void Page_Load(object sender, EventArgs e)
        {


            if (Request.QueryString["id"]!=null)
            {

                // int.Parse throws on a non-numeric id, so such a request fails before any control
                // is set.
                uid = int.Parse(Request.QueryString["id"]);
            }

            if (!this.Page.IsPostBack)
            {

                // Visibility is set only on the first request, and view state keeps it over
                // postbacks.
                if (uid <= 0)
                {
                    update.Visible = false;
                    del.Visible = false;
                    add.Visible = true;
                    username.ReadOnly = false;
                }
                else
                {
                    // Edit mode hides the password box and its required validator, so an update
                    // can be posted with the password empty.
                    pl_pwd.Visible = false;
                    RequiredFieldValidator1.Visible = false;
                    username.ReadOnly = true;
                    update.Visible = true;
                    del.Visible = true;
                    add.Visible = false;   
                    DataTable dt = UsersHelper.GetUserInfoById(uid);
                    // If no row matches the id, the form stays empty while still in edit mode.
                    if (dt.Rows.Count > 0)
                    {
                        DataRow row = dt.Rows[0];

                        username.Text = row["username"].ToString();
                        email.Text = row["email"].ToString();
                        mobile.Text = row["mobile"].ToString();  
                       department.Text = row["department"].ToString();
                       displayname.Text = row["displayname"].ToString();
                       tel.Text = row["tel"].ToString();
                       fax.Text = row["fax"].ToString();
                       office.Text = row["office"].ToString();
                       title.Text = row["title"].ToString();
                       staffcode.Text = row["staffcode"].ToString();
                       image_small.Text = row["avtor"].ToString();
                       intro.Text = row["intro"].ToString();

                       try
                       {
                           // FindByValue returns null when no item has the stored sex value, and
                           // the catch then leaves the list's default selection.
                           this.sex.Items.FindByValue(row["sex"].ToString()).Selected = true;
                       }
                       catch { }

                       // Passes the stored avatar path as both arguments of the page's ResetImg,
                       // encoded for a quoted JavaScript string.
                       this.Page.RegisterStartupScript("initimg", "<script>ResetImg('"+ HttpUtility.JavaScriptStringEncode(this.image_small.Text) + "','" + HttpUtility.JavaScriptStringEncode(this.image_small.Text) + "');</script>");

                    }

                }
            }
            

        }
        protected void update_Click(object sender, EventArgs e)
        {
            // UpdateUser and AddUser take the same fields in different positional orders, so each
            // call must follow its own method's parameter list.
            UsersHelper.UpdateUser(uid, username.Text,
                                        password.Text,
                                        email.Text,
                                        department.Text,
                                        displayname.Text,
                                        tel.Text,
                                        fax.Text,
                                        office.Text,
                                        title.Text,
                                        staffcode.Text,
                                        image_small.Text,
                                        sex.SelectedItem.Value,
                                        intro.Text,
                                        mobile.Text,
                                        "");

            // Reloads the parent page by assigning its own address to it, then closes every layer
            // dialog there.
            string js = "<script language=javascript>parent.location.href=parent.location.href; ;parent.layer.closeAll();</script>";
            this.Page.RegisterClientScriptBlock("close", js);
        }
        protected void add_Click(object sender, EventArgs e)
        {

            int newUid = UsersHelper.AddUser(username.Text,
                                  password.Text,                                  
                                  displayname.Text,
                                  office.Text,
                                  fax.Text,
                                  tel.Text,
                                  email.Text,
                                  department.Text,
                                  image_small.Text,
                                  sex.SelectedItem.Value,
                                  title.Text,
                                  staffcode.Text,
                                  intro.Text,
                                  mobile.Text,
                                  ""
                                  );

            
            // A non-positive result is taken as a name clash, and the dialog stays open with a
            // message.
            if (newUid > 0)
            {
                string js = "<script language=javascript>parent.location.href=parent.location.href; ;parent.layer.closeAll();</script>";
                this.Page.RegisterClientScriptBlock("close", js);
            }
            else
            {

                Helper.Result(this, "用户名存在");
            }

        }
        protected void del_Click(object sender, EventArgs e)
        {
            UsersHelper.DeleteUser(uid);
            // Redirecting without an id reopens the form in add mode.
            Response.Redirect("UserEditUser.aspx");

        }
    }
}
