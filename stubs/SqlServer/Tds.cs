// Stand-in for SQL Server: one client connection speaking a small part of TDS 7.4 (PRELOGIN without TLS, LOGIN7,
// SQL batch, RPC sp_executesql, attention). Every statement runs on the catalog's SQLite database after
// Rewrite.ToSqlite; result columns go back as bigint, float or nvarchar, chosen from the values.
using System.Globalization;
using System.Net.Sockets;
using System.Text;
using Microsoft.Data.Sqlite;

/// <summary>
/// Serves one connection message by message: it reads each client message whole, dispatches on its
/// type, and sends the buffered reply in packets of the negotiated size. Unlike SQL Server, it
/// offers no encryption, checks no credentials and runs only sp_executesql among procedures. It
/// also reports every error as number 50000 with SQLite's text, and types each result column from
/// its values rather than from its declared type.
/// </summary>
class Tds(TcpClient client)
{
    public static readonly Dictionary<string, SqliteConnection> Catalogs = [];
    public static string ConnectionString(string catalog) => $"Data Source={catalog};Mode=Memory;Cache=Shared";
    static readonly byte[] Collation = [0x09, 0x04, 0xD0, 0x00, 0x34]; // SQL_Latin1_General_CP1_CI_AS
    readonly NetworkStream net = client.GetStream();
    readonly MemoryStream reply = new();
    SqliteConnection db;
    int packetSize = 4096, pos;
    byte[] request;

    public void Run()
    {
        try
        {
            client.NoDelay = true;
            for (byte type; (type = ReadMessage()) != 0; Send())
                switch (type)
                {
                    case 0x12: Prelogin(); break;
                    case 0x10: Login(); break;
                    case 0x01: Execute(Encoding.Unicode.GetString(request[BitConverter.ToInt32(request)..]), [], false); break; // after ALL_HEADERS
                    case 0x03: Rpc(); break;
                    case 0x06: Done(0xFD, 0x20, 0); break; // attention: the reply is already out, acknowledge it
                    default: Error(50000, $"TDS message type {type} is not supported"); Done(0xFD, 2, 0); break;
                }
        }
        catch (Exception e) { if (e is not IOException) Console.Error.WriteLine(e); }
        finally { db?.Dispose(); client.Dispose(); }
    }

    // Packets up to the end-of-message bit; returns the message type, or 0 when the client has gone.
    byte ReadMessage()
    {
        var body = new MemoryStream();
        for (var h = new byte[8]; Fill(h);)
        {
            var data = new byte[(h[2] << 8 | h[3]) - 8];
            if (!Fill(data)) break;
            body.Write(data);
            if ((h[1] & 2) != 0) body.SetLength(0); // the client dropped this message
            else if ((h[1] & 1) != 0) { (request, pos) = (body.ToArray(), 0); return h[0]; }
        }
        return 0;
    }

    bool Fill(byte[] b)
    {
        for (int n = 0, r; n < b.Length; n += r)
            if ((r = net.Read(b, n, b.Length - n)) == 0) return false;
        return true;
    }

