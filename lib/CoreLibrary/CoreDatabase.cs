using CoreLibrary.Config;
using CoreLibrary.Connector;

namespace CoreLibrary
{
    /// <summary>
    /// Conexões das bases de dados, lidas da seção connectionStrings do arquivo .config do programa
    /// (entradas Principal, Historico, SqlLog e RestWSLog; servidores adicionais como Principal2, Principal3...).
    /// </summary>
    public static class CoreDatabase
    {
        public static string[] PrincipalConnections { get { return ConnectionStringsReader.Read("Principal"); } }

        public static string[] HistoricoConnections { get { return ConnectionStringsReader.Read("Historico"); } }

        public static string[] RestWSLogConnections { get { return ConnectionStringsReader.Read("RestWSLog"); } }

        internal static string[] SqlLogConnections { get { return ConnectionStringsReader.Read("SqlLog"); } }

        public static CytatorSqlConnector Historico { get { return new CytatorSqlConnector(HistoricoConnections); } }

        public static CytatorSqlConnector SqlLog { get { return new CytatorSqlConnector(SqlLogConnections); } }
    }
}
