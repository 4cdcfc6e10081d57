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

        /// <summary>The date as the reader returns it (SqlClient: DateTimeKind.Unspecified).</summary>
        public SmartDate GetSmartDate(string name, bool emptyIsMin) => GetSmartDate(name, emptyIsMin, DateTimeKind.Unspecified);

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
        /// The list is never empty and names every column wanted (onlyListed is always true).</summary>
        public void Fill(DataTable dt, object source, List<string> columns, bool onlyListed)
        {
            var items = new List<object>();
            foreach (object item in (IEnumerable)source) items.Add(item);
            PropertyInfo[] all = items[0].GetType().GetProperties();
            List<PropertyInfo> props = columns.ConvertAll(name => Array.Find(all, x => x.Name == name)
                ?? throw new ArgumentException("Propriedade não encontrada: " + name));
            foreach (PropertyInfo p in props)
                dt.Columns.Add(p.Name, p.PropertyType);
            foreach (object item in items)
            {
                DataRow row = dt.NewRow();
                foreach (PropertyInfo p in props)
                    row[p.Name] = p.GetValue(item, null) ?? DBNull.Value;
                dt.Rows.Add(row);
            }
        }
    }
}
