// SQL Server stand-in that serves only what PrincipalLibrary and database/ send: one connection's session,
// running batches, procedure calls (RPC and EXEC), sp_executesql and the control flow of T-SQL.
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
    public int? Return;
}

enum Flow { Next, Return, Break, Continue }

sealed partial class Session : ISqlSession
{
    internal readonly Engine E;
    public string Database { get; private set; }
    internal bool NoCount, FmtOnly;
    internal long RowCount;
    internal int Error;
    internal SqlErr Caught;
    List<ResultItem> _out;
    readonly Stack<string> _procs = new();
    int _try, _line;

    public Session(Engine e, string database)
    {
        E = e;
        Database = database;
    }

    public List<ResultItem> ExecuteBatch(string sql) => Run(() => Block(E.Parse(sql), new Frame { Db = Database }));

    public List<ResultItem> ExecuteRpc(string procedure, List<Parameter> parameters) => Run(() =>
    {
        var parts = procedure.Split('.').Select(p => p.Trim().Trim('[', ']')).ToArray();
        string name = parts[^1], db = parts.Length >= 3 && parts[^3].Length > 0 ? parts[^3] : Database;
        if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
        {
            var args = parameters.Skip(2).Select(p => (p.Name, p.Value, (ColumnInfo)null)).ToList();
            var nf = Dynamic(parameters.Count > 0 ? parameters[0].Value as string : null, parameters.Count > 1 ? parameters[1].Value as string : null, args, db);
            _out.Add(new ReturnStatusItem());
            Outputs(parameters.Skip(2), nf);
            return;
        }
        var proc = FindProc(db, name, procedure);
        var (ret, pf) = Call(proc, parameters.Select(p => (p.Name, p.Value, (ColumnInfo)null)).ToList());
        _out.Add(new ReturnStatusItem { Value = ret });
        Outputs(parameters, pf);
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
        var parts = table.Split('.').Select(p => p.Trim().Trim('[', ']')).ToArray();
        var t = E.FindTable(parts.Length >= 3 && parts[^3].Length > 0 ? parts[^3] : Database, parts[^1])
                ?? throw new SqlErr(208, $"Invalid object name '{table}'.");
        var cols = columns.Select(c => c.Name.Trim('[', ']')).ToList();
        var vals = rows.Select(r => cols.Select((c, i) => Types.Conv(r[i], null, t.Col(c) ?? throw new SqlErr(207, $"Invalid column name '{c}'."))).ToArray()).ToList();
        _out.Add(new RowCountItem { Count = InsertRows(t, cols, vals, new Frame { Db = t.Db }) });
    });

    List<ResultItem> Run(Action a)
    {
        lock (E.Sync)
        {
            _out = new List<ResultItem>();
            _procs.Clear();
            _try = 0;
            try { a(); }
            catch (SqlErr e) { AddError(e); }
            catch (Exception e) when (e is not OutOfMemoryException)
            {
                AddError(new SqlErr(8624, "Internal error of the SQL Server stand-in: " + e.Message));
            }
            return _out;
        }
    }

    static string At(string name) => string.IsNullOrEmpty(name) || name.StartsWith('@') ? name : "@" + name;

    void AddError(SqlErr e)
    {
        Error = e.Number;
        _out.Add(new ErrorItem { Number = e.Number, Class = e.Class, Message = e.Message, Procedure = _procs.Count > 0 ? _procs.Peek() : "", Line = Math.Max(1, _line) });
    }

    Flow Block(IEnumerable<TSqlStatement> statements, Frame f)
    {
        foreach (var st in statements)
        {
            var fl = Stmt(st, f);
            if (fl != Flow.Next) return fl;
        }
        return Flow.Next;
    }

    Flow Stmt(TSqlStatement st, Frame f)
    {
        try
        {
            _line = st.StartLine;
            var fl = Do(st, f);
            if (st is not IfStatement and not BeginEndBlockStatement) Error = 0;
            return fl;
        }
        catch (SqlErr e) when (e.Continue && _try == 0)
        {
            AddError(e);
            return Flow.Next;
        }
    }

