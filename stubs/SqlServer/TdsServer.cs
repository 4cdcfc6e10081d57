// SQL Server stand-in: the TDS listener and one connection's message loop (PRELOGIN, LOGIN7, batches, RPC,
// attention, bulk load, transaction manager), as Mono's System.Data.SqlClient speaks them.
using System.Buffers.Binary;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn;

public sealed class TdsServer
{
    readonly ISqlEngine engine;
    readonly TcpListener listener;

    public TdsServer(ISqlEngine engine, int port)
    {
        this.engine = engine;
        // Binds to the loopback address only, so only clients on the same machine can connect,
        // unlike SQL Server, which can listen on other network addresses.
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
    }

    public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

    public void Serve()
    {
        int spid = 50;
        while (true)
        {
            var client = listener.AcceptTcpClient();
            var c = new TdsConnection(engine, client, ++spid);
            new Thread(c.Run) { IsBackground = true }.Start();
        }
    }
}

sealed class TdsConnection
{
    const byte Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;
    const int More = 0x01, Error = 0x02, Count = 0x10, Attn = 0x20;
    static readonly Regex BulkMeta = new(@"^select @@trancount; SET FMTONLY ON select \* from (.+?) SET FMTONLY OFF exec ", RegexOptions.IgnoreCase | RegexOptions.Singleline);
    static readonly Regex InsertBulk = new(@"^\s*insert\s+bulk\s+(.+?)\s*\(", RegexOptions.IgnoreCase | RegexOptions.Singleline);

    readonly ISqlEngine engine;
    readonly TcpClient client;
    readonly NetworkStream net;
    readonly int spid;
    int packetSize = 4096, agreedPacketSize;
    byte packetId;
    string loginDatabase = "";
    ISqlSession session;
    string bulkTable;
    bool inTransaction;

    public TdsConnection(ISqlEngine engine, TcpClient client, int spid)
    {
        this.engine = engine;
        this.client = client;
        this.spid = spid;
        net = client.GetStream();
    }

    public void Run()
    {
        try
        {
            using (client)
                while (true)
                {
                    var (type, status, data) = ReadMessage();
                    if (data == null) return;
                    Send(Handle(type, status, data));
                    if (agreedPacketSize > 0) (packetSize, agreedPacketSize) = (agreedPacketSize, 0);
                }
        }
        catch (Exception e) when (e is IOException or SocketException or ObjectDisposedException) { }
        catch (Exception e) { Console.Error.WriteLine(e); }
        finally { if (inTransaction) session.Transaction(false, false); }
    }

    (byte, byte, byte[]) ReadMessage()
    {
        var body = new MemoryStream();
        var head = new byte[8];
        byte type = 0, status = 0;
        for (bool first = true; ; first = false)
        {
            if (!ReadExactly(head)) return (0, 0, null);
            if (first) { type = head[0]; status = head[1]; }
            var payload = new byte[BinaryPrimitives.ReadUInt16BigEndian(head.AsSpan(2)) - 8];
            if (!ReadExactly(payload)) return (0, 0, null);
            body.Write(payload);
            if ((head[1] & 1) != 0) return (type, status, body.ToArray());
        }
    }

    bool ReadExactly(byte[] buffer)
    {
        for (int got = 0, n; got < buffer.Length; got += n)
            if ((n = net.Read(buffer, got, buffer.Length - got)) == 0) return false;
        return true;
    }

