/*
 * Loads request log view rows into a read-only list, with optional sorting and server-side paging,
 * and reports a total row count for the full result. The Get overloads fill in an empty sort and
 * zero paging bounds, then send a FilterCriteria through the DataPortal to DataPortal_Fetch, which
 * opens a connection and hands it to ExecuteFetch. ExecuteFetch builds the SELECT, turns each row
 * into a RelatorioLogViewChildInfo and sets TotalRowCount, running GetCountCommand when a full
 * page hides the total. GetId and GetCount run the nested commands, and the Try methods return a
 * Mensagem instead of throwing.
 */
using System;
using System.ComponentModel;
using System.Data;
using CoreLibrary;
using Csla;
using Csla.Data;
using PrincipalLibrary;
using Csla.Core;
using OtimizaCsla;

namespace PrincipalLibrary.RelatoriosLogs
{
	[Serializable()]
	public partial class RelatorioLogViewListInfo : ReadOnlyListBase<RelatorioLogViewListInfo, RelatorioLogViewChildInfo>, IReportTotalRowCount
		{
		/// <summary>
		/// Number of rows in the whole filtered result, not just the loaded page; set at the end of
		/// ExecuteFetch.
		/// </summary>
		private int _totalRowCount = 0;
	
		public int TotalRowCount
		    {
		    get { return _totalRowCount; }
		    }
	
		private RelatorioLogViewListInfo() { }
	
		public static RelatorioLogViewListInfo Get(string filter)
		{
		    return Get(filter, string.Empty);
		}
	
		public static RelatorioLogViewListInfo Get(string filter, string sortOrder)
		{
		    return Get(filter, sortOrder, 0, 0);
		}
	
		public static RelatorioLogViewListInfo Get(string filter, string sortOrder, int rowStart, int rowEnd)
		{
		    // The sort text goes through FilterParser.Parse, while the filter is passed as given.
		    // RetrieveTotalRowCount is always true from here.
		    return DataPortal.Fetch<RelatorioLogViewListInfo>(new FilterCriteria(filter, FilterParser.Parse(sortOrder), rowStart, rowEnd, true));
		}
	
		public static RelatorioLogViewListInfo GetById(Guid id)
		{
			// Builds an exact Id filter with FilterParser.Format and loads it with no sort or
			// paging.
			return Get(FilterParser.Format("Id = '{0}'", id.ToString()));
		}
	
		public static System.Guid GetId(string filter)
		{
		    return DataPortal.Execute<GetIdCommand>(new GetIdCommand(filter)).Id;
		}
	
		public static int GetCount(string filter)
		{
		    return DataPortal.Execute<GetCountCommand>(new GetCountCommand(filter)).Count;
		}
	
	  // Obtém o BindingList ordenado de RelatorioLogViewChildInfo
			public SortedBindingList<RelatorioLogViewChildInfo> GetSortedList()
			{
				// Returns a sortable view over this list; the list itself keeps the order the
				// query returned.
				return new SortedBindingList<RelatorioLogViewChildInfo>(this);
			}
	
		#region Data Access - Client-side only
	
		[Serializable()]
		private class FilterCriteria
		{
			public string Filter = string.Empty;
			public string SortOrder = string.Empty;
			public int RowStart;
			public int RowEnd;
			public bool RetrieveTotalRowCount;
	
			public FilterCriteria(string filter,
				string sortOrder,
				int rowStart, 
				int rowEnd, 
				bool retrieveTotalRowCount)
			{
			    Filter = filter;
			    SortOrder = sortOrder;
			    RowStart = rowStart;
			    RowEnd = rowEnd;
			    RetrieveTotalRowCount = retrieveTotalRowCount;
			}
		}
	