    Flow Do(TSqlStatement st, Frame f)
    {
        switch (st)
        {
            case SelectStatement s: Select(s, f); break;
            case InsertStatement i: Insert(i, f); break;
            case UpdateStatement u: Update(u, f); break;
            case DeleteStatement d: Delete(d, f); break;
            case IfStatement i:
                if (Cond(i.Predicate, f)) return Stmt(i.ThenStatement, f);
                return i.ElseStatement != null ? Stmt(i.ElseStatement, f) : Flow.Next;
            case WhileStatement w:
                while (Cond(w.Predicate, f))
                {
                    var fl = Stmt(w.Statement, f);
                    if (fl == Flow.Break) break;
                    if (fl == Flow.Return) return fl;
                }
                break;
            case BreakStatement: return Flow.Break;
            case ContinueStatement: return Flow.Continue;
            case BeginEndBlockStatement b: return Block(b.StatementList.Statements, f);
            case ReturnStatement r:
                f.Return = r.Expression == null ? 0 : Convert.ToInt32(Types.Conv(Eval(r.Expression, f, out var rt), rt, Types.Make(SqlType.Int)) ?? 0L);
                return Flow.Return;
            case DeclareVariableStatement d:
                foreach (var v in d.Declarations)
                {
                    var t = Tr.TypeOf(v.DataType);
                    f.Vars[v.VariableName.Value] = new Var { Type = t, Value = v.Value == null ? null : Types.Conv(Eval(v.Value, f, out var vt), vt, t) };
                }
                break;
            case SetVariableStatement sv when sv.Expression != null:
            {
                if (!f.Vars.TryGetValue(sv.Variable.Name, out var v)) throw new SqlErr(137, $"Must declare the scalar variable \"{sv.Variable.Name}\".");
                v.Value = Types.Conv(Eval(Tr.Compound(sv.Variable.Name, sv.AssignmentKind, sv.Expression), f, out var t), t, v.Type);
                RowCount = 1;
                break;
            }
            case PredicateSetStatement p:
                if (p.Options.HasFlag(SetOptions.NoCount)) NoCount = p.IsOn;
                if (p.Options.HasFlag(SetOptions.FmtOnly)) FmtOnly = p.IsOn;
                break;
            case RaiseErrorStatement r: RaiseError(r, f); break;
            case ThrowStatement t:
                if (t.ErrorNumber == null) throw Caught ?? new SqlErr(10704, "To rethrow an error, a THROW statement must be used inside a CATCH block.");
                throw new SqlErr(Convert.ToInt32(Eval(t.ErrorNumber, f, out _)), Types.ToText(Eval(t.Message, f, out var mt), mt));
            case ExecuteStatement x: Execute(x.ExecuteSpecification, f); break;
            case TryCatchStatement tc:
                _try++;
                try
                {
                    var fl = Block(tc.TryStatements.Statements, f);
                    _try--;
                    return fl;
                }
                catch (SqlErr e)
                {
                    _try--;
                    Caught = e;
                    return Block(tc.CatchStatements.Statements, f);
                }
            case UseStatement u:
                Database = f.Db = E.Database(u.DatabaseName.Value).Name;
                break;
            case CreateDatabaseStatement c:
                if (E.Dbs.ContainsKey(c.DatabaseName.Value))
                    throw new SqlErr(1801, $"Database '{c.DatabaseName.Value}' already exists. Choose a different database name.");
                E.Dbs[c.DatabaseName.Value] = new Database { Name = c.DatabaseName.Value };
                break;
            case CreateTableStatement c: CreateTable(c, f); break;
            case AlterTableAddTableElementStatement a: AlterTable(a, f); break;
            case CreateIndexStatement c: CreateIndex(c, f); break;
            case ViewStatementBody v: CreateView(v, f); break;
            case ProcedureStatementBody p: CreateProc(p, f); break;
            case DropObjectsStatement d: Drop(d, f); break;
            case PrintStatement or BeginTransactionStatement or CommitTransactionStatement or RollbackTransactionStatement or SaveTransactionStatement
                or InsertBulkStatement or AlterTableConstraintModificationStatement:
                break;
            default:
                if (st.GetType().Name.StartsWith("Set") && st is not SetVariableStatement) break;
                throw new SqlErr(102, $"Statement not supported by the SQL Server stand-in: {st.GetType().Name}.");
        }
        return Flow.Next;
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
        if (s.Into != null || s.WithCtesAndXmlNamespaces != null) throw new SqlErr(102, "SELECT INTO and WITH are not supported by the SQL Server stand-in.");
        var tr = new Tr(this, f);
        var q = tr.Query(s.QueryExpression, null);
        if (q.Assign.Any(a => a != null))
        {
            if (q.Assign.Any(a => a == null))
                throw new SqlErr(141, "A SELECT statement that assigns a value to a variable must not be combined with data-retrieval operations.");
            var rows = E.Rows(q.Sql, tr.Args);
            foreach (var row in rows)
                for (int i = 0; i < row.Length; i++)
                {
                    var v = f.Vars[q.Assign[i]];
                    v.Value = Types.Conv(row[i], q.Types[i], v.Type);
                }
            RowCount = rows.Count;
            return;
        }
        Result(q.Names, q.Types, FmtOnly ? new List<object[]>() : E.Rows(q.Sql, tr.Args));
    }

