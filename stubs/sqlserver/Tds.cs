// Stand-in for SQL Server: speaks TDS 7.4 (PRELOGIN without encryption, LOGIN7, SQL batches, RPC sp_executesql)
// and hands the T-SQL it receives to Engine, which runs it on SQLite.
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn;

public class Result
{
    public List<string> Names = new();
    public List<string> Types = new();
    public List<object[]> Rows = new();
}

/// <summary>What a statement sends back: a result set, a count of rows affected, or an error.</summary>
public class Reply
{
    public Result Set;
    public int Count = -1;
    public byte Cmd;
    public string Error;
}

public static class Program
{
    public static void Main(string[] args)
    {
        string file = args.Length > 0 ? args[0] : "kbase.db";
        int port = args.Length > 1 ? int.Parse(args[1]) : 14330;
        if (args.Length > 2)
        {
            // install a T-SQL script (batches split by GO) and exit
            var eng = new Engine(file);
            foreach (var batch in Engine.SplitGo(File.ReadAllText(args[2])))
                foreach (var r in eng.Run(batch, new()))
                    if (r.Error != null) { Console.Error.WriteLine(r.Error); Environment.Exit(1); }
            return;
        }
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine($"listening on 127.0.0.1:{port}, data in {file}");
        while (true)
        {
            var client = listener.AcceptTcpClient();
            new Thread(() => { try { new Session(client, file).Serve(); } catch (Exception e) { Console.Error.WriteLine(e.Message); } finally { client.Close(); } }) { IsBackground = true }.Start();
        }
    }
}

class Session
{
    readonly NetworkStream net;
    readonly string file;
    Engine engine;
    int packetSize = 4096;

    public Session(TcpClient c, string file) { net = c.GetStream(); this.file = file; }

    byte[] ReadExact(int n)
    {
        var b = new byte[n];
        for (int got = 0; got < n;)
        {
            int k = net.Read(b, got, n - got);
            if (k <= 0) throw new EndOfStreamException("client closed");
            got += k;
        }
        return b;
    }

    (byte type, byte[] data) ReadMessage()
    {
        var ms = new MemoryStream();
        byte type;
        while (true)
        {
            var h = ReadExact(8);
            type = h[0];
            int len = (h[2] << 8) | h[3];
            ms.Write(ReadExact(len - 8));
            if ((h[1] & 1) == 1) break;
        }
        return (type, ms.ToArray());
    }

