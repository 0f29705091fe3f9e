/*
 * Page_Load is empty, so this page adds no behavior in code and its output comes from the page
 * itself.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using Newtonsoft.Json;

namespace Kbase.kbase
{
    public class sheetFrame : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {


        }

    }
}
