// Part of the SQL Server stand-in: the T-SQL functions and the + operator, registered on the SQLite connection.
using System.Globalization;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

static class Functions
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    static object N(object v) => v is DBNull ? null : v;

    static bool IsNum(object v) => v is long or double or int or float or decimal;

    static double Num(object v) => v is string s ? double.Parse(s.Trim(), Inv) : Convert.ToDouble(v, Inv);

    /// <summary>string + string joins; otherwise both sides are numbers.</summary>
    public static object Add(object a, object b)
    {
        a = N(a); b = N(b);
        if (a == null || b == null) return null;
        if (!IsNum(a) && !IsNum(b)) return Str(a) + Str(b);
        if (a is long x && b is long y) return x + y;
        if (a is string sa && !double.TryParse(sa, NumberStyles.Float, Inv, out _)) throw new FormatException("Conversion failed when converting the varchar value '" + sa + "' to data type int.");
        if (b is string sb && !double.TryParse(sb, NumberStyles.Float, Inv, out _)) throw new FormatException("Conversion failed when converting the varchar value '" + sb + "' to data type int.");
        // '1.5' + 1 gives 2.5 here, while SQL Server converts '1.5' to int and fails.
        double r = Num(a) + Num(b);
        return (a is long || a is string) && (b is long || b is string) && r == Math.Floor(r) ? (long)r : r;
    }

    static string Str(object v) => v is double d ? d.ToString(Inv) : v is byte[] b ? Convert.ToBase64String(b) : Convert.ToString(v, Inv);

    static DateTime Date(object v) => v is string s ? DateTime.Parse(s, Inv) : new DateTime(1900, 1, 1).AddDays(Num(v));

    /// <summary>DATEDIFF in days (d) or hours (hh): boundaries crossed, as T-SQL counts them.</summary>
    public static object DateDiff(string unit, object a, object b)
    {
        if (N(a) == null || N(b) == null) return null;
        DateTime x = Date(a), y = Date(b);
        // Only d and hh are handled; SQL Server also takes other dateparts such as year, month and
        // minute, and long names like day, which throw here.
        return unit.ToLowerInvariant() switch
        {
            "d" => (long)(y.Date - x.Date).TotalDays,
            "hh" => (long)Math.Floor((Trunc(y, TimeSpan.TicksPerHour) - Trunc(x, TimeSpan.TicksPerHour)).TotalHours),
            _ => throw new FormatException("'" + unit + "' is not a recognized datediff option.")
        };
    }

    static DateTime Trunc(DateTime d, long ticks) => new(d.Ticks - d.Ticks % ticks);

    public static void Register(SqliteConnection db)
    {
        db.CreateFunction("tsql_add", (object a, object b) => Add(a, b));
        db.CreateFunction("tsql_datediff", (string u, object a, object b) => DateDiff(u, a, b));
    }
}
