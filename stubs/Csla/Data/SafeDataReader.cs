// Stand-in for CSLA .NET (Csla.Data.SafeDataReader, ObjectAdapter), written from its callers in this repository.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace Csla.Data
{
    /// <summary>Reader whose typed getters turn NULL into the type's default; the indexer turns it into null.</summary>
    public class SafeDataReader : IDisposable
    {
        private readonly IDataReader _dr;

        public SafeDataReader(IDataReader dataReader) { _dr = dataReader; }

        public object this[string name] { get { object v = _dr[name]; return v is DBNull ? null : v; } }

        public bool Read() => _dr.Read();
        public bool NextResult() => _dr.NextResult();
        public bool IsDBNull(int i) => _dr.IsDBNull(i);

        private int Ordinal(string name, out bool isNull)
        {
            int i = _dr.GetOrdinal(name);
            isNull = _dr.IsDBNull(i);
            return i;
        }

        public string GetString(string name) { int i = Ordinal(name, out bool n); return n ? string.Empty : _dr.GetString(i); }
        public Guid GetGuid(string name) { int i = Ordinal(name, out bool n); return n ? Guid.Empty : _dr.GetGuid(i); }
        public bool GetBoolean(string name) { int i = Ordinal(name, out bool n); return !n && _dr.GetBoolean(i); }
        public int GetInt32(string name) { int i = Ordinal(name, out bool n); return n ? 0 : _dr.GetInt32(i); }
        public long GetInt64(string name) { int i = Ordinal(name, out bool n); return n ? 0 : _dr.GetInt64(i); }
        public decimal GetDecimal(string name) { int i = Ordinal(name, out bool n); return n ? 0m : _dr.GetDecimal(i); }
        public double GetDouble(string name) { int i = Ordinal(name, out bool n); return n ? 0d : _dr.GetDouble(i); }

        public SmartDate GetSmartDate(string name, bool emptyIsMin)
        {
            int i = Ordinal(name, out bool n);
            return n ? new SmartDate(emptyIsMin) : new SmartDate(_dr.GetDateTime(i), emptyIsMin);
        }

        public SmartDate GetSmartDate(string name, bool emptyIsMin, DateTimeKind kind)
        {
            int i = Ordinal(name, out bool n);
            return n ? new SmartDate(emptyIsMin) : new SmartDate(DateTime.SpecifyKind(_dr.GetDateTime(i), kind), emptyIsMin);
        }

        public void Dispose() => _dr.Dispose();
    }

    /// <summary>Copies the properties of a list of objects into a DataTable.</summary>
    public class ObjectAdapter
    {
        /// <summary>One column per listed property, in list order, typed from the property, and one row per item.
        /// With onlyListed false the other public properties follow the listed ones.</summary>
        public void Fill(DataTable dt, object source, List<string> columns, bool onlyListed)
        {
            var items = new List<object>();
            foreach (object item in (IEnumerable)source) items.Add(item);
            Type type = items.Count > 0 ? items[0].GetType() : null;
            if (type == null) foreach (Type t in source.GetType().GetInterfaces())
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IEnumerable<>)) type = t.GetGenericArguments()[0];
            var names = new List<string>(columns);
            if (!onlyListed && type != null)
                foreach (PropertyInfo p in type.GetProperties())
                    if (!names.Contains(p.Name) && p.CanRead && p.GetIndexParameters().Length == 0) names.Add(p.Name);
            var props = new List<PropertyInfo>();
            foreach (string name in names)
            {
                PropertyInfo p = Array.Find(type.GetProperties(), x => x.Name == name)
                    ?? throw new ArgumentException("Propriedade não encontrada: " + name);
                props.Add(p);
                if (!dt.Columns.Contains(name))
                {
                    Type ct = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                    dt.Columns.Add(name, ct == typeof(SmartDate) ? typeof(DateTime) : ct);
                }
            }
            foreach (object item in items)
            {
                DataRow row = dt.NewRow();
                for (int i = 0; i < props.Count; i++)
                {
                    object v = props[i].GetValue(item, null);
                    row[names[i]] = v is SmartDate sd ? sd.DBValue : v ?? DBNull.Value;
                }
                dt.Rows.Add(row);
            }
        }
    }
}