    void Send()
    {
        var data = reply.ToArray();
        for (int at = 0, id = 1, n; at < data.Length; at += n, id++)
        {
            n = Math.Min(packetSize - 8, data.Length - at);
            net.Write([4, (byte)(at + n == data.Length ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 51, (byte)id, 0, .. data[at..(at + n)]]);
        }
        reply.SetLength(0);
    }

    void Prelogin()
    {
        (byte id, byte[] v)[] options = [(0, [15, 0, 0x07, 0xD0, 0, 0]), (1, [2]), (2, [0]), (4, [0])]; // version, ENCRYPT_NOT_SUP, instance, MARS off
        int at = options.Length * 5 + 1;
        foreach (var (id, v) in options) { B(id); B(at >> 8); B(at); B(0); B(v.Length); at += v.Length; }
        B(0xFF);
        foreach (var (_, v) in options) reply.Write(v);
    }

    void Login()
    {
        // Only the database name is read from LOGIN7, and the user name and password are ignored,
        // whereas SQL Server authenticates the login. The name is lowercased to match the
        // lowercased catalog keys.
        var catalog = Encoding.Unicode.GetString(request, request[68] | request[69] << 8, (request[70] | request[71] << 8) * 2).ToLowerInvariant();
        // An empty database name opens master, where SQL Server would use the login's default
        // database.
        if (catalog == "") catalog = "master";
        if (!Catalogs.ContainsKey(catalog))
        {
            Error(4060, $"Cannot open database \"{catalog}\" requested by the login. The login failed.", 11);
            Done(0xFD, 2, 0);
            return;
        }
        db = new SqliteConnection(ConnectionString(catalog));
        db.Open();
        int size = BitConverter.ToInt32(request, 8) is var s and >= 512 and <= 32767 ? s : 4096;
        var p = Token(0xE3); B(1); BVar(catalog); BVar("master"); End(p); // ENVCHANGE database
        p = Token(0xE3); B(7); B(5); reply.Write(Collation); B(0); End(p); // collation
        p = Token(0xE3); B(2); BVar("us_english"); BVar(""); End(p); // language
        p = Token(0xAD); B(1); reply.Write([0x74, 0, 0, 4]); BVar("Microsoft SQL Server"); reply.Write([15, 0, 0x07, 0xD0]); End(p); // LOGINACK
        p = Token(0xE3); B(4); BVar(size.ToString()); BVar("4096"); End(p); // packet size
        Done(0xFD, 0, 0);
        Send();
        packetSize = size;
    }

    void Rpc()
    {
        string sql = null;
        var args = new List<(string, object)>();
        try
        {
            pos = BitConverter.ToInt32(request); // after ALL_HEADERS
            int nameLength = ReadU16();
            var proc = nameLength == 0xFFFF ? (ReadU16() == 10 ? "sp_executesql" : "#proc") : Str(nameLength);
            // Any procedure other than sp_executesql fails with error 50000, whereas SQL Server
            // would run it.
            if (proc.ToLowerInvariant() != "sp_executesql") throw new NotSupportedException($"Only sp_executesql is supported, not {proc}");
            ReadU16(); // option flags
            for (int i = 0; pos < request.Length; i++) // parameters: name, status flags, TYPE_INFO, value
            {
                var name = Str(request[pos++]);
                pos++;
                var value = Value();
                if (name == "@stmt" || (name == "" && i == 0)) sql = value as string;
                else if (name != "@params" && !(name == "" && i == 1)) args.Add((name, value));
            }
        }
        catch (Exception e)
        {
            Error(50000, e.Message);
            Done(0xFE, 2, 0);
            return;
        }
        Execute(sql, args, true);
    }

    // One RPC parameter value, as something SQLite can bind.
    object Value()
    {
        byte t = request[pos++];
        if (t is 0x26 or 0x68 or 0x6D or 0x24) // intN, bitN, floatN, uniqueidentifier
        {
            pos++; // TYPE_INFO length
            int n = request[pos++];
            var b = Bytes(n);
            return n == 0 ? DBNull.Value : t switch
            {
                0x24 => new Guid(b).ToString(),
                0x6D => n == 4 ? BitConverter.ToSingle(b) : BitConverter.ToDouble(b),
                _ => n == 1 ? b[0] : n == 2 ? BitConverter.ToInt16(b) : n == 4 ? BitConverter.ToInt32(b) : BitConverter.ToInt64(b),
            };
        }
        if (t is 0xE7 or 0xEF or 0xA7 or 0xAF) // nvarchar, nchar, varchar, char; PLP when (max)
        {
            int max = ReadU16(), n;
            pos += 5; // collation
            var b = max == 0xFFFF ? Plp() : (n = ReadU16()) == 0xFFFF ? null : Bytes(n);
            return b == null ? DBNull.Value : (t > 0xE0 ? Encoding.Unicode : Encoding.Latin1).GetString(b);
        }
        if (t == 0x63) // ntext: how @stmt comes when longer than 4000 characters
        {
            pos += 9;
            int n = BitConverter.ToInt32(request, pos);
            pos += 4;
            return n == -1 ? DBNull.Value : Encoding.Unicode.GetString(Bytes(n));
        }
        throw new NotSupportedException($"Parameter type 0x{t:X2} is not supported");
    }

    byte[] Plp()
    {
        pos += 8;
        if (BitConverter.ToInt64(request, pos - 8) == -1) return null;
        var b = new MemoryStream();
        for (int n; (n = BitConverter.ToInt32(request, pos)) != 0;) { pos += 4; b.Write(Bytes(n)); }
        pos += 4;
        return b.ToArray();
    }

    byte[] Bytes(int n) { pos += n; return request[(pos - n)..pos]; }
    int ReadU16() => request[pos++] | request[pos++] << 8;
    string Str(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));

