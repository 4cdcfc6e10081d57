// SQL Server stand-in that serves only what PrincipalLibrary and database/ send: CREATE/ALTER/DROP of tables, views,
// procedures and indexes, and INSERT/UPDATE/DELETE with SQL Server's key, reference, NOT NULL and rowversion rules.
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn;

sealed partial class Session
{
    static string Q(string id) => Engine.Q(id);
    static string Last(MultiPartIdentifier m) => m.Identifiers[^1].Value;

    // ---------------- DDL ----------------

    Database NewObject(SchemaObjectName o, Frame f, out string name)
    {
        var (db, n) = new Tr(this, f).ObjName(o);
        var d = E.Database(db);
        if (d.Tables.ContainsKey(n) || d.Views.ContainsKey(n) || d.Procs.ContainsKey(n))
            throw new SqlErr(2714, $"There is already an object named '{n}' in the database.");
        name = n;
        return d;
    }

    Table TableOf(SchemaObjectName o, Frame f)
    {
        var (db, n) = new Tr(this, f).ObjName(o);
        return E.Database(db).Tables.TryGetValue(n, out var t) ? t : throw new SqlErr(208, $"Invalid object name '{Tr.Text(o)}'.");
    }

    void CreateTable(CreateTableStatement c, Frame f)
    {
        var d = NewObject(c.SchemaObjectName, f, out var name);
        var t = new Table { Db = d.Name, Name = name };
        foreach (var cd in c.Definition.ColumnDefinitions) AddColumn(t, cd);
        foreach (var con in c.Definition.TableConstraints) AddConstraint(t, con, null);
        E.Exec($"CREATE TABLE {t.Sql} (" + string.Join(", ", t.Cols.Select(x => $"{Q(x.Name)} {Types.SqliteDecl(x.Type)}{(x.Nullable ? "" : " NOT NULL")}")) + ")");
        foreach (var k in t.Keys) Index(t, k.Name, k.Cols);
        d.Tables[name] = t;
        E.Invalidate();
    }

    void AddColumn(Table t, ColumnDefinition cd)
    {
        if (cd.DataType == null || cd.IdentityOptions != null)
            throw new SqlErr(102, $"Computed and IDENTITY columns are not supported by the SQL Server stand-in ('{cd.ColumnIdentifier.Value}').");
        var c = Types.Named(Tr.TypeOf(cd.DataType), cd.ColumnIdentifier.Value);
        if (t.Col(c.Name) != null) throw new SqlErr(2705, $"Column names in each table must be unique. Column name '{c.Name}' in table 'dbo.{t.Name}' is specified more than once.");
        c.Nullable = !cd.Constraints.OfType<NullableConstraintDefinition>().Any(n => !n.Nullable) && c.Type != SqlType.Timestamp;
        if (c.Type == SqlType.Timestamp) t.RowVersion = c.Name;
        if (cd.DefaultConstraint != null) t.Defaults[c.Name] = cd.DefaultConstraint.Expression;
        t.Cols.Add(c);
        foreach (var con in cd.Constraints.Where(x => x is not NullableConstraintDefinition)) AddConstraint(t, con, c.Name);
    }

