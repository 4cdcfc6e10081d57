// SQL Server stand-in that serves only what PrincipalLibrary and database/ send: CREATE of tables, views,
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
            throw new SqlErr(2714, $"'{n}' exists already.");
        name = n;
        return d;
    }

    Table TableOf(SchemaObjectName o, Frame f)
    {
        var (db, n) = new Tr(this, f).ObjName(o);
        return E.Database(db).Tables.TryGetValue(n, out var t) ? t : throw new SqlErr(208, $"No table '{Tr.Text(o)}'.");
    }

    void CreateTable(CreateTableStatement c, Frame f)
    {
        var d = NewObject(c.SchemaObjectName, f, out var name);
        var t = new Table { Db = d.Name, Name = name };
        foreach (var cd in c.Definition.ColumnDefinitions)
        {
            var col = Types.Named(Tr.TypeOf(cd.DataType), cd.ColumnIdentifier.Value);
            // Only NULL, NOT NULL and DEFAULT are read from a column definition; a PRIMARY KEY,
            // UNIQUE or REFERENCES written on the column itself is passed over, where SQL Server
            // enforces it.
            col.Nullable = !cd.Constraints.OfType<NullableConstraintDefinition>().Any(n => !n.Nullable) && col.Type != SqlType.Timestamp;
            if (col.Type == SqlType.Timestamp) t.RowVersion = col.Name;
            if (cd.DefaultConstraint != null) t.Defaults[col.Name] = cd.DefaultConstraint.Expression;
            t.Cols.Add(col);
        }
        foreach (var con in c.Definition.TableConstraints) AddConstraint(t, con);
        E.Exec($"CREATE TABLE {t.Sql} (" + string.Join(", ", t.Cols.Select(x => $"{Q(x.Name)} {Types.SqliteDecl(x.Type)}{(x.Nullable ? "" : " NOT NULL")}")) + ")");
        foreach (var k in t.Keys) Index(t, k.Name, k.Cols);
        d.Tables[name] = t;
    }

    /// <summary>A named PRIMARY KEY, UNIQUE or FOREIGN KEY constraint of the table.</summary>
    void AddConstraint(Table t, ConstraintDefinition con)
    {
        switch (con)
        {
            case UniqueConstraintDefinition u:
            {
                var k = new Key { Name = u.ConstraintIdentifier.Value, Primary = u.IsPrimaryKey, Cols = u.Columns.Select(x => t.Col(Last(x.Column.MultiPartIdentifier)).Name).ToList() };
                if (u.IsPrimaryKey)
                    foreach (var n in k.Cols) t.Col(n).Nullable = false;
                t.Keys.Add(k);
                break;
            }
            case ForeignKeyConstraintDefinition fk:
            {
                var (rdb, rname) = new Tr(this, new Frame { Db = t.Db }).ObjName(fk.ReferenceTableName);
                // The referenced table may lie in another database here, while SQL Server refuses
                // cross-database foreign keys; nor are the referenced columns checked to be a
                // primary or unique key, as SQL Server requires.
                var rt = E.FindTable(rdb, rname) ?? throw new SqlErr(1767, $"Foreign key '{fk.ConstraintIdentifier.Value}' names no table '{Tr.Text(fk.ReferenceTableName)}'.");
                t.Fks.Add(new Fk
                {
                    Name = fk.ConstraintIdentifier.Value, Cols = fk.Columns.Select(x => t.Col(x.Value).Name).ToList(),
                    RefDb = rt.Db, RefTable = rt.Name, RefCols = fk.ReferencedTableColumns.Select(x => rt.Col(x.Value).Name).ToList()
                });
                break;
            }
            default: throw new SqlErr(102, $"The SQL Server stand-in does not take {con.GetType().Name}.");
        }
    }

    void Index(Table t, string name, List<string> cols) =>
        E.Exec($"CREATE INDEX {Q(t.Db + "." + t.Name + "." + name)} ON {t.Sql} ({string.Join(", ", cols.Select(Q))})");

    void CreateIndex(CreateIndexStatement c, Frame f)
    {
        if (c.Unique || c.FilterPredicate != null) throw new SqlErr(102, "The SQL Server stand-in takes plain indexes only.");
        var t = TableOf(c.OnName, f);
        Index(t, c.Name.Value, c.Columns.Select(x => t.Col(Last(x.Column.MultiPartIdentifier)).Name).ToList());
    }

    void CreateView(CreateViewStatement v, Frame f)
    {
        var d = NewObject(v.SchemaObjectName, f, out var name);
        d.Views[name] = new Tr(this, f, d.Name).Query(v.SelectStatement.QueryExpression, null);
    }

    void CreateProc(CreateProcedureStatement p, Frame f)
    {
        var d = NewObject(p.ProcedureReference.Name, f, out var name);
        d.Procs[name] = new Proc { Db = d.Name, Name = name, Body = p };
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
        if (!NoCount) _out.Add(new RowCountItem { Count = n });
    }

    /// <summary>INSERT INTO table (columns) VALUES (...), ...</summary>
    void Insert(InsertStatement ins, Frame f)
    {
        var spec = ins.InsertSpecification;
        if (spec.Target is not NamedTableReference target || spec.Columns.Count == 0 || spec.InsertSource is not ValuesInsertSource source)
            throw new SqlErr(102, "The SQL Server stand-in runs INSERT INTO table (columns) VALUES (...) only.");
        var t = TableOf(target.SchemaObject, f);
        var cols = spec.Columns.Select(c => t.Col(Last(c.MultiPartIdentifier))?.Name ?? throw new SqlErr(207, $"No column '{Last(c.MultiPartIdentifier)}'.")).ToList();
        var vals = new List<object[]>();
        foreach (var rv in source.RowValues)
        {
            var tr = new Tr(this, f);
            var types = new ColumnInfo[rv.ColumnValues.Count];
            var sql = rv.ColumnValues.Select((e, i) => tr.Expr(e, new Scope(), out types[i])).ToList();
            var row = E.Rows("SELECT " + string.Join(", ", sql), tr.Args)[0];
            vals.Add(row.Select((v, i) => Types.Conv(v, types[i], t.Col(cols[i]))).ToArray());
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
                    // A value given for the rowversion column is dropped for a fresh one, where
                    // SQL Server refuses an explicit value for it.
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

    /// <summary>The table of an UPDATE/DELETE without FROM, the FROM text that selects its rows, and their WHERE.</summary>
    (Table t, string from, string where) Target(TableReference target, FromClause fromClause, WhereClause where, Frame f, Tr tr, Scope s)
    {
        if (target is not NamedTableReference n || fromClause != null) throw new SqlErr(102, "The SQL Server stand-in runs UPDATE and DELETE of one table only.");
        var t = TableOf(n.SchemaObject, f);
        string from = tr.From(n, s);
        return (t, from, where == null ? "" : " WHERE " + tr.Bool(where.SearchCondition, s));
    }

    void Update(UpdateStatement u, Frame f)
    {
        var spec = u.UpdateSpecification;
        var tr = new Tr(this, f);
        var s = new Scope();
        var (t, from, where) = Target(spec.Target, spec.FromClause, spec.WhereClause, f, tr, s);
        var sets = new List<(ColumnInfo col, string sql, ColumnInfo type)>();
        foreach (var sc in spec.SetClauses)
        {
            if (sc is not AssignmentSetClause { AssignmentKind: AssignmentKind.Equals, Column: not null, Variable: null } a)
                throw new SqlErr(102, "The SQL Server stand-in runs SET column = value only.");
            var col = t.Col(Last(a.Column.MultiPartIdentifier)) ?? throw new SqlErr(207, $"No column '{Last(a.Column.MultiPartIdentifier)}'.");
            string sql = tr.Expr(a.NewValue, s, out var et);
            sets.Add((col, sql, et));
        }
        var rows = E.Rows($"SELECT {Q(s.Srcs[0].Alias)}.rowid{string.Concat(sets.Select(x => ", " + x.sql))} FROM {from}{where}", tr.Args);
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
                // Only this table's own keys and foreign keys are checked; changing a key that
                // rows of another table reference is not refused here, unlike SQL Server.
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
        var tr = new Tr(this, f);
        var s = new Scope();
        var (t, from, where) = Target(spec.Target, spec.FromClause, spec.WhereClause, f, tr, s);
        var ids = E.Rows($"SELECT {Q(s.Srcs[0].Alias)}.rowid FROM {from}{where}", tr.Args).Select(r => r[0]).ToList();
        if (ids.Count > 0)
        {
            string list = string.Join(", ", ids);
            // ON DELETE CASCADE or SET NULL of a foreign key is not read: any referencing row
            // refuses the delete, where SQL Server would act on the referencing rows.
            foreach (var (child, fk) in Referencing(t))
            {
                string match = Match(fk, child, "c", "p");
                string self = child == t ? $" AND c.rowid NOT IN ({list})" : "";
                if (E.Rows($"SELECT 1 FROM {child.Sql} AS c WHERE EXISTS (SELECT 1 FROM {t.Sql} AS p WHERE p.rowid IN ({list}) AND {match}){self} LIMIT 1").Count > 0)
                    throw new SqlErr(547, $"DELETE refused by REFERENCE constraint \"{fk.Name}\".");
            }
            E.Exec($"DELETE FROM {t.Sql} WHERE rowid IN ({list})");
        }
        Counted(ids.Count);
    }

    /// <summary>The join of a foreign key: each column of child row c equal to the referenced column of parent row p.</summary>
    static string Match(Fk fk, Table child, string c, string p) =>
        string.Join(" AND ", fk.Cols.Select((col, i) => $"{c}.{Q(col)} = {p}.{Q(fk.RefCols[i])}" + (Types.IsCi(child.Col(col)) ? " COLLATE CI" : "")));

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
            if (E.Rows($"SELECT 1 FROM {t.Sql} AS a WHERE {rows} AND EXISTS (SELECT 1 FROM {t.Sql} AS b WHERE b.rowid <> a.rowid AND {cond}) LIMIT 1").Count > 0)
                throw new SqlErr(2627, $"{verb} refused by {(k.Primary ? "PRIMARY" : "UNIQUE")} KEY constraint '{k.Name}'.");
        }
        foreach (var fk in t.Fks.Where(x => changed == null || x.Cols.Any(changed.Contains)))
        {
            var p = E.FindTable(fk.RefDb, fk.RefTable);
            string notNull = string.Join(" AND ", fk.Cols.Select(c => $"a.{Q(c)} IS NOT NULL"));
            if (E.Rows($"SELECT 1 FROM {t.Sql} AS a WHERE {rows} AND {notNull} AND NOT EXISTS (SELECT 1 FROM {p.Sql} AS p WHERE {Match(fk, t, "a", "p")}) LIMIT 1").Count > 0)
                throw new SqlErr(547, $"{verb} refused by FOREIGN KEY constraint \"{fk.Name}\".");
        }
    }
}
