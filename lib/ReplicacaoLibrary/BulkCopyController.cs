using System;
using System.Data;
using System.Data.SqlClient;

namespace ReplicacaoLibrary
{
    /// <summary>
    /// Only TableName is read by the copy below; the other properties are not used by it.
    /// </summary>
    [Serializable]
    public class TableConfig
    {
        public string TableName { get; set; }
        public string PrimaryKeyColumnName { get; set; }
        public string GroupKeyColumnName { get; set; }
        public string DataChangedColumnName { get; set; }
        public string LastUpdatedColumnName { get; set; }
    }

    /// <summary>
    /// Grava muitas linhas de uma vez com SqlBulkCopy, casando as colunas do DataTable com as da tabela pelo nome.
    /// </summary>
    public static class BulkCopyController
    {
        public static void ApplyTargetInsertUpdate(TableConfig config, SqlTransaction transaction, DataTable data, string connectionString)
        {
            if (transaction != null)
            {
                // With a transaction, the copy runs on that transaction's connection and enlists
                // in it. That connection is neither opened nor closed here.
                Copiar(config, data, new SqlBulkCopy(transaction.Connection, SqlBulkCopyOptions.Default, transaction));
                return;
            }
            using (var cn = new SqlConnection(connectionString))
            {
                cn.Open();
                Copiar(config, data, new SqlBulkCopy(cn));
            }
        }

        static void Copiar(TableConfig config, DataTable data, SqlBulkCopy bulk)
        {
            using (bulk)
            {
                bulk.DestinationTableName = config.TableName;
                // Columns map by name, so every DataTable column needs a destination column with
                // the same name. Column order does not matter.
                foreach (DataColumn c in data.Columns)
                    bulk.ColumnMappings.Add(c.ColumnName, c.ColumnName);
                bulk.WriteToServer(data);
            }
        }
    }
}
