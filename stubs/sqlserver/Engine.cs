// Part of the SQL Server stand-in: runs T-SQL batches on SQLite: control flow (IF/ELSE, BEGIN/END), variables (DECLARE, SET, SELECT @v=), and each
// statement rewritten to SQLite (brackets, TOP, NOLOCK, string +, T-SQL functions, CREATE TABLE types, TRUNCATE, BACKUP).
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

record Tok(char Kind, string Text)
{
    // Kind: w word, v @variable, s string, n number, q quoted name, p punctuation
    public string U => Text.ToUpperInvariant();
    public override string ToString() => Text;
}

abstract class Node { }
class Block : Node { public List<Node> Items = new(); }
class IfNode : Node { public List<Tok> Cond; public Node Then, Else; }
class Stmt : Node { public List<Tok> Toks; public string Kind => Toks[0].U; }

public class Engine
{
    static readonly object Gate = new();
    static readonly Dictionary<string, SqliteConnection> Open = new();
    readonly SqliteConnection db;

    /// <summary>
    /// WHILE and RETURN only end the previous statement here; neither loops nor stops the batch as
    /// in SQL Server, and both are passed to SQLite as written.
    /// </summary>
    static readonly HashSet<string> Starts = new() { "SELECT", "INSERT", "UPDATE", "DELETE", "DECLARE", "SET", "IF", "BEGIN", "END", "ELSE",
        "TRUNCATE", "CREATE", "DROP", "ALTER", "USE", "BACKUP", "EXEC", "EXECUTE", "PRINT", "WHILE", "RETURN" };

    public Engine(string file)
    {
        lock (Gate)
        {
            // Every Engine on the same file shares this one connection under one lock, so batches
            // run one at a time and share last_insert_rowid, unlike separate SQL Server sessions.
            if (!Open.TryGetValue(file, out db))
            {
                db = new SqliteConnection("Data Source=" + file);
                db.Open();
                Functions.Register(db);
                // This view has only name and a type code; SQL Server's sysobjects also has id,
                // xtype, crdate and other columns, and lists system objects as well.
                Exec("create view if not exists sysobjects as select name, case type when 'table' then 'U' when 'view' then 'V' else type end as type from sqlite_master where name not like 'sqlite_%'");
                Open[file] = db;
            }
        }
    }

    void Exec(string sql) { if (Trace) Console.Error.WriteLine(sql); using var c = db.CreateCommand(); c.CommandText = sql; c.ExecuteNonQuery(); }

    public static IEnumerable<string> SplitGo(string script)
    {
        var sb = new StringBuilder();
        foreach (var line in script.Split('\n'))
        {
            if (line.Trim().Equals("GO", StringComparison.OrdinalIgnoreCase)) { if (sb.ToString().Trim() != "") yield return sb.ToString(); sb.Clear(); }
            else sb.Append(line).Append('\n');
        }
        if (sb.ToString().Trim() != "") yield return sb.ToString();
    }

    public List<Reply> Run(string sql, Dictionary<string, object> vars)
    {
        var replies = new List<Reply>();
        lock (Gate)
        {
            try
            {
                var toks = Tokenize(sql);
                int i = 0;
                var block = new Block();
                while (i < toks.Count) { var n = Parse(toks, ref i); if (n != null) block.Items.Add(n); }
                Execute(block, vars, replies);
            }
            catch (Exception e)
            {
                // Here the first error ends the whole batch; for many errors SQL Server ends only
                // the failing statement and runs the rest of the batch.
                replies.Add(new Reply { Error = e is SqliteException se ? se.Message.Replace("SQLite Error " + se.SqliteErrorCode + ": ", "") : e.Message });
            }
        }
        return replies;
    }