    void Send(byte type, byte[] data)
    {
        int max = packetSize - 8, off = 0;
        do
        {
            int n = Math.Min(max, data.Length - off);
            var h = new byte[] { type, (byte)(off + n >= data.Length ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, 1, 0 };
            net.Write(h);
            net.Write(data, off, n);
            off += n;
        } while (off < data.Length);
    }

    public void Serve()
    {
        while (true)
        {
            var (type, data) = ReadMessage();
            switch (type)
            {
                case 0x12: Send(4, PreLogin()); break;
                case 0x10: Send(4, Login(data)); break;
                case 0x01: Send(4, Batch(data)); break;
                case 0x03: Send(4, Rpc(data)); break;
                case 0x06: var w = new W(); w.Done(0xFD, 0x20, 0, 0); Send(4, w.ToArray()); break;
                default: throw new InvalidDataException("packet type " + type);
            }
        }
    }

    static byte[] PreLogin()
    {
        // VERSION, ENCRYPTION = not supported, INSTOPT, THREADID, MARS
        var opts = new (byte tok, byte[] val)[] { (0, new byte[] { 16, 0, 0x10, 0x3E, 0, 0 }), (1, new byte[] { 2 }), (2, new byte[] { 0 }), (3, Array.Empty<byte>()), (4, new byte[] { 0 }) };
        var head = new List<byte>();
        var body = new List<byte>();
        int start = opts.Length * 5 + 1;
        foreach (var (tok, val) in opts)
        {
            int off = start + body.Count;
            head.AddRange(new byte[] { tok, (byte)(off >> 8), (byte)off, (byte)(val.Length >> 8), (byte)val.Length });
            body.AddRange(val);
        }
        head.Add(0xFF);
        head.AddRange(body);
        return head.ToArray();
    }

    /// <summary>
    /// Only the packet size and the database name are read from LOGIN7. The user name and password
    /// are never checked, so any login succeeds, unlike SQL Server, which refuses bad credentials.
    /// Every session opens the same file whatever database is named, and that name is only echoed
    /// back in the ENVCHANGE, where SQL Server would switch to that database or refuse an unknown
    /// one.
    /// </summary>
    byte[] Login(byte[] d)
    {
        int off = BitConverter.ToUInt16(d, 68), len = BitConverter.ToUInt16(d, 70);
        string db = Encoding.Unicode.GetString(d, off, len * 2);
        packetSize = Math.Clamp(BitConverter.ToInt32(d, 8), 512, 32767);
        engine = new Engine(file);
        var w = new W();
        w.EnvChange(1, db == "" ? "master" : db, "master");
        w.EnvCollation();
        w.EnvChange(4, packetSize.ToString(), "4096");
        // LOGINACK: interface, TDS 7.4, program name, version
        var ack = new W();
        ack.B(1); ack.Raw(new byte[] { 0x74, 0, 0, 4 }); ack.BVarChar("SQL Server"); ack.Raw(new byte[] { 16, 0, 0x10, 0x3E });
        w.B(0xAD); w.U16(ack.Length); w.Raw(ack.ToArray());
        w.Done(0xFD, 0, 0, 0);
        return w.ToArray();
    }

    static int SkipHeaders(byte[] d) => d.Length >= 4 && BitConverter.ToInt32(d, 0) <= d.Length && BitConverter.ToInt32(d, 0) >= 4 ? BitConverter.ToInt32(d, 0) : 0;

    byte[] Batch(byte[] d)
    {
        int off = SkipHeaders(d);
        string sql = Encoding.Unicode.GetString(d, off, d.Length - off);
        var w = new W();
        WriteReplies(w, engine.Run(sql, new()), 0xFD);
        return w.ToArray();
    }

    byte[] Rpc(byte[] d)
    {
        var r = new R(d, SkipHeaders(d));
        int nameLen = r.U16();
        string proc = nameLen == 0xFFFF ? (r.U16() == 10 ? "sp_executesql" : "?") : r.UStr(nameLen);
        r.U16();
        var pars = new List<(string name, object value)>();
        while (r.Pos < d.Length) pars.Add(r.Param());
        var w = new W();
        if (proc.ToLowerInvariant().EndsWith("sp_executesql"))
        {
            var vars = new Dictionary<string, object>();
            // The second parameter, which holds sp_executesql's declaration list, is skipped
            // unread. Values therefore keep the types they were sent with, whereas SQL Server
            // types the parameters by that declaration.
            foreach (var (name, value) in pars.Skip(2)) vars[name.ToLowerInvariant()] = value;
            WriteReplies(w, engine.Run(pars[0].value?.ToString() ?? "", vars), 0xFF);
        }
        else
            WriteReplies(w, new[] { new Reply { Error = $"Could not find stored procedure '{proc}'." } }, 0xFF);
        w.B(0x79); w.I32(0);
        w.Done(0xFE, 0, 0, 0);
        return w.ToArray();
    }

    static void WriteReplies(W w, IEnumerable<Reply> replies, byte done)
    {
        var list = replies.ToList();
        for (int i = 0; i < list.Count; i++)
        {
            var rep = list[i];
            ushort more = (ushort)(i < list.Count - 1 ? 1 : 0);
            if (rep.Error != null)
            {
                w.Error(rep.Error);
                w.Done(done, (ushort)(2 | more), 0, 0);
                continue;
            }
            if (rep.Set != null)
            {
                w.Result(rep.Set);
                w.Done(done, (ushort)(0x10 | more), 0xC1, rep.Set.Rows.Count);
            }
            else
                w.Done(done, (ushort)((rep.Count >= 0 ? 0x10 : 0) | more), rep.Cmd, Math.Max(0, rep.Count));
        }
        if (list.Count == 0) w.Done(done, 0, 0, 0);
    }
}

/// <summary>Reads the typed values of RPC parameters.</summary>
class R
{
    readonly byte[] d;
    public int Pos;
    public R(byte[] d, int pos) { this.d = d; Pos = pos; }
    public byte B() => d[Pos++];
    public int U16() { int v = BitConverter.ToUInt16(d, Pos); Pos += 2; return v; }
    public int I32() { int v = BitConverter.ToInt32(d, Pos); Pos += 4; return v; }
    public long I64() { long v = BitConverter.ToInt64(d, Pos); Pos += 8; return v; }
    public byte[] Bytes(int n) { var b = d[Pos..(Pos + n)]; Pos += n; return b; }
    public string UStr(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));

