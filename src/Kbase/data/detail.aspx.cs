/*
 * Writes one knowledge-base article, chosen by the kid query value, as JSON and raises its click
 * counter in the same batch. The select runs before the update, so the count sent back is the
 * value before this view. If no row matches, an empty KbDetail with all fields blank is still
 * written.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using Newtonsoft.Json;

namespace Kbase.data
{
    public class detail : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

            // int.Parse throws if kid is missing or not numeric; zero or a negative id ends the
            // request with an empty response.
            int kid = int.Parse(Request["kid"]);
            if (kid <= 0)
                return;



            // Only the select returns rows, so Tables[0] holds the article, and the increment runs
            // after those rows are read.
            string sql = "   select * from kb_news WITH (NOLOCK)  where id="+kid + " ; update kb_news set click=click+1 where id=" + kid;

            DataSet ds = DBHelper.Instance.ExeDataSet(sql);
            KbDetail kDetail = new KbDetail();


            if (ds.Tables[0].Rows.Count > 0)
            {
                string click = ds.Tables[0].Rows[0]["click"].ToString();

                // A NULL click column converts to an empty string and is then reported as 1.
                if (click == "")
                    click = "1";


                kDetail.title = ds.Tables[0].Rows[0]["title"].ToString();
                // Sheet-type articles send no body text; the client gets only the type to act on.
                if (ds.Tables[0].Rows[0]["types"].ToString() == "sheet")
                {
                    kDetail.contents = "";
                }
                else
                {
                    kDetail.contents = ds.Tables[0].Rows[0]["contents"].ToString();
                }



                // Parses adddate through its string form and reformats it as year年month月day日
                // hour:minute, with two-digit month, day and time parts.
                kDetail.dt = DateTime.Parse(ds.Tables[0].Rows[0]["adddate"].ToString()).ToString("yyyy年MM月dd日 HH:mm");
                kDetail.click = click;
                kDetail.types = ds.Tables[0].Rows[0]["types"].ToString();

            }


            string jarr = Newtonsoft.Json.JsonConvert.SerializeObject(kDetail);
            Response.Write(jarr);


        }

        
    }


    /// <summary>
    /// Json.NET serializes these public fields under their own names; all start as empty strings,
    /// so a missing article serializes with blank values.
    /// </summary>
    public class KbDetail
    {
        public string title = "";
        public string contents = "";
        public string dt = "";
        public string click = "";


        public string types = "";


    }
}