    // ---------- tokens ----------
    static List<Tok> Tokenize(string s)
    {
        var list = new List<Tok>();
        int i = 0;
        while (i < s.Length)
        {
            char c = s[i];
            if (char.IsWhiteSpace(c)) { i++; continue; }
            if (c == '-' && i + 1 < s.Length && s[i + 1] == '-') { while (i < s.Length && s[i] != '\n') i++; continue; }
            if (c == '/' && i + 1 < s.Length && s[i + 1] == '*') { int e = s.IndexOf("*/", i + 2); i = e < 0 ? s.Length : e + 2; continue; }
            int st = i;
            if ((c == 'N' || c == 'n') && i + 1 < s.Length && s[i + 1] == '\'') { i++; c = '\''; }
            if (c == '\'')
            {
                var sb = new StringBuilder();
                i++;
                while (i < s.Length) { if (s[i] == '\'') { if (i + 1 < s.Length && s[i + 1] == '\'') { sb.Append('\''); i += 2; continue; } i++; break; } sb.Append(s[i++]); }
                list.Add(new Tok('s', sb.ToString()));
            }
            else if (c == '[' || c == '"')
            {
                char end = c == '[' ? ']' : '"';
                int e = s.IndexOf(end, i + 1);
                if (e < 0) e = s.Length;
                list.Add(new Tok('q', s.Substring(i + 1, e - i - 1)));
                i = e + 1;
            }
            else if (c == '@' || char.IsLetter(c) || c == '_' || c == '#')
            {
                i++;
                while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '@' || s[i] == '#' || s[i] == '$')) i++;
                string w = s[st..i];
                list.Add(new Tok(w.StartsWith("@") && !w.StartsWith("@@") ? 'v' : 'w', w.StartsWith("@") && !w.StartsWith("@@") ? w.ToLowerInvariant() : w));
            }
            else if (char.IsDigit(c) || (c == '.' && i + 1 < s.Length && char.IsDigit(s[i + 1])))
            {
                while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '.')) i++;
                list.Add(new Tok('n', s[st..i]));
            }
            else
            {
                string two = i + 1 < s.Length ? s.Substring(i, 2) : "";
                if (two is "<=" or ">=" or "<>" or "!=" or "!<" or "!>" or "||") { list.Add(new Tok('p', two)); i += 2; }
                else { list.Add(new Tok('p', c.ToString())); i++; }
            }
        }
        return list;
    }

    // ---------- statements ----------
    Node Parse(List<Tok> t, ref int i)
    {
        while (i < t.Count && t[i].Text == ";") i++;
        if (i >= t.Count) return null;
        string k = t[i].U;
        if (k == "BEGIN")
        {
            i++;
            var b = new Block();
            while (i < t.Count && t[i].U != "END") { var n = Parse(t, ref i); if (n != null) b.Items.Add(n); while (i < t.Count && t[i].Text == ";") i++; }
            i++;
            return b;
        }
        if (k == "IF")
        {
            i++;
            var node = new IfNode { Cond = Take(t, ref i, "IF") };
            node.Then = Parse(t, ref i);
            int j = i;
            while (j < t.Count && t[j].Text == ";") j++;
            if (j < t.Count && t[j].U == "ELSE") { i = j + 1; node.Else = Parse(t, ref i); }
            return node;
        }
        if (k is "END" or "ELSE") throw new FormatException("Incorrect syntax near '" + t[i].Text + "'.");
        int s = i;
        i++;
        var rest = Take(t, ref i, k);
        rest.Insert(0, t[s]);
        return new Stmt { Toks = rest };
    }

    /// <summary>Tokens up to the start of the next statement.</summary>
    static List<Tok> Take(List<Tok> t, ref int i, string kind)
    {
        var list = new List<Tok>();
        int depth = 0, cases = 0;
        bool seenSet = false, seenValues = false, seenSelect = false;
        for (; i < t.Count; i++)
        {
            var x = t[i];
            string u = x.Kind == 'w' ? x.U : "";
            if (x.Text == "(" && x.Kind == 'p') depth++;
            else if (x.Text == ")" && x.Kind == 'p') depth--;
            else if (depth == 0 && x.Text == ";" && x.Kind == 'p') break;
            else if (u == "CASE") cases++;
            else if (u == "END" && cases > 0) cases--;
            else if (depth == 0 && cases == 0 && Starts.Contains(u))
            {
                string prev = list.Count > 0 ? list[^1].U : "";
                bool part = kind switch
                {
                    "UPDATE" => u == "SET" && !seenSet,
                    "INSERT" => u == "SELECT" && !seenValues && !seenSelect || u is "EXEC" or "EXECUTE" && !seenValues,
                    "CREATE" => u == "SELECT" && !seenSelect,
                    _ => false
                };
                if (u == "SELECT" && prev is "UNION" or "ALL" or "EXCEPT" or "INTERSECT") part = true;
                if (!part) break;
                if (u == "SET") seenSet = true;
                if (u == "SELECT") seenSelect = true;
            }
            if (u == "VALUES") seenValues = true;
            if (kind == "IF" && depth == 0 && u == "BEGIN") break;
            list.Add(x);
        }
        return list;
    }

    void Execute(Node n, Dictionary<string, object> vars, List<Reply> replies)
    {
        switch (n)
        {
            case Block b: foreach (var x in b.Items) Execute(x, vars, replies); break;
            case IfNode f:
                if (Convert.ToInt64(Scalar("select case when " + Translate(f.Cond, vars, out var p) + " then 1 else 0 end", p)) == 1) Execute(f.Then, vars, replies);
                else if (f.Else != null) Execute(f.Else, vars, replies);
                break;
            case Stmt s: Statement(s, vars, replies); break;
        }
    }

    void Statement(Stmt s, Dictionary<string, object> vars, List<Reply> replies)
    {
        var t = s.Toks;
        switch (s.Kind)
        {
            case "DECLARE":
                foreach (var part in SplitTop(t.Skip(1).ToList(), ","))
                {
                    int eq = part.FindIndex(x => x.Text == "=");
                    // The declared type is ignored, so the value keeps the type the expression
                    // gives, where SQL Server converts it to the declared type; DECLARE @t TABLE
                    // makes only a null scalar.
                    vars[part[0].Text] = eq < 0 ? null : Eval(part.Skip(eq + 1).ToList(), vars);
                }
                return;
            case "SET":
                // SET options such as NOCOUNT are skipped, so row counts are still returned after
                // SET NOCOUNT ON, unlike SQL Server.
                if (t.Count > 2 && t[1].Kind == 'v')
                {
                    vars[t[1].Text] = Eval(t.Skip(3).ToList(), vars);
                }
                return;
            // USE switches no database and PRINT sends no message to the client, though SQL Server
            // does both.
            case "USE": case "PRINT": return;
            case "TRUNCATE":
            {
                string table = t[^1].Text;
                Exec("delete from \"" + table.Replace("\"", "\"\"") + "\"");
                Exec("delete from sqlite_sequence where name='" + table.Replace("'", "''") + "'");
                replies.Add(new Reply());
                return;
            }
            case "BACKUP":
            {
                var path = t.First(x => x.Kind == 's').Text;
                // The file is replaced by a SQLite copy of the database; SQL Server writes its own
                // backup format and by default appends to an existing media file.
                if (File.Exists(path)) File.Delete(path);
                using var c = Command("vacuum into @path", new() { ["@path"] = path });
                c.ExecuteNonQuery();
                replies.Add(new Reply());
                return;
            }
            case "EXEC": case "EXECUTE":
                if (t.Count > 2 && t[1].Text == "(")
                {
                    // dynamic SQL runs as a batch of its own
                    var inner = Tokenize(Convert.ToString(Eval(t.Skip(1).ToList(), vars)));
                    var block = new Block();
                    for (int i = 0; i < inner.Count;) { var n = Parse(inner, ref i); if (n != null) block.Items.Add(n); }
                    Execute(block, new Dictionary<string, object>(), replies);
                    return;
                }
                // Every named procedure fails here, system ones such as sp_executesql included,
                // though SQL Server runs them.
                throw new InvalidOperationException("Could not find stored procedure '" + (t.Count > 1 ? t[1].Text : "") + "'.");
            case "CREATE":
                if (t.Count > 1 && t[1].U == "TABLE") { Exec(CreateTable(t)); replies.Add(new Reply()); return; }
                break;
            case "SELECT":
                int first = t.Count > 2 && t[1].U == "TOP" ? 3 : 1;
                if (t.Count > first + 1 && t[first].Kind == 'v' && t[first + 1].Text == "=") { AssignSelect(t, first, vars); return; }
                replies.Add(new Reply { Set = Query(Translate(t, vars, out var qp), qp) });
                return;
        }
        using var cmd = Command(Translate(t, vars, out var ps), ps);
        int count = cmd.ExecuteNonQuery();
        byte code = s.Kind switch { "INSERT" => 0xC3, "UPDATE" => 0xC5, "DELETE" => 0xC4, _ => 0 };
        replies.Add(new Reply { Count = code == 0 ? -1 : count, Cmd = code });
    }

    static List<List<Tok>> SplitTop(List<Tok> t, string sep)
    {
        var parts = new List<List<Tok>> { new() };
        int depth = 0;
        foreach (var x in t)
        {
            if (x.Text == "(") depth++;
            if (x.Text == ")") depth--;
            if (depth == 0 && x.Text == sep && x.Kind == 'p') parts.Add(new());
            else parts[^1].Add(x);
        }
        return parts;
    }

    object Eval(List<Tok> expr, Dictionary<string, object> vars) => Scalar("select " + Translate(expr, vars, out var p), p);

    SqliteCommand Command(string sql, Dictionary<string, object> ps)
    {
        var c = db.CreateCommand();
        c.CommandText = sql;
        foreach (var kv in ps) c.Parameters.AddWithValue(kv.Key, kv.Value);
        return c;
    }

    object Scalar(string sql, Dictionary<string, object> ps)
    {
        using var c = Command(sql, ps);
        var v = c.ExecuteScalar();
        return v is DBNull ? null : v;
    }

    /// <summary>SELECT @a = x, @b = y FROM ...: every row assigns, the last one stays.</summary>
    void AssignSelect(List<Tok> t, int first, Dictionary<string, object> vars)
    {
        int from = t.Count;
        int depth = 0;
        for (int k = first; k < t.Count; k++)
        {
            if (t[k].Text == "(") depth++;
            if (t[k].Text == ")") depth--;
            if (depth == 0 && t[k].U is "FROM" or "WHERE" or "ORDER" or "GROUP") { from = k; break; }
        }
        var names = new List<string>();
        var sel = t.Take(first).ToList();
        foreach (var item in SplitTop(t.Skip(first).Take(from - first).ToList(), ","))
        {
            names.Add(item[0].Text);
            if (sel.Count > first) sel.Add(new Tok('p', ","));
            sel.AddRange(item.Skip(2));
        }
        sel.AddRange(t.Skip(from));
        var r = Query(Translate(sel, vars, out var ps), ps);
        if (r.Rows.Count > 0)
            for (int k = 0; k < names.Count; k++) vars[names[k]] = r.Rows[^1][k] is DateTime d ? d.ToString("yyyy-MM-dd HH:mm:ss.fff") : r.Rows[^1][k];
    }

    Result Query(string sql, Dictionary<string, object> ps)
    {
        using var c = Command(sql, ps);
        using var rd = c.ExecuteReader();
        var r = new Result();
        var decl = new string[rd.FieldCount];
        for (int k = 0; k < rd.FieldCount; k++)
        {
            // the name as the select list writes it
            string name = rd.GetName(k);
            int from = sql.IndexOf(" from ", StringComparison.OrdinalIgnoreCase);
            var m = Regex.Match(from < 0 ? sql : sql[..from], @"(?<![\w@])" + Regex.Escape(name) + @"(?!\w)", RegexOptions.IgnoreCase);
            r.Names.Add(m.Success ? m.Value : name);
            try { decl[k] = rd.GetDataTypeName(k).ToLowerInvariant(); } catch { decl[k] = null; }
        }
        while (rd.Read())
        {
            var row = new object[rd.FieldCount];
            for (int k = 0; k < row.Length; k++) row[k] = rd.IsDBNull(k) ? null : rd.GetValue(k);
            r.Rows.Add(row);
        }
        for (int k = 0; k < decl.Length; k++)
        {
            string d = decl[k] ?? "", type;
            // bit is reported as int, and decimal, numeric and money as float, where SQL Server
            // returns each under its own type with exact decimal values.
            if (d.Contains("bigint")) type = "bigint";
            else if (d.Contains("int") || d == "bit") type = "int";
            else if (d.Contains("float") || d.Contains("real") || d.Contains("decimal") || d.Contains("numeric") || d.Contains("money")) type = "float";
            else if (d.Contains("date")) type = "datetime";
            else if (d.Contains("char") || d.Contains("text")) type = "string";
            else
            {
                var vals = r.Rows.Select(x => x[k]).Where(v => v != null).ToList();
                type = vals.Count == 0 ? "string" : vals.All(v => v is long) ? (vals.All(v => (long)v is >= int.MinValue and <= int.MaxValue) ? "int" : "bigint")
                    : vals.All(v => v is long or double) ? "float" : vals.All(v => v is byte[]) ? "binary" : "string";
            }
            r.Types.Add(type);
            if (type == "datetime")
                foreach (var row in r.Rows)
                    row[k] = row[k] is string sv && DateTime.TryParse(sv, CultureInfo.InvariantCulture, DateTimeStyles.None, out var dt) ? dt : null;
        }
        return r;
    }

    // ---------- T-SQL to SQLite ----------
    static readonly Dictionary<string, string> Renames = new(StringComparer.OrdinalIgnoreCase)
    {
        ["isnull"] = "ifnull", ["substring"] = "substr", ["scope_identity"] = "last_insert_rowid", ["datediff"] = "tsql_datediff",
    };

    static readonly bool Trace = Environment.GetEnvironmentVariable("SQL_TRACE") == "1";

    static string Translate(List<Tok> t, Dictionary<string, object> vars, out Dictionary<string, object> ps)
    {
        var sql = TranslateTokens(t, vars, out ps);
        if (Trace) Console.Error.WriteLine(sql);
        return sql;
    }

    /// <summary>ORDER BY name means the select list's column of that name, as T-SQL reads it (t.name in the list).</summary>
    static List<Tok> OrderByOutputNames(List<Tok> t)
    {
        if (t.Count == 0 || t[0].U != "SELECT") return t;
        var qualified = new Dictionary<string, (Tok, Tok)>(StringComparer.OrdinalIgnoreCase);
        int depth = 0, order = -1;
        for (int i = 1; i < t.Count; i++)
        {
            if (t[i].Text == "(") depth++;
            if (t[i].Text == ")") depth--;
            if (depth != 0) continue;
            if (order < 0 && i + 2 < t.Count && t[i + 1].Text == "." && t[i + 2].Kind is 'w' or 'q' && (t[i - 1].Text == "," || t[i - 1].U is "SELECT" or "DISTINCT")
                && (i + 3 >= t.Count || t[i + 3].Text == "," || t[i + 3].U == "FROM"))
                qualified.TryAdd(t[i + 2].Text, (t[i], t[i + 2]));
            if (t[i].U == "ORDER" && i + 1 < t.Count && t[i + 1].U == "BY") order = i + 2;
        }
        if (order < 0 || qualified.Count == 0) return t;
        var o = t.Take(order).ToList();
        for (int i = order; i < t.Count; i++)
        {
            if (t[i].Kind is 'w' or 'q' && qualified.TryGetValue(t[i].Text, out var q) && t[i - 1].Text != "." && (i + 1 >= t.Count || t[i + 1].Text is not ("." or "(")))
                o.AddRange(new[] { q.Item1, new Tok('p', "."), q.Item2 });
            else o.Add(t[i]);
        }
        return o;
    }

    static string TranslateTokens(List<Tok> t, Dictionary<string, object> vars, out Dictionary<string, object> ps)
    {
        t = OrderByOutputNames(t);
        ps = new Dictionary<string, object>();
        var o = new List<string>();
        var limits = new List<(int depth, string n)>();
        int depth = 0;
        for (int i = 0; i < t.Count; i++)
        {
            var x = t[i];
            string u = x.U;
            string next = i + 1 < t.Count ? t[i + 1].Text : "";
            if (x.Kind == 'v')
            {
                if (!vars.ContainsKey(x.Text)) throw new InvalidOperationException("Must declare the scalar variable \"" + x.Text + "\".");
                ps[x.Text] = vars[x.Text] is DateTime d ? d.ToString("yyyy-MM-dd HH:mm:ss.fff") : vars[x.Text] is bool bo ? (bo ? 1 : 0) : vars[x.Text] ?? DBNull.Value;
                o.Add(x.Text);
            }
            else if (x.Kind == 's') o.Add("'" + x.Text.Replace("'", "''") + "'");
            else if (x.Kind == 'q') o.Add("\"" + x.Text.Replace("\"", "\"\"") + "\"");
            else if (x.Kind == 'p')
            {
                if (x.Text == "(") depth++;
                if (x.Text == ")")
                {
                    while (limits.Count > 0 && limits[^1].depth == depth) { o.Add("limit " + limits[^1].n); limits.RemoveAt(limits.Count - 1); }
                    depth--;
                }
                o.Add(x.Text == "||" ? "||" : x.Text);
            }
            else if (u == "WITH" && next == "(" && i + 2 < t.Count && t[i + 2].U == "NOLOCK") i += 3;
            else if (u == "TOP" && i + 1 < t.Count) limits.Add((depth, t[++i].Text));
            else if (u == "GETDATE" && next == "(") { o.Add("datetime('now','localtime')"); i += 2; }
            else if (u == "DATEDIFF" && next == "(") { o.Add(Renames[u]); o.Add("("); o.Add("'" + t[i + 2].Text + "'"); i += 2; depth++; }
            else if (Renames.TryGetValue(x.Text, out var r) && next == "(") o.Add(r);
            else o.Add(x.Text);
        }
        while (limits.Count > 0) { o.Add("limit " + limits[^1].n); limits.RemoveAt(limits.Count - 1); }
        return string.Join(" ", Plus(o));
    }

    static readonly HashSet<string> Bounds = new(StringComparer.OrdinalIgnoreCase) { ",", ";", "=", "<", ">", "<=", ">=", "<>", "!=", "!<", "!>",
        "AND", "OR", "NOT", "LIKE", "BETWEEN", "IN", "IS", "THEN", "ELSE", "WHEN", "END", "AS", "FROM", "WHERE", "SELECT", "SET", "VALUES",
        "ON", "ORDER", "GROUP", "BY", "HAVING", "ASC", "DESC", "ESCAPE", "CASE", "UNION", "ALL", "INTO", "JOIN", "INNER", "OUTER", "LIMIT",
        "DISTINCT", "UPDATE", "INSERT", "DELETE", "EXISTS", "COLLATE" };

    /// <summary>Turns binary + into tsql_add(a, b), which adds numbers and joins strings as T-SQL does.</summary>
    static List<string> Plus(List<string> p)
    {
        int i = 0;
        return PlusSeq(p, ref i);
    }

    static List<string> PlusSeq(List<string> p, ref int i)
    {
        var o = new List<string>();
        var terms = new List<(string op, List<string> t)> { ("", new()) };
        void Flush()
        {
            if (terms.Any(x => x.op == "+"))
            {
                string acc = string.Join(" ", terms[0].t);
                foreach (var (op, tt) in terms.Skip(1)) acc = op == "+" ? "tsql_add(" + acc + ", " + string.Join(" ", tt) + ")" : acc + " - " + string.Join(" ", tt);
                o.Add(acc);
            }
            else
                for (int k = 0; k < terms.Count; k++) { if (k > 0) o.Add("-"); o.AddRange(terms[k].t); }
            terms = new() { ("", new()) };
        }
        for (; i < p.Count; i++)
        {
            string x = p[i];
            if (x == "(")
            {
                i++;
                var inner = PlusSeq(p, ref i);
                terms[^1].t.Add("(" + string.Join(" ", inner) + ")");
            }
            else if (x == ")") break;
            else if ((x == "+" || x == "-") && terms[^1].t.Count > 0) terms.Add((x, new()));
            else if (Bounds.Contains(x)) { Flush(); o.Add(x); }
            else terms[^1].t.Add(x);
        }
        Flush();
        return o;
    }

    /// <summary>CREATE TABLE with T-SQL types, identity and defaults, as SQLite DDL.</summary>
    static string CreateTable(List<Tok> t)
    {
        // A #-named table becomes an ordinary table in the file, kept and visible to every Engine;
        // a SQL Server temp table is private and dropped when its session ends.
        string name = t[2].Text;
        int open = t.FindIndex(x => x.Text == "(");
        var cols = SplitTop(t.Skip(open + 1).Take(t.Count - open - 2).ToList(), ",");
        var o = new List<string>();
        foreach (var c in cols)
        {
            // Table-level CONSTRAINT, PRIMARY KEY and UNIQUE entries are dropped, so keys and
            // uniqueness that SQL Server would enforce are not checked.
            if (c.Count == 0 || c[0].U is "CONSTRAINT" or "PRIMARY" or "UNIQUE") continue;
            var sb = new StringBuilder("\"" + c[0].Text + "\" ");
            string type = c[1].Text.ToLowerInvariant();
            int k = 2;
            if (k < c.Count && c[k].Text == "(") { var size = new StringBuilder(); while (c[k].Text != ")") size.Append(c[k++].Text); k++; if (!size.ToString().Contains("max", StringComparison.OrdinalIgnoreCase)) type += size + ")"; }
            bool identity = c.Any(x => x.U == "IDENTITY");
            // Seed and increment are ignored: numbering starts at 1 and steps by 1, where
            // IDENTITY(100, 10) in SQL Server starts at 100.
            if (identity) { o.Add(sb + "integer primary key autoincrement"); continue; }
            sb.Append(type);
            if (type.Contains("char") || type.Contains("text")) sb.Append(" collate nocase");
            // Only DEFAULT, NOT NULL and PRIMARY KEY are kept; column-level CHECK, UNIQUE and
            // REFERENCES are dropped without error, though SQL Server enforces them.
            for (; k < c.Count; k++)
            {
                string u = c[k].U;
                if (u == "DEFAULT")
                {
                    var def = new List<Tok>();
                    k++;
                    int depth = 0;
                    for (; k < c.Count; k++)
                    {
                        if (c[k].Text == "(") depth++;
                        if (c[k].Text == ")") depth--;
                        def.Add(c[k]);
                        if (depth == 0 && !(k + 1 < c.Count && c[k + 1].Text == "(")) break;
                    }
                    sb.Append(" default (" + Translate(def, new(), out _) + ")");
                }
                else if (u == "NOT" && k + 1 < c.Count && c[k + 1].U == "NULL") { sb.Append(" not null"); k++; }
                else if (u == "PRIMARY") { sb.Append(" primary key"); k++; }
            }
            o.Add(sb.ToString());
        }
        return "create table \"" + name + "\" (" + string.Join(", ", o) + ")";
    }
}
