// SQL Server stand-in that serves only what PrincipalLibrary and database/ send: one connection's session,
// running batches, procedure calls (RPC), sp_executesql and the control flow of T-SQL.
using System.Text.RegularExpressions;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn;

sealed class Var
{
    public ColumnInfo Type;
    public object Value;
}

/// <summary>One scope of variables: a batch, a procedure call or a dynamic SQL run.</summary>
sealed class Frame
{
    public Dictionary<string, Var> Vars = new(StringComparer.OrdinalIgnoreCase);
    public string Db;
}

sealed partial class Session : ISqlSession
{
    internal readonly Engine E;
    public string Database { get; private set; }
    internal bool NoCount;
    List<ResultItem> _out;

    public Session(Engine e, string database)
    {
        E = e;
        Database = database;
    }

    public List<ResultItem> ExecuteBatch(string sql) => Run(() => Block(E.Parse(sql), new Frame { Db = Database }));

    /// <summary>The database (this session's when not named) and the name of "Db.dbo.Name", "dbo.Name" or "Name".</summary>
    (string db, string name) Qualified(string text)
    {
        var parts = text.Split('.').Select(p => p.Trim().Trim('[', ']')).ToArray();
        // The schema part is ignored, so any schema finds the object of that name.
        return (parts.Length >= 3 && parts[^3].Length > 0 ? parts[^3] : Database, parts[^1]);
    }

    public List<ResultItem> ExecuteRpc(string procedure, List<Parameter> parameters) => Run(() =>
    {
        var (db, name) = Qualified(procedure);
        if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
        {
            var args = parameters.Skip(2).ToList();
            // sp_executesql values are bound by name only; a value passed without a name matches
            // no declared parameter, where SQL Server binds unnamed values by position.
            Outputs(args, Dynamic((string)parameters[0].Value, parameters.Count > 1 ? parameters[1].Value as string : null, args, db));
            return;
        }
        var proc = E.Database(db).Procs.TryGetValue(name, out var p) ? p : throw new SqlErr(2812, $"No procedure '{procedure}'.");
        Outputs(parameters, Call(proc, parameters));
    });

    void Outputs(IEnumerable<Parameter> ps, Frame f)
    {
        var outs = new OutputParametersItem();
        foreach (var p in ps.Where(p => p.IsOutput))
        {
            var t = Types.Make(p.Type, p.Length, p.Precision, p.Scale);
            object v = f.Vars.TryGetValue(At(p.Name), out var var) ? Types.Out(Types.Conv(var.Value, var.Type, t), t) : null;
            outs.Parameters.Add(new Parameter { Name = p.Name, Type = p.Type, Length = p.Length, Precision = p.Precision, Scale = p.Scale, IsOutput = true, Value = v });
        }
        if (outs.Parameters.Count > 0) _out.Add(outs);
    }

    public List<ResultItem> BulkInsert(string table, List<ColumnInfo> columns, List<object[]> rows) => Run(() =>
    {
        var (db, name) = Qualified(table);
        var t = E.FindTable(db, name) ?? throw new SqlErr(208, $"No table '{table}'.");
        var cols = columns.Select(c => t.Col(c.Name.Trim('[', ']'))?.Name ?? throw new SqlErr(207, $"No column '{c.Name}'.")).ToList();
        var vals = rows.Select(r => cols.Select((c, i) => Types.Conv(r[i], null, t.Col(c))).ToArray()).ToList();
        // Bulk rows are checked against keys and foreign keys like an INSERT, while a SQL Server
        // bulk load skips foreign key checks unless CHECK_CONSTRAINTS is asked for.
        _out.Add(new RowCountItem { Count = InsertRows(t, cols, vals, new Frame { Db = t.Db }) });
    });

    public List<ResultItem> Transaction(bool begin, bool commit) => Run(() => E.Exec(begin ? "BEGIN" : commit ? "COMMIT" : "ROLLBACK"));

