/*
 * Reads views and runs procedures for the Cytator bases by reflection. GetProperties finds and
 * caches a class's public properties; Select builds a SELECT over the class's [View], binds the
 * filter's arguments and fills one object per row; Execute sends selected properties as parameters
 * of a stored procedure. Open is the shared way to get an opened connection from a connector, and
 * ToDbValue maps null and DateTime.MinValue to DBNull for every parameter.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Text;
using CoreLibrary.Connector;
using CoreLibrary.Core.Helpers;
using CoreLibrary.Message;
using CoreLibrary.Resources;
using OtimizaCoreSF;

namespace CoreLibrary.DataAccess
{
    /// <summary>
    /// Leitura das views e execução das procedures das classes Cytator, por reflexão sobre suas propriedades.
    /// </summary>
    internal static class CytatorData
    {
        /// <summary>
        /// Cache shared by all threads, filled once per type on first use.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, PropertyInfo[]> _properties = new ConcurrentDictionary<Type, PropertyInfo[]>();

        /// <summary>
        /// Propriedades públicas declaradas pela classe de negócio e suas bases (não pelas bases da biblioteca nem do Csla).
        /// </summary>
        internal static PropertyInfo[] GetProperties(Type type)
        {
            return _properties.GetOrAdd(type, t =>
            {
                List<PropertyInfo> list = new List<PropertyInfo>();
                // Walks up from the given type and stops at the first type from this library's
                // assembly or from Csla, so properties such as IsDirty are never mapped.
                for (; t != null && t.Assembly != typeof(CytatorData).Assembly && t.Assembly != typeof(Csla.SmartDate).Assembly; t = t.BaseType)
                {
                    foreach (PropertyInfo p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                    {
                        // Indexers are skipped, and since derived types come first, a same-named
                        // property in a base type is not added again.
                        if (p.GetIndexParameters().Length == 0 && !list.Exists(x => x.Name == p.Name))
                            list.Add(p);
                    }
                }
                return list.ToArray();
            });
        }

        internal static bool Has<A>(PropertyInfo p) where A : Attribute
        {
            return Attribute.IsDefined(p, typeof(A), true);
        }

        internal static A Get<A>(Type type) where A : Attribute
        {
            return (A)Attribute.GetCustomAttribute(type, typeof(A), true);
        }

        internal static object ToDbValue(object value)
        {
            // Both null and DateTime.MinValue are sent as DBNull.
            if (value == null || (value is DateTime && (DateTime)value == DateTime.MinValue))
                return DBNull.Value;
            return value;
        }

        internal static CytatorSqlConnection Open(CytatorSqlConnector connector)
        {
            CytatorSqlConnection cn = connector.CreateConnection();
            try
            {
                cn.Open();
            }
            catch (Exception ex)
            {
                // The failed connection is disposed before being wrapped in Csla's
                // DatabaseConnectionException.
                cn.Dispose();
                throw new Csla.DatabaseConnectionException(cn.SqlConnection, ex);
            }
            return cn;
        }

        /// <summary>
        /// SELECT [TOP n] * FROM view [WHERE filtro] [ORDER BY ...], com cada "?" do filtro ligado ao argumento de mesma ordem.
        /// Cada registro cria um T pelo construtor não público e preenche as propriedades de mesmo nome da coluna.
        /// </summary>
        internal static Mensagem Select<T>(out List<T> list, QueryOptions options, string filter, object[] args,
            Func<T, CytatorSqlConnector> connector, Action<T> loaded)
        {
            // Assigned before the try, so the caller gets a list on failure too, empty in that
            // case.
            list = new List<T>();
            try
            {
                ViewAttribute view = Get<ViewAttribute>(typeof(T));
                if (view == null)
                    throw new InvalidOperationException(string.Format(CoreTexts.ViewNaoInformada, typeof(T).Name));

                // GetConnector is an instance method, so a fresh instance is created just to ask
                // for the connector.
                using (CytatorSqlConnection cn = Open(connector(Create<T>())))
                using (CytatorSqlCommand cm = cn.CreateCommand())
                {
                    StringBuilder sql = new StringBuilder("SELECT ");
                    // Top 10, view vwX, filter "Id = ?" and OrderBy "Nome" give "SELECT TOP 10 *
                    // FROM vwX WHERE Id = @p0 ORDER BY Nome"; Top 0 or less adds no TOP.
                    if (options.Top > 0)
                        sql.Append("TOP ").Append(options.Top).Append(' ');
                    sql.Append("* FROM ").Append(view.ViewName);
                    if (!string.IsNullOrEmpty(filter))
                        sql.Append(" WHERE ").Append(SqlFilter.Bind(filter, args, cm.Parameters));
                    if (!string.IsNullOrEmpty(options.OrderBy))
                        sql.Append(" ORDER BY ").Append(options.OrderBy);
                    cm.CommandType = CommandType.Text;
                    cm.CommandText = sql.ToString();

                    using (SqlDataReader dr = cm.ExecuteReader())
                    {
                        // Matched once per result, not per row.
                        PropertyInfo[] properties = Columns(typeof(T), dr);
                        while (dr.Read())
                        {
                            T item = Create<T>();
                            Fill(item, dr, properties);
                            // Null for read-only classes; business classes pass OnFetched.
                            loaded?.Invoke(item);
                            list.Add(item);
                        }
                    }
                }
                return new Mensagem();
            }
            catch (Exception ex)
            {
                // Any error, including a missing view or a failed connection, is returned as a
                // failure message instead of thrown.
                return MessageFactory.Failure(ex);
            }
        }

        /// <summary>
        /// Propriedades graváveis (não [Ignore]) que têm coluna de mesmo nome no resultado.
        /// </summary>
        internal static PropertyInfo[] Columns(Type type, IDataRecord dr)
        {
            // Column names match properties case-insensitively.
            HashSet<string> columns = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < dr.FieldCount; i++)
                columns.Add(dr.GetName(i));
            // Private setters count, so read-only properties with a private setter are filled too.
            return GetProperties(type).Where(p => !Has<IgnoreAttribute>(p) && p.GetSetMethod(true) != null && columns.Contains(p.Name)).ToArray();
        }

        internal static void Fill(object item, IDataRecord dr, PropertyInfo[] properties)
        {
            foreach (PropertyInfo p in properties)
            {
                object value = dr[p.Name];
                // A DBNull column leaves the property at its constructor value; other values go to
                // the setter with no conversion.
                if (!(value is DBNull))
                    p.GetSetMethod(true).Invoke(item, new[] { value });
            }
        }

        internal static T Create<T>()
        {
            // The true argument allows a non-public parameterless constructor.
            return (T)Activator.CreateInstance(typeof(T), true);
        }

        /// <summary>
        /// Executa a procedure com um parâmetro @Propriedade por propriedade; retorna o número de registros afetados.
        /// </summary>
        internal static int Execute(object target, CytatorSqlConnector connector, string procedure, IEnumerable<PropertyInfo> properties, Action<SqlException> onError)
        {
            using (CytatorSqlConnection cn = Open(connector))
            using (CytatorSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = procedure;
                // Each property becomes @PropertyName, its value passed through ToDbValue.
                foreach (PropertyInfo p in properties)
                    cm.Parameters.AddWithValue("@" + p.Name, ToDbValue(p.GetValue(target, null)));
                try
                {
                    return cm.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    // The handler may rethrow; if it returns, the call reports 0 rows affected.
                    onError(ex);
                    return 0;
                }
            }
        }
    }
}