    // Each statement in turn; one result set per statement that has columns; stops at the first error.
    void Execute(string sql, List<(string, object)> args, bool rpc)
    {
        byte done = rpc ? (byte)0xFF : (byte)0xFD;
        int last = -1;
        try
        {
            if (db == null) throw new InvalidOperationException("Not logged in");
            foreach (var statement in Rewrite.ToSqlite(sql ?? throw new ArgumentException("sp_executesql needs @stmt")))
            {
                using var cmd = db.CreateCommand();
                cmd.CommandText = statement;
                foreach (var (name, value) in args) cmd.Parameters.AddWithValue(name, value);
                using var r = cmd.ExecuteReader();
                var rows = new List<object[]>();
                while (r.FieldCount > 0 && r.Read()) { var row = new object[r.FieldCount]; r.GetValues(row); rows.Add(row); }
                if (r.FieldCount > 0) { Result(r, rows); last = Done(done, 0x11, rows.Count); }
                else last = Done(done, r.RecordsAffected >= 0 ? 0x11 : 0x01, Math.Max(0, r.RecordsAffected), 0);
            }
        }
        catch (Exception e)
        {
            Error(50000, e.Message);
            last = Done(done, 3, 0);
        }
        if (rpc) { B(0x79); I32(0); Done(0xFE, 0, 0); } // RETURNSTATUS 0, DONEPROC
        else if (last < 0) Done(0xFD, 0, 0);
        else reply.GetBuffer()[last] &= 0xFE; // no "more" bit on the batch's last DONE
    }

    void Result(SqliteDataReader r, List<object[]> rows)
    {
        var kinds = new char[r.FieldCount]; // 'i' bigint, 'f' float, 's' nvarchar(4000), 'm' nvarchar(max)
        B(0x81); U16(kinds.Length); // COLMETADATA
        for (int c = 0; c < kinds.Length; c++)
        {
            var values = rows.Select(row => row[c]).Where(v => v is not DBNull).ToList();
            // A column that is null in every row, or that comes from a statement returning no
            // rows, goes out as nvarchar(4000).
            kinds[c] = values.Count == 0 ? 's' : values.All(v => v is long) ? 'i' : values.All(v => v is long or double) ? 'f'
                : values.Any(v => Text(v).Length > 4000) ? 'm' : 's';
            I32(0); U16(1); // user type; flags: nullable
            if (kinds[c] is 'i' or 'f') { B(kinds[c] == 'i' ? 0x26 : 0x6D); B(8); }
            else { B(0xE7); U16(kinds[c] == 'm' ? 0xFFFF : 8000); reply.Write(Collation); }
            var name = r.GetName(c);
            BVar(name.Length > 128 ? name[..128] : name);
        }
        foreach (var row in rows)
        {
            B(0xD1); // ROW
            for (int c = 0; c < kinds.Length; c++)
            {
                var (kind, v) = (kinds[c], row[c]);
                var b = v is DBNull ? null : kind == 'i' ? BitConverter.GetBytes((long)v) : kind == 'f' ? BitConverter.GetBytes(Convert.ToDouble(v))
                    : Encoding.Unicode.GetBytes(Text(v));
                if (kind is 'i' or 'f') { B(b == null ? 0 : 8); reply.Write(b ?? []); }
                else if (kind == 's') { U16(b?.Length ?? 0xFFFF); reply.Write(b ?? []); }
                else if (b == null) I64(-1);
                else { I64(b.Length); I32(b.Length); reply.Write(b); I32(0); } // PLP: total length, one chunk, terminator
            }
        }
    }

    /// <summary>
    /// Binary values go out as hex text in an nvarchar column, where SQL Server would send
    /// varbinary.
    /// </summary>
    static string Text(object v) => v is byte[] b ? Convert.ToHexString(b) : Convert.ToString(v, CultureInfo.InvariantCulture);

    void Error(int number, string message, int severity = 16)
    {
        var p = Token(0xAA);
        I32(number); B(1); B(severity);
        U16(message.Length); reply.Write(Encoding.Unicode.GetBytes(message));
        BVar("SqlServer stand-in"); BVar(""); I32(1);
        End(p);
    }

    // DONE, DONEPROC or DONEINPROC; command 0xC1 is a select, other counts are "rows affected". Returns where its status is.
    int Done(byte token, int status, long count, int command = 0xC1)
    {
        B(token); U16(status); U16(command); I64(count);
        return (int)reply.Length - 12;
    }

    int Token(byte token) { B(token); U16(0); return (int)reply.Length - 2; }
    void End(int at) { int n = (int)reply.Length - at - 2; reply.GetBuffer()[at] = (byte)n; reply.GetBuffer()[at + 1] = (byte)(n >> 8); }
    void B(int b) => reply.WriteByte((byte)b);
    void U16(int v) { B(v); B(v >> 8); }
    void I32(int v) => reply.Write(BitConverter.GetBytes(v));
    void I64(long v) => reply.Write(BitConverter.GetBytes(v));
    void BVar(string s) { B(s.Length); reply.Write(Encoding.Unicode.GetBytes(s)); }
}
