/*
 * Test helper that reads and writes the site's SQLite data file directly, so tests can seed rows,
 * check what pages saved and put data back afterwards. Every call opens its own connection and
 * closes it on return, so no state is held between calls. Snapshot copies the whole file, and the
 * object it returns copies every table's rows back when disposed. The assembly attribute makes
 * tests run one at a time, since they all share this file and the site's files.
 */
using Microsoft.Data.Sqlite;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Kbase.Tests;

/// <summary>The data file of the running SQL Server stand-in, read and prepared directly.</summary>
static class Db
{
    static SqliteConnection Open()
    {
        // Pooling is off, so disposing a connection closes the file instead of keeping it open for
        // reuse.
        var c = new SqliteConnection("Data Source=" + Path.Combine(Paths.Repo, ".run/kbase.db") + ";Default Timeout=30;Pooling=False");
        c.Open();
        return c;
    }

    public static object Scalar(string sql, params (string, object)[] ps)
    {
        using var c = Open();
        using var cmd = c.CreateCommand();
        cmd.CommandText = sql;
        // Parameters come as name and value pairs, for example ("@u", "admin") for @u in the SQL.
        foreach (var (n, v) in ps) cmd.Parameters.AddWithValue(n, v);
        return cmd.ExecuteScalar();
    }

    public static int Exec(string sql, params (string, object)[] ps)
    {
        using var c = Open();
        using var cmd = c.CreateCommand();
        cmd.CommandText = sql;
        foreach (var (n, v) in ps) cmd.Parameters.AddWithValue(n, v);
        return cmd.ExecuteNonQuery();
    }

    /// <summary>Copies the data now; disposing it puts every table's rows back, for tests whose pages delete what others need.</summary>
    public static IDisposable Snapshot()
    {
        // A GUID in the name keeps two snapshots from sharing a file.
        var copy = Path.Combine(Path.GetTempPath(), "kbase-snapshot-" + Guid.NewGuid().ToString("N") + ".db");
        // vacuum into writes a complete copy of the database to the new file.
        Exec("vacuum into @p", ("@p", copy));
        return new Restore(copy);
    }

    sealed class Restore(string file) : IDisposable
    {
        public void Dispose()
        {
            RestoreFrom(file);
            File.Delete(file);
        }
    }

    static void RestoreFrom(string file)
    {
        using var c = Open();
        using var cmd = c.CreateCommand();
        cmd.CommandText = "attach database @p as b";
        cmd.Parameters.AddWithValue("@p", file);
        cmd.ExecuteNonQuery();
        cmd.CommandText = "select name from b.sqlite_master where type='table' and name not like 'sqlite_%'";
        var tables = new List<string>();
        // The reader is closed before the loop, because the same command is then reused for the
        // deletes and inserts.
        using (var r = cmd.ExecuteReader()) while (r.Read()) tables.Add(r.GetString(0));
        foreach (var t in tables)
        {
            // Rows are replaced table by table; select * relies on the copy having the same
            // columns in the same order. Tables that are not in the copy are left as they are.
            cmd.CommandText = $"delete from main.\"{t}\"; insert into main.\"{t}\" select * from b.\"{t}\"";
            cmd.ExecuteNonQuery();
        }
    }

    /// <summary>A new user with password "pw" (MD5 as the site stores it) and the given roles; returns its uid.</summary>
    public static long AddUser(string username, string email = "", params string[] roles)
    {
        // Deleting first lets a test call this again with the same name without making a
        // duplicate; roles are likewise cleared before being added.
        Exec("delete from users_users where username=@u", ("@u", username));
        Exec("insert into users_users(username,password,displayname,email,department) values(@u,'8FE4C11451281C094A6578E6DDBF5EED',@u,@e,'测试部')", ("@u", username), ("@e", email));
        long uid = (long)Scalar("select uid from users_users where username=@u", ("@u", username));
        Exec("delete from users_usersinroles where uid=@id", ("@id", uid));
        foreach (var r in roles) Exec("insert into users_usersinroles(uid,rolename) values(@id,@r)", ("@id", uid), ("@r", r));
        return uid;
    }
}
