/*
 * Counts the log view rows that match a filter. GetCount runs this command through
 * DataPortal.Execute. DataPortal_Execute opens a connection, runs a count query with the filter
 * after WHERE and stores the scalar in Count, which the caller reads from the returned command.
 */
using System;
using Csla;
using Csla.Data;
using System.Data;
using PrincipalLibrary;
using CoreLibrary;

namespace PrincipalLibrary.RelatoriosLogs
{
	public partial class RelatorioLogViewListInfo
	{
		[Serializable()]
		private class GetCountCommand : CommandBase
		{		    
			private string _filter = string.Empty;
		    public int Count
		    {
		        get { return _count; }
		    }
		    private int _count;
		
		    public GetCountCommand(string filter)
		    {
		        _filter = filter;
		    }
		
		    protected override void DataPortal_Execute()
		    {
		        using (CytatorSqlConnection cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
		        {
		            try
		            {
		                cn.Open();
		            }
		            catch (Exception ex)
		            {
		                // A failed Open surfaces as DatabaseConnectionException wrapping the
		                // original error.
		                throw new DatabaseConnectionException(cn.SqlConnection, ex);
		            }
		            using (CytatorSqlCommand cmd = cn.CreateCommand())
		            {
		                string sqlCommand = "SELECT count(*) FROM dbo.Principal_RelatorioLog_View WITH (NOLOCK)";
		                // An empty filter counts every row of the view. A non-empty filter is
		                // appended exactly as given.
		                if (_filter != string.Empty)
		                    sqlCommand += " WHERE " + _filter;
		                cmd.CommandType = CommandType.Text;
		                cmd.CommandText = sqlCommand;
		                object result = cmd.ExecuteScalar();
		                // Count stays 0 when no scalar comes back.
		                if (result != null)
		                    _count = (int)result;
		            }
		        }
		    }    
		}
	}
}
