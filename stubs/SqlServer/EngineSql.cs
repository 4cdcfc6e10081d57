// SQL Server stand-in that serves only what PrincipalLibrary and database/ send: T-SQL queries and expressions
// translated to SQLite SQL, each expression with its SQL Server type (null = unknown, e.g. NULL).
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn;

/// <summary>A translated query: SQLite text, column names and types, and the variable each column assigns (SELECT @v = ...).</summary>
sealed class Query
{
    public string Sql;
    public List<string> Names = new();
    public List<ColumnInfo> Types = new();
    public List<string> Assign = new();
}

sealed class Src
{
    public string Alias;
    public List<ColumnInfo> Cols;
    public Table Table;
}

sealed class Scope
{
    public Scope Parent;
    public List<Src> Srcs = new();
}

/// <summary>Translates one statement's T-SQL for SQLite; variables become parameters collected in Args.</summary>
sealed class Tr
{
    readonly Session S;
    readonly Frame F;
    Engine E => S.E;
    public string Db;
    public readonly Dictionary<string, object> Args = new();
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    public Tr(Session s, Frame f, string db = null) { S = s; F = f; Db = db ?? f?.Db ?? s.Database; }

    static string Q(string id) => Engine.Q(id);
    static ColumnInfo T(SqlType t, int len = -1) => Types.Make(t, len);
    static string Last(MultiPartIdentifier m) => m.Identifiers[^1].Value;
    static bool Eq(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
    static Exception Unsupported(TSqlFragment f) =>
        new SqlErr(102, $"Incorrect syntax near '{(f.FirstTokenIndex >= 0 ? f.ScriptTokenStream?[f.FirstTokenIndex].Text : f.GetType().Name)}' ({f.GetType().Name} is not supported by the SQL Server stand-in).");

    public static ColumnInfo TypeOf(DataTypeReference dt, int defaultLength = 1)
    {
        string name = dt is SqlDataTypeReference s ? s.SqlDataTypeOption.ToString() : dt.Name.BaseIdentifier.Value;
        var args = dt is ParameterizedDataTypeReference p ? p.Parameters.Select(x => x is MaxLiteral ? "max" : x.Value).ToList() : new List<string>();
        return Types.FromName(name, args, defaultLength);
    }

    public (string db, string name) ObjName(SchemaObjectName o) =>
        (string.IsNullOrEmpty(o.DatabaseIdentifier?.Value) ? Db : o.DatabaseIdentifier.Value, o.BaseIdentifier.Value);

    public static string Text(SchemaObjectName o) => string.Join(".", o.Identifiers.Select(i => i.Value));

    public static string Cast(string sql, ColumnInfo from, ColumnInfo to, int style = 0) =>
        $"sscast({sql}, {(from == null ? -1 : (int)from.Type)}, {from?.Scale ?? 0}, {(int)to.Type}, {to.Length}, {to.Scale}, {style})";

    // ---------------- queries ----------------

    public Query Query(QueryExpression qe, Scope parent, bool positional = false)
    {
        switch (qe)
        {
            case QuerySpecification q: return Spec(q, parent, positional);
            case QueryParenthesisExpression p: return Query(p.QueryExpression, parent, positional);
            case BinaryQueryExpression b:
            {
                var a = Query(b.FirstQueryExpression, parent, positional);
                var c = Query(b.SecondQueryExpression, parent, positional);
                string op = b.BinaryQueryExpressionType switch
                {
                    BinaryQueryExpressionType.Union => "UNION", BinaryQueryExpressionType.Except => "EXCEPT", _ => "INTERSECT"
                } + (b.All ? " ALL" : "");
                for (int i = 0; i < a.Types.Count && i < c.Types.Count; i++) a.Types[i] = Types.Dominant(a.Types[i], c.Types[i]);
                a.Sql = $"SELECT * FROM ({a.Sql}) {op} SELECT * FROM ({c.Sql})";
                if (b.OrderByClause != null)
                    a.Sql += " ORDER BY " + string.Join(", ", b.OrderByClause.OrderByElements.Select(o =>
                        (OrderAlias(o.Expression, a, positional, out var col) ?? throw Unsupported(o))
                        + (col != null && Types.IsCi(col) ? " COLLATE CI" : "") + (o.SortOrder == SortOrder.Descending ? " DESC" : "")));
                return a;
            }
        }
        throw Unsupported(qe);
    }

    string OrderAlias(ScalarExpression e, Query q, bool positional, out ColumnInfo type)
    {
        type = null;
        if (e is IntegerLiteral il) { type = q.Types[int.Parse(il.Value) - 1]; return il.Value; }
        if (e is not ColumnReferenceExpression { MultiPartIdentifier.Identifiers.Count: 1 } c) return null;
        int i = q.Names.FindIndex(n => Eq(n, Last(c.MultiPartIdentifier)));
        if (i < 0) return null;
        type = q.Types[i];
        return positional ? Q("c" + i) : Q(q.Names[i]);
    }

    Query Spec(QuerySpecification q, Scope parent, bool positional)
    {
        var s = new Scope { Parent = parent };
        var r = new Query();
        string from = q.FromClause == null ? null : string.Join(", ", q.FromClause.TableReferences.Select(t => From(t, s)));
        var parts = new List<string>();
        void Add(string sql, string name, ColumnInfo t, string assign)
        {
            string alias = positional ? "c" + r.Names.Count : name;
            parts.Add(string.IsNullOrEmpty(alias) ? sql : sql + " AS " + Q(alias));
            r.Names.Add(name ?? "");
            r.Types.Add(t);
            r.Assign.Add(assign);
        }
        foreach (var el in q.SelectElements)
        {
            switch (el)
            {
                case SelectStarExpression st:
                {
                    string qual = st.Qualifier == null ? null : Last(st.Qualifier);
                    var srcs = s.Srcs.Where(x => qual == null || Eq(x.Alias, qual) || x.Table != null && Eq(x.Table.Name, qual)).ToList();
                    if (srcs.Count == 0)
                        throw qual == null ? new SqlErr(263, "Must specify table to select from.")
                            : new SqlErr(4104, $"The multi-part identifier \"{string.Join(".", st.Qualifier.Identifiers.Select(i => i.Value))}\" could not be bound.");
                    foreach (var src in srcs)
                        foreach (var col in src.Cols)
                            Add($"{Q(src.Alias)}.{Q(col.Name)}", col.Name, col, null);
                    break;
                }
                case SelectScalarExpression se:
                {
                    string sql = Expr(se.Expression, s, out var t);
                    string name = se.ColumnName?.Value ?? (se.Expression is ColumnReferenceExpression c ? Last(c.MultiPartIdentifier) : "");
                    Add(sql, name, t, null);
                    break;
                }
                case SelectSetVariable sv:
                {
                    string sql = Expr(Compound(sv.Variable, sv.AssignmentKind, sv.Expression), s, out var t);
                    Add(sql, null, t, sv.Variable.Name);
                    break;
                }
                default: throw Unsupported(el);
            }
        }
        string sqlText = "SELECT " + (q.UniqueRowFilter == UniqueRowFilter.Distinct ? "DISTINCT " : "") + string.Join(", ", parts);
        if (from != null) sqlText += " FROM " + from;
        if (q.WhereClause != null) sqlText += " WHERE " + Bool(q.WhereClause.SearchCondition, s);
        if (q.GroupByClause != null)
            sqlText += " GROUP BY " + string.Join(", ", q.GroupByClause.GroupingSpecifications.Select(g =>
                g is ExpressionGroupingSpecification eg ? Ci(Expr(eg.Expression, s, out var gt), gt) : throw Unsupported(g)));
        if (q.HavingClause != null) sqlText += " HAVING " + Bool(q.HavingClause.SearchCondition, s);
        if (q.OrderByClause != null) sqlText += " ORDER BY " + OrderBy(q.OrderByClause, s, r, positional);
        if (q.TopRowFilter != null)
        {
            if (q.TopRowFilter.Percent) throw Unsupported(q.TopRowFilter);
            sqlText += " LIMIT " + Expr(q.TopRowFilter.Expression, s, out _);
        }
        else if (q.OffsetClause != null)
            sqlText += $" LIMIT {(q.OffsetClause.FetchExpression == null ? "-1" : Expr(q.OffsetClause.FetchExpression, s, out _))} OFFSET {Expr(q.OffsetClause.OffsetExpression, s, out _)}";
        r.Sql = sqlText;
        return r;
    }

    static string Ci(string sql, ColumnInfo t) => Types.IsCi(t) ? sql + " COLLATE CI" : sql;

    string OrderBy(OrderByClause ob, Scope s, Query r, bool positional) =>
        string.Join(", ", ob.OrderByElements.Select(o =>
        {
            ColumnInfo t = null;
            string sql = r == null ? null : OrderAlias(o.Expression, r, positional, out t);
            if (sql == null) sql = Expr(o.Expression, s, out t);
            return Ci(sql, t) + (o.SortOrder == SortOrder.Descending ? " DESC" : "");
        }));

    public Query ViewQuery(View v)
    {
        if (v.Cached != null) return v.Cached;
        var tr = new Tr(S, null, v.Db);
        var q = tr.Query(v.Body.SelectStatement.QueryExpression, null, v.Body.Columns.Count > 0);
        if (v.Body.Columns.Count > 0) q.Names = v.Body.Columns.Select(c => c.Value).ToList();
        if (v.Body.Columns.Count > 0)
            q.Sql = "SELECT " + string.Join(", ", q.Names.Select((n, i) => $"{Q("c" + i)} AS {Q(n)}")) + $" FROM ({q.Sql})";
        return v.Cached = q;
    }

    public string From(TableReference tr, Scope s)
    {
        switch (tr)
        {
            case NamedTableReference n:
            {
                if (n.TableSampleClause != null || n.ForPath) throw Unsupported(n);
                var (db, name) = ObjName(n.SchemaObject);
                string alias = n.Alias?.Value ?? name;
                var d = E.Database(db);
                if (d.Tables.TryGetValue(name, out var t))
                {
                    s.Srcs.Add(new Src { Alias = alias, Cols = t.Cols, Table = t });
                    return $"{t.Sql} AS {Q(alias)}";
                }
                if (d.Views.TryGetValue(name, out var v))
                {
                    var vq = ViewQuery(v);
                    s.Srcs.Add(new Src { Alias = alias, Cols = vq.Names.Select((c, i) => Types.Named(vq.Types[i] ?? T(SqlType.Int), c)).ToList() });
                    return $"({vq.Sql}) AS {Q(alias)}";
                }
                throw new SqlErr(208, $"Invalid object name '{Text(n.SchemaObject)}'.");
            }
            case QualifiedJoin j:
            {
                string a = From(j.FirstTableReference, s), b = From(j.SecondTableReference, s);
                string kind = j.QualifiedJoinType switch
                {
                    QualifiedJoinType.Inner => "JOIN", QualifiedJoinType.LeftOuter => "LEFT JOIN",
                    QualifiedJoinType.RightOuter => "RIGHT JOIN", _ => "FULL JOIN"
                };
                return $"{a} {kind} {b} ON {Bool(j.SearchCondition, s)}";
            }
            case UnqualifiedJoin u when u.UnqualifiedJoinType == UnqualifiedJoinType.CrossJoin:
                return $"{From(u.FirstTableReference, s)} CROSS JOIN {From(u.SecondTableReference, s)}";
            case QueryDerivedTable dt:
            {
                bool named = dt.Columns.Count > 0;
                var q = Query(dt.QueryExpression, s.Parent, named);
                var names = named ? dt.Columns.Select(c => c.Value).ToList() : q.Names;
                string alias = dt.Alias?.Value ?? "";
                s.Srcs.Add(new Src { Alias = alias, Cols = names.Select((c, i) => Types.Named(q.Types[i] ?? T(SqlType.Int), c)).ToList() });
                string sql = named ? "SELECT " + string.Join(", ", names.Select((c, i) => $"{Q("c" + i)} AS {Q(c)}")) + $" FROM ({q.Sql})" : q.Sql;
                return $"({sql}) AS {Q(alias)}";
            }
            case JoinParenthesisTableReference p: return "(" + From(p.Join, s) + ")";
        }
        throw Unsupported(tr);
    }

    /// <summary>A predicate over one table under a given alias (filtered unique indexes).</summary>
    public string BoolOn(BooleanExpression b, Table t, string alias)
    {
        var s = new Scope();
        s.Srcs.Add(new Src { Alias = alias, Cols = t.Cols, Table = t });
        return Bool(b, s);
    }

    // ---------------- expressions ----------------

    string Column(MultiPartIdentifier m, Scope s, out ColumnInfo t)
    {
        string col = Last(m);
        string qual = m.Identifiers.Count > 1 ? m.Identifiers[^2].Value : null;
        for (var sc = s; sc != null; sc = sc.Parent)
        {
            Src found = null;
            ColumnInfo fc = null;
            foreach (var src in sc.Srcs)
            {
                if (qual != null && !Eq(src.Alias, qual) && !(src.Table != null && Eq(src.Table.Name, qual) && Eq(src.Alias, src.Table.Name))) continue;
                var c = src.Cols.FirstOrDefault(x => Eq(x.Name, col));
                if (c == null) continue;
                if (found != null) throw new SqlErr(209, $"Ambiguous column name '{col}'.");
                found = src;
                fc = c;
            }
            if (found != null)
            {
                t = fc;
                return $"{Q(found.Alias)}.{Q(fc.Name)}";
            }
        }
        throw qual == null ? new SqlErr(207, $"Invalid column name '{col}'.")
            : new SqlErr(4104, $"The multi-part identifier \"{string.Join(".", m.Identifiers.Select(i => i.Value))}\" could not be bound.");
    }

    string Var(string name, out ColumnInfo t)
    {
        if (!F.Vars.TryGetValue(name, out var v)) throw new SqlErr(137, $"Must declare the scalar variable \"{name}\".");
        string p = "@v_" + Regex.Replace(name.TrimStart('@').ToLowerInvariant(), "[^a-z0-9_]", "_");
        Args[p] = v.Value;
        t = v.Type;
        return p;
    }

    string Param(string name, object value)
    {
        Args[name] = value;
        return name;
    }

    static ScalarExpression Compound(VariableReference v, AssignmentKind k, ScalarExpression e)
    {
        if (k == AssignmentKind.Equals) return e;
        var type = k switch
        {
            AssignmentKind.AddEquals => BinaryExpressionType.Add, AssignmentKind.SubtractEquals => BinaryExpressionType.Subtract,
            AssignmentKind.MultiplyEquals => BinaryExpressionType.Multiply, AssignmentKind.DivideEquals => BinaryExpressionType.Divide,
            AssignmentKind.ModEquals => BinaryExpressionType.Modulo, AssignmentKind.BitwiseAndEquals => BinaryExpressionType.BitwiseAnd,
            AssignmentKind.BitwiseOrEquals => BinaryExpressionType.BitwiseOr, _ => BinaryExpressionType.BitwiseXor
        };
        return new BinaryExpression { BinaryExpressionType = type, FirstExpression = v, SecondExpression = e };
    }

    public static ScalarExpression Compound(string variable, AssignmentKind k, ScalarExpression e) =>
        Compound(new VariableReference { Name = variable }, k, e);

    public string Expr(ScalarExpression e, Scope s, out ColumnInfo t)
    {
        t = null;
        switch (e)
        {
            case IntegerLiteral i:
                t = long.TryParse(i.Value, out var l) && l is >= int.MinValue and <= int.MaxValue ? T(SqlType.Int) : T(SqlType.BigInt);
                return i.Value;
            case NumericLiteral n:
            {
                var digits = n.Value.TrimStart('-', '+');
                int dot = digits.IndexOf('.');
                byte scale = (byte)(dot < 0 ? 0 : digits.Length - dot - 1);
                t = Types.Make(SqlType.Decimal, -1, (byte)Math.Max(scale, digits.Replace(".", "").TrimStart('0').Length), scale);
                string r = double.Parse(n.Value, Inv).ToString("R", Inv);
                return r.Contains('.') || r.Contains('E') ? r : r + ".0";
            }
            case RealLiteral rl: t = T(SqlType.Float); return double.Parse(rl.Value, Inv).ToString("R", Inv);
            case MoneyLiteral ml: t = Types.Make(SqlType.Money, -1, 19, 4); return double.Parse(ml.Value.TrimStart('$'), Inv).ToString("R", Inv);
            case StringLiteral sl:
                t = T(sl.IsNational ? SqlType.NVarChar : SqlType.VarChar, Math.Max(1, sl.Value.Length));
                return "'" + sl.Value.Replace("'", "''") + "'";
            case NullLiteral: return "NULL";
            case BinaryLiteral bl: t = T(SqlType.VarBinary, (bl.Value.Length - 2) / 2); return "X'" + bl.Value[2..] + (bl.Value.Length % 2 == 1 ? "0" : "") + "'";
            case VariableReference v: return Var(v.Name, out t);
            case GlobalVariableExpression g:
                t = T(SqlType.Int);
                switch (g.Name.ToUpperInvariant())
                {
                    case "@@ROWCOUNT": return Param("@__rowcount", S.RowCount);
                    case "@@ERROR": return Param("@__error", (long)S.Error);
                    case "@@TRANCOUNT": return "0";
                    case "@@SPID": t = T(SqlType.SmallInt); return "51";
                    case "@@IDENTITY": t = Types.Make(SqlType.Decimal, -1, 38); return "NULL";
                    case "@@VERSION": case "@@SERVERNAME":
                        t = T(SqlType.NVarChar, 128);
                        return g.Name.Length == 9 ? "'Microsoft SQL Server stand-in'" : "'localhost'";
                }
                throw Unsupported(g);
            case ColumnReferenceExpression c when c.ColumnType == ColumnType.Regular && c.MultiPartIdentifier != null:
                return Column(c.MultiPartIdentifier, s, out t);
            case ParenthesisExpression p: return "(" + Expr(p.Expression, s, out t) + ")";
            case UnaryExpression u:
            {
                string x = Expr(u.Expression, s, out t);
                return u.UnaryExpressionType switch
                {
                    UnaryExpressionType.Negative => "(-" + x + ")", UnaryExpressionType.Positive => x, _ => "(~" + x + ")"
                };
            }
            case BinaryExpression b: return Binary(b, s, out t);
            case FunctionCall f: return Function(f, s, out t);
            case LeftFunctionCall lf:
            {
                string x = Text(lf.Parameters[0], s, out t);
                return $"substr({x}, 1, {Expr(lf.Parameters[1], s, out _)})";
            }
            case RightFunctionCall rf:
            {
                string x = Text(rf.Parameters[0], s, out t);
                return $"ssright({x}, {Expr(rf.Parameters[1], s, out _)})";
            }
            case CastCall cc:
            {
                string x = Expr(cc.Parameter, s, out var from);
                t = TypeOf(cc.DataType, 30);
                return Cast(x, from, t);
            }
            case ConvertCall cv:
            {
                string x = Expr(cv.Parameter, s, out var from);
                t = TypeOf(cv.DataType, 30);
                int style = cv.Style is IntegerLiteral st ? int.Parse(st.Value, Inv) : 0;
                return Cast(x, from, t, style);
            }
            case SearchedCaseExpression sc:
            {
                var sb = "CASE";
                foreach (var w in sc.WhenClauses)
                {
                    sb += $" WHEN {Bool(w.WhenExpression, s)} THEN {Expr(w.ThenExpression, s, out var wt)}";
                    t = Types.Dominant(t, wt);
                }
                if (sc.ElseExpression != null) { sb += " ELSE " + Expr(sc.ElseExpression, s, out var et); t = Types.Dominant(t, et); }
                return sb + " END";
            }
            case SimpleCaseExpression sc:
            {
                var sb = "CASE";
                foreach (var w in sc.WhenClauses)
                {
                    string a = Expr(sc.InputExpression, s, out var ta), b = Expr(w.WhenExpression, s, out var tb);
                    sb += $" WHEN {Cmp(a, ta, "=", b, tb)} THEN {Expr(w.ThenExpression, s, out var wt)}";
                    t = Types.Dominant(t, wt);
                }
                if (sc.ElseExpression != null) { sb += " ELSE " + Expr(sc.ElseExpression, s, out var et); t = Types.Dominant(t, et); }
                return sb + " END";
            }
            case CoalesceExpression ce:
            {
                var xs = new List<string>();
                foreach (var x in ce.Expressions) { xs.Add(Expr(x, s, out var xt)); t = Types.Dominant(t, xt); }
                return "coalesce(" + string.Join(", ", xs) + ")";
            }
            case NullIfExpression ni:
            {
                string a = Expr(ni.FirstExpression, s, out t), b = Expr(ni.SecondExpression, s, out var tb);
                return $"CASE WHEN {Cmp(a, t, "=", b, tb)} THEN NULL ELSE {a} END";
            }
            case IIfCall ii:
            {
                string a = Expr(ii.ThenExpression, s, out var ta), b = Expr(ii.ElseExpression, s, out var tb);
                t = Types.Dominant(ta, tb);
                return $"CASE WHEN {Bool(ii.Predicate, s)} THEN {a} ELSE {b} END";
            }
            case ScalarSubquery sq:
            {
                var q = Query(sq.QueryExpression, s);
                t = q.Types.Count > 0 ? q.Types[0] : null;
                return "(" + q.Sql + ")";
            }
            case ParameterlessCall pc:
                if (pc.ParameterlessCallType == ParameterlessCallType.CurrentTimestamp) { t = T(SqlType.DateTime); return "getdate()"; }
                t = T(SqlType.NVarChar, 128);
                return "'dbo'";
        }
        throw Unsupported(e);
    }

    /// <summary>An expression as text (for LIKE and string functions): non-text values converted as SQL Server does.</summary>
    string Text(ScalarExpression e, Scope s, out ColumnInfo t)
    {
        string x = Expr(e, s, out t);
        if (t != null && !Types.IsText(t.Type)) { x = Cast(x, t, T(SqlType.NVarChar)); t = T(SqlType.NVarChar); }
        return x;
    }

    string Binary(BinaryExpression b, Scope s, out ColumnInfo t)
    {
        string x = Expr(b.FirstExpression, s, out var tx), y = Expr(b.SecondExpression, s, out var ty);
        bool xt = tx != null && Types.IsText(tx.Type), yt = ty != null && Types.IsText(ty.Type);
        if (b.BinaryExpressionType == BinaryExpressionType.Add && (xt || yt) && (xt || tx == null || !Types.IsNum(tx.Type)) && (yt || ty == null || !Types.IsNum(ty.Type)))
        {
            bool n = tx?.Type is SqlType.NVarChar or SqlType.NChar or SqlType.NText || ty?.Type is SqlType.NVarChar or SqlType.NChar or SqlType.NText;
            t = T(n ? SqlType.NVarChar : SqlType.VarChar, tx == null || ty == null || tx.Length < 0 || ty.Length < 0 ? -1 : tx.Length + ty.Length);
            if (tx != null && !xt) x = Cast(x, tx, t);
            if (ty != null && !yt) y = Cast(y, ty, t);
            return $"({x} || {y})";
        }
        if (tx != null && Types.IsDate(tx.Type) && b.BinaryExpressionType is BinaryExpressionType.Add or BinaryExpressionType.Subtract && ty != null && Types.IsNum(ty.Type))
        {
            t = tx;
            return $"ssdateadd('day', {(b.BinaryExpressionType == BinaryExpressionType.Add ? "" : "-")}({y}), {x})";
        }
        t = Types.Dominant(tx, ty);
        if (t != null && Types.IsInt(t.Type) && t.Type == SqlType.Bit) t = T(SqlType.Int);
        string op = b.BinaryExpressionType switch
        {
            BinaryExpressionType.Add => "+", BinaryExpressionType.Subtract => "-", BinaryExpressionType.Multiply => "*",
            BinaryExpressionType.Divide => "/", BinaryExpressionType.Modulo => "%", BinaryExpressionType.BitwiseAnd => "&",
            BinaryExpressionType.BitwiseOr => "|", _ => null
        };
        if (xt && !yt && ty != null) x = Cast(x, tx, ty);
        if (yt && !xt && tx != null) y = Cast(y, ty, tx);
        if (b.BinaryExpressionType == BinaryExpressionType.Divide && t != null && !Types.IsInt(t.Type)) x = $"CAST({x} AS REAL)";
        return op == null ? $"(({x} | {y}) - ({x} & {y}))" : $"({x} {op} {y})";
    }

    string Function(FunctionCall f, Scope s, out ColumnInfo t)
    {
        t = null;
        string name = f.FunctionName.Value.ToUpperInvariant();
        var ps = f.Parameters;
        string Arg(int i, out ColumnInfo at) => Expr(ps[i], s, out at);
        string A(int i) => Expr(ps[i], s, out _);
        string Part(int i) => ps[i] switch
        {
            IdentifierLiteral il => "'" + il.Value + "'",
            ColumnReferenceExpression c => "'" + Last(c.MultiPartIdentifier) + "'",
            _ => Expr(ps[i], s, out _)
        };
        string DateArg(int i)
        {
            string x = Expr(ps[i], s, out var at);
            return at == null || Types.IsDate(at.Type) ? x : Cast(x, at, T(SqlType.DateTime));
        }
        if (f.CallTarget != null) throw Unsupported(f);
        string over = "";
        if (f.OverClause != null)
        {
            var oc = f.OverClause;
            if (name is "ROW_NUMBER" or "RANK" or "DENSE_RANK" && (oc.OrderByClause == null || oc.OrderByClause.OrderByElements.Count == 0))
                throw new SqlErr(4112, $"The function '{name}' must have an OVER clause with ORDER BY.");
            over = " OVER (" + (oc.Partitions.Count > 0 ? "PARTITION BY " + string.Join(", ", oc.Partitions.Select(p => Ci(Expr(p, s, out var pt), pt))) + " " : "")
                   + (oc.OrderByClause != null ? "ORDER BY " + OrderBy(oc.OrderByClause, s, null, false) : "") + ")";
        }
        string distinct = f.UniqueRowFilter == UniqueRowFilter.Distinct ? "DISTINCT " : "";
        switch (name)
        {
            case "COUNT" or "COUNT_BIG":
                t = T(name == "COUNT" ? SqlType.Int : SqlType.BigInt);
                return ps.Count == 1 && ps[0] is ColumnReferenceExpression { ColumnType: ColumnType.Wildcard } ? "count(*)" + over : $"count({distinct}{A(0)}){over}";
            case "SUM" or "AVG":
            {
                string x = Arg(0, out var at);
                t = at == null ? null : at.Type switch
                {
                    SqlType.BigInt => at, SqlType.Int or SqlType.SmallInt or SqlType.TinyInt or SqlType.Bit => T(SqlType.Int),
                    SqlType.Decimal => Types.Make(SqlType.Decimal, -1, 38, name == "AVG" ? Math.Max(at.Scale, (byte)6) : at.Scale),
                    SqlType.Real => T(SqlType.Float), _ => at
                };
                string agg = $"{name.ToLowerInvariant()}({distinct}{x}){over}";
                return name == "AVG" && t != null && Types.IsInt(t.Type) ? $"CAST({agg} AS INTEGER)" : agg;
            }
            case "MIN" or "MAX":
            {
                string x = Arg(0, out t);
                return $"{name.ToLowerInvariant()}({Ci(x, t)}){over}";
            }
            case "ROW_NUMBER" or "RANK" or "DENSE_RANK": t = T(SqlType.BigInt); return name.ToLowerInvariant() + "()" + over;
            case "ISNULL":
            {
                string a = Arg(0, out t), b = Arg(1, out var tb);
                if (t == null) t = tb;
                else if (tb != null && Types.IsText(tb.Type) != Types.IsText(t.Type)) b = Cast(b, tb, t);
                return $"ifnull({a}, {b})";
            }
            case "COALESCE":
            {
                var xs = new List<string>();
                foreach (var p in ps) { xs.Add(Expr(p, s, out var xt)); t = Types.Dominant(t, xt); }
                return "coalesce(" + string.Join(", ", xs) + ")";
            }
            case "GETDATE" or "SYSDATETIME" or "CURRENT_TIMESTAMP": t = T(SqlType.DateTime); return "getdate()";
            case "GETUTCDATE" or "SYSUTCDATETIME": t = T(SqlType.DateTime); return "getutcdate()";
            case "NEWID": t = T(SqlType.UniqueIdentifier, 16); return "newid()";
            case "LEN": t = T(SqlType.Int); return $"sslen({Text(ps[0], s, out _)})";
            case "DATALENGTH":
            {
                string x = Arg(0, out var at);
                t = T(SqlType.Int);
                return at != null && at.Type is SqlType.NVarChar or SqlType.NChar or SqlType.NText ? $"(length({x}) * 2)" : $"length(CAST({x} AS BLOB))";
            }
            case "UPPER" or "LOWER": return $"{name.ToLowerInvariant()}({Text(ps[0], s, out t)})";
            case "LTRIM" or "RTRIM" or "TRIM": return $"{name.ToLowerInvariant()}({Text(ps[0], s, out t)}, ' ')";
            case "LEFT": return $"substr({Text(ps[0], s, out t)}, 1, {A(1)})";
            case "RIGHT": return $"ssright({Text(ps[0], s, out t)}, {A(1)})";
            case "SUBSTRING": return $"substr({Text(ps[0], s, out t)}, {A(1)}, {A(2)})";
            case "REPLACE": return $"ssreplace({Text(ps[0], s, out t)}, {Text(ps[1], s, out _)}, {Text(ps[2], s, out _)})";
            case "CHARINDEX":
                t = T(SqlType.Int);
                return $"sscharindex({Text(ps[0], s, out _)}, {Text(ps[1], s, out _)}, {(ps.Count > 2 ? A(2) : "1")})";
            case "REPLICATE": t = T(SqlType.NVarChar); return $"replace(hex(zeroblob({A(1)})), '00', {Text(ps[0], s, out _)})";
            case "CONCAT":
                t = T(SqlType.NVarChar);
                return "(" + string.Join(" || ", ps.Select(p => $"ifnull({Text(p, s, out _)}, '')")) + ")";
            case "ABS" or "ROUND" or "FLOOR" or "CEILING":
            {
                string x = Arg(0, out t);
                return name switch
                {
                    "ABS" => $"abs({x})",
                    "ROUND" => t != null && Types.IsInt(t.Type) ? $"CAST(round({x}, {A(1)}) AS INTEGER)" : $"round({x}, {A(1)})",
                    "FLOOR" => $"(CASE WHEN {x} < CAST({x} AS INTEGER) THEN CAST({x} AS INTEGER) - 1 ELSE CAST({x} AS INTEGER) END)",
                    _ => $"(CASE WHEN {x} > CAST({x} AS INTEGER) THEN CAST({x} AS INTEGER) + 1 ELSE CAST({x} AS INTEGER) END)"
                };
            }
            case "DATEADD": t = T(SqlType.DateTime); return $"ssdateadd({Part(0)}, {A(1)}, {DateArg(2)})";
            case "DATEDIFF": t = T(SqlType.Int); return $"ssdatediff({Part(0)}, {DateArg(1)}, {DateArg(2)})";
            case "DATEPART": t = T(SqlType.Int); return $"ssdatepart({Part(0)}, {DateArg(1)})";
            case "YEAR" or "MONTH" or "DAY": t = T(SqlType.Int); return $"ssdatepart('{name}', {DateArg(0)})";
            case "OBJECT_ID":
            {
                t = T(SqlType.Int);
                if (ps[0] is not StringLiteral sl) throw Unsupported(f);
                var parts = sl.Value.Split('.').Select(x => x.Trim('[', ']')).ToArray();
                var d = E.Database(parts.Length >= 3 ? parts[^3] : Db, false);
                string n = parts[^1];
                return d != null && (d.Tables.ContainsKey(n) || d.Views.ContainsKey(n) || d.Procs.ContainsKey(n))
                    ? ((n.ToUpperInvariant().GetHashCode() & 0x3fffffff) + 1).ToString(Inv) : "NULL";
            }
            case "DB_NAME": t = T(SqlType.NVarChar, 128); return "'" + Db.Replace("'", "''") + "'";
            case "SCOPE_IDENTITY" or "IDENT_CURRENT": t = Types.Make(SqlType.Decimal, -1, 38); return "NULL";
            case "ERROR_MESSAGE": t = T(SqlType.NVarChar, 4000); return Param("@__errmsg", S.Caught?.Message);
            case "ERROR_NUMBER" or "ERROR_SEVERITY" or "ERROR_STATE":
                t = T(SqlType.Int);
                return Param("@__err" + name, S.Caught == null ? null : name == "ERROR_NUMBER" ? S.Caught.Number : name == "ERROR_SEVERITY" ? S.Caught.Class : 1L);
        }
        throw new SqlErr(195, $"'{f.FunctionName.Value}' is not a recognized built-in function name.");
    }

    // ---------------- predicates ----------------

    /// <summary>Brings both sides of a comparison to one type as SQL Server does; true when the comparison is case-insensitive.</summary>
    static bool Unify(ref string a, ColumnInfo ta, ref string b, ColumnInfo tb)
    {
        if (ta == null || tb == null) return Types.IsCi(ta ?? tb);
        bool at = Types.IsText(ta.Type), bt = Types.IsText(tb.Type);
        if (at && !bt) { a = Cast(a, ta, tb); return Types.IsCi(tb); }
        if (bt && !at) { b = Cast(b, tb, ta); return Types.IsCi(ta); }
        return Types.IsCi(ta) && Types.IsCi(tb);
    }

    static string Cmp(string a, ColumnInfo ta, string op, string b, ColumnInfo tb) =>
        Unify(ref a, ta, ref b, tb) ? $"({a} {op} {b} COLLATE CI)" : $"({a} {op} {b})";

    public string Bool(BooleanExpression b, Scope s)
    {
        switch (b)
        {
            case BooleanComparisonExpression c:
            {
                string x = Expr(c.FirstExpression, s, out var tx), y = Expr(c.SecondExpression, s, out var ty);
                string op = c.ComparisonType switch
                {
                    BooleanComparisonType.Equals => "=", BooleanComparisonType.GreaterThan => ">", BooleanComparisonType.LessThan => "<",
                    BooleanComparisonType.GreaterThanOrEqualTo or BooleanComparisonType.NotLessThan => ">=",
                    BooleanComparisonType.LessThanOrEqualTo or BooleanComparisonType.NotGreaterThan => "<=",
                    BooleanComparisonType.NotEqualToBrackets or BooleanComparisonType.NotEqualToExclamation => "<>",
                    _ => throw Unsupported(c)
                };
                return Cmp(x, tx, op, y, ty);
            }
            case BooleanBinaryExpression bb:
                return $"({Bool(bb.FirstExpression, s)} {(bb.BinaryExpressionType == BooleanBinaryExpressionType.And ? "AND" : "OR")} {Bool(bb.SecondExpression, s)})";
            case BooleanNotExpression n: return $"(NOT {Bool(n.Expression, s)})";
            case BooleanParenthesisExpression p: return "(" + Bool(p.Expression, s) + ")";
            case BooleanIsNullExpression i: return $"({Expr(i.Expression, s, out _)} IS {(i.IsNot ? "NOT " : "")}NULL)";
            case LikePredicate lk:
            {
                string v = Text(lk.FirstExpression, s, out _), p = Text(lk.SecondExpression, s, out _);
                string esc = lk.EscapeExpression == null ? "NULL" : Expr(lk.EscapeExpression, s, out _);
                return $"({(lk.NotDefined ? "NOT " : "")}sslike({v}, {p}, {esc}))";
            }
            case InPredicate ip:
            {
                string x = Expr(ip.Expression, s, out var tx);
                string list;
                ColumnInfo ti;
                if (ip.Subquery != null)
                {
                    var q = Query(ip.Subquery.QueryExpression, s);
                    ti = q.Types.Count > 0 ? q.Types[0] : null;
                    list = q.Sql;
                }
                else
                {
                    var items = ip.Values.Select(v => (sql: Expr(v, s, out var vt), t: vt)).ToList();
                    ti = items.Select(i => i.t).FirstOrDefault(i => i != null && (tx == null || Types.IsText(i.Type) != Types.IsText(tx.Type)));
                    if (tx != null && !Types.IsText(tx.Type))
                        items = items.Select(i => i.t != null && Types.IsText(i.t.Type) ? (Cast(i.sql, i.t, tx), tx) : i).ToList();
                    list = string.Join(", ", items.Select(i => i.sql));
                    ti ??= items.Select(i => i.t).FirstOrDefault(i => i != null);
                }
                if (tx != null && ti != null && Types.IsText(tx.Type) && !Types.IsText(ti.Type)) { x = Cast(x, tx, ti); tx = ti; }
                if (Types.IsCi(tx ?? ti)) x = $"({x} COLLATE CI)";
                return $"({x} {(ip.NotDefined ? "NOT " : "")}IN ({list}))";
            }
            case BooleanTernaryExpression te:
            {
                string x = Expr(te.FirstExpression, s, out var tx), lo = Expr(te.SecondExpression, s, out var tl), hi = Expr(te.ThirdExpression, s, out var th);
                string r = $"({Cmp(x, tx, ">=", lo, tl)} AND {Cmp(x, tx, "<=", hi, th)})";
                return te.TernaryExpressionType == BooleanTernaryExpressionType.Between ? r : "(NOT " + r + ")";
            }
            case ExistsPredicate ex: return $"(EXISTS ({Query(ex.Subquery.QueryExpression, s).Sql}))";
        }
        throw Unsupported(b);
    }
}
