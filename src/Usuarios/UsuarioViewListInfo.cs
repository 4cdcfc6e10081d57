/*
 * Loads read-only lists of users from Principal_Usuarios_View by building a SELECT from a
 * caller-supplied filter, sort order and optional row window. The Get overloads all funnel into
 * one DataPortal.Fetch with a FilterCriteria. DataPortal_Fetch opens the connection, and
 * ExecuteFetch builds the query, adds one UsuarioViewChildInfo per row and records TotalRowCount.
 * Two command objects run scalar queries for the first matching Id and for the row count. The Try
 * methods wrap these calls so that errors come back in a Mensagem instead of as an exception.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Csla;
using Csla.Core;
using Csla.Data;
using CoreLibrary;
using OtimizaCoreSF;
using OtimizaCsla;

namespace PrincipalLibrary.Usuarios
{
	/// <summary>
	/// Classe de UsuarioViewListInfo
	/// </summary>
	[Serializable()]
	public class UsuarioViewListInfo : ReadOnlyListBase<UsuarioViewListInfo, UsuarioViewChildInfo>, IReportTotalRowCount
	{
		#region Construtor(es)

		/// <summary>
		/// Private so that a list is only built by the data portal through the static Get methods.
		/// </summary>
		private UsuarioViewListInfo()
		{ /*require use of factory method*/ }

		#endregion

		#region Métodos de Todos

		/// <summary>
		/// Recupera uma coleção de UsuarioViewListInfo
		/// </summary>
		/// <returns>coleção de UsuarioViewListInfo </returns>
		public static UsuarioViewListInfo Get(string filter)
		{
			return Get(filter, string.Empty);
		}
		public static UsuarioViewListInfo Get(string filter, string sortOrder)
		{
			return Get(filter, sortOrder, 0, 0);
		}
		/// <summary>
		/// A rowEnd of 0 means no paging; a positive rowEnd asks for rows rowStart through rowEnd
		/// in sort order. The filter text becomes the WHERE clause as given, while sortOrder passes
		/// through FilterParser first. The criteria always ask for the total row count.
		/// </summary>
		public static UsuarioViewListInfo Get(string filter, string sortOrder, int rowStart, int rowEnd)
		{
			// converte a ordenação para order by
			sortOrder = FilterParser.Parse(sortOrder);
			return DataPortal.Fetch<UsuarioViewListInfo>(new FilterCriteria(filter, sortOrder, rowStart, rowEnd, true));
		}
		#endregion

        #region Métodos de Buscas Especificas

        #region Buscar por Id

        public static UsuarioViewListInfo GetById(Guid id)
		{
			// Returns a list rather than a single item, and the list is empty when no user has
			// that Id.
			return Get(FilterParser.Format("Id = '{0}'", id.ToString()));
		}
		#endregion		
		#region Buscar por Id

		/// <summary>
		/// Yields the Id from the first row the server returns for the filter, or Guid.Empty when
		/// no row matches.
		/// </summary>
		public static Guid GetId(string filter)
		{
			return DataPortal.Execute<GetIdCommand>(new GetIdCommand(filter)).Id;
		}
		#endregion		
		#region Buscar por RowCount

		/// <summary>
		/// Counts the rows of the view that match the same filter syntax Get uses; an empty filter
		/// counts every row.
		/// </summary>
		public static int GetCount(string filter)
		{
			return DataPortal.Execute<GetCountCommand>(new GetCountCommand(filter)).Count;
		}
		#endregion		
		#region GetSortedList

		/// <summary>
		/// The sorted view wraps this list without reordering it, so the list itself keeps its
		/// fetched order.
		/// </summary>
		public SortedBindingList<UsuarioViewChildInfo> GetSortedList()
		{
			return new SortedBindingList<UsuarioViewChildInfo>(this);
		}

		#endregion 

        #endregion

        #region Factory Methods

		private void DataPortal_Fetch(FilterCriteria criteria)
		{
			// List-changed events are held off while rows are added one by one, and the read-only
			// flag is lifted because the base list refuses Add while it is set. Both are restored
			// once loading finishes.
			RaiseListChangedEvents = false;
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
			RaiseListChangedEvents = true;
		}

		private void ExecuteFetch(CytatorSqlConnection cn, FilterCriteria criteria)
		{
			//filter
			string filterString = string.Empty;
			if (criteria.Filter != string.Empty)
				filterString = " WHERE " + criteria.Filter;

			//sortOrder
			string sortString = string.Empty;
			if (criteria.SortOrder != string.Empty)
				sortString = " ORDER BY " + criteria.SortOrder;

			// The query takes one of three shapes. With RowEnd 0 it reads the whole filtered,
			// sorted view. With RowStart 1 it uses a plain TOP RowEnd. Otherwise it uses a
			// ROW_NUMBER window; for example, RowStart 11 and RowEnd 20 number the rows in sort
			// order and keep Row 11 to 20, at most ten rows.
			string commandText = string.Empty;

			//Monta a query de acordo com os parametros
			if (criteria.RowEnd > 0)
			{
				//Quando existe paginação
				if (criteria.RowStart == 1)
				{
					//melhora performance do sql quando começa do primeiro
					commandText = string.Format("SELECT TOP {0} * FROM dbo.Principal_Usuarios_View WITH (NOLOCK) {1}{2}"
						, criteria.RowEnd, filterString, sortString);
				}
				else
				{
					// ROW_NUMBER needs an ORDER BY inside OVER, so when no sort is given the
					// constant ORDER BY (SELECT NULL) fills it and the row numbers follow no
					// defined order. sortString already begins with ORDER BY, so it fits there
					// directly, and the outer query orders by Row.
					commandText = string.Format("SELECT TOP {3} * "
						+ "FROM (SELECT ROW_NUMBER() OVER ({0}) AS Row, * "
						+ "FROM dbo.Principal_Usuarios_View WITH (NOLOCK) {1}) as Result "
						+ "WHERE Row >= {2} AND Row <= {3} ORDER BY Row"
						, sortString == string.Empty ? " ORDER BY (SELECT NULL)" : sortString, filterString, criteria.RowStart, criteria.RowEnd);
				}
			}
			else
			{
				//sem paginação
				commandText = string.Format("SELECT * FROM "
					+ "dbo.Principal_Usuarios_View WITH (NOLOCK) {0}{1}"
					, filterString, sortString);
			}

			//Executa a query
			using (CytatorSqlCommand cm = cn.CreateCommand())
			{
				cm.CommandType = CommandType.Text;
				cm.CommandText = commandText;

				using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
				{
					while (dr.Read())
					{
						// Each child copies its columns from the current row before the next Read
						// moves on.
						Add(UsuarioViewChildInfo.Get(dr));
					}
				}
			}

			//numero total de registros de acordo com o criterio solicitado
			if (criteria.RowEnd > 0)
			{
				// With paging, the loaded Count is only one page, so the total comes from a
				// separate count query over the same filter. Without paging, the list holds every
				// matching row and its Count is the total. When paging is requested without
				// RetrieveTotalRowCount, TotalRowCount stays 0.
				if (criteria.RetrieveTotalRowCount)
					_totalRowCount = GetCount(criteria.Filter);
			}
				
			else
				_totalRowCount = Count;
		}

		/// <summary>
		/// Serializable because the data portal may carry the criteria to wherever DataPortal_Fetch
		/// runs.
		/// </summary>
		[Serializable]
		private class FilterCriteria
		{
			public string Filter = string.Empty;
			public string SortOrder = string.Empty;
			public int RowStart;
			public int RowEnd;
			public bool RetrieveTotalRowCount;
			public FilterCriteria(string filter, string sortOrder, int rowStart, int rowEnd, bool retrieveTotalRowCount)
			{
				Filter = filter;
				SortOrder = sortOrder;
				RowStart = rowStart;
				RowEnd = rowEnd;
				RetrieveTotalRowCount = retrieveTotalRowCount;
			}

		}

		#endregion

		#region Custom Methods

        /// <summary>
        /// Retrieves a UsuarioViewChildInfo object.
        /// </summary>
        public UsuarioViewChildInfo FindBy(Guid id)
        {

            // Linear scan of the loaded rows only, so after a paged fetch just the current page is
            // searched.
            foreach (UsuarioViewChildInfo item in this)
            {
                if (item.Id.Equals(id))
                    return item;
            }

            // A missing id raises an exception instead of returning null, so callers must either
            // catch it or already know the id is loaded.
            throw new ArgumentException("Elemento não encontrado na lista");
        }

        #endregion

		#region Propriedades de Paginacao

        private int _totalRowCount;
        public int TotalRowCount
        {
            get { return _totalRowCount; }
        }

        #endregion

		#region Métodos Que Retornam Mensagens

        /// <summary>
        /// Each Try method returns a fresh Mensagem on success. On failure the out value stays null
        /// and the exception goes to CatchGetBlock, which receives the message by reference.
        /// </summary>
        public static Mensagem TryGet(string filter, out UsuarioViewListInfo businessObject)
        {
            Mensagem mensagemRetorno = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = UsuarioViewListInfo.Get(filter);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagemRetorno);
            }
            return mensagemRetorno;
        }

        public static Mensagem TryGet(string filter, string sortOrder, out UsuarioViewListInfo businessObject)
        {
            Mensagem mensagemRetorno = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = UsuarioViewListInfo.Get(filter, sortOrder);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagemRetorno);
            }
            return mensagemRetorno;
        }

        public static Mensagem TryGet(string filter, string sortOrder, int rowStart, int rowEnd, out UsuarioViewListInfo businessObject)
        {
            Mensagem mensagemRetorno = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = UsuarioViewListInfo.Get(filter, sortOrder, rowStart, rowEnd);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagemRetorno);
            }
            return mensagemRetorno;
        }

        public static Mensagem TryGetById(Guid id, out UsuarioViewListInfo businessObject)
        {
            Mensagem mensagemRetorno = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = UsuarioViewListInfo.GetById(id);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagemRetorno);
            }
            return mensagemRetorno;
        }
        /// <summary>
        /// On failure count stays 0, the same as an empty result, so only the returned Mensagem
        /// tells the two apart.
        /// </summary>
        public static Mensagem TryGetCount(string filter, out int count)
        {
            Mensagem mensagemRetorno = new Mensagem();
            count = 0;
            try
            {
                count = UsuarioViewListInfo.GetCount(filter);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagemRetorno);
            }
            return mensagemRetorno;
        }
        #endregion


		#region Classes de Comando

		/// <summary>
		/// Runs through DataPortal.Execute, so DataPortal_Execute may run on the server side and Id
		/// is read from the command object that comes back.
		/// </summary>
		[Serializable()]
		private class GetIdCommand : CommandBase
		{
			private Guid _id = Guid.Empty;
			public Guid Id
			{
				get { return _id; }
			}
			private string _filter;

			public GetIdCommand(string filter)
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
						throw new DatabaseConnectionException(cn.SqlConnection, ex);
					}

					using (CytatorSqlCommand cm = cn.CreateCommand())
					{
						string sql = "SELECT Id FROM dbo.Principal_Usuarios_View WITH (NOLOCK)";
						if (_filter != string.Empty)
							sql += " WHERE " + _filter;
						cm.CommandType = CommandType.Text;
						cm.CommandText = sql;
						// ExecuteScalar returns the first column of the first row, or null when no
						// row matches, in which case _id keeps Guid.Empty.
						object ret = cm.ExecuteScalar();
						if (ret != null)
							_id = (Guid)ret;
					}
				}
			}
		}

		[Serializable()]
		private class GetCountCommand : CommandBase
		{
			private int _count;
			public int Count
			{
				get { return _count; }
			}
			private string _filter = string.Empty;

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
						throw new DatabaseConnectionException(cn.SqlConnection, ex);
					}

					using (CytatorSqlCommand cm = cn.CreateCommand())
					{
						string sql = "SELECT count(*) FROM dbo.Principal_Usuarios_View WITH (NOLOCK)";
						if (_filter != string.Empty)
							sql += " WHERE " + _filter;
						cm.CommandType = CommandType.Text;
						cm.CommandText = sql;
						// count(*) always yields exactly one row, so ret holds the count for the
						// filter, and zero matches give 0.
						object ret = cm.ExecuteScalar();
						if (ret != null)
							_count = (int)ret;
					}
				}
			}
		}

		#endregion
	}
}
