/*
 * Loads rows from the CNAE view, either one page or the full set, by running SQL text built from a
 * caller-supplied WHERE fragment and sort order, and adds one child object per row. Each Get
 * overload ends in Get(filter, sortOrder, rowStart, rowEnd), which runs DataPortal_Fetch.
 * ExecuteFetch then builds the query and works out TotalRowCount, calling GetCount when a full
 * page may hide more rows. Two nested commands return a row count or a single Id for a filter. The
 * TryGet family wraps these calls and reports exceptions through a Mensagem instead of throwing.
 */
using System;
using System.Data;
using CoreLibrary;
using Csla;
using Csla.Data;
using OtimizaCsla;
using OtimizaCoreSF;

namespace PrincipalLibrary.UnidadesOrganizacionais.EmpresaCnae
{
	[Serializable]
	public class EmpresaCnaeViewListInfo : ReadOnlyListBase< EmpresaCnaeViewListInfo, EmpresaCnaeViewChildInfo >, Csla.Core.IReportTotalRowCount
	{
		#region Business Properties

		/// <summary>
		/// Total number of rows matching the filter, which can be more than the rows loaded. It is
		/// set at the end of ExecuteFetch.
		/// </summary>
		private int _totalRowCount = 0;
		public int TotalRowCount
		{ 
			get { return _totalRowCount; }
		}

		#endregion Business Properties 

		private EmpresaCnaeViewListInfo()
		{
			//force use of factory methods.
		}

		#region DataAccess

		[Serializable()]
		private class FilterCriteria
		{
			/// <summary>
			/// One-based row positions of the requested page. RowEnd 0 means no paging.
			/// </summary>
			public int RowStart; 
			public int RowEnd;
			public bool RetrieveTotalRowCount;
			public string Filter = string.Empty;
			public string SortOrder = string.Empty;
			
			public FilterCriteria( string filter, string sortOrder, int rowStart, int rowEnd, bool retrieveTotalRowCount )
			{
				this.Filter = filter;
				this.SortOrder = sortOrder;
				this.RowStart = rowStart;
				this.RowEnd = rowEnd;
				this.RetrieveTotalRowCount = retrieveTotalRowCount;
			}
		}
		
		public static EmpresaCnaeViewListInfo Get( string filter )
		{
			return Get( filter, string.Empty );
		}

		/// <summary>
		/// Builds the filter text directly: code 6201 and unit g give "CodigoCnae='6201' AND
		/// UnidadeOrganizacionalId='g'".
		/// </summary>
		public static EmpresaCnaeViewListInfo GetByCodigoCnae ( int codigoCnae, Guid unidadeOrganizacionalId )
		{
			return Get( string.Format( "CodigoCnae='{0}' AND UnidadeOrganizacionalId='{1}'", codigoCnae, unidadeOrganizacionalId ), string.Empty );
		}

		/// <summary>
		/// A rowStart and rowEnd of 0 load every matching row.
		/// </summary>
		public static EmpresaCnaeViewListInfo Get( string filter, string sortOrder )
		{
			return Get( filter, sortOrder, 0, 0 );
		}
		
		public static EmpresaCnaeViewListInfo Get( string filter, string sortOrder, int rowStart, int rowEnd )
		{
			// The sort order goes through FilterParser.Parse, but the filter is passed as given.
			// This is the only place criteria are created, so RetrieveTotalRowCount is always
			// true.
			return DataPortal.Fetch< EmpresaCnaeViewListInfo >( new FilterCriteria( filter, FilterParser.Parse( sortOrder ), rowStart, rowEnd, true ) );
		}
		
		public static EmpresaCnaeViewListInfo GetById( Guid id )
		{
			return Get( FilterParser.Format( "Id = '{0}'", id.ToString() ) );
		}

		private void DataPortal_Fetch( FilterCriteria criteria )
		{
			this.RaiseListChangedEvents = false;
			// Items can be added only while IsReadOnly is false. It and list events are set back
			// after ExecuteFetch returns.
			IsReadOnly = false;

			using ( CytatorSqlConnection cn = new CytatorSqlConnection( CoreDatabase.PrincipalConnections ) )
			{
				try
				{
					cn.Open();
				}
				catch ( Exception ex )
				{
					throw new DatabaseConnectionException( cn.SqlConnection, ex );
				}
				
				ExecuteFetch( cn, criteria);
			}

			IsReadOnly = true;
			this.RaiseListChangedEvents = true;
		}
		
