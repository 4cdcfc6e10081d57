/*
 * Collects connection strings from the program's configuration whose names are a base name
 * followed only by digits, in file order.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace CoreLibrary.Config
{
    internal static class ConnectionStringsReader
    {
        /// <summary>
        /// As entradas "name", "name2", "name3"... na ordem do arquivo.
        /// </summary>
        internal static string[] Read(string name)
        {
            List<string> connections = new List<string>();
            foreach (ConnectionStringSettings settings in ConfigurationManager.ConnectionStrings)
            {
                // An empty suffix passes the digit test, so "Principal" and "Principal2" match but
                // "PrincipalX" does not.
                if (settings.Name.StartsWith(name) && settings.Name.Substring(name.Length).All(char.IsDigit))
                    connections.Add(settings.ConnectionString);
            }
            return connections.ToArray();
        }
    }
}