    byte[] Plp()
    {
        ulong total = (ulong)I64();
        if (total == ulong.MaxValue) return null;
        var ms = new MemoryStream();
        for (int n = I32(); n != 0; n = I32()) ms.Write(Bytes(n));
        return ms.ToArray();
    }

    public (string, object) Param()
    {
        string name = UStr(B());
        B();
        byte type = B();
        object v;
        switch (type)
        {
            case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x6E: case 0x24: case 0x28:
            {
                if (type != 0x28) B();
                int len = B();
                v = len == 0 ? null : Fixed(type, len);
                break;
            }
            case 0x30: v = (long)B(); break;
            case 0x34: v = (long)BitConverter.ToInt16(Bytes(2)); break;
            case 0x38: v = (long)I32(); break;
            case 0x7F: v = I64(); break;
            case 0x32: v = (long)B(); break;
            case 0x3B: v = (double)BitConverter.ToSingle(Bytes(4)); break;
            case 0x3E: v = BitConverter.ToDouble(Bytes(8)); break;
            case 0x6A: case 0x6C:
            {
                B(); B(); int scale = B();
                int len = B();
                if (len == 0) { v = null; break; }
                int sign = B();
                var mag = new System.Numerics.BigInteger(Bytes(len - 1), isUnsigned: true);
                v = (double)((decimal)mag / (decimal)Math.Pow(10, scale)) * (sign == 1 ? 1 : -1);
                break;
            }
            case 0x2A:
            {
                int scale = B(); int len = B();
                if (len == 0) { v = null; break; }
                var t = Bytes(len - 3); long ticks = 0;
                for (int i = t.Length - 1; i >= 0; i--) ticks = ticks * 256 + t[i];
                for (int i = scale; i < 7; i++) ticks *= 10;
                var dd = Bytes(3);
                v = new DateTime(1, 1, 1).AddDays(dd[0] | dd[1] << 8 | dd[2] << 16).AddTicks(ticks);
                break;
            }
            case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
            {
                int max = U16();
                bool text = type is 0xE7 or 0xEF or 0xA7 or 0xAF;
                if (text) Bytes(5);
                byte[] raw;
                if (max == 0xFFFF) raw = Plp();
                else { int len = U16(); raw = len == 0xFFFF ? null : Bytes(len); }
                v = raw == null ? null : type is 0xE7 or 0xEF ? Encoding.Unicode.GetString(raw) : text ? Encoding.Latin1.GetString(raw) : raw;
                break;
            }
            case 0x63: case 0x23: case 0x22:
            {
                I32();
                if (type != 0x22) Bytes(5);
                int len = I32();
                v = len == -1 ? null : type == 0x63 ? Encoding.Unicode.GetString(Bytes(len)) : type == 0x23 ? Encoding.Latin1.GetString(Bytes(len)) : Bytes(len);
                break;
            }
            default: throw new InvalidDataException("parameter type " + type);
        }
        return (name, v);
    }

    object Fixed(byte type, int len)
    {
        switch (type)
        {
            case 0x26: return len == 1 ? B() : len == 2 ? BitConverter.ToInt16(Bytes(2)) : len == 4 ? (long)I32() : I64();
            case 0x68: return (long)B();
            case 0x6D: return len == 4 ? BitConverter.ToSingle(Bytes(4)) : BitConverter.ToDouble(Bytes(8));
            case 0x6E: return len == 4 ? I32() / 10000.0 : ((long)I32() << 32 | (uint)I32()) / 10000.0;
            case 0x24: return new Guid(Bytes(16)).ToString();
            case 0x28: { var dd = Bytes(3); return new DateTime(1, 1, 1).AddDays(dd[0] | dd[1] << 8 | dd[2] << 16); }
            default:
                if (len == 4) { int days = U16(); int min = U16(); return new DateTime(1900, 1, 1).AddDays(days).AddMinutes(min); }
                { int days = I32(); uint t = (uint)I32(); return new DateTime(1900, 1, 1).AddDays(days).AddMilliseconds(t * 10 / 3.0); }
        }
    }
}