    void Result(List<string> names, List<ColumnInfo> types, List<object[]> rows)
    {
        var rs = new ResultSetItem();
        for (int i = 0; i < names.Count; i++)
        {
            var t = types[i];
            if (t == null)
            {
                object v = rows.Select(r => r[i]).FirstOrDefault(x => x != null);
                t = v switch
                {
                    long l => Types.Make(l is >= int.MinValue and <= int.MaxValue ? SqlType.Int : SqlType.BigInt),
                    double => Types.Make(SqlType.Float),
                    string => Types.Make(SqlType.NVarChar),
                    byte[] => Types.Make(SqlType.VarBinary),
                    _ => Types.Make(SqlType.Int)
                };
            }
            t = Types.Named(t, names[i], true);
            if (t.Type == SqlType.Decimal) t.Precision = 38;
            if (t.Length > 0 && (Types.IsText(t.Type) || Types.IsBin(t.Type) && t.Type != SqlType.Timestamp)
                && rows.Any(r => r[i] is string str && str.Length > t.Length || r[i] is byte[] b && b.Length > t.Length))
                t.Length = -1;
            rs.Columns.Add(t);
        }
        foreach (var r in rows) rs.Rows.Add(r.Select((v, i) => Types.Out(v, rs.Columns[i])).ToArray());
        _out.Add(rs);
        RowCount = rows.Count;
    }

    void RaiseError(RaiseErrorStatement r, Frame f)
    {
        object msg = Eval(r.FirstParameter, f, out var mt);
        int sev = Convert.ToInt32(Eval(r.SecondParameter, f, out _) ?? 16L);
        int state = Convert.ToInt32(Eval(r.ThirdParameter, f, out _) ?? 1L);
        int number = 50000;
        string text;
        if (msg is long n) { number = (int)n; text = $"Error {n}, severity {sev}, state {state} was raised, but no message with that error number was found in sys.messages."; }
        else
        {
            var args = r.OptionalParameters.Select(p => { var v = Eval(p, f, out var pt); return v == null ? "(null)" : Types.ToText(v, pt); }).ToList();
            int k = 0;
            text = Regex.Replace(Types.ToText(msg ?? "", mt), @"%[-+ 0#]*(\d+|\*)?(\.\d+)?(h|l)?([sdiuxXo%])",
                m => m.Value == "%%" ? "%" : k < args.Count ? args[k++] : "(null)");
        }
        var err = new SqlErr(number, text, true, (byte)Math.Clamp(sev, 0, 25));
        if (sev <= 10)
            _out.Add(new ErrorItem { Number = number, Class = (byte)sev, State = (byte)state, Message = text, Procedure = _procs.Count > 0 ? _procs.Peek() : "" });
        else throw err;
    }

    Proc FindProc(string db, string name, string display) =>
        E.Database(db).Procs.TryGetValue(name, out var p) ? p : throw new SqlErr(2812, $"Could not find stored procedure '{display}'.");

    /// <summary>Calls a procedure; args bound by name (or position when unnamed), values as storage or .NET values.</summary>
    (int ret, Frame f) Call(Proc p, List<(string name, object value, ColumnInfo type)> args)
    {
        var pf = new Frame { Db = p.Db };
        var ps = p.Body.Parameters;
        var bound = new Dictionary<string, (object value, ColumnInfo type)>(StringComparer.OrdinalIgnoreCase);
        for (int i = 0; i < args.Count; i++)
        {
            var a = args[i];
            ProcedureParameter pp;
            if (string.IsNullOrEmpty(a.name))
                pp = i < ps.Count ? ps[i] : throw new SqlErr(8144, $"Procedure or function {p.Name} has too many arguments specified.");
            else
                pp = ps.FirstOrDefault(x => x.VariableName.Value.Equals(At(a.name), StringComparison.OrdinalIgnoreCase))
                     ?? throw new SqlErr(8145, $"{a.name} is not a parameter for procedure {p.Name}.");
            bound[pp.VariableName.Value] = (a.value, a.type);
        }
        foreach (var pp in ps)
        {
            var t = Tr.TypeOf(pp.DataType);
            object v;
            if (bound.TryGetValue(pp.VariableName.Value, out var b) && !(b.value is DefaultValue)) v = Types.Conv(b.value, b.type, t);
            else if (pp.Value != null) v = Types.Conv(Eval(pp.Value, pf, out var dt), dt, t);
            else throw new SqlErr(201, $"Procedure or function '{p.Name}' expects parameter '{pp.VariableName.Value}', which was not supplied.");
            pf.Vars[pp.VariableName.Value] = new Var { Type = t, Value = v };
        }
        bool noCount = NoCount;
        _procs.Push(p.Name);
        try { Block(p.Body.StatementList?.Statements ?? (IEnumerable<TSqlStatement>)Array.Empty<TSqlStatement>(), pf); }
        finally
        {
            NoCount = noCount;
            _procs.Pop();
        }
        return (pf.Return ?? 0, pf);
    }

    sealed class DefaultValue { }