    void Send(TdsWriter w)
    {
        var data = w.ToArray();
        int max = packetSize - 8, pos = 0;
        var buffer = new MemoryStream();
        do
        {
            int n = Math.Min(max, data.Length - pos);
            bool last = pos + n == data.Length;
            buffer.Write(new byte[] { 4, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), (byte)(spid >> 8), (byte)spid, ++packetId, 0 });
            buffer.Write(data, pos, n);
            pos += n;
        } while (pos < data.Length);
        net.Write(buffer.GetBuffer(), 0, (int)buffer.Length);
    }

    TdsWriter Handle(byte type, byte status, byte[] data)
    {
        var w = new TdsWriter();
        if (type == 18) { PreLogin(w); return w; }
        if (type == 16) { Login(w, data); return w; }
        if ((status & 0x08) != 0) Reset(w);
        try
        {
            var r = new TdsReader(data);
            switch (type)
            {
                case 1:
                    r.SkipAllHeaders();
                    Batch(w, Encoding.Unicode.GetString(data, r.Pos, data.Length - r.Pos));
                    break;
                case 3: r.SkipAllHeaders(); Rpc(w, r); break;
                // Attention gets a DONE with the attention flag and cancels nothing, because each
                // request has run to its end before the next message is read; SQL Server stops the
                // running request instead.
                case 6: DoneToken(w, Done, Attn, 0, 0); break;
                case 7: BulkLoad(w, r); break;
                case 14: r.SkipAllHeaders(); Transaction(w, r.UShort()); break;
                default: throw new NotSupportedException($"TDS message type {type}");
            }
        }
        catch (Exception e) when (e is not IOException)
        {
            Console.Error.WriteLine(e);
            w = new TdsWriter();
            ErrorToken(w, new ErrorItem { Number = 0, Message = e.Message });
            DoneToken(w, Done, Error, 0, 0);
        }
        return w;
    }

    static void PreLogin(TdsWriter w)
    {
        // VERSION, ENCRYPTION = NOT_SUP, INSTOPT = ok, MARS = off
        byte[][] options = { new byte[] { 16, 0, 0x03, 0xE8, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[] { 0 } };
        byte[] tokens = { 0, 1, 2, 4 };
        int offset = tokens.Length * 5 + 1;
        for (int i = 0; i < tokens.Length; i++)
        {
            w.Byte(tokens[i]);
            w.Byte((byte)(offset >> 8)); w.Byte((byte)offset);
            w.Byte(0); w.Byte((byte)options[i].Length);
            offset += options[i].Length;
        }
        w.Byte(0xFF);
        foreach (var o in options) w.Bytes(o);
    }

    void Login(TdsWriter w, byte[] data)
    {
        uint version = BinaryPrimitives.ReadUInt32LittleEndian(data.AsSpan(4));
        int size = BinaryPrimitives.ReadInt32LittleEndian(data.AsSpan(8));
        int dbOffset = BinaryPrimitives.ReadUInt16LittleEndian(data.AsSpan(68)), dbLength = BinaryPrimitives.ReadUInt16LittleEndian(data.AsSpan(70));
        loginDatabase = Encoding.Unicode.GetString(data, dbOffset, dbLength * 2);
        // No user name or password is read or checked, so any login succeeds if the engine can
        // open the database, unlike SQL Server, which authenticates every login.
        try { session = engine.OpenSession(loginDatabase); }
        catch (Exception e)
        {
            ErrorToken(w, new ErrorItem { Number = 4060, Message = $"Login to database '{loginDatabase}' refused: {e.Message}" });
            DoneToken(w, Done, Error, 0, 0);
            return;
        }
        EnvChange(w, 1, session.Database, "master");
        w.Sized(0xE3, () => { w.Byte(7); w.Byte(5); w.Bytes(WireType.Collation); w.Byte(0); });
        EnvChange(w, 2, "us_english", "");
        agreedPacketSize = size >= 512 && size <= 32767 ? size : 4096;
        EnvChange(w, 4, agreedPacketSize.ToString(), "4096");
        w.Sized(0xAD, () =>
        {
            w.Byte(1);
            w.Bytes(new[] { (byte)(version >> 24), (byte)(version >> 16), (byte)(version >> 8), (byte)version });
            w.BVarChar("Microsoft SQL Server");
            w.Bytes(new byte[] { 16, 0, 0x03, 0xE8 });
        });
        DoneToken(w, Done, 0, 0, 0);
    }

    // sp_reset_connection: a fresh session for a connection taken again from the pool.
    void Reset(TdsWriter w)
    {
        if (inTransaction) session.Transaction(false, false);
        inTransaction = false;
        session = engine.OpenSession(loginDatabase);
        bulkTable = null;
        w.Sized(0xE3, () => { w.Byte(18); w.Byte(0); w.Byte(0); });
    }

    void Batch(TdsWriter w, string sql)
    {
        var m = InsertBulk.Match(sql);
        if (m.Success)
        {
            bulkTable = m.Groups[1].Value.Replace("[", "").Replace("]", "");
            DoneToken(w, Done, 0, 0, 0);
            return;
        }
        m = BulkMeta.Match(sql);
        Results(w, m.Success ? BulkMetadata(m.Groups[1].Value) : Run(() => session.ExecuteBatch(sql)), false);
    }

    // The metadata round trip of SqlBulkCopy: @@trancount, the table's columns, one collation row per column.
    List<ResultItem> BulkMetadata(string table)
    {
        var items = new List<ResultItem>();
        var count = new ResultSetItem();
        count.Columns.Add(new ColumnInfo { Name = "", Type = SqlType.Int });
        // @@trancount is always reported as 0, even inside an open transaction, unlike SQL Server,
        // which returns the session's actual nesting level.
        count.Rows.Add(new object[] { 0 });
        items.Add(count);
        var meta = Run(() => session.ExecuteBatch("SELECT TOP 0 * FROM " + table));
        items.AddRange(meta);
        if (meta.OfType<ResultSetItem>().FirstOrDefault() is not { } columns) return items;
        var collations = new ResultSetItem();
        collations.Columns.Add(new ColumnInfo { Name = "colid", Type = SqlType.Int });
        collations.Columns.Add(new ColumnInfo { Name = "name", Type = SqlType.NVarChar, Length = 128 });
        collations.Columns.Add(new ColumnInfo { Name = "tds_collation_100", Type = SqlType.Binary, Length = 5 });
        collations.Columns.Add(new ColumnInfo { Name = "collation_name", Type = SqlType.NVarChar, Length = 128 });
        for (int i = 0; i < columns.Columns.Count; i++)
            collations.Rows.Add(new object[] { i + 1, columns.Columns[i].Name, null, null });
        items.Add(collations);
        return items;
    }

    void Rpc(TdsWriter w, TdsReader r)
    {
        while (!r.End)
        {
            int nameLength = r.UShort();
            string proc = nameLength == 0xFFFF ? ProcName(r.UShort()) : r.Chars(nameLength);
            r.UShort();
            var parameters = new List<Parameter>();
            while (!r.End && r.Peek is not (0x80 or 0xFF or 0xFE))
            {
                var p = new Parameter { Name = r.BVarChar() };
                p.IsOutput = (r.Byte() & 1) != 0;
                var t = WireType.Read(r);
                (p.Type, p.Length, p.Precision, p.Scale) = (t.Type, t.Length, t.Precision, t.Scale);
                p.Value = t.ReadValue(r);
                parameters.Add(p);
            }
            if (!r.End) r.Byte();
            var items = Run(() => session.ExecuteRpc(proc, parameters));
            Results(w, items, true, parameters, !r.End);
        }
    }

    /// <summary>
    /// Only procedure id 10 is accepted, while SQL Server also runs the other numbered system
    /// procedures, such as sp_prepare and sp_execute.
    /// </summary>
    static string ProcName(int id) => id == 10 ? "sp_executesql" : throw new NotSupportedException($"RPC procedure id {id}");

    void BulkLoad(TdsWriter w, TdsReader r)
    {
        var types = new List<WireType>();
        var columns = new List<ColumnInfo>();
        var rows = new List<object[]>();
        while (!r.End)
        {
            byte token = r.Byte();
            if (token == 0x81)
            {
                int n = r.UShort();
                for (int i = 0; i < n && n != 0xFFFF; i++)
                {
                    r.Int();
                    int flags = r.UShort();
                    var t = WireType.Read(r);
                    types.Add(t);
                    columns.Add(new ColumnInfo { Name = r.BVarChar(), Type = t.Type, Length = t.Length, Precision = t.Precision, Scale = t.Scale, Nullable = (flags & 1) != 0 });
                }
            }
            else if (token == 0xD1) rows.Add(types.Select(t => t.ReadValue(r)).ToArray());
            else break;
        }
        var table = bulkTable;
        bulkTable = null;
        Results(w, Run(() => session.BulkInsert(table, columns, rows)), false);
    }

    // Transaction-manager request: begin (5), commit (7) or rollback (8) of the connection's transaction, answered
    // by ENVCHANGE 8, 9 or 10 that carries its 8-byte descriptor as new (begin) or old value.
    void Transaction(TdsWriter w, int request)
    {
        if (request is not (5 or 7 or 8)) throw new NotSupportedException($"Transaction-manager request {request}");
        bool begin = request == 5;
        var items = Run(() => session.Transaction(begin, request == 7));
        if (!items.OfType<ErrorItem>().Any())
        {
            inTransaction = begin;
            w.Sized(0xE3, () =>
            {
                w.Byte((byte)(begin ? 8 : request + 2));
                if (!begin) w.Byte(0);
                w.Byte(8);
                // The transaction descriptor is the connection's spid, so it is the same for every
                // transaction on one connection, unlike SQL Server, which issues a new descriptor
                // per transaction.
                w.Long(spid);
                if (begin) w.Byte(0);
            });
        }
        Results(w, items, false);
    }

    List<ResultItem> Run(Func<List<ResultItem>> call)
    {
        string db = session?.Database;
        List<ResultItem> items;
        try { items = call() ?? new List<ResultItem>(); }
        catch (Exception e)
        {
            Console.Error.WriteLine(e);
            // Engine failures become error number 0 here, while SQL Server gives each error its
            // own number, so client code that branches on SqlException.Number only ever sees 0.
            items = new List<ResultItem> { new ErrorItem { Number = 0, Message = e.Message } };
        }
        if (session != null && db != session.Database) items.Insert(0, new DatabaseChange(db));
        return items;
    }

    sealed class DatabaseChange : ResultItem
    {
        public readonly string Old;
        public DatabaseChange(string old) => Old = old;
    }

    // Writes the items of a batch (each statement ends with DONE) or of one RPC (DONEINPROC, then
    // RETURNSTATUS 0, as no procedure returns a value, RETURNVALUEs and DONEPROC).
    void Results(TdsWriter w, List<ResultItem> items, bool rpc, List<Parameter> call = null, bool moreRpc = false)
    {
        byte done = rpc ? DoneInProc : Done;
        int lastDone = -1, lastStatus = 0;
        bool error = false;
        var outputs = new List<Parameter>();
        foreach (var item in items)
        {
            switch (item)
            {
                case DatabaseChange c: EnvChange(w, 1, session.Database, c.Old); break;
                case ResultSetItem rs when rs.Columns.Count > 0:
                    ColMetadata(w, rs.Columns);
                    var types = rs.Columns.Select(c => WireType.For(c.Type, c.Length, c.Precision, c.Scale)).ToList();
                    foreach (var row in rs.Rows)
                    {
                        w.Byte(0xD1);
                        for (int i = 0; i < types.Count; i++) types[i].WriteValue(w, i < row.Length ? row[i] : null);
                    }
                    (lastDone, lastStatus) = (w.Length, More | Count);
                    DoneToken(w, done, More | Count, 0xC1, rs.Rows.Count);
                    break;
                case RowCountItem rc:
                    (lastDone, lastStatus) = (w.Length, More | Count);
                    DoneToken(w, done, More | Count, 0xC3, rc.Count);
                    break;
                case ErrorItem e:
                    ErrorToken(w, e);
                    error = true;
                    (lastDone, lastStatus) = (w.Length, More | Error);
                    DoneToken(w, done, More | Error, 0, 0);
                    break;
                case OutputParametersItem o: outputs.AddRange(o.Parameters); break;
            }
        }
        if (!rpc)
        {
            if (lastDone >= 0 && lastDone + 13 == w.Length) w.PatchUShort(lastDone + 1, lastStatus & ~More);
            else DoneToken(w, Done, error ? Error : 0, 0, 0);
            return;
        }
        w.Byte(0x79);
        w.Int(0);
        foreach (var p in outputs) ReturnValue(w, p, call);
        DoneToken(w, DoneProc, (error ? Error : 0) | (moreRpc ? More : 0), 0xE0, 0);
    }

    static void ReturnValue(TdsWriter w, Parameter p, List<Parameter> call)
    {
        int ordinal = call?.FindIndex(c => string.Equals(c.Name, p.Name, StringComparison.OrdinalIgnoreCase)) ?? -1;
        var declared = ordinal >= 0 ? call[ordinal] : p;
        var t = WireType.For(declared.Type, declared.Length, declared.Precision, declared.Scale);
        w.Byte(0xAC);
        w.UShort(Math.Max(ordinal, 0));
        w.BVarChar(p.Name.StartsWith('@') ? p.Name : "@" + p.Name);
        w.Byte(1);
        w.Int(t.Type == SqlType.Timestamp ? 0x50 : 0);
        w.UShort(1);
        t.WriteInfo(w);
        t.WriteValue(w, p.Value);
    }

    static void ColMetadata(TdsWriter w, List<ColumnInfo> columns)
    {
        w.Byte(0x81);
        w.UShort(columns.Count);
        foreach (var c in columns)
        {
            var t = WireType.For(c.Type, c.Length, c.Precision, c.Scale);
            w.Int(t.Type == SqlType.Timestamp ? 0x50 : 0);
            w.UShort(c.Nullable ? 1 : 0);
            t.WriteInfo(w);
            w.BVarChar(c.Name);
        }
    }

    static void DoneToken(TdsWriter w, byte token, int status, int command, long count)
    {
        w.Byte(token);
        w.UShort(status);
        w.UShort(command);
        w.Long(count);
    }

    // ERROR: number, state 1, class 16, message, server, no procedure, line 1.
    static void ErrorToken(TdsWriter w, ErrorItem e) => w.Sized(0xAA, () =>
    {
        w.Int(e.Number);
        w.Byte(1);
        w.Byte(16);
        w.UsVarChar(e.Message);
        w.BVarChar("SQLSTANDIN");
        w.BVarChar("");
        w.Int(1);
    });

    static void EnvChange(TdsWriter w, byte type, string now, string old) => w.Sized(0xE3, () =>
    {
        w.Byte(type);
        w.BVarChar(now);
        w.BVarChar(old);
    });
}