    List<ResultItem> Run(Action a)
    {
        lock (E.Sync)
        {
            _out = new List<ResultItem>();
            // The first error ends the whole batch or call; for many errors, such as key
            // violations, SQL Server ends only the statement and runs on.
            try { a(); }
            catch (SqlErr e) { _out.Add(new ErrorItem { Number = e.Number, Message = e.Message }); }
            catch (Exception e) when (e is not OutOfMemoryException)
            {
                _out.Add(new ErrorItem { Number = 8624, Message = "The SQL Server stand-in failed: " + e.Message });
            }
            return _out;
        }
    }

    static string At(string name) => string.IsNullOrEmpty(name) || name.StartsWith('@') ? name : "@" + name;

    /// <summary>Runs statements until one returns; true when a RETURN ended them.</summary>
    bool Block(IEnumerable<TSqlStatement> statements, Frame f) => statements.Any(st => Do(st, f));

    bool Do(TSqlStatement st, Frame f)
    {
        switch (st)
        {
            case SelectStatement { Into: null, WithCtesAndXmlNamespaces: null } s: Select(s, f); break;
            case InsertStatement { InsertSpecification: { OutputClause: null, OutputIntoClause: null } } i: Insert(i, f); break;
            case UpdateStatement { UpdateSpecification: { OutputClause: null, OutputIntoClause: null, TopRowFilter: null } } u: Update(u, f); break;
            case DeleteStatement { DeleteSpecification: { OutputClause: null, OutputIntoClause: null, TopRowFilter: null } } d: Delete(d, f); break;
            case IfStatement i:
                if (Cond(i.Predicate, f)) return Do(i.ThenStatement, f);
                return i.ElseStatement != null && Do(i.ElseStatement, f);
            case BeginEndBlockStatement b: return Block(b.StatementList.Statements, f);
            case ReturnStatement { Expression: null }: return true;
            case DeclareVariableStatement d:
                foreach (var v in d.Declarations)
                {
                    var t = Tr.TypeOf(v.DataType);
                    // Declaring a variable again replaces it, where SQL Server refuses the batch
                    // with error 134.
                    f.Vars[v.VariableName.Value] = new Var { Type = t, Value = v.Value == null ? null : Types.Conv(Eval(v.Value, f, out var vt), vt, t) };
                }
                break;
            case SetVariableStatement { AssignmentKind: AssignmentKind.Equals, Expression: not null } sv:
            {
                if (!f.Vars.TryGetValue(sv.Variable.Name, out var v)) throw new SqlErr(137, $"Variable {sv.Variable.Name} is not declared.");
                v.Value = Types.Conv(Eval(sv.Expression, f, out var t), t, v.Type);
                break;
            }
            case PredicateSetStatement { Options: SetOptions.NoCount } p: NoCount = p.IsOn; break;
            // Every RAISERROR ends the batch, whatever its severity; SQL Server only sends the
            // message and goes on with the next statement.
            case RaiseErrorStatement r: throw new SqlErr(50000, Types.ToText(Eval(r.FirstParameter, f, out var mt), mt));
            case ExecuteStatement { ExecuteSpecification.ExecutableEntity: ExecutableProcedureReference pr }
                when pr.ProcedureReference.ProcedureReference?.Name.BaseIdentifier.Value.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) == true
                     && pr.Parameters.Count == 1:
                Dynamic(Eval(pr.Parameters[0].ParameterValue, f, out _) as string, null, new List<Parameter>(), f.Db);
                break;
            case UseStatement u:
                // USE also runs in a procedure or in sp_executesql and moves the whole session;
                // SQL Server refuses USE in a procedure and restores the database after dynamic
                // SQL.
                Database = f.Db = E.Database(u.DatabaseName.Value).Name;
                break;
            case CreateDatabaseStatement c:
                if (E.Dbs.ContainsKey(c.DatabaseName.Value)) throw new SqlErr(1801, $"Database '{c.DatabaseName.Value}' exists already.");
                E.Dbs[c.DatabaseName.Value] = new Database { Name = c.DatabaseName.Value };
                break;
            case CreateTableStatement c: CreateTable(c, f); break;
            case CreateIndexStatement c: CreateIndex(c, f); break;
            case CreateViewStatement v: CreateView(v, f); break;
            case CreateProcedureStatement p: CreateProc(p, f); break;
            default: throw new SqlErr(102, $"The SQL Server stand-in does not run {st.GetType().Name}.");
        }
        return false;
    }

    internal object Eval(ScalarExpression e, Frame f, out ColumnInfo t)
    {
        var tr = new Tr(this, f);
        string sql = "SELECT " + tr.Expr(e, new Scope(), out t);
        return E.Rows(sql, tr.Args)[0][0];
    }

    bool Cond(BooleanExpression b, Frame f)
    {
        var tr = new Tr(this, f);
        return E.Rows($"SELECT CASE WHEN {tr.Bool(b, new Scope())} THEN 1 ELSE 0 END", tr.Args)[0][0] is 1L;
    }

    void Select(SelectStatement s, Frame f)
    {
        var tr = new Tr(this, f);
        var q = tr.Query(s.QueryExpression, null);
        var rows = E.Rows(q.Sql, tr.Args);
        if (q.Assign.Any(a => a != null))
        {
            foreach (var row in rows)
                for (int i = 0; i < row.Length; i++)
                {
                    var v = f.Vars[q.Assign[i]];
                    v.Value = Types.Conv(row[i], q.Types[i], v.Type);
                }
            return;
        }
        var rs = new ResultSetItem();
        for (int i = 0; i < q.Names.Count; i++) rs.Columns.Add(Types.Named(q.Types[i] ?? Types.Make(SqlType.Int), q.Names[i], true));
        foreach (var r in rows) rs.Rows.Add(r.Select((v, i) => Types.Out(v, rs.Columns[i])).ToArray());
        _out.Add(rs);
    }

    /// <summary>Calls a procedure; args bound by name, values as .NET values.</summary>
    Frame Call(Proc p, List<Parameter> args)
    {
        var pf = new Frame { Db = p.Db };
        var ps = p.Body.Parameters;
        var bound = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        foreach (var a in args)
        {
            var pp = ps.FirstOrDefault(x => x.VariableName.Value.Equals(At(a.Name), StringComparison.OrdinalIgnoreCase))
                     ?? throw new SqlErr(8145, $"Procedure {p.Name} has no parameter {a.Name}.");
            bound[pp.VariableName.Value] = a.Value;
        }
        foreach (var pp in ps)
        {
            var t = Tr.TypeOf(pp.DataType);
            object v;
            if (bound.TryGetValue(pp.VariableName.Value, out var b)) v = Types.Conv(b, null, t);
            else if (pp.Value != null) v = Types.Conv(Eval(pp.Value, pf, out var dt), dt, t);
            else throw new SqlErr(201, $"Procedure {p.Name} needs parameter {pp.VariableName.Value}.");
            pf.Vars[pp.VariableName.Value] = new Var { Type = t, Value = v };
        }
        bool noCount = NoCount;
        try { Block(p.Body.StatementList.Statements, pf); }
        finally { NoCount = noCount; }
        return pf;
    }

    /// <summary>sp_executesql: runs sql with the declared parameters bound by name from args; returns its frame (OUTPUT values).</summary>
    Frame Dynamic(string sql, string declarations, List<Parameter> args, string db)
    {
        var nf = new Frame { Db = db };
        foreach (Match m in Regex.Matches(declarations ?? "", @"(@[\w@#$]+)\s+(\w+)\s*(?:\(\s*(\w+)\s*(?:,\s*(\d+)\s*)?\))?(?:\s+(?:OUTPUT|OUT))?", RegexOptions.IgnoreCase))
        {
            var targs = new List<string>();
            if (m.Groups[3].Success) targs.Add(m.Groups[3].Value);
            if (m.Groups[4].Success) targs.Add(m.Groups[4].Value);
            var t = Types.FromName(m.Groups[2].Value, targs);
            string name = m.Groups[1].Value;
            var a = args.FirstOrDefault(x => name.Equals(At(x.Name), StringComparison.OrdinalIgnoreCase));
            nf.Vars[name] = new Var { Type = t, Value = Types.Conv(a?.Value, null, t) };
        }
        Block(E.Parse(sql), nf);
        return nf;
    }
}
