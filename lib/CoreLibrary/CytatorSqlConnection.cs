using System;
using System.Data;
using System.Data.SqlClient;
using CoreLibrary.Exceptions;

namespace CoreLibrary
{
    /// <summary>
    /// Conexão SQL Server com lista de servidores: Open usa o primeiro que abrir.
    /// </summary>
    public class CytatorSqlConnection : IDisposable
    {
        private readonly string[] _connectionStrings;
        private readonly SqlConnection _sqlConnection;
        private string _connectionString;

        public CytatorSqlConnection(string connectionString) : this(new[] { connectionString }) { }

        public CytatorSqlConnection(string[] connectionStrings)
        {
            _connectionStrings = connectionStrings;
            _connectionString = _connectionStrings.Length > 0 ? _connectionStrings[0] : string.Empty;
            _sqlConnection = new SqlConnection(_connectionString);
        }

        public CytatorSqlConnection(string[] connectionStrings, LogQueryType queryType) : this(connectionStrings) { }

        public SqlConnection SqlConnection { get { return _sqlConnection; } }

        /// <summary>
        /// A string de conexão do servidor efetivamente aberto.
        /// </summary>
        public string ConnectionString { get { return _connectionString; } }

        public void Open()
        {
            if (_sqlConnection.State == ConnectionState.Open)
                return;

            Exception lastError = null;
            foreach (string connectionString in _connectionStrings)
            {
                try
                {
                    _sqlConnection.ConnectionString = connectionString;
                    _sqlConnection.Open();
                    _connectionString = connectionString;
                    return;
                }
                catch (Exception ex)
                {
                    lastError = ex;
                }
            }
            throw new DatabaseServerNotFoundException(lastError);
        }

        public CytatorSqlCommand CreateCommand()
        {
            return new CytatorSqlCommand(_sqlConnection.CreateCommand());
        }

        public void Dispose()
        {
            _sqlConnection.Dispose();
        }
    }
}
