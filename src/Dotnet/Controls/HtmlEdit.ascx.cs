/*
 * A user control that wraps one TextBox named content and exposes its size, text and text mode;
 * every property reads or writes that box directly and keeps no state of its own. Sizes are passed
 * in and out as plain numbers and converted to and from pixel Unit values.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using System.Data.SqlClient;

namespace Dotnet.Controls
{
    public class HtmlEdit : System.Web.UI.UserControl
    {
        protected TextBox content;

        private void Page_Load(object sender, System.EventArgs e)
        {

        }

        public void SetControl(System.Web.UI.Control ctrl)
        {
        }

        public void GetControl(System.Web.UI.WebControls.Wizard ctrl)
        {
        }

        #region 属性

        /// <summary>
        /// 编辑器宽
        /// </summary>
        public double Width
        {
            get
            {
                // Returns only the numeric part of the Unit, so a width set elsewhere in percent
                // comes back as that bare number, and an unset width reads as 0.
                return this.content.Width.Value;
            }
            set
            {
                // Always stores the number as pixels; for example, 600 gives the box a 600px
                // width.
                System.Web.UI.WebControls.Unit w = new System.Web.UI.WebControls.Unit(value, UnitType.Pixel);
                this.content.Width = w;
            }
        }

        /// <summary>
        /// 编辑器高
        /// </summary>
        public double Height
        {
            get
            {
                // As with Width, the unit type is dropped, and an unset height reads as 0.
                return this.content.Height.Value;
            }
            set
            {
                System.Web.UI.WebControls.Unit h = new System.Web.UI.WebControls.Unit(value, System.Web.UI.WebControls.UnitType.Pixel);
                this.content.Height = h;
            }
        }
        #endregion
        public string Text
        {
            get { return this.content.Text; }
            set { this.content.Text = value; }
        }
        public string HtmlModule
        {
            set
            {
                // Assigning any value switches the box to multi-line mode; the assigned value
                // itself is not kept.
                this.content.TextMode = System.Web.UI.WebControls.TextBoxMode.MultiLine;
            }
        }
    }
}
