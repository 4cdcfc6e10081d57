namespace CoreLibrary.Connector
{
    /// <summary>
    /// Uma base de dados (suas strings de conexão) para as classes Cytator.
    /// </summary>
    public class CytatorSqlConnector
    {
        private readonly string[] _connectionStrings;

        public CytatorSqlConnector(string[] connectionStrings)
        {
            _connectionStrings = connectionStrings;
        }

        internal CytatorSqlConnection CreateConnection()
        {
            return new CytatorSqlConnection(_connectionStrings);
        }
    }
}
