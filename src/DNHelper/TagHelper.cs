/*
 * Normalizes free-form tag text and stores each tag as one kb_tags row linked to an id. AddTag
 * runs the text through Format and then inserts one row per tag. DeleteTag removes every row for
 * the id, so replacing an item's tags means DeleteTag followed by AddTag.
 */
using System.Collections.Generic;
using System.Data.SqlClient;

namespace DNHelper
{
    /// <summary>
    /// 页面标签，存于 kb_tags
    /// </summary>
    public class TagHelper
    {
        /// <summary>
        /// 统一分隔符为逗号，去掉空白与重复
        /// </summary>
        public static string Format(string tags)
        {
            List<string> list = new List<string>();
            // Splits on ASCII and full-width commas and semicolons, the space and the full-width
            // space: "a， b;;a" gives "a,b".
            foreach (string tag in (tags ?? "").Split(',', '，', ';', '；', ' ', '　'))
            {
                string t = tag.Trim();
                // Duplicates are exact, case-sensitive matches, and the first occurrence keeps its
                // place.
                if (t != "" && !list.Contains(t))
                {
                    list.Add(t);
                }
            }
            return string.Join(",", list.ToArray());
        }

        public static void DeleteTag(int kid)
        {
            DBHelper.Instance.ExeNonquery("delete from kb_tags where kid=@kid", new SqlParameter[] { new SqlParameter("@kid", kid) });
        }

        public static void AddTag(string tags, int kid, string types)
        {
            foreach (string tag in Format(tags).Split(','))
            {
                // An empty input formats to "", whose split is a single empty item that is skipped
                // here.
                if (tag != "")
                {
                    // Each tag is a separate insert on its own connection, with no transaction
                    // around them.
                    DBHelper.Instance.ExeNonquery("insert into kb_tags(tag,kid,types) values(@tag,@kid,@types)",
                        new SqlParameter[] { new SqlParameter("@tag", tag), new SqlParameter("@kid", kid), new SqlParameter("@types", types) });
                }
            }
        }
    }
}