    void AddConstraint(Table t, ConstraintDefinition con, string column)
    {
        List<string> Cols(IEnumerable<string> cs)
        {
            var l = cs.ToList();
            if (l.Count == 0 && column != null) l.Add(column);
            foreach (var n in l)
                if (t.Col(n) == null) throw new SqlErr(1911, $"Column name '{n}' does not exist in the target table or view.");
            return l.Select(n => t.Col(n).Name).ToList();
        }
        string Auto(string prefix) => $"{prefix}__{t.Name}__{Guid.NewGuid():N}"[..Math.Min(prefix.Length + t.Name.Length + 20, 128)];
        switch (con)
        {
            case UniqueConstraintDefinition u:
            {
                var k = new Key { Name = u.ConstraintIdentifier?.Value ?? Auto(u.IsPrimaryKey ? "PK" : "UQ"), Kind = u.IsPrimaryKey ? 0 : 1, Cols = Cols(u.Columns.Select(x => Last(x.Column.MultiPartIdentifier))) };
                if (u.IsPrimaryKey)
                {
                    if (t.Keys.Any(x => x.Kind == 0)) throw new SqlErr(1779, $"Table '{t.Name}' already has a primary key defined on it.");
                    foreach (var n in k.Cols) t.Col(n).Nullable = false;
                }
                t.Keys.Add(k);
                break;
            }
            case ForeignKeyConstraintDefinition fk:
            {
                var (rdb, rname) = new Tr(this, new Frame { Db = t.Db }).ObjName(fk.ReferenceTableName);
                var rt = E.FindTable(rdb, rname) ?? throw new SqlErr(1767, $"Foreign key '{fk.ConstraintIdentifier?.Value}' references invalid table '{Tr.Text(fk.ReferenceTableName)}'.");
                var refCols = fk.ReferencedTableColumns.Select(x => rt.Col(x.Value)?.Name ?? throw new SqlErr(1770, $"Foreign key references invalid column '{x.Value}' in referenced table '{rt.Name}'.")).ToList();
                if (refCols.Count == 0) refCols = rt.Keys.FirstOrDefault(x => x.Kind == 0)?.Cols ?? throw new SqlErr(1773, $"Table '{rt.Name}' has no primary key.");
                t.Fks.Add(new Fk { Name = fk.ConstraintIdentifier?.Value ?? Auto("FK"), Cols = Cols(fk.Columns.Select(x => x.Value)), RefDb = rt.Db, RefTable = rt.Name, RefCols = refCols });
                break;
            }
            case DefaultConstraintDefinition dc:
                t.Defaults[dc.Column?.Value ?? column] = dc.Expression;
                break;
            case CheckConstraintDefinition: break;
            default: throw new SqlErr(102, $"Constraint not supported by the SQL Server stand-in: {con.GetType().Name}.");
        }
    }

    void Index(Table t, string name, List<string> cols) =>
        E.Exec($"CREATE INDEX {Q(t.Db + "." + t.Name + "." + name)} ON {t.Sql} ({string.Join(", ", cols.Select(Q))})");

    void AlterTable(AlterTableAddTableElementStatement a, Frame f)
    {
        var t = TableOf(a.SchemaObjectName, f);
        foreach (var cd in a.Definition.ColumnDefinitions)
        {
            AddColumn(t, cd);
            var c = t.Cols[^1];
            E.Exec($"ALTER TABLE {t.Sql} ADD COLUMN {Q(c.Name)} {Types.SqliteDecl(c.Type)}");
            if (t.Defaults.TryGetValue(c.Name, out var def) || c.Type == SqlType.Timestamp)
                foreach (var row in E.Rows($"SELECT rowid FROM {t.Sql}"))
                    E.Exec($"UPDATE {t.Sql} SET {Q(c.Name)} = @v WHERE rowid = @r",
                        new Dictionary<string, object> { ["@v"] = c.Type == SqlType.Timestamp ? E.NextRowVersion() : Default(t, c, f), ["@r"] = row[0] });
        }
        int keys = t.Keys.Count;
        foreach (var con in a.Definition.TableConstraints) AddConstraint(t, con, null);
        foreach (var k in t.Keys.Skip(keys)) Index(t, k.Name, k.Cols);
        E.Invalidate();
    }

    void CreateIndex(CreateIndexStatement c, Frame f)
    {
        var t = TableOf(c.OnName, f);
        var cols = c.Columns.Select(x => t.Col(Last(x.Column.MultiPartIdentifier))?.Name
                                         ?? throw new SqlErr(1911, $"Column name '{Last(x.Column.MultiPartIdentifier)}' does not exist in the target table or view.")).ToList();
        if (c.Unique) t.Keys.Add(new Key { Name = c.Name.Value, Kind = 2, Cols = cols, Filter = c.FilterPredicate });
        Index(t, c.Name.Value, cols);
    }

    void CreateView(ViewStatementBody v, Frame f)
    {
        var (db, name) = new Tr(this, f).ObjName(v.SchemaObjectName);
        var d = v is CreateViewStatement ? NewObject(v.SchemaObjectName, f, out _) : E.Database(db);
        var view = new View { Db = d.Name, Name = name, Body = v };
        new Tr(this, f).ViewQuery(view);
        d.Views[name] = view;
        E.Invalidate();
    }