		private void DataPortal_Fetch(FilterCriteria criteria)
		{
		    // List change events are suppressed and the read-only lock lifted so ExecuteFetch can
		    // Add rows. Both are restored once the connection is disposed.
		    this.RaiseListChangedEvents = false;
		    IsReadOnly = false;
		    using (CytatorSqlConnection cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
		    {
		        try
		        {
		            cn.Open();
		        }
		        catch (Exception ex)
		        {
		            throw new DatabaseConnectionException(cn.SqlConnection, ex);
		        }
		        ExecuteFetch(cn, criteria);
		    }
		    
		    IsReadOnly = true;
		    this.RaiseListChangedEvents = true;    
		}
	
		private void ExecuteFetch(CytatorSqlConnection cn, FilterCriteria criteria)
		{
			string whereClause = string.Empty;
	
			if (criteria.Filter != string.Empty)
				whereClause = " WHERE " + criteria.Filter;
			
			string sortOrder = string.Empty;
			
			if (criteria.SortOrder != string.Empty)
				sortOrder = " ORDER BY " + criteria.SortOrder;

			// Definição do comando sql
			string sqlCommand = string.Empty;
	
			// se for paginação então efetiva a paginação no servidor
			if (criteria.RowEnd > 0)
			{
				// se for a primeira página então efetua a consulta com o top
				if (criteria.RowStart == 1)
				{
					//monta comando sql
					sqlCommand = string.Format("SELECT TOP {0} * FROM dbo.Principal_RelatorioLog_View WITH (NOLOCK) {1}{2}", 
						criteria.RowEnd, whereClause, sortOrder);
				}
				// se não for a primeira página então efetua a paginação através da clausula Row
				else
				{
					// Later pages number the rows with ROW_NUMBER in the requested order, or in an
					// unspecified order through (SELECT NULL) when no sort is given. The outer
					// query keeps Row from RowStart to RowEnd, so 21 and 40 return rows 21 to 40.
					// A RowStart of 0 with RowEnd above 0 also lands here and returns rows 1 to
					// RowEnd.
					sqlCommand = string.Format("SELECT TOP {3} * FROM (SELECT ROW_NUMBER() OVER ({0}) AS Row, * FROM dbo.Principal_RelatorioLog_View WITH (NOLOCK) {1}) as Result WHERE Row >= {2} AND Row <= {3} ORDER BY Row", sortOrder == string.Empty ? " ORDER BY (SELECT NULL)" : sortOrder, whereClause, criteria.RowStart, criteria.RowEnd);
				}
			}
			// se não for paginação então efetua a consulta normal
			else
			{
				// monta comando sql
				sqlCommand = string.Format(
					"SELECT * FROM dbo.Principal_RelatorioLog_View WITH (NOLOCK) {0}{1}",
					whereClause, sortOrder);
			}
	
		    using (CytatorSqlCommand cmd = cn.CreateCommand())
		    {
		        cmd.CommandType = CommandType.Text;
		        cmd.CommandText = sqlCommand;
				using (SafeDataReader dr = new SafeDataReader(cmd.ExecuteReader()))
				{
					while (dr.Read())
					{
						// Each row is read by RelatorioLogViewChildInfo.Get while the reader is
						// positioned on it.
						this.Add(RelatorioLogViewChildInfo.Get(dr));
					}
				}        
		    }
	
			// se não foi necessário o uso do top para paginação no servidor, então carrega o rowcount com o número de elementos da lista
			_totalRowCount = this.Count;
	
			// se foi necessário o uso do top para a paginação no servidor então efetua uma nova consulta para contar a quantidade total de linhas do resultado
			if (criteria.RowStart > 0 && criteria.RowEnd > 0)
			{
				// A full page means more rows may follow, so the total comes from a second count
				// query with the same filter on its own connection. A shorter page is the last
				// one, so the total is derived: RowStart 21 with 7 rows gives 7 + 21 - 1 = 27.
				if (((criteria.RowEnd - criteria.RowStart) + 1) == this.Count)
				{
					if (criteria.RetrieveTotalRowCount)
						_totalRowCount = GetCount(criteria.Filter);
				}
				else
					_totalRowCount = this.Count + criteria.RowStart - 1;
					
			}
		}
	
		#endregion

		#region Métodos da Lista de Classe

		/// <summary>
		/// Linear search by Id that throws ArgumentException when no item matches.
		/// </summary>
		public RelatorioLogViewChildInfo FindBy(System.Guid id)
		{
			foreach (RelatorioLogViewChildInfo item in this)
			{
				if (item.Id.Equals(id))
				{
					return item;
				}
			}
			throw new ArgumentException("Elemento não encontrado na lista");
		}

		#endregion

		#region Métodos Try

		/// <summary>
		/// Each Try method returns an empty Mensagem on success. On any exception CatchGetBlock
		/// fills the message, and the out value stays null (or 0 for TryGetCount).
		/// </summary>
		public static OtimizaCoreSF.Mensagem TryGet(string filter, out RelatorioLogViewListInfo businessObject)
		{
			OtimizaCoreSF.Mensagem message = new OtimizaCoreSF.Mensagem();
			businessObject = null;
			try
			{
				businessObject = Get(filter);
			}
			catch (Exception ex)
			{
				OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref message);
				return message;
			}
			return message;
		}

		public static OtimizaCoreSF.Mensagem TryGet(string filter, string sortOrder, out RelatorioLogViewListInfo businessObject)
		{
			OtimizaCoreSF.Mensagem message = new OtimizaCoreSF.Mensagem();
			businessObject = null;
			try
			{
				businessObject = Get(filter, sortOrder);
			}
			catch (Exception ex)
			{
				OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref message);
				return message;
			}
			return message;
		}

		public static OtimizaCoreSF.Mensagem TryGet(string filter, string sortOrder, int rowStart, int rowEnd, out RelatorioLogViewListInfo businessObject)
		{
			OtimizaCoreSF.Mensagem message = new OtimizaCoreSF.Mensagem();
			businessObject = null;
			try
			{
				businessObject = Get(filter, sortOrder, rowStart, rowEnd);
			}
			catch (Exception ex)
			{
				OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref message);
				return message;
			}
			return message;
		}

		public static OtimizaCoreSF.Mensagem TryGetById(Guid id, out RelatorioLogViewListInfo businessObject)
		{
			OtimizaCoreSF.Mensagem message = new OtimizaCoreSF.Mensagem();
			businessObject = null;
			try
			{
				businessObject = GetById(id);
			}
			catch (Exception ex)
			{
				OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref message);
				return message;
			}
			return message;
		}

		public static OtimizaCoreSF.Mensagem TryGetCount(string filter, out int count)
		{
			OtimizaCoreSF.Mensagem message = new OtimizaCoreSF.Mensagem();
			count = 0;
			try
			{
				count = GetCount(filter);
			}
			catch (Exception ex)
			{
				OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref message);
				return message;
			}
			return message;
		}
		#endregion
	}
}
