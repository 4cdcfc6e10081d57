// SQL Server stand-in that serves only what PrincipalLibrary and database/ send: T-SQL queries and expressions
// translated to SQLite SQL, each expression with its SQL Server type (null = unknown, e.g. NULL).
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

    public Tr(Session s, Frame f, string db = null) { S = s; F = f; Db = db ?? f?.Db ?? s.Database; }

    static string Q(string id) => Engine.Q(id);
    static ColumnInfo T(SqlType t, int len = -1) => Types.Make(t, len);
    static string Last(MultiPartIdentifier m) => m.Identifiers[^1].Value;
    static bool Eq(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
    static Exception Unsupported(TSqlFragment f) =>
        new SqlErr(102, $"The SQL Server stand-in does not run {f.GetType().Name} (near '{(f.FirstTokenIndex >= 0 ? f.ScriptTokenStream?[f.FirstTokenIndex].Text : "")}').");

    public static ColumnInfo TypeOf(DataTypeReference dt, int defaultLength = 1)
    {
        string name = dt is SqlDataTypeReference s ? s.SqlDataTypeOption.ToString() : dt.Name.BaseIdentifier.Value;
        var args = dt is ParameterizedDataTypeReference p ? p.Parameters.Select(x => x is MaxLiteral ? "max" : x.Value).ToList() : new List<string>();
        return Types.FromName(name, args, defaultLength);
    }

    public (string db, string name) ObjName(SchemaObjectName o) =>
        (string.IsNullOrEmpty(o.DatabaseIdentifier?.Value) ? Db : o.DatabaseIdentifier.Value, o.BaseIdentifier.Value);

    public static string Text(SchemaObjectName o) => string.Join(".", o.Identifiers.Select(i => i.Value));

    public static string Cast(string sql, ColumnInfo from, ColumnInfo to) =>
        $"sscast({sql}, {(from == null ? -1 : (int)from.Type)}, {from?.Scale ?? 0}, {(int)to.Type}, {to.Length}, {to.Scale})";

    // ---------------- queries ----------------

    public Query Query(QueryExpression qe, Scope parent)
    {
        // DISTINCT, GROUP BY, HAVING, OFFSET, and TOP with PERCENT or WITH TIES give error 102
        // here, though SQL Server runs them.
        if (qe is not QuerySpecification { UniqueRowFilter: not UniqueRowFilter.Distinct, GroupByClause: null, HavingClause: null, OffsetClause: null,
                TopRowFilter: null or { Percent: false, WithTies: false } } q)
            throw Unsupported(qe);
        var s = new Scope { Parent = parent };
        var r = new Query();
        string from = q.FromClause == null ? null : string.Join(", ", q.FromClause.TableReferences.Select(t => From(t, s)));
        var parts = new List<string>();
        void Add(string sql, string name, ColumnInfo t, string assign)
        {
            parts.Add(string.IsNullOrEmpty(name) ? sql : sql + " AS " + Q(name));
            r.Names.Add(name ?? "");
            r.Types.Add(t);
            r.Assign.Add(assign);
        }
        foreach (var el in q.SelectElements)
        {
            switch (el)
            {
                case SelectStarExpression:
                    foreach (var src in s.Srcs)
                        foreach (var col in src.Cols)
                            Add($"{Q(src.Alias)}.{Q(col.Name)}", col.Name, col, null);
                    break;
                case SelectScalarExpression se:
                {
                    string sql = Expr(se.Expression, s, out var t);
                    string name = se.ColumnName?.Value ?? (se.Expression is ColumnReferenceExpression c ? Last(c.MultiPartIdentifier) : "");
                    Add(sql, name, t, null);
                    break;
                }
                case SelectSetVariable sv when sv.AssignmentKind == AssignmentKind.Equals:
                    Add(Expr(sv.Expression, s, out var vt), null, vt, sv.Variable.Name);
                    break;
                default: throw Unsupported(el);
            }
        }
        string sqlText = "SELECT " + string.Join(", ", parts);
        if (from != null) sqlText += " FROM " + from;
        if (q.WhereClause != null) sqlText += " WHERE " + Bool(q.WhereClause.SearchCondition, s);
        if (q.OrderByClause != null) sqlText += " ORDER BY " + OrderBy(q.OrderByClause, s, r);
        if (q.TopRowFilter != null) sqlText += " LIMIT " + Expr(q.TopRowFilter.Expression, s, out _);
        r.Sql = sqlText;
        return r;
    }

    static string Ci(string sql, ColumnInfo t) => Types.IsCi(t) ? sql + " COLLATE CI" : sql;

    /// <summary>ORDER BY items; a plain name that the select list (r) gives a column names that column.</summary>
    string OrderBy(OrderByClause ob, Scope s, Query r) =>
        string.Join(", ", ob.OrderByElements.Select(o =>
        {
            ColumnInfo t = null;
            string sql = null;
            if (r != null && o.Expression is ColumnReferenceExpression { MultiPartIdentifier.Identifiers.Count: 1 } c
                && r.Names.FindIndex(n => Eq(n, Last(c.MultiPartIdentifier))) is var i && i >= 0)
                (sql, t) = (Q(r.Names[i]), r.Types[i]);
            sql ??= Expr(o.Expression, s, out t);
            return Ci(sql, t) + (o.SortOrder == SortOrder.Descending ? " DESC" : "");
        }));

    public string From(TableReference tr, Scope s)
    {
        switch (tr)
        {
            case NamedTableReference n:
            {
                var (db, name) = ObjName(n.SchemaObject);
                string alias = n.Alias?.Value ?? name;
                var d = E.Database(db);
                if (d.Tables.TryGetValue(name, out var t))
                {
                    s.Srcs.Add(new Src { Alias = alias, Cols = t.Cols, Table = t });
                    return $"{t.Sql} AS {Q(alias)}";
                }
                if (d.Views.TryGetValue(name, out var vq))
                {
                    s.Srcs.Add(new Src { Alias = alias, Cols = vq.Names.Select((c, i) => Types.Named(vq.Types[i] ?? T(SqlType.Int), c)).ToList() });
                    return $"({vq.Sql}) AS {Q(alias)}";
                }
                throw new SqlErr(208, $"No table or view '{Text(n.SchemaObject)}'.");
            }
            // RIGHT, FULL and CROSS joins give error 102 here, though SQL Server runs them.
            case QualifiedJoin j when j.QualifiedJoinType is QualifiedJoinType.Inner or QualifiedJoinType.LeftOuter:
            {
                string a = From(j.FirstTableReference, s), b = From(j.SecondTableReference, s);
                return $"{a} {(j.QualifiedJoinType == QualifiedJoinType.Inner ? "JOIN" : "LEFT JOIN")} {b} ON {Bool(j.SearchCondition, s)}";
            }
            case QueryDerivedTable dt:
            {
                var q = Query(dt.QueryExpression, s.Parent);
                string alias = dt.Alias?.Value ?? "";
                s.Srcs.Add(new Src { Alias = alias, Cols = q.Names.Select((c, i) => Types.Named(q.Types[i] ?? T(SqlType.Int), c)).ToList() });
                return $"({q.Sql}) AS {Q(alias)}";
            }
        }
        throw Unsupported(tr);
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
                if (found != null) throw new SqlErr(209, $"Column '{col}' is in more than one table.");
                found = src;
                fc = c;
            }
            if (found != null)
            {
                t = fc;
                return $"{Q(found.Alias)}.{Q(fc.Name)}";
            }
        }
        throw new SqlErr(qual == null ? 207 : 4104, $"No column '{string.Join(".", m.Identifiers.Select(i => i.Value))}' here.");
    }

    string Var(string name, out ColumnInfo t)
    {
        if (!F.Vars.TryGetValue(name, out var v)) throw new SqlErr(137, $"Variable {name} is not declared.");
        string p = "@v_" + Regex.Replace(name.TrimStart('@').ToLowerInvariant(), "[^a-z0-9_]", "_");
        Args[p] = v.Value;
        t = v.Type;
        return p;
    }

    public string Expr(ScalarExpression e, Scope s, out ColumnInfo t)
    {
        t = null;
        switch (e)
        {
            case IntegerLiteral i:
                // An integer literal outside the bigint range is typed bigint here. SQL Server
                // types it as decimal.
                t = long.TryParse(i.Value, out var l) && l is >= int.MinValue and <= int.MaxValue ? T(SqlType.Int) : T(SqlType.BigInt);
                return i.Value;
            case StringLiteral sl:
                t = T(sl.IsNational ? SqlType.NVarChar : SqlType.VarChar, Math.Max(1, sl.Value.Length));
                return "'" + sl.Value.Replace("'", "''") + "'";
            case NullLiteral: return "NULL";
            case VariableReference v: return Var(v.Name, out t);
            case ColumnReferenceExpression c when c.ColumnType == ColumnType.Regular && c.MultiPartIdentifier != null:
                return Column(c.MultiPartIdentifier, s, out t);
            case ParenthesisExpression p: return "(" + Expr(p.Expression, s, out t) + ")";
            case ScalarSubquery { QueryExpression: QuerySpecification { FromClause: null, SelectElements: [SelectScalarExpression { Expression: NullLiteral }] } }:
                return "(SELECT NULL)";
            case BinaryExpression b: return Binary(b, s, out t);
            case FunctionCall f: return Function(f, s, out t);
            case CastCall cc:
            {
                string x = Expr(cc.Parameter, s, out var from);
                t = TypeOf(cc.DataType, 30);
                return Cast(x, from, t);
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

    /// <summary>Text + text (concatenation), number + number and number * number.</summary>
    string Binary(BinaryExpression b, Scope s, out ColumnInfo t)
    {
        string x = Expr(b.FirstExpression, s, out var tx), y = Expr(b.SecondExpression, s, out var ty);
        if (b.BinaryExpressionType == BinaryExpressionType.Add && (tx != null && Types.IsText(tx.Type) || ty != null && Types.IsText(ty.Type)))
        {
            bool n = tx?.Type == SqlType.NVarChar || ty?.Type == SqlType.NVarChar;
            t = T(n ? SqlType.NVarChar : SqlType.VarChar, tx == null || ty == null || tx.Length < 0 || ty.Length < 0 ? -1 : tx.Length + ty.Length);
            return $"({x} || {y})";
        }
        t = Types.Dominant(tx, ty);
        // Only + and * are run; -, / and % give error 102, though SQL Server has them.
        return b.BinaryExpressionType switch
        {
            BinaryExpressionType.Add => $"({x} + {y})",
            BinaryExpressionType.Multiply => $"({x} * {y})",
            _ => throw Unsupported(b)
        };
    }

    string Function(FunctionCall f, Scope s, out ColumnInfo t)
    {
        t = null;
        string name = f.FunctionName.Value.ToUpperInvariant();
        var ps = f.Parameters;
        switch (name)
        {
            // COUNT of a column, or COUNT with DISTINCT, gives error 195 here; only COUNT(*) is
            // run.
            case "COUNT" when ps.Count == 1 && ps[0] is ColumnReferenceExpression { ColumnType: ColumnType.Wildcard }:
                t = T(SqlType.Int);
                return "count(*)";
            case "ROW_NUMBER" when f.OverClause?.OrderByClause != null:
                t = T(SqlType.BigInt);
                return "row_number() OVER (ORDER BY " + OrderBy(f.OverClause.OrderByClause, s, null) + ")";
            case "ISNULL":
            {
                string a = Expr(ps[0], s, out t), b = Expr(ps[1], s, out var tb);
                t ??= tb;
                return $"ifnull({a}, {b})";
            }
            case "GETDATE": t = T(SqlType.DateTime); return "getdate()";
            case "NEWID": t = T(SqlType.UniqueIdentifier, 16); return "newid()";
            case "LEN": t = T(SqlType.Int); return $"sslen({Text(ps[0], s, out _)})";
            case "LTRIM" or "RTRIM": return $"{name.ToLowerInvariant()}({Text(ps[0], s, out t)}, ' ')";
            case "YEAR": t = T(SqlType.Int); return $"CAST(strftime('%Y', {Expr(ps[0], s, out _)}) AS INTEGER)";
            case "DB_NAME" when ps.Count == 0: t = T(SqlType.NVarChar, 128); return "'" + Db.Replace("'", "''") + "'";
        }
        throw new SqlErr(195, $"The SQL Server stand-in has no function {f.FunctionName.Value} of this form.");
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

    public string Bool(BooleanExpression b, Scope s)
    {
        switch (b)
        {
            case BooleanComparisonExpression c:
            {
                string x = Expr(c.FirstExpression, s, out var tx), y = Expr(c.SecondExpression, s, out var ty);
                // The != spelling is not mapped and gives error 102. SQL Server accepts it as <>.
                string op = c.ComparisonType switch
                {
                    BooleanComparisonType.Equals => "=", BooleanComparisonType.GreaterThan => ">", BooleanComparisonType.LessThan => "<",
                    BooleanComparisonType.GreaterThanOrEqualTo => ">=", BooleanComparisonType.LessThanOrEqualTo => "<=",
                    BooleanComparisonType.NotEqualToBrackets => "<>",
                    _ => throw Unsupported(c)
                };
                return Unify(ref x, tx, ref y, ty) ? $"({x} {op} {y} COLLATE CI)" : $"({x} {op} {y})";
            }
            case BooleanBinaryExpression bb:
                return $"({Bool(bb.FirstExpression, s)} {(bb.BinaryExpressionType == BooleanBinaryExpressionType.And ? "AND" : "OR")} {Bool(bb.SecondExpression, s)})";
            case BooleanNotExpression n: return $"(NOT {Bool(n.Expression, s)})";
            case BooleanParenthesisExpression p: return "(" + Bool(p.Expression, s) + ")";
            case BooleanIsNullExpression i: return $"({Expr(i.Expression, s, out _)} IS {(i.IsNot ? "NOT " : "")}NULL)";
            case LikePredicate lk when lk.EscapeExpression == null:
                return $"({(lk.NotDefined ? "NOT " : "")}sslike({Text(lk.FirstExpression, s, out _)}, {Text(lk.SecondExpression, s, out _)}))";
            // IN with a subquery, like LIKE with ESCAPE above, gives error 102 here. SQL Server
            // runs both.
            case InPredicate ip when ip.Subquery == null:
            {
                string x = Expr(ip.Expression, s, out var tx);
                return $"({Ci(x, tx)} {(ip.NotDefined ? "NOT " : "")}IN ({string.Join(", ", ip.Values.Select(v => Expr(v, s, out _)))}))";
            }
            case ExistsPredicate ex: return $"(EXISTS ({Query(ex.Subquery.QueryExpression, s).Sql}))";
        }
        throw Unsupported(b);
    }
}
