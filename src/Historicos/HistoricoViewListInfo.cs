/*
 * Loads rows of the Historico_View database view into a read-only list of HistoricoViewChildInfo,
 * and also counts rows or picks a single Id. The public Get overloads, including those taking a
 * search object's filter, funnel into one Get that packs filter, parsed sort order, row window and
 * server choice into FilterCriteria for DataPortal_Fetch. DataPortal_Fetch chooses which history
 * connections to open and calls ExecuteFetch on each; ExecuteFetch builds the SQL, adds one child
 * per record and sets the total row count. The TryGet methods make the same calls but return a
 * Mensagem filled by the exception handler instead of throwing.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Csla;
using Csla.Core;
using Csla.Data;
using OtimizaCoreSF;
using OtimizaCsla;
using CoreLibrary;

namespace PrincipalLibrary.Historicos
{
	[Serializable]
	public class HistoricoViewListInfo : ReadOnlyListBase<HistoricoViewListInfo, HistoricoViewChildInfo>, IReportTotalRowCount
	{
		/// <summary>
		/// Count of all rows matching the filter, not only those loaded; ExecuteFetch sets it and
		/// TotalRowCount exposes it.
		/// </summary>
		private int _totalRowCount = 0;

		#region Factory Methods
		public static HistoricoViewListInfo Get(ISearchBase searchObject)
		{
			return Get(searchObject.GetFilter(), string.Empty);
		}

		public static HistoricoViewListInfo Get(ISearchBase searchObject, string sortOrder)
		{
			return Get(searchObject.GetFilter(), sortOrder);
		}

		public static HistoricoViewListInfo Get(ISearchBase searchObject, string sortOrder, int rowStart, int rowEnd)
		{
			return Get(searchObject.GetFilter(), sortOrder, rowStart, rowEnd, string.Empty);
		}

		/// <summary>
		/// Wraps this list in a sortable binding view for display.
		/// </summary>
		public SortedBindingList<HistoricoViewChildInfo> GetSortedList()
		{
			return new SortedBindingList<HistoricoViewChildInfo>(this);
		}

		public static int GetCount(ISearchBase searchObject)
		{
			return GetCount(searchObject.GetFilter());
		}

		public static Guid GetId(ISearchBase searchObject)
		{
			return GetId(searchObject.GetFilter());
		}
		#endregion

		#region Construtores
		private HistoricoViewListInfo()
		{ /* require use of factory method */
		}

		public static HistoricoViewListInfo Get(string filter)
		{
			return Get(filter, string.Empty);
		}

		public static int GetCount(string filter)
		{
			// The count runs through the data portal, with the filter used unchanged as the WHERE
			// clause.
			return DataPortal.Execute<GetCountCommand>(new GetCountCommand(filter)).Count;
		}

		public static Guid GetId(string filter)
		{
			return DataPortal.Execute<GetIdCommand>(new GetIdCommand(filter)).Id;
		}

		public static HistoricoViewListInfo Get(string filter, string sortOrder)
		{
			return Get(filter, sortOrder, 0, 0, string.Empty);
		}

		/// <summary>
		/// Fetches every matching row, without paging, from the servers named by
		/// servidorBancoDados; only the matching TryGet overload calls it.
		/// </summary>
		private static HistoricoViewListInfo Get(string filter, string sortOrder, string servidorBancoDados)
		{
			return Get(filter, sortOrder, 0, 0, servidorBancoDados);
		}

		public static HistoricoViewListInfo Get(string filter, string sortOrder, int rowStart, int rowEnd, string servidorBancoDados)
		{
			// The sort order goes through FilterParser.Parse before it is stored, and
			// RetrieveTotalRowCount is always true here. A rowEnd of 0 turns paging off, as the
			// shorter overloads pass.
			return DataPortal.Fetch<HistoricoViewListInfo>(new FilterCriteria(filter, FilterParser.Parse(sortOrder), rowStart, rowEnd, servidorBancoDados, true));
		}

		#region Metodos DataPortal
		/// <summary>
		/// Carries the fetch parameters; DataPortal_Fetch rewrites RowStart and RowEnd in place
		/// when the rows are split across every server.
		/// </summary>
		[Serializable()]
		private class FilterCriteria
		{
			public string Filter = string.Empty;
			public string SortOrder = string.Empty;
			public int RowStart;
			public int RowEnd;
			public string ServidorBancoDados = string.Empty;
			public bool RetrieveTotalRowCount = false;

			public FilterCriteria(string filter, string sortOrder, int rowStart, int rowEnd, string servidorBancoDados, bool retrieveTotalRowCount)
			{
				Filter = filter;
				SortOrder = sortOrder;
				RowStart = rowStart;
				RowEnd = rowEnd;
				ServidorBancoDados = servidorBancoDados;
				RetrieveTotalRowCount = retrieveTotalRowCount;
			}
		}

		private void DataPortal_Fetch(FilterCriteria criteria)
		{
			// List events stay off and the list is writable only while rows are added; both
			// settings are restored at the end.
			this.RaiseListChangedEvents = false;
			this.IsReadOnly = false;

				// With no server named, one connection is built from the whole set of history
				// connections and fetched once.
				if (string.IsNullOrEmpty(criteria.ServidorBancoDados))
				{
					using (var cn = new CytatorSqlConnection(CoreDatabase.HistoricoConnections))
					{
						try
						{
							cn.Open();
						}
						catch (System.Exception ex)
						{
							throw new DatabaseConnectionException(cn.SqlConnection, ex);
						}

						ExecuteFetch(cn, criteria);
					}
				}
				else
				{
					bool algumaConexaoComSucesso = false;
					if (criteria.ServidorBancoDados.Equals("TODOS") && criteria.RowEnd > 0)
					{
						criteria.RowStart = (criteria.RowStart - 1) / CoreDatabase.HistoricoConnections.Length + 1;
						criteria.RowEnd = criteria.RowEnd / CoreDatabase.HistoricoConnections.Length;
					}

					for (int i = 0; i < CoreDatabase.HistoricoConnections.Length; i++)
					{
						var newDbCon = CoreDatabase.HistoricoConnections[i];
						// A named server matches any connection string containing it as a
						// substring, so several entries can match and each one is fetched into the
						// same list; if none match, the list stays empty and nothing is thrown.
						if (criteria.ServidorBancoDados.Equals("TODOS") || newDbCon.Contains(criteria.ServidorBancoDados))
						{
							using (var cn = new CytatorSqlConnection(newDbCon))
							{
								try
								{
									cn.Open();
									algumaConexaoComSucesso = true;
								}
								catch (System.Exception ex)
								{
									// Se não houve conexão com o servidor pedido ou com nenhum dos bancos de histórico é jogada a exception
									if ((!criteria.ServidorBancoDados.Equals("TODOS") || i == CoreDatabase.HistoricoConnections.Length - 1) && !algumaConexaoComSucesso)
										throw new DatabaseConnectionException(cn.SqlConnection, ex);
									else
										continue;
								}

								// Rows from each opened connection accumulate in this one list.
								ExecuteFetch(cn, criteria);
							}
						}
					}
					
				}

				this.IsReadOnly = true;

				this.RaiseListChangedEvents = true;
		}

		private void ExecuteFetch(CytatorSqlConnection cn, FilterCriteria criteria)
		{
			var whereClause = string.Empty;
			// The filter and sort order are placed into the SQL text as given.
			if (criteria.Filter != string.Empty)
				whereClause = " WHERE " + criteria.Filter;

			var orderByClause = string.Empty;
			if (criteria.SortOrder != string.Empty)
				orderByClause = " ORDER BY " + criteria.SortOrder;

			var queryText = string.Empty;
			// A RowEnd of 0 means no paging, so every matching row is returned.
			if (criteria.RowEnd > 0)
			{
				// A window starting at row 1 needs only TOP; any other start numbers the rows and
				// keeps those from RowStart to RowEnd inclusive.
				if (criteria.RowStart == 1)
				{
					queryText = string.Format("SELECT TOP {0} * FROM dbo.Historico_View WITH (NOLOCK) {1}{2}", criteria.RowEnd, whereClause, orderByClause);
				}
				else
				{
					// ROW_NUMBER needs an ORDER BY in its OVER clause, so ORDER BY (SELECT NULL)
					// is used when no sort order was given. The outer ORDER BY Row keeps the inner
					// query's order.
					queryText = string.Format("SELECT TOP {3} * FROM (SELECT ROW_NUMBER() OVER ({0}) AS Row, * FROM dbo.Historico_View WITH (NOLOCK) {1}) as Result WHERE Row >= {2} AND Row <= {3} ORDER BY Row",
						orderByClause == string.Empty ? " ORDER BY (SELECT NULL)" : orderByClause,
						whereClause,
						criteria.RowStart,
						criteria.RowEnd);
				}
			}
			else
			{
				queryText = string.Format("SELECT * FROM dbo.Historico_View WITH (NOLOCK) {0}{1}", whereClause, orderByClause);
			}

			using (var cm = cn.CreateCommand())
			{
				cm.CommandType = CommandType.Text;
				cm.CommandText = queryText;
				using (var dr = new SafeDataReader(cm.ExecuteReader()))
				{
					while (dr.Read())
					{
						// Each row records the data source of the connection it came from, which
						// shows its server when several are fetched.
						this.Add(HistoricoViewChildInfo.Get(dr, cn.SqlConnection.DataSource));
					}
				}
			}

			// Unless both RowStart and RowEnd are set, the total is just the number of rows
			// loaded.
			_totalRowCount = this.Count;

			if (criteria.RowStart > 0 && criteria.RowEnd > 0)
			{
				// A full window means more rows may exist, so the total is counted with a separate
				// query when requested. A short window means the data ended, so the total is the
				// rows loaded plus those before RowStart: 7 rows for window 11 to 20 give 7 + 10 =
				// 17.
				if (criteria.RowEnd - criteria.RowStart + 1 == this.Count)
				{
					if (criteria.RetrieveTotalRowCount)
						_totalRowCount = GetCount(criteria.Filter);
				}
				else
					_totalRowCount = this.Count + criteria.RowStart - 1;
			}
		}
		#endregion
		#endregion

		#region Buscas
		/// <summary>
		/// Linear search by Id; throws ArgumentException rather than returning null when no row
		/// matches.
		/// </summary>
		public HistoricoViewChildInfo FindBy(Guid id)
		{
			foreach (var hvci in this)
			{
				if (hvci.Id.Equals(id))
					return hvci;
			}

			throw new ArgumentException("Elemento não encontrado na lista");
		}

		public int TotalRowCount
		{
			get { return _totalRowCount; }
		}
		#endregion

		#region Metodos estaticos auxiliares

		public static HistoricoViewListInfo GetById(Guid id)
		{
			// The Id is placed into the filter through FilterParser.Format; GetByIdentificador
			// does the same and sorts newest first.
			return Get(FilterParser.Format("Id = '{0}'", id.ToString()));
		}

		public static HistoricoViewListInfo GetByIdentificador(Guid indentificador)
		{
			return Get(FilterParser.Format("Identificador = '{0}'", indentificador.ToString()) , "RegistroDataHora DESC");
		}

		/// <summary>
		/// On failure the out parameter stays null and the handler fills the returned Mensagem; the
		/// other TryGet methods follow this same pattern.
		/// </summary>
		public static Mensagem TryGet(string filter, out HistoricoViewListInfo businessObject)
		{
			Mensagem mensagem = new Mensagem();
			businessObject = null;
			try
			{
				businessObject = Get(filter);
			}
			catch (Exception ex)
			{
				ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
			}
			return mensagem;
		}

		public static Mensagem TryGet(string filter, string sortOrder, out HistoricoViewListInfo businessObject)
		{
			Mensagem mensagem = new Mensagem();
			businessObject = null;
			try
			{
				businessObject = Get(filter, sortOrder);
			}
			catch (Exception ex)
			{
				ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
			}
			return mensagem;
		}

		public static Mensagem TryGet(string filter, string sortOrder, int rowStart, int rowEnd, out HistoricoViewListInfo businessObject)
		{
			Mensagem mensagem = new Mensagem();
			businessObject = null;
			try
			{
				businessObject = Get(filter, sortOrder, rowStart, rowEnd, string.Empty);
			}
			catch (Exception ex)
			{
				ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
			}
			return mensagem;
		}

		public static Mensagem TryGet(string filter, string sortOrder, string servidorBancoDados, out HistoricoViewListInfo businessObject)
		{
			Mensagem mensagem = new Mensagem();
			businessObject = null;
			try
			{
				businessObject = Get(filter, sortOrder, servidorBancoDados);
			}
			catch (Exception ex)
			{
				ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
			}
			return mensagem;
		}

		public static Mensagem TryGetById(Guid id, out HistoricoViewListInfo businessObject)
		{
			Mensagem mensagem = new Mensagem();
			businessObject = null;
			try
			{
				businessObject = GetById(id);
			}
			catch (Exception ex)
			{
				ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
			}
			return mensagem;
		}

		/// <summary>
		/// On failure count stays 0 and the error is reported through the Mensagem.
		/// </summary>
		public static Mensagem TryGetCount(string filter, out int count)
		{
			Mensagem mensagem = new Mensagem();
			count = 0;
			try
			{
				count = GetCount(filter);
			}
			catch (Exception ex)
			{
				ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
			}
			return mensagem;
		}

		#endregion

		#region Command Criteria
		/// <summary>
		/// Counts matching rows through a connection built from CoreDatabase.PrincipalConnections.
		/// </summary>
		[Serializable()]
		private class GetCountCommand : CommandBase
		{
			private int _count;

			public int Count
			{
				get {return _count;}
			}

			private string _filter = string.Empty;

			public GetCountCommand(string filter)
			{
				_filter = filter;
			}

			protected override void DataPortal_Execute()
			{
				using (var cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
				{
					try
					{
						cn.Open();
					}
					catch (System.Exception ex)
					{
						throw new DatabaseConnectionException(cn.SqlConnection,ex);
					}

					using (var cm = cn.CreateCommand())
					{
						string commandText = "SELECT count(*) FROM dbo.Historico_View WITH (NOLOCK)";
						if (_filter != string.Empty)
							commandText += " WHERE " + _filter;
	
						cm.CommandType = CommandType.Text;
						cm.CommandText = commandText;

						object obj = cm.ExecuteScalar();
						// If no scalar comes back, the count stays 0.
						if (obj != null)
							_count = (int)obj;
					}
				}
			}
		}

		/// <summary>
		/// ExecuteScalar gives the first column of the first row, so with several matches only one
		/// Id is returned, and with none the Id stays Guid.Empty.
		/// </summary>
		[Serializable()]
		private class GetIdCommand : CommandBase
		{
			private Guid _id = Guid.Empty;

			public Guid Id
			{
				get {return _id;}
			}

			private string _filter;

			public GetIdCommand(string filter)
			{
				_filter = filter;
			}

			protected override void DataPortal_Execute()
			{
				using (var cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
				{
					try
					{
						cn.Open();
					}
					catch (System.Exception ex)
					{
						throw new DatabaseConnectionException(cn.SqlConnection,ex);
					}

					using (var cm = cn.CreateCommand())
					{
						string commandText = "SELECT Id FROM dbo.Historico_View WITH (NOLOCK)";
						if (_filter != string.Empty)
							commandText += " WHERE " + _filter;
	
						cm.CommandType = CommandType.Text;
						cm.CommandText = commandText;

						object obj = cm.ExecuteScalar();
						if (obj != null)
							_id = (Guid)obj;
					}
				}
			}			
		}
		#endregion
	}
}
