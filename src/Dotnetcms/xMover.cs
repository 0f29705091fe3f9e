/*
 * A web control that shows two multi-select lists with move buttons between them. Data binding
 * fills the left and right item collections, and view state keeps them across postbacks as flat
 * value/text arrays. In the browser, the emitted script rewrites a hidden field after each move.
 * On postback, LoadPostData rebuilds the right list from that field. The hidden field's name is
 * UniqueID, so OnPreRender's RegisterRequiresPostBack is what makes the page pass it to
 * LoadPostData.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Dotnetcms.Controls
{
    /// <summary>
    /// 双列表选择控件：左侧为可选项，右侧为已选项；浏览器中移动的项在回发时由隐藏字段带回
    /// </summary>
    public class xMover : WebControl, IPostBackDataHandler
    {
        public object LeftListDataSource;
        public object RightListDataSource;
        /// <summary>
        /// An empty field name makes Fill use each element's ToString as the value, and the value
        /// as the text.
        /// </summary>
        public string LeftListDataValueField = "";
        public string LeftListDataTextField = "";
        public ListItemCollection LeftItems = new ListItemCollection();
        public ListItemCollection RightItems = new ListItemCollection();

        /// <summary>
        /// A null source returns before Clear, so the items already loaded are kept. A DataSet is
        /// replaced by the default view of its first table, and elements whose value is "" are
        /// skipped.
        /// </summary>
        private static void Fill(ListItemCollection items, object source, string valueField, string textField)
        {
            if (source == null)
            {
                return;
            }
            items.Clear();
            if (source is System.Data.DataSet)
            {
                source = ((System.Data.DataSet)source).Tables[0].DefaultView;
            }
            foreach (object o in (IEnumerable)source)
            {
                string value = valueField != "" ? DataBinder.GetPropertyValue(o, valueField, null) : o.ToString();
                string text = textField != "" ? DataBinder.GetPropertyValue(o, textField, null) : value;
                if (value != "")
                {
                    items.Add(new ListItem(text, value));
                }
            }
        }

        protected override void OnDataBinding(System.EventArgs e)
        {
            base.OnDataBinding(e);
            Fill(LeftItems, LeftListDataSource, LeftListDataValueField, LeftListDataTextField);
            // The right source is bound with no field names, so each element's ToString is both
            // value and text.
            Fill(RightItems, RightListDataSource, "", "");
        }

        private static string[] Save(ListItemCollection items)
        {
            // Stores pairs side by side: two items give [v0, t0, v1, t1].
            string[] arr = new string[items.Count * 2];
            for (int i = 0; i < items.Count; i++)
            {
                arr[i * 2] = items[i].Value;
                arr[i * 2 + 1] = items[i].Text;
            }
            return arr;
        }

        private static void Load(ListItemCollection items, string[] arr)
        {
            items.Clear();
            // Reads the same pairs back; the i + 1 < Length test drops a trailing unpaired entry.
            for (int i = 0; i + 1 < arr.Length; i += 2)
            {
                items.Add(new ListItem(arr[i + 1], arr[i]));
            }
        }

        protected override object SaveViewState()
        {
            return new object[] { base.SaveViewState(), Save(LeftItems), Save(RightItems) };
        }

        protected override void LoadViewState(object savedState)
        {
            // The three slots must keep the order that SaveViewState writes.
            object[] state = (object[])savedState;
            base.LoadViewState(state[0]);
            Load(LeftItems, (string[])state[1]);
            Load(RightItems, (string[])state[2]);
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            // A null value means the field was not posted, so the right list stays as view state
            // restored it.
            string value = postCollection[postDataKey];
            if (value == null)
            {
                return false;
            }
            RightItems.Clear();
            // Each line is "value\ttext"; a line without a tab uses its value as the text. Only
            // the right list is read back from the browser.
            foreach (string line in value.Split('\n'))
            {
                if (line != "")
                {
                    string[] pair = line.Split('\t');
                    RightItems.Add(new ListItem(pair.Length > 1 ? pair[1] : pair[0], pair[0]));
                }
            }
            // Returning false means the page never calls RaisePostDataChangedEvent.
            return false;
        }

        public void RaisePostDataChangedEvent()
        {
        }

        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);
            // Without this registration the page would not call LoadPostData for this control.
            Page.RegisterRequiresPostBack(this);
            // xMoverSync strips the _left/_right suffix to find the hidden field. AddListItem
            // ignores a value already in the target list, and xMoverMove walks backwards so
            // removing an option does not shift ones it has yet to visit.
            Page.ClientScript.RegisterClientScriptBlock(typeof(xMover), "xMover", @"<script>
function xMoverSync(list) { var id = list.id.replace(/_(right|left)lstbox$/, ''); var r = document.getElementById(id + '_rightlstbox'); var v = '';
  for (var i = 0; i < r.options.length; i++) { v += r.options[i].value + '\t' + r.options[i].text + '\n'; } document.getElementById(id + '_value').value = v; }
function AddListItem(list, value, text) { for (var i = 0; i < list.options.length; i++) { if (list.options[i].value == value) { return; } }
  list.options[list.options.length] = new Option(text, value); xMoverSync(list); }
function xMoverMove(from, to) { for (var i = from.options.length - 1; i >= 0; i--) { var o = from.options[i]; if (o.selected) { AddListItem(to, o.value, o.text); from.remove(i); } } xMoverSync(from); }
</script>", false);
        }

        private void RenderList(HtmlTextWriter writer, string side, ListItemCollection items)
        {
            // The "_leftlstbox" and "_rightlstbox" ids must match the suffixes that the script's
            // regex strips.
            writer.Write("<select multiple=\"multiple\" size=\"12\" style=\"width:180px\" id=\"" + ClientID + "_" + side + "lstbox\">");
            foreach (ListItem item in items)
            {
                writer.Write("<option value=\"" + HttpUtility.HtmlAttributeEncode(item.Value) + "\">" + HttpUtility.HtmlEncode(item.Text) + "</option>");
            }
            writer.Write("</select>");
        }

        protected override void Render(HtmlTextWriter writer)
        {
            string l = "document.getElementById('" + ClientID + "_leftlstbox')";
            string r = "document.getElementById('" + ClientID + "_rightlstbox')";
            writer.Write("<table id=\"" + ClientID + "\"><tr><td>");
            RenderList(writer, "left", LeftItems);
            writer.Write("</td><td><input type=\"button\" value=\"&gt;&gt;\" onclick=\"xMoverMove(" + l + "," + r + ")\" /><br /><input type=\"button\" value=\"&lt;&lt;\" onclick=\"xMoverMove(" + r + "," + l + ")\" /></td><td>");
            RenderList(writer, "right", RightItems);
            // Builds the hidden value in the same format as the script, so a postback with no
            // moves rebuilds the same right list.
            string v = "";
            foreach (ListItem item in RightItems)
            {
                v += item.Value + "\t" + item.Text + "\n";
            }
            writer.Write("<input type=\"hidden\" name=\"" + UniqueID + "\" id=\"" + ClientID + "_value\" value=\"" + HttpUtility.HtmlAttributeEncode(v) + "\" /></td></tr></table>");
        }
    }
}