    void CreateProc(ProcedureStatementBody p, Frame f)
    {
        var o = p.ProcedureReference.Name;
        var (db, name) = new Tr(this, f).ObjName(o);
        var d = p is CreateProcedureStatement ? NewObject(o, f, out _) : E.Database(db);
        d.Procs[name] = new Proc { Db = d.Name, Name = name, Body = p };
    }

    void Drop(DropObjectsStatement d, Frame f)
    {
        foreach (var o in d.Objects)
        {
            var (db, name) = new Tr(this, f).ObjName(o);
            var dbo = E.Database(db);
            bool found = d switch
            {
                DropTableStatement => dbo.Tables.Remove(name, out var t) && E.Exec($"DROP TABLE {t.Sql}") >= 0,
                DropViewStatement => dbo.Views.Remove(name),
                DropProcedureStatement => dbo.Procs.Remove(name),
                _ => throw new SqlErr(102, $"Statement not supported by the SQL Server stand-in: {d.GetType().Name}.")
            };
            if (!found && !d.IsIfExists)
                throw new SqlErr(3701, $"Cannot drop the object '{Tr.Text(o)}', because it does not exist or you do not have permission.");
        }
        E.Invalidate();
    }

    // ---------------- DML ----------------

    object Default(Table t, ColumnInfo c, Frame f)
    {
        if (!t.Defaults.TryGetValue(c.Name, out var def)) return null;
        var v = Eval(def, new Frame { Db = t.Db, Vars = f.Vars }, out var dt);
        return Types.Conv(v, dt, c);
    }

    void Counted(long n)
    {
        RowCount = n;
        if (!NoCount) _out.Add(new RowCountItem { Count = n });
    }

    void Insert(InsertStatement ins, Frame f)
    {
        var spec = ins.InsertSpecification;
        if (spec.Target is not NamedTableReference target || spec.OutputClause != null || spec.OutputIntoClause != null)
            throw new SqlErr(102, "INSERT form not supported by the SQL Server stand-in.");
        var t = TableOf(target.SchemaObject, f);
        var cols = spec.Columns.Count > 0
            ? spec.Columns.Select(c => t.Col(Last(c.MultiPartIdentifier))?.Name ?? throw new SqlErr(207, $"Invalid column name '{Last(c.MultiPartIdentifier)}'.")).ToList()
            : t.Cols.Where(c => c.Type != SqlType.Timestamp).Select(c => c.Name).ToList();
        var vals = new List<object[]>();
        void Row(object[] row, IList<ColumnInfo> types)
        {
            if (row.Length != cols.Count)
                throw new SqlErr(row.Length > cols.Count ? 110 : 109, row.Length > cols.Count
                    ? "There are fewer columns in the INSERT statement than values specified in the VALUES clause. The number of values in the VALUES clause must match the number of columns specified in the INSERT statement."
                    : "There are more columns in the INSERT statement than values specified in the VALUES clause. The number of values in the VALUES clause must match the number of columns specified in the INSERT statement.");
            vals.Add(row.Select((v, i) => v is DefaultValue ? Default(t, t.Col(cols[i]), f) : Types.Conv(v, types[i], t.Col(cols[i]))).ToArray());
        }
        switch (spec.InsertSource)
        {
            case ValuesInsertSource v:
                foreach (var rv in v.RowValues)
                {
                    var tr = new Tr(this, f);
                    var types = new ColumnInfo[rv.ColumnValues.Count];
                    var sql = rv.ColumnValues.Select((e, i) => e is DefaultLiteral ? "NULL" : tr.Expr(e, new Scope(), out types[i])).ToList();
                    var row = E.Rows("SELECT " + string.Join(", ", sql), tr.Args)[0];
                    for (int i = 0; i < row.Length; i++)
                        if (rv.ColumnValues[i] is DefaultLiteral) row[i] = new DefaultValue();
                    Row(row, types);
                }
                break;
            case SelectInsertSource s:
            {
                var tr = new Tr(this, f);
                var q = tr.Query(s.Select, null);
                foreach (var row in E.Rows(q.Sql, tr.Args)) Row(row, q.Types);
                break;
            }
            default: throw new SqlErr(102, "INSERT ... EXEC is not supported by the SQL Server stand-in.");
        }
        Counted(InsertRows(t, cols, vals, f));
    }

