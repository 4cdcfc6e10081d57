using System;
using System.Data.SqlClient;

namespace CoreLibrary.Connector
{
    /// <summary>
    /// Erro do banco de dados ao executar uma procedure.
    /// </summary>
    public class CheckDatabaseRulesEventArgs : EventArgs
    {
        public CheckDatabaseRulesEventArgs(SqlException exception)
        {
            Exception = exception;
        }

        public SqlException Exception { get; private set; }
    }
}
