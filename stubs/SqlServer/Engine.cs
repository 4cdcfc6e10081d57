// SQL Server stand-in that serves only what PrincipalLibrary and database/ send: the T-SQL engine.
// Data lives in one in-memory SQLite database (table "Db.Name" per table); T-SQL is parsed with ScriptDom,
// control flow runs here and queries are translated to SQLite. One lock serialises all sessions.
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn;

sealed class Key
{
    public string Name;
    public bool Primary;
    public List<string> Cols;
}

sealed class Fk
{
    public string Name, RefDb, RefTable;
    public List<string> Cols, RefCols;
}

sealed class Table
{
    public string Db, Name, RowVersion;
    public List<ColumnInfo> Cols = new();
    public Dictionary<string, ScalarExpression> Defaults = new(StringComparer.OrdinalIgnoreCase);
    public List<Key> Keys = new();
    public List<Fk> Fks = new();
    public string Sql => Engine.Q(Db + "." + Name);
    public ColumnInfo Col(string name) => Cols.FirstOrDefault(c => c.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
}

sealed class Proc
{
    public string Db, Name;
    public ProcedureStatementBody Body;
}

sealed class Database
{
    public string Name;
    public Dictionary<string, Table> Tables = new(StringComparer.OrdinalIgnoreCase);
    public Dictionary<string, Query> Views = new(StringComparer.OrdinalIgnoreCase);
    public Dictionary<string, Proc> Procs = new(StringComparer.OrdinalIgnoreCase);
}

public sealed class Engine : ISqlEngine
{
    internal readonly object Sync = new();
    internal readonly SqliteConnection Db;
    internal readonly Dictionary<string, Database> Dbs = new(StringComparer.OrdinalIgnoreCase);
    readonly TSql160Parser _parser = new(true);
    long _rowVersion = 2000;

    public Engine()
    {
        Db = new SqliteConnection("Data Source=:memory:");
        Db.Open();
        Db.CreateCollation("CI", (string a, string b) => Types.Compare(a, b));
        Db.CreateFunction("getdate", () => DateTime.Now.ToString(Types.DateFormat), false);
        Db.CreateFunction("newid", () => Guid.NewGuid().ToString("D").ToUpperInvariant(), false);
        Db.CreateFunction("sslen", (string s) => s == null ? (long?)null : s.TrimEnd(' ').Length, true);
        Db.CreateFunction("sslike", (string v, string p) => v == null || p == null ? (long?)null : Types.Like(v, p) ? 1 : 0, true);
        Db.CreateFunction("sscast", (object v, long from, long fromScale, long to, long len, long scale) => Guard(() =>
            Types.Conv(v is DBNull ? null : v, from < 0 ? null : Types.Make((SqlType)from, -1, 38, (byte)fromScale), Types.Make((SqlType)to, (int)len, 38, (byte)scale))), true);
        Dbs["master"] = new Database { Name = "master" };
    }

    SqlErr _functionError;

    /// <summary>Keeps a SQL Server error raised inside a SQLite function, to rethrow it in place of SQLite's.</summary>
    T Guard<T>(Func<T> f)
    {
        try { return f(); }
        catch (SqlErr e)
        {
            _functionError = e;
            throw;
        }
    }

    internal byte[] NextRowVersion()
    {
        var b = BitConverter.GetBytes(++_rowVersion);
        Array.Reverse(b);
        return b;
    }

    internal static string Q(string id) => "\"" + id.Replace("\"", "\"\"") + "\"";

    public void RunScript(string text)
    {
        var session = new Session(this, "master");
        // Only a line holding GO alone splits batches; a count after it, as in GO 5, is not taken,
        // unlike sqlcmd.
        foreach (var batch in Regex.Split(text, @"^[ \t]*GO[ \t]*\r?$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
        {
            if (batch.Trim().Length == 0) continue;
            var errors = session.ExecuteBatch(batch).OfType<ErrorItem>().ToList();
            // The first failing batch stops the whole script with an exception, while sqlcmd by
            // default reports the error and goes on to the next batch.
            if (errors.Count > 0)
                throw new InvalidOperationException($"Msg {errors[0].Number}: {errors[0].Message}\nin batch:\n{batch.Trim()}");
        }
    }

    public ISqlSession OpenSession(string database)
    {
        // An Initial Catalog naming no database gives error 911 here; SQL Server fails the login
        // itself with 4060.
        lock (Sync)
            return new Session(this, Database(string.IsNullOrEmpty(database) ? "master" : database).Name);
    }

    internal IList<TSqlStatement> Parse(string sql)
    {
        var script = (TSqlScript)_parser.Parse(new StringReader(sql), out var errors);
        // Only the first parse error is reported, always as 102, whereas SQL Server has its own
        // number for each kind of syntax error.
        if (errors.Count > 0)
            throw new SqlErr(102, $"Syntax error at line {errors[0].Line}, column {errors[0].Column}.");
        return script.Batches.SelectMany(b => b.Statements).ToList();
    }

    internal Database Database(string name) =>
        Dbs.TryGetValue(name, out var d) ? d : throw new SqlErr(911, $"No database '{name}'.");

    internal Table FindTable(string db, string name) => Dbs.TryGetValue(db, out var d) && d.Tables.TryGetValue(name, out var t) ? t : null;

    /// <summary>Runs SQLite SQL with named parameters; returns the rows (DBNull as null).</summary>
    internal List<object[]> Rows(string sql, IEnumerable<KeyValuePair<string, object>> args = null) => Sqlite(sql, () =>
    {
        using var cmd = Command(sql, args);
        using var r = cmd.ExecuteReader();
        var rows = new List<object[]>();
        while (r.Read())
        {
            var row = new object[r.FieldCount];
            for (int i = 0; i < row.Length; i++) row[i] = r.IsDBNull(i) ? null : r.GetValue(i);
            rows.Add(row);
        }
        return rows;
    });

    internal int Exec(string sql, IEnumerable<KeyValuePair<string, object>> args = null) => Sqlite(sql, () =>
    {
        using var cmd = Command(sql, args);
        return cmd.ExecuteNonQuery();
    });

    T Sqlite<T>(string sql, Func<T> run)
    {
        _functionError = null;
        try { return run(); }
        catch (SqliteException) when (_functionError != null) { throw _functionError; }
        catch (SqliteException e) when (e.SqliteErrorCode == 19 && Regex.Match(e.Message, @"NOT NULL constraint failed: (.*)\.([^.']+)") is { Success: true } m)
        {
            throw new SqlErr(515, $"Column '{m.Groups[2].Value}' of '{m.Groups[1].Value}' takes no NULL.");
        }
    }

    SqliteCommand Command(string sql, IEnumerable<KeyValuePair<string, object>> args)
    {
        var cmd = Db.CreateCommand();
        cmd.CommandText = sql;
        if (args != null)
            foreach (var a in args) cmd.Parameters.AddWithValue(a.Key, a.Value ?? DBNull.Value);
        return cmd;
    }
}