/// <summary>Writes TDS tokens.</summary>
class W
{
    readonly MemoryStream ms = new();
    public int Length => (int)ms.Length;
    public byte[] ToArray() => ms.ToArray();
    public void B(byte b) => ms.WriteByte(b);
    public void Raw(byte[] b) => ms.Write(b);
    public void U16(int v) => Raw(BitConverter.GetBytes((ushort)v));
    public void I32(int v) => Raw(BitConverter.GetBytes(v));
    public void I64(long v) => Raw(BitConverter.GetBytes(v));
    public void BVarChar(string s) { B((byte)s.Length); Raw(Encoding.Unicode.GetBytes(s)); }
    public void UsVarChar(string s) { U16(s.Length); Raw(Encoding.Unicode.GetBytes(s)); }
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

    public void EnvChange(byte type, string now, string old)
    {
        var w = new W(); w.B(type); w.BVarChar(now); w.BVarChar(old);
        B(0xE3); U16(w.Length); Raw(w.ToArray());
    }

    public void EnvCollation()
    {
        B(0xE3); U16(8); B(7); B(5); Raw(Collation); B(0);
    }

    public void Done(byte token, ushort status, ushort cmd, long count)
    {
        B(token); U16(status); U16(cmd); I64(count);
    }

    public void Error(string msg)
    {
        var w = new W();
        w.I32(50000); w.B(1); w.B(16); w.UsVarChar(msg); w.BVarChar("sqlserver"); w.BVarChar(""); w.I32(1);
        B(0xAA); U16(w.Length); Raw(w.ToArray());
    }

    public void Result(Result r)
    {
        B(0x81); U16(r.Names.Count);
        for (int i = 0; i < r.Names.Count; i++)
        {
            // Every column is described as nullable with user type 0, even where SQL Server would
            // mark a column NOT NULL.
            I32(0); U16(1);
            switch (r.Types[i])
            {
                case "int": B(0x26); B(4); break;
                case "bigint": B(0x26); B(8); break;
                case "float": B(0x6D); B(8); break;
                case "datetime": B(0x6F); B(8); break;
                case "binary": B(0xA5); U16(0xFFFF); break;
                // Any type name other than the five above is described as nvarchar(max), and its
                // values are sent as invariant-culture text, where SQL Server would send the
                // column's own type.
                default: B(0xE7); U16(0xFFFF); Raw(Collation); break;
            }
            BVarChar(r.Names[i]);
        }
        foreach (var row in r.Rows)
        {
            B(0xD1);
            for (int i = 0; i < row.Length; i++) Value(r.Types[i], row[i]);
        }
    }

    void Value(string type, object v)
    {
        switch (type)
        {
            case "int": if (v == null) B(0); else { B(4); I32((int)Convert.ToInt64(v)); } break;
            case "bigint": if (v == null) B(0); else { B(8); I64(Convert.ToInt64(v)); } break;
            case "float": if (v == null) B(0); else { B(8); Raw(BitConverter.GetBytes(Convert.ToDouble(v))); } break;
            case "datetime":
                if (v is not DateTime dt) { B(0); break; }
                B(8); I32((int)(dt.Date - new DateTime(1900, 1, 1)).TotalDays); I32((int)Math.Round(dt.TimeOfDay.TotalMilliseconds * 0.3)); break;
            default:
                if (v == null) { I64(-1); break; }
                var b = v as byte[] ?? Encoding.Unicode.GetBytes(Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture));
                I64(b.Length);
                if (b.Length > 0) { I32(b.Length); Raw(b); }
                I32(0);
                break;
        }
    }
}
