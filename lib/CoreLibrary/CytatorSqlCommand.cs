/*
 * Wraps a SqlCommand created by CytatorSqlConnection, passing each member straight through to it.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace CoreLibrary
{
    /// <summary>
    /// Comando de uma CytatorSqlConnection, com a semântica do SqlCommand.
    /// </summary>
    public class CytatorSqlCommand : IDisposable
    {
        /// <summary>
        /// Created by CytatorSqlConnection.CreateCommand, already carrying the connection's
        /// transaction if one was begun.
        /// </summary>
        private readonly SqlCommand _sqlCommand;

        internal CytatorSqlCommand(SqlCommand sqlCommand)
        {
            _sqlCommand = sqlCommand;
        }

        public CommandType CommandType
        {
            get { return _sqlCommand.CommandType; }
            set { _sqlCommand.CommandType = value; }
        }

        public string CommandText
        {
            get { return _sqlCommand.CommandText; }
            set { _sqlCommand.CommandText = value; }
        }

        public SqlParameterCollection Parameters { get { return _sqlCommand.Parameters; } }

        public SqlDataReader ExecuteReader() { return _sqlCommand.ExecuteReader(); }

        public int ExecuteNonQuery() { return _sqlCommand.ExecuteNonQuery(); }

        public object ExecuteScalar() { return _sqlCommand.ExecuteScalar(); }

        /// <summary>
        /// Disposes only the command; the connection is disposed by its own wrapper.
        /// </summary>
        public void Dispose()
        {
            _sqlCommand.Dispose();
        }
    }
}