		private void ExecuteFetch( CytatorSqlConnection cn, FilterCriteria criteria )
		{
			string whereSql = string.Empty;
			// The filter and sort are spliced into the SQL as text, so they must already be valid
			// SQL fragments for this view.
			if( criteria.Filter != string.Empty )
			{
				whereSql = " WHERE " + criteria.Filter;
			}
			string orderSql = string.Empty;
			if( criteria.SortOrder != string.Empty )
			{
				orderSql = " ORDER BY " + criteria.SortOrder;
			}

			string sql = string.Empty;
			if ( criteria.RowEnd > 0 )
			{
				// The first page needs no row numbering: TOP RowEnd with the normal WHERE and
				// ORDER BY gives rows 1 to RowEnd.
				if( criteria.RowStart == 1 )

				{ 
					sql = string.Format( "SELECT TOP {3} * FROM dbo.Financeiro_EmpresaCnae_View WITH (NOLOCK) {1}{2}", criteria.SortOrder, whereSql, orderSql, criteria.RowEnd );
				}
				else
				{
					// Other pages number the rows with ROW_NUMBER over the sort order, or over
					// ORDER BY (SELECT NULL) when none is given, then keep rows from RowStart to
					// RowEnd. For example, rowStart 21 and rowEnd 40 return rows 21 to 40 ordered
					// by Row, and TOP 40 never cuts into that range.
					sql = string.Format( "SELECT TOP {3} * FROM (SELECT ROW_NUMBER() OVER ({0}) AS Row, * FROM dbo.Financeiro_EmpresaCnae_View WITH (NOLOCK) {1}) as Result WHERE Row >= {2} AND Row <= {3} ORDER BY Row", orderSql == string.Empty ? " ORDER BY (SELECT NULL)" : orderSql, whereSql, criteria.RowStart, criteria.RowEnd );
				}
			}
			else
			{
				// Without paging, every row matching the filter is returned.
				sql = string.Format( "SELECT * FROM dbo.Financeiro_EmpresaCnae_View WITH (NOLOCK) {0}{1}", whereSql, orderSql );
			}

			using ( CytatorSqlCommand cm = cn.CreateCommand() )
			{
				cm.CommandType = CommandType.Text;
				cm.CommandText = sql;
				using ( SafeDataReader dr = new SafeDataReader( cm.ExecuteReader() ) )
				{
					while ( dr.Read() )
					{
						// Each child reads the reader's current row, so it must be built inside
						// this loop.
						this.Add( EmpresaCnaeViewChildInfo.Get( dr ) );
					}
				}
			}
			
			// Without paging, or when RowStart is 0, the loaded count is the total.
			_totalRowCount = this.Count;
			if( criteria.RowStart > 0 && criteria.RowEnd > 0 )
			{
				// A full page may not be the last one, so the real total comes from a separate
				// count with the same filter. For example, rows 21 to 40 returning 20 rows
				// triggers GetCount.
				if( criteria.RowEnd - criteria.RowStart + 1 == this.Count )
				{
					if( criteria.RetrieveTotalRowCount )
					{
						_totalRowCount = GetCount( criteria.Filter );
					}
				}
				else
				{
					// A short page is the last one, so the total is the rows before it plus those
					// loaded: rows 21 to 40 returning 7 rows gives 7 + 21 - 1 = 27.
					_totalRowCount = this.Count + criteria.RowStart - 1;
				}
			}
		}
		
		/// <summary>
		/// Searches the loaded rows one by one and throws ArgumentException, rather than returning
		/// null, when no item has that Id.
		/// </summary>
		public EmpresaCnaeViewChildInfo FindBy(Guid id)
		{
			foreach ( EmpresaCnaeViewChildInfo obj in this )
			{
				if( obj.Id.Equals(id) )
				{
					return obj;
				}
			}
			throw new ArgumentException("Elemento não encontrado na lista");
		}

		/// <summary>
		/// Runs through the data portal as its own command and opens its own connection.
		/// </summary>
		[Serializable()]
		private class GetCountCommand : CommandBase
		{
			private int _count = 0;
			public int Count
			{
			  get { return _count; }
			}
			
			private string _filter = string.Empty;
			
			public  GetCountCommand( string filter )
			{
				_filter = filter;
			}
			
			protected override void DataPortal_Execute()
			{
				using ( CytatorSqlConnection cn = new CytatorSqlConnection( CoreDatabase.PrincipalConnections ) )
				{
					try
					{
						cn.Open();
					}
					catch ( Exception ex )
					{
						throw new DatabaseConnectionException( cn.SqlConnection, ex );
					}

					using ( CytatorSqlCommand cm = cn.CreateCommand() )
					{
						string sql = "SELECT count(*) FROM dbo.Financeiro_EmpresaCnae_View WITH (NOLOCK)";
						if( this._filter != string.Empty )
						{
							sql = sql + " WHERE " + this._filter;
						}

						cm.CommandType = CommandType.Text;
						cm.CommandText = sql;
						
						// The scalar is cast straight to int, which matches the SQL int type of
						// COUNT(*).
						object count = cm.ExecuteScalar();
						if( count != null )
						{
							_count = ( int )count;
						}
					}
				}
			}
		}
		
		public static int GetCount( string filter )
		{
			return DataPortal.Execute< GetCountCommand >( new GetCountCommand( filter ) ).Count;
		}
		
		/// <summary>
		/// Returns the Id from the first row the query yields. There is no ORDER BY, so the
		/// database decides which matching row comes first.
		/// </summary>
		[Serializable()]
		private class GetIdCommand : CommandBase
		{
			private Guid _id = Guid.Empty;
			public  Guid Id
			{
				get { return _id; }
			}
			
			private string _filter;

			public GetIdCommand( string filter )
			{
				_filter = filter;
			}
			
