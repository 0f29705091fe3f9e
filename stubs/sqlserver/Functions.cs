// T-SQL functions and the + operator, registered on the SQLite connection.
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
        double r = Num(a) + Num(b);
        return (a is long || a is string) && (b is long || b is string) && r == Math.Floor(r) ? (long)r : r;
    }

    static string Str(object v) => v is double d ? d.ToString(Inv) : v is byte[] b ? Convert.ToBase64String(b) : Convert.ToString(v, Inv);

    static DateTime Date(object v) => v is string s ? DateTime.Parse(s, Inv) : new DateTime(1900, 1, 1).AddDays(Num(v));

    static string Unit(string u) => u.ToLowerInvariant() switch
    {
        "yy" or "yyyy" or "year" => "y", "m" or "mm" or "month" => "m", "d" or "dd" or "day" or "dy" or "y" or "dayofyear" => "d",
        "hh" or "hour" => "h", "mi" or "n" or "minute" => "n", "ss" or "s" or "second" => "s", "wk" or "ww" or "week" => "w", "ms" or "millisecond" => "ms",
        "dw" or "weekday" => "dw", "q" or "qq" or "quarter" => "q", _ => throw new FormatException("'" + u + "' is not a recognized datediff option.")
    };

    public static object DateDiff(string unit, object a, object b)
    {
        if (N(a) == null || N(b) == null) return null;
        DateTime x = Date(a), y = Date(b);
        return Unit(unit) switch
        {
            "y" => (long)(y.Year - x.Year),
            "q" => (long)((y.Year - x.Year) * 4 + (y.Month - 1) / 3 - (x.Month - 1) / 3),
            "m" => (long)((y.Year - x.Year) * 12 + y.Month - x.Month),
            "d" => (long)(y.Date - x.Date).TotalDays,
            "w" => (long)Math.Floor((y.Date.AddDays(-(int)y.DayOfWeek) - x.Date.AddDays(-(int)x.DayOfWeek)).TotalDays / 7),
            "h" => (long)Math.Floor((Trunc(y, TimeSpan.TicksPerHour) - Trunc(x, TimeSpan.TicksPerHour)).TotalHours),
            "n" => (long)Math.Floor((Trunc(y, TimeSpan.TicksPerMinute) - Trunc(x, TimeSpan.TicksPerMinute)).TotalMinutes),
            "s" => (long)Math.Floor((Trunc(y, TimeSpan.TicksPerSecond) - Trunc(x, TimeSpan.TicksPerSecond)).TotalSeconds),
            _ => (long)(y - x).TotalMilliseconds
        };
    }

    static DateTime Trunc(DateTime d, long ticks) => new(d.Ticks - d.Ticks % ticks);

    static string Fmt(DateTime d) => d.ToString("yyyy-MM-dd HH:mm:ss.fff", Inv);

    public static object DateAdd(string unit, object n, object d)
    {
        if (N(n) == null || N(d) == null) return null;
        DateTime x = Date(d);
        int k = (int)Num(n);
        return Fmt(Unit(unit) switch
        {
            "y" => x.AddYears(k), "q" => x.AddMonths(3 * k), "m" => x.AddMonths(k), "d" => x.AddDays(k), "w" => x.AddDays(7 * k),
            "h" => x.AddHours(k), "n" => x.AddMinutes(k), "s" => x.AddSeconds(k), _ => x.AddMilliseconds(k)
        });
    }

    public static object DatePart(string unit, object d)
    {
        if (N(d) == null) return null;
        DateTime x = Date(d);
        return (long)(Unit(unit) switch
        {
            "y" => x.Year, "q" => (x.Month - 1) / 3 + 1, "m" => x.Month, "d" => x.Day, "w" => CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(x, CalendarWeekRule.FirstDay, DayOfWeek.Sunday),
            "dw" => (int)x.DayOfWeek + 1, "h" => x.Hour, "n" => x.Minute, "s" => x.Second, _ => x.Millisecond
        });
    }

    /// <summary>CONVERT(type, value[, style]) for the character, number and date types.</summary>
    public static object Convert_(string type, object v, object style)
    {
        v = N(v);
        if (v == null) return null;
        type = type.ToLowerInvariant();
        int size = type.Contains('(') && int.TryParse(type[(type.IndexOf('(') + 1)..type.IndexOf(')')], out var sz) ? sz : int.MaxValue;
        string t = type.Split('(')[0];
        if (t.Contains("int") || t == "bit") return v is string s ? (long)double.Parse(s.Trim(), Inv) : (long)Num(v);
        if (t is "float" or "real" or "decimal" or "numeric" or "money") return Num(v);
        if (t.Contains("date")) return Fmt(Date(v));
        string r = Str(v);
        if (N(style) != null && v is string ds && DateTime.TryParse(ds, Inv, DateTimeStyles.None, out var dt))
        {
            r = (int)Num(style) switch
            {
                120 or 20 => dt.ToString("yyyy-MM-dd HH:mm:ss", Inv), 121 or 21 => Fmt(dt), 23 => dt.ToString("yyyy-MM-dd", Inv), 111 => dt.ToString("yyyy/MM/dd", Inv),
                112 => dt.ToString("yyyyMMdd", Inv), 108 or 8 => dt.ToString("HH:mm:ss", Inv), 102 => dt.ToString("yyyy.MM.dd", Inv), _ => r
            };
        }
        return r.Length > size ? r[..size] : r;
    }

    public static void Register(SqliteConnection db)
    {
        db.CreateFunction("tsql_add", (object a, object b) => Add(a, b));
        db.CreateFunction("tsql_datediff", (string u, object a, object b) => DateDiff(u, a, b));
        db.CreateFunction("tsql_dateadd", (string u, object n, object d) => DateAdd(u, n, d));
        db.CreateFunction("tsql_datepart", (string u, object d) => DatePart(u, d));
        db.CreateFunction("tsql_year", (object d) => DatePart("yy", d));
        db.CreateFunction("tsql_month", (object d) => DatePart("mm", d));
        db.CreateFunction("tsql_day", (object d) => DatePart("dd", d));
        db.CreateFunction("tsql_convert", (string t, object v) => Convert_(t, v, null));
        db.CreateFunction("tsql_convert", (string t, object v, object s) => Convert_(t, v, s));
        db.CreateFunction("tsql_charindex", (object a, object b) => N(a) == null || N(b) == null ? null : (object)(long)(Str(b).IndexOf(Str(a), StringComparison.OrdinalIgnoreCase) + 1));
        db.CreateFunction("tsql_left", (object s, object n) => N(s) == null ? null : Str(s)[..Math.Min(Str(s).Length, (int)Num(n))]);
        db.CreateFunction("tsql_right", (object s, object n) => N(s) == null ? null : Str(s)[Math.Max(0, Str(s).Length - (int)Num(n))..]);
    }
}
