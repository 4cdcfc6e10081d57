/*
 * Turns a filter with "?" placeholders into SQL with named parameters, adding each argument to the
 * command's collection as it goes.
 */
using System.Data.SqlClient;
using System.Text;
using CoreLibrary.DataAccess;

namespace CoreLibrary.Core.Helpers
{
    internal static class SqlFilter
    {
        /// <summary>
        /// Troca cada "?" fora de literais por @p0, @p1... e adiciona os argumentos, na ordem, como parâmetros.
        /// </summary>
        internal static string Bind(string filter, object[] args, SqlParameterCollection parameters)
        {
            StringBuilder sql = new StringBuilder();
            bool literal = false;
            int n = 0;
            foreach (char c in filter)
            {
                // Each quote toggles the literal state, so a "?" inside 'a?b' stays as text.
                if (c == '\'')
                    literal = !literal;
                if (c == '?' && !literal)
                {
                    string name = "@p" + n;
                    // Arguments are used in order: "Nome = ? AND Uf = ?" with {"X", "SP"} becomes
                    // "Nome = @p0 AND Uf = @p1"; fewer arguments than placeholders throws when
                    // indexing args.
                    parameters.AddWithValue(name, CytatorData.ToDbValue(args[n++]));
                    sql.Append(name);
                }
                else
                    sql.Append(c);
            }
            return sql.ToString();
        }
    }
}
