/*
 * Runs SQL Server commands through the shared Instance, opening a new connection per call from the
 * string in Helper.GetCon. Every method builds its command with CreateCommand. All methods except
 * ExeDataReader close the connection before returning; the reader keeps it open until the reader
 * itself is closed.
 */
using System.Data;
using System.Data.SqlClient;

namespace DNHelper
{
    /// <summary>
    /// 数据库访问，连接串取自 web.config
    /// </summary>
    public class DBHelper
    {
        public static readonly DBHelper Instance = new DBHelper();

        /// <summary>
        /// Null parameters give a command without parameters.
        /// </summary>
        private SqlCommand CreateCommand(SqlConnection conn, string sql, SqlParameter[] parameters, CommandType type)
        {
            SqlCommand cmd = new SqlCommand(sql, conn);
            cmd.CommandType = type;
            if (parameters != null)
            {
                cmd.Parameters.AddRange(parameters);
            }
            return cmd;
        }

        public DataSet ExeDataSet(string sql)
        {
            return ExeDataSet(sql, null);
        }

        public DataSet ExeDataSet(string sql, SqlParameter[] parameters)
        {
            using (SqlConnection conn = new SqlConnection(Helper.GetCon()))
            {
                SqlCommand cmd = CreateCommand(conn, sql, parameters, CommandType.Text);
                DataSet ds = new DataSet();
                // Fill opens and closes the connection itself, which is why Open is not called
                // here; each result set becomes one table, the first being Tables[0].
                new SqlDataAdapter(cmd).Fill(ds);
                // Clearing detaches the SqlParameter objects from this command, so the same array
                // can be passed to another command; a parameter can belong to only one collection
                // at a time.
                cmd.Parameters.Clear();
                return ds;
            }
        }

        public int ExeNonquery(string sql)
        {
            return ExeNonquery(sql, null, CommandType.Text);
        }

        public int ExeNonquery(string sql, SqlParameter[] parameters)
        {
            return ExeNonquery(sql, parameters, CommandType.Text);
        }

        public int ExeNonquery(string sql, SqlParameter[] parameters, CommandType type)
        {
            using (SqlConnection conn = new SqlConnection(Helper.GetCon()))
            {
                conn.Open();
                SqlCommand cmd = CreateCommand(conn, sql, parameters, type);
                // Returns the number of rows affected, or -1 for statements that report none.
                int result = cmd.ExecuteNonQuery();
                cmd.Parameters.Clear();
                return result;
            }
        }

        public object ExeScalar(string sql)
        {
            return ExeScalar(sql, null);
        }

        public object ExeScalar(string sql, SqlParameter[] parameters)
        {
            using (SqlConnection conn = new SqlConnection(Helper.GetCon()))
            {
                conn.Open();
                SqlCommand cmd = CreateCommand(conn, sql, parameters, CommandType.Text);
                // Returns the first column of the first row, null when there are no rows and
                // DBNull when that value is NULL.
                object result = cmd.ExecuteScalar();
                cmd.Parameters.Clear();
                return result;
            }
        }

        /// <summary>
        /// 读取器关闭时一并关闭连接
        /// </summary>
        public SqlDataReader ExeDataReader(string sql)
        {
            return ExeDataReader(sql, null);
        }

        public SqlDataReader ExeDataReader(string sql, SqlParameter[] parameters)
        {
            SqlConnection conn = new SqlConnection(Helper.GetCon());
            conn.Open();
            SqlCommand cmd = CreateCommand(conn, sql, parameters, CommandType.Text);
            // The caller must close or dispose the reader, and doing so also closes the
            // connection.
            return cmd.ExecuteReader(CommandBehavior.CloseConnection);
        }
    }
}