			protected override void DataPortal_Execute()
			{
				using ( CytatorSqlConnection cn = new CytatorSqlConnection( CoreDatabase.PrincipalConnections ) )
				{
					try
					{
						cn.Open();
					}
					catch ( Exception ex )
					{
						throw new DatabaseConnectionException( cn.SqlConnection, ex );
					}

					using ( CytatorSqlCommand cm = cn.CreateCommand() )
					{
						string sql = "SELECT Id FROM dbo.Financeiro_EmpresaCnae_View WITH (NOLOCK)";
						if( _filter != string.Empty )
						{
							sql = sql + " WHERE " + this._filter;
						}

						cm.CommandType = CommandType.Text;
						cm.CommandText = sql;
						
						object returnid = cm.ExecuteScalar();
						// A null scalar leaves Id as Guid.Empty.
						if( returnid != null )
						{
							_id = ( Guid ) returnid;
						}
					}
				}
			}
		}
		
		public static Guid GetId( string filter )
		{
			return DataPortal.Execute< GetIdCommand >( new GetIdCommand( filter ) ).Id;
		}
		
		#endregion DataAccess

		#region Pass Through Methods
		
		/// <summary>
		/// Wraps this list in a CSLA SortedBindingList, so a UI can sort without modifying the
		/// read-only list.
		/// </summary>
		public SortedBindingList< EmpresaCnaeViewChildInfo > GetSortedList()
		{
			return new SortedBindingList< EmpresaCnaeViewChildInfo >( this );
		}

		#endregion

		#region Exception Block
		/// <summary>
		/// Loads all rows, unfiltered and unsorted.
		/// </summary>
		public static OtimizaCoreSF.Mensagem TryGet( out EmpresaCnaeViewListInfo businessObject )
		{
			Mensagem erro = new Mensagem();
			businessObject = null;
			try
			{
				businessObject = Get( string.Empty );
			}
			catch( Exception ex )
			{
				OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock( ex, ref  erro );
			}

			return erro;
		}

		public static OtimizaCoreSF.Mensagem TryGet( string filter, out EmpresaCnaeViewListInfo businessObject )
		{
			Mensagem erro = new Mensagem();
			businessObject = null;
			try
			{
				businessObject = Get( filter );
			}
			catch( Exception ex )
			{
				OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock( ex, ref erro );
			}

			return erro;
		}

		/// <summary>
		/// Builds the WHERE text from the unit Guid, e.g. "UnidadeOrganizacionalId='g'".
		/// </summary>
		public static OtimizaCoreSF.Mensagem TryGetByUnOrganizacionalId(Guid UnOrganizacionalId, out EmpresaCnaeViewListInfo businessObject)
		{
			Mensagem erro = new Mensagem();
			businessObject = null;
			try
			{
				businessObject = Get( string.Format("UnidadeOrganizacionalId='{0}'", UnOrganizacionalId) );
			}
			catch( Exception ex )
			{
				OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock( ex, ref erro );
			}

			return erro;
		}

		public static OtimizaCoreSF.Mensagem TryGet( string filter, string sortOrder, out EmpresaCnaeViewListInfo businessObject )
		{
			Mensagem erro = new Mensagem();
			businessObject = null;
			try
			{
				businessObject = Get( filter, sortOrder );
			}
			catch( Exception ex )
			{
				OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock( ex, ref erro );
			}

			return erro;
		}

		public static OtimizaCoreSF.Mensagem TryGet( string filter, string sortOrder, int rowStart, int rowEnd, out EmpresaCnaeViewListInfo businessObject )
		{
			Mensagem erro = new Mensagem();
			businessObject = null;
			try
			{
				businessObject = Get( filter, sortOrder, rowStart, rowEnd );
			}
			catch( Exception ex )
			{
				OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock( ex, ref erro );
			}

			return erro;
		}

		/// <summary>
		/// count stays 0 when the query fails, and the returned Mensagem then carries the error.
		/// </summary>
		public static OtimizaCoreSF.Mensagem TryGetCount( out int count )
		{
			Mensagem erro = new Mensagem();
			count = 0;
			try
			{
				count = GetCount( string.Empty );
			}
			catch( Exception ex )
			{
				OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock( ex, ref erro );
			}

			return erro;
		}

		public static OtimizaCoreSF.Mensagem TryGetCount( string filter, out int count )
		{
			Mensagem erro = new Mensagem();
			count = 0;
			try
			{
				count = GetCount( filter );
			}
			catch( Exception ex )
			{
				OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock( ex, ref  erro );
			}

			return erro;
		}

		/// <summary>
		/// Takes a WHERE fragment and returns, through GetId, the Id of the first matching row, or
		/// Guid.Empty when the scalar is null or the call fails.
		/// </summary>
		public static OtimizaCoreSF.Mensagem TryGetById( string filter, out Guid id )
		{
			Mensagem erro = new Mensagem();
			id = Guid.Empty;

			try
			{
				id = GetId(filter);
			}
			catch( Exception ex )
			{
				OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock( ex, ref  erro );
			}

			return erro;
		}

		#endregion
	}
}