    /// <summary>sp_executesql: runs sql with the declared parameters bound from args; returns its frame (OUTPUT values).</summary>
    Frame Dynamic(string sql, string declarations, List<(string name, object value, ColumnInfo type)> args, string db)
    {
        if (sql == null) throw new SqlErr(214, "Procedure expects parameter '@statement' of type 'ntext/nchar/nvarchar'.");
        var nf = new Frame { Db = db };
        int k = 0;
        foreach (Match m in Regex.Matches(declarations ?? "", @"(@[\w@#$]+)\s+(\w+)\s*(?:\(\s*(\w+)\s*(?:,\s*(\d+)\s*)?\))?(?:\s+(?:OUTPUT|OUT))?", RegexOptions.IgnoreCase))
        {
            var targs = new List<string>();
            if (m.Groups[3].Success) targs.Add(m.Groups[3].Value);
            if (m.Groups[4].Success) targs.Add(m.Groups[4].Value);
            var t = Types.FromName(m.Groups[2].Value, targs);
            string name = m.Groups[1].Value;
            var a = args.FirstOrDefault(x => name.Equals(At(x.name), StringComparison.OrdinalIgnoreCase));
            if (a.name == null && k < args.Count && string.IsNullOrEmpty(args[k].name)) a = args[k];
            k++;
            nf.Vars[name] = new Var { Type = t, Value = Types.Conv(a.value, a.type, t) };
        }
        _procs.Push("");
        try { Block(E.Parse(sql), nf); }
        finally { _procs.Pop(); }
        return nf;
    }

    void Execute(ExecuteSpecification spec, Frame f)
    {
        switch (spec.ExecutableEntity)
        {
            case ExecutableStringList sl:
                Dynamic(string.Concat(sl.Strings.Select(x => Types.ToText(Eval(x, f, out var t) ?? "", t))), null, new(), f.Db);
                return;
            case ExecutableProcedureReference pr:
            {
                string db = f.Db, name;
                if (pr.ProcedureReference.ProcedureReference != null)
                {
                    var o = pr.ProcedureReference.ProcedureReference.Name;
                    name = o.BaseIdentifier.Value;
                    if (!string.IsNullOrEmpty(o.DatabaseIdentifier?.Value)) db = o.DatabaseIdentifier.Value;
                }
                else name = Types.ToText(Eval(pr.ProcedureReference.ProcedureVariable, f, out var nt), nt);
                var args = pr.Parameters.Select(p =>
                {
                    if (p.ParameterValue is DefaultLiteral) return (p.Variable?.Name, (object)new DefaultValue(), (ColumnInfo)null);
                    var v = Eval(p.ParameterValue, f, out var t);
                    return (p.Variable?.Name, v, t);
                }).ToList();
                Frame cf;
                int ret = 0;
                if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
                    cf = Dynamic(args.Count > 0 ? args[0].Item2 as string : null, args.Count > 1 ? args[1].Item2 as string : null, args.Skip(2).ToList(), f.Db);
                else if (name.StartsWith("sp_tablecollations", StringComparison.OrdinalIgnoreCase))
                {
                    Collations(args.Count > 0 ? args[0].Item2 as string : "", db);
                    return;
                }
                else (ret, cf) = Call(FindProc(db, name, name), args);
                foreach (var p in pr.Parameters.Where(p => p.IsOutput && p.ParameterValue is VariableReference))
                {
                    var target = f.Vars[((VariableReference)p.ParameterValue).Name];
                    string src = p.Variable?.Name;
                    if (src != null && cf.Vars.TryGetValue(src, out var sv)) target.Value = Types.Conv(sv.Value, sv.Type, target.Type);
                }
                if (spec.Variable != null && f.Vars.TryGetValue(spec.Variable.Name, out var rv)) rv.Value = Types.Conv((long)ret, Types.Make(SqlType.Int), rv.Type);
                return;
            }
        }
        throw new SqlErr(102, "EXEC form not supported by the SQL Server stand-in.");
    }

    /// <summary>sp_tablecollations_100, as SqlBulkCopy reads it: one row per column, no collation names.</summary>
    void Collations(string table, string db)
    {
        var parts = table.Split('.').Select(p => p.Trim().Trim('[', ']')).ToArray();
        var t = E.FindTable(parts.Length >= 3 ? parts[^3] : db, parts[^1]) ?? throw new SqlErr(208, $"Invalid object name '{table}'.");
        var rows = t.Cols.Select((c, i) => new object[] { (long)(i + 1), c.Name, null, null }).ToList();
        Result(new List<string> { "colid", "name", "tds_collation", "collation" },
            new List<ColumnInfo> { Types.Make(SqlType.Int), Types.Make(SqlType.NVarChar, 128), Types.Make(SqlType.VarBinary, 5), Types.Make(SqlType.NVarChar, 128) }, rows);
    }
}