    /// <summary>Inserts rows (storage values for cols), filling defaults and the rowversion, then checks keys and references.</summary>
    int InsertRows(Table t, List<string> cols, List<object[]> vals, Frame f)
    {
        if (vals.Count == 0) return 0;
        E.Exec("SAVEPOINT ins");
        try
        {
            long before = (long)E.Rows($"SELECT ifnull(max(rowid), 0) FROM {t.Sql}")[0][0];
            string sql = $"INSERT INTO {t.Sql} ({string.Join(", ", t.Cols.Select(c => Q(c.Name)))}) VALUES ({string.Join(", ", t.Cols.Select((c, i) => "@p" + i))})";
            foreach (var row in vals)
            {
                var args = new Dictionary<string, object>();
                for (int i = 0; i < t.Cols.Count; i++)
                {
                    var c = t.Cols[i];
                    int j = cols.FindIndex(x => x.Equals(c.Name, StringComparison.OrdinalIgnoreCase));
                    args["@p" + i] = c.Type == SqlType.Timestamp ? E.NextRowVersion() : j >= 0 ? row[j] : Default(t, c, f);
                }
                E.Exec(sql, args);
            }
            Check(t, $"a.rowid > {before}", "INSERT", null);
            E.Exec("RELEASE ins");
        }
        catch
        {
            E.Exec("ROLLBACK TO ins");
            E.Exec("RELEASE ins");
            throw;
        }
        return vals.Count;
    }

