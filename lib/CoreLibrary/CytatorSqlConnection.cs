/*
 * Wraps one SqlConnection that can point at several servers: the constructor starts with the first
 * connection string, and Open tries each string in order until one opens, recording which one
 * worked. A transaction begun on it is kept so that commands created afterwards run inside it.
 */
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
        private SqlTransaction _transaction;

        public CytatorSqlConnection(string connectionString) : this(new[] { connectionString }) { }

        public CytatorSqlConnection(string[] connectionStrings)
        {
            _connectionStrings = connectionStrings;
            // An empty list leaves an empty connection string, and Open then fails with no server
            // tried.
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
            // An already open connection is kept, without trying the other servers again.
            if (_sqlConnection.State == ConnectionState.Open)
                return;

            Exception lastError = null;
            foreach (string connectionString in _connectionStrings)
            {
                try
                {
                    // Each attempt reuses the same SqlConnection; the recorded string changes only
                    // once Open succeeds.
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
            // Reached when every server failed or the list was empty, in which case the inner
            // error is null.
            throw new DatabaseServerNotFoundException(lastError);
        }

        /// <summary>
        /// Inicia uma transação na conexão aberta; os comandos criados depois correm nela.
        /// </summary>
        public SqlTransaction BeginTransaction()
        {
            // Stored so CreateCommand attaches it to later commands; before this, commands get a
            // null transaction.
            _transaction = _sqlConnection.BeginTransaction();
            return _transaction;
        }

        public CytatorSqlCommand CreateCommand()
        {
            SqlCommand command = _sqlConnection.CreateCommand();
            command.Transaction = _transaction;
            return new CytatorSqlCommand(command);
        }

        public void Dispose()
        {
            // Disposing the SqlConnection also closes it.
            _sqlConnection.Dispose();
        }
    }
}
