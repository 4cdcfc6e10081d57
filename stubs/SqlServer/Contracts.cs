// SQL Server stand-in: the types shared by the TDS front end (Tds*.cs) and the T-SQL engine (Engine*.cs).
// It serves only what PrincipalLibrary and database/ send; it is not a SQL Server.
namespace SqlServerStandIn;

/// <summary>The SQL Server types that cross the wire, as declared by columns and parameters.</summary>
public enum SqlType
{
    UniqueIdentifier, NVarChar, VarChar,
    Int, BigInt, TinyInt, Bit,
    DateTime, Decimal, Float, Real,
    VarBinary, Binary, Timestamp
}

/// <summary>A column of a result set or of a table. Length: chars for text, bytes for binary, -1 for max.</summary>
public sealed class ColumnInfo
{
    public string Name;
    public SqlType Type;
    public int Length = -1;
    public byte Precision = 18;
    public byte Scale;
    public bool Nullable = true;
}

/// <summary>A parameter of an RPC call. Value: null for NULL, else Guid, string, int, long, byte, bool,
/// DateTime, decimal, double, float or byte[] as Type says. Name keeps its '@'.</summary>
public sealed class Parameter
{
    public string Name;
    public SqlType Type;
    public int Length = -1;
    public byte Precision = 18;
    public byte Scale;
    public bool IsOutput;
    public object Value;
}

/// <summary>One thing a batch or call sends back, in order.</summary>
public abstract class ResultItem { }

/// <summary>Rows of a SELECT; values as in Parameter.Value (null for NULL).</summary>
public sealed class ResultSetItem : ResultItem
{
    public List<ColumnInfo> Columns = new();
    public List<object[]> Rows = new();
}

/// <summary>Rows touched by an INSERT, UPDATE or DELETE (DONE with a count).</summary>
public sealed class RowCountItem : ResultItem { public long Count; }

/// <summary>An error with SQL Server's number (50000 for RAISERROR, 2627 unique, 547 reference).</summary>
public sealed class ErrorItem : ResultItem
{
    public int Number;
    public string Message;
}

/// <summary>The OUTPUT parameters of an RPC call, with their values after the call, in call order.</summary>
public sealed class OutputParametersItem : ResultItem { public List<Parameter> Parameters = new(); }

/// <summary>One connection's view of the server: current database and its own state.</summary>
public interface ISqlSession
{
    string Database { get; }
    /// <summary>Runs a SQL batch (the text of a SQL batch packet).</summary>
    List<ResultItem> ExecuteBatch(string sql);
    /// <summary>Runs an RPC: a stored procedure by name (maybe "Db.dbo.Proc"), or "sp_executesql"
    /// whose first parameter is the statement, second the parameter declarations, the rest the values.</summary>
    List<ResultItem> ExecuteRpc(string procedure, List<Parameter> parameters);
    /// <summary>Rows of a BULK LOAD after an "insert bulk table (...)" batch; values in the given columns' order.</summary>
    List<ResultItem> BulkInsert(string table, List<ColumnInfo> columns, List<object[]> rows);
    /// <summary>Begins this connection's transaction (begin), or commits (commit) or rolls it back.
    /// One transaction at a time; the other connections' statements are not kept apart from it.</summary>
    List<ResultItem> Transaction(bool begin, bool commit);
}

/// <summary>The server: databases kept in SQLite, scripts run at start.</summary>
public interface ISqlEngine
{
    /// <summary>Runs a script file: batches split by lines holding only GO.</summary>
    void RunScript(string text);
    /// <summary>A session for one connection; database is the LOGIN7 Initial Catalog (may be empty: master).</summary>
    ISqlSession OpenSession(string database);
}