    /// <summary>The target table of an UPDATE/DELETE and the FROM text and alias that select its rows.</summary>
    (Table t, string from, string alias) Target(TableReference target, FromClause fromClause, Frame f, Tr tr, Scope s)
    {
        if (target is not NamedTableReference n) throw new SqlErr(102, "UPDATE/DELETE target not supported by the SQL Server stand-in.");
        if (fromClause == null)
        {
            var t = TableOf(n.SchemaObject, f);
            string sql = tr.From(n, s);
            return (t, sql, s.Srcs[0].Alias);
        }
        string from = string.Join(", ", fromClause.TableReferences.Select(x => tr.From(x, s)));
        string name = n.SchemaObject.BaseIdentifier.Value;
        var src = s.Srcs.FirstOrDefault(x => x.Table != null && x.Alias.Equals(name, StringComparison.OrdinalIgnoreCase))
                  ?? s.Srcs.FirstOrDefault(x => x.Table != null && x.Table.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                  ?? throw new SqlErr(208, $"Invalid object name '{Tr.Text(n.SchemaObject)}'.");
        return (src.Table, from, src.Alias);
    }

    string Where(WhereClause w, TopRowFilter top, Tr tr, Scope s) =>
        (w == null ? "" : " WHERE " + tr.Bool(w.SearchCondition, s)) + (top == null ? "" : " LIMIT " + tr.Expr(top.Expression, s, out _));

    void Update(UpdateStatement u, Frame f)
    {
        var spec = u.UpdateSpecification;
        if (spec.OutputClause != null || spec.OutputIntoClause != null) throw new SqlErr(102, "UPDATE ... OUTPUT is not supported by the SQL Server stand-in.");
        var tr = new Tr(this, f);
        var s = new Scope();
        var (t, from, alias) = Target(spec.Target, spec.FromClause, f, tr, s);
        var sets = new List<(ColumnInfo col, string sql, ColumnInfo type)>();
        foreach (var sc in spec.SetClauses)
        {
            if (sc is not AssignmentSetClause a || a.Column == null || a.Variable != null)
                throw new SqlErr(102, "UPDATE SET form not supported by the SQL Server stand-in.");
            var col = t.Col(Last(a.Column.MultiPartIdentifier)) ?? throw new SqlErr(207, $"Invalid column name '{Last(a.Column.MultiPartIdentifier)}'.");
            if (col.Type == SqlType.Timestamp) throw new SqlErr(272, "Cannot update a timestamp column.");
            var e = a.AssignmentKind == AssignmentKind.Equals ? a.NewValue
                : new BinaryExpression { FirstExpression = a.Column, SecondExpression = a.NewValue, BinaryExpressionType = a.AssignmentKind switch
                {
                    AssignmentKind.AddEquals => BinaryExpressionType.Add, AssignmentKind.SubtractEquals => BinaryExpressionType.Subtract,
                    AssignmentKind.MultiplyEquals => BinaryExpressionType.Multiply, _ => BinaryExpressionType.Divide
                } };
            string sql = tr.Expr(e, s, out var et);
            sets.Add((col, sql, et));
        }
        var rows = E.Rows($"SELECT {Q(alias)}.rowid{string.Concat(sets.Select(x => ", " + x.sql))} FROM {from}{Where(spec.WhereClause, spec.TopRowFilter, tr, s)}", tr.Args)
            .GroupBy(r => r[0]).Select(g => g.First()).ToList();
        if (rows.Count > 0)
        {
            string sql = $"UPDATE {t.Sql} SET {string.Join(", ", sets.Select((x, i) => $"{Q(x.col.Name)} = @p{i}"))}{(t.RowVersion != null ? $", {Q(t.RowVersion)} = @rv" : "")} WHERE rowid = @rid";
            E.Exec("SAVEPOINT upd");
            try
            {
                foreach (var r in rows)
                {
                    var args = new Dictionary<string, object> { ["@rid"] = r[0] };
                    for (int i = 0; i < sets.Count; i++) args["@p" + i] = Types.Conv(r[i + 1], sets[i].type, sets[i].col);
                    if (t.RowVersion != null) args["@rv"] = E.NextRowVersion();
                    E.Exec(sql, args);
                }
                Check(t, $"a.rowid IN ({string.Join(", ", rows.Select(r => r[0]))})", "UPDATE", sets.Select(x => x.col.Name).ToHashSet(StringComparer.OrdinalIgnoreCase));
                E.Exec("RELEASE upd");
            }
            catch
            {
                E.Exec("ROLLBACK TO upd");
                E.Exec("RELEASE upd");
                throw;
            }
        }
        Counted(rows.Count);
    }

    void Delete(DeleteStatement d, Frame f)
    {
        var spec = d.DeleteSpecification;
        if (spec.OutputClause != null || spec.OutputIntoClause != null) throw new SqlErr(102, "DELETE ... OUTPUT is not supported by the SQL Server stand-in.");
        var tr = new Tr(this, f);
        var s = new Scope();
        var (t, from, alias) = Target(spec.Target, spec.FromClause, f, tr, s);
        var ids = E.Rows($"SELECT DISTINCT {Q(alias)}.rowid FROM {from}{Where(spec.WhereClause, spec.TopRowFilter, tr, s)}", tr.Args).Select(r => r[0]).ToList();
        if (ids.Count > 0)
        {
            string list = string.Join(", ", ids);
            foreach (var (child, fk) in Referencing(t))
            {
                string match = string.Join(" AND ", fk.Cols.Select((c, i) => $"c.{Q(c)} = p.{Q(fk.RefCols[i])}" + (Types.IsCi(child.Col(c)) ? " COLLATE CI" : "")));
                string self = child == t ? $" AND c.rowid NOT IN ({list})" : "";
                if (E.Rows($"SELECT 1 FROM {child.Sql} AS c WHERE EXISTS (SELECT 1 FROM {t.Sql} AS p WHERE p.rowid IN ({list}) AND {match}){self} LIMIT 1").Count > 0)
                    throw new SqlErr(547, $"The DELETE statement conflicted with the REFERENCE constraint \"{fk.Name}\". The conflict occurred in database \"{child.Db}\", table \"dbo.{child.Name}\", column '{fk.Cols[0]}'.", true);
            }
            E.Exec($"DELETE FROM {t.Sql} WHERE rowid IN ({list})");
        }
        Counted(ids.Count);
    }

    IEnumerable<(Table child, Fk fk)> Referencing(Table t) =>
        from d in E.Dbs.Values
        from c in d.Tables.Values
        from fk in c.Fks
        where fk.RefDb.Equals(t.Db, StringComparison.OrdinalIgnoreCase) && fk.RefTable.Equals(t.Name, StringComparison.OrdinalIgnoreCase)
        select (c, fk);

    /// <summary>Checks unique keys and references for the rows matching rows (over alias a); changed = updated columns (null: all).</summary>
    void Check(Table t, string rows, string verb, HashSet<string> changed)
    {
        foreach (var k in t.Keys.Where(k => changed == null || k.Cols.Any(changed.Contains)))
        {
            string cond = string.Join(" AND ", k.Cols.Select(c => $"b.{Q(c)} IS a.{Q(c)}" + (Types.IsCi(t.Col(c)) ? " COLLATE CI" : "")));
            string fa = "", fb = "";
            if (k.Filter != null)
            {
                var tr = new Tr(this, new Frame { Db = t.Db });
                fa = " AND " + tr.BoolOn(k.Filter, t, "a");
                fb = " AND " + tr.BoolOn(k.Filter, t, "b");
            }
            var dup = E.Rows($"SELECT {string.Join(", ", k.Cols.Select(c => "a." + Q(c)))} FROM {t.Sql} AS a WHERE {rows}{fa} AND EXISTS (SELECT 1 FROM {t.Sql} AS b WHERE b.rowid <> a.rowid AND {cond}{fb}) LIMIT 1");
            if (dup.Count == 0) continue;
            string vals = string.Join(", ", dup[0].Select((v, i) => v == null ? "<NULL>" : Types.ToText(v, t.Col(k.Cols[i]))));
            throw k.Kind == 2
                ? new SqlErr(2601, $"Cannot insert duplicate key row in object 'dbo.{t.Name}' with unique index '{k.Name}'. The duplicate key value is ({vals}).", true, 14)
                : new SqlErr(2627, $"Violation of {(k.Kind == 0 ? "PRIMARY KEY" : "UNIQUE KEY")} constraint '{k.Name}'. Cannot insert duplicate key in object 'dbo.{t.Name}'. The duplicate key value is ({vals}).", true, 14);
        }
        foreach (var fk in t.Fks.Where(x => changed == null || x.Cols.Any(changed.Contains)))
        {
            var p = E.FindTable(fk.RefDb, fk.RefTable);
            if (p == null) continue;
            string notNull = string.Join(" AND ", fk.Cols.Select(c => $"a.{Q(c)} IS NOT NULL"));
            string match = string.Join(" AND ", fk.Cols.Select((c, i) => $"p.{Q(fk.RefCols[i])} = a.{Q(c)}" + (Types.IsCi(t.Col(c)) ? " COLLATE CI" : "")));
            if (E.Rows($"SELECT 1 FROM {t.Sql} AS a WHERE {rows} AND {notNull} AND NOT EXISTS (SELECT 1 FROM {p.Sql} AS p WHERE {match}) LIMIT 1").Count > 0)
                throw new SqlErr(547, $"The {verb} statement conflicted with the FOREIGN KEY constraint \"{fk.Name}\". The conflict occurred in database \"{p.Db}\", table \"dbo.{p.Name}\", column '{fk.RefCols[0]}'.", true);
        }
        if (changed == null) return;
        foreach (var (child, fk) in Referencing(t).Where(x => x.fk.RefCols.Any(changed.Contains)))
        {
            string notNull = string.Join(" AND ", fk.Cols.Select(c => $"c.{Q(c)} IS NOT NULL"));
            string match = string.Join(" AND ", fk.Cols.Select((c, i) => $"p.{Q(fk.RefCols[i])} = c.{Q(c)}" + (Types.IsCi(child.Col(c)) ? " COLLATE CI" : "")));
            if (E.Rows($"SELECT 1 FROM {child.Sql} AS c WHERE {notNull} AND NOT EXISTS (SELECT 1 FROM {t.Sql} AS p WHERE {match}) LIMIT 1").Count > 0)
                throw new SqlErr(547, $"The UPDATE statement conflicted with the REFERENCE constraint \"{fk.Name}\". The conflict occurred in database \"{child.Db}\", table \"dbo.{child.Name}\", column '{fk.Cols[0]}'.", true);
        }
    }
}
