/*
 * Builds SQL WHERE text from search fields and uses it to load read-only lists of rows from
 * dbo.Principal_GruposGerenciais_View. GrupoGerencialPesquisa holds the search values, and its
 * GetFilter turns the non-empty ones into a filter string. The static Get, GetCount, GetId and
 * TryGet methods of GrupoGerencialViewListInfo embed that string in their query text. A fetch goes
 * through the CSLA DataPortal to DataPortal_Fetch, which builds a plain, TOP-limited or
 * ROW_NUMBER-paged SELECT, wraps each row in a GrupoGerencialViewChildInfo and then works out
 * TotalRowCount for paging. The TryGet variants return a Mensagem instead of throwing.
 */
using System;
using Csla;
using Csla.Data;
using System.Text;
using System.ComponentModel;
using CoreLibrary;
using OtimizaCsla;

namespace PrincipalLibrary.GruposGerenciais
{
    /// <summary>
    /// Search object: the caller sets its properties, then calls GetFilter to produce the filter.
    /// Filter only returns the text from the latest GetFilter call.
    /// </summary>
    [Serializable]
    public class GrupoGerencialPesquisa : Csla.Core.BusinessBase, ISearchBase
    {
		/// <summary>
		/// Cache of the last GetFilter result. It stays empty until GetFilter runs and is not
		/// refreshed when properties change afterwards.
		/// </summary>
		private string _filter = string.Empty;

        private Guid _id = Guid.Empty;
		private string _nome = string.Empty;
		private string _observacao = string.Empty;
		private string _responsavelNome = string.Empty;
		private string _responsavelTelefoneDDD = string.Empty;
		private string _responsavelTelefone = string.Empty;
		private string _nomeIdentificacaoRapida = string.Empty;
		/// <summary>
		/// Free-text term matched against all six text columns at once, joined by OR, rather than
		/// against a single column.
		/// </summary>
		private string _genericFilter = string.Empty;

		public string Filter
		{ get { return _filter; } }

        #region Propriedades

        /// <summary>
        /// Marks Id as the primary key, not an identity column, for data-binding designers. A
        /// non-empty Id adds an exact-match clause to the filter.
        /// </summary>
        [System.ComponentModel.DataObjectField(true, false)]
        public Guid Id
        {
            get { return _id; }
            set
            {
                // PropertyHasChanged runs only when the value really changes, so setting the same
                // Guid again does not mark the object as changed.
                if (!_id.Equals(value))
                {
                    _id = value;
                    PropertyHasChanged("Id");
                }
            }
        }

        public string Nome
        {
            get { return _nome; }
            set
            {
                // Null is stored as an empty string, so the field is never null and GetFilter
                // treats null and empty alike, as no criterion; every text setter below follows
                // the same pattern.
                if (value == null) value = String.Empty;
                if (!_nome.Equals(value))
                {
                    _nome = value;
                    PropertyHasChanged("Nome");
                }
            }
        }

        public string Observacao
        {
            get { return _observacao; }
            set
            {
                if (value == null) value = String.Empty;
                if (!_observacao.Equals(value))
                {
                    _observacao = value;
                    PropertyHasChanged("Observacao");
                }
            }
        }

        public string ResponsavelNome
        {
            get { return _responsavelNome; }
            set
            {
                if (value == null) value = String.Empty;
                if (!_responsavelNome.Equals(value))
                {
                    _responsavelNome = value;
                    PropertyHasChanged("ResponsavelNome");
                }
            }
        }

        public string ResponsavelTelefoneDDD
        {
            get { return _responsavelTelefoneDDD; }
            set
            {
                if (value == null) value = String.Empty;
                if (!_responsavelTelefoneDDD.Equals(value))
                {
                    _responsavelTelefoneDDD = value;
                    PropertyHasChanged("ResponsavelTelefoneDDD");
                }
            }
        }

        public string ResponsavelTelefone
        {
            get { return _responsavelTelefone; }
            set
            {
                if (value == null) value = String.Empty;
                if (!_responsavelTelefone.Equals(value))
                {
                    _responsavelTelefone = value;
                    PropertyHasChanged("ResponsavelTelefone");
                }
            }
        }

        public string NomeIdentificacaoRapida
        {
            get { return _nomeIdentificacaoRapida; }
            set
            {
                if (value == null) value = String.Empty;
                if (!_nomeIdentificacaoRapida.Equals(value))
                {
                    _nomeIdentificacaoRapida = value;
                    PropertyHasChanged("NomeIdentificacaoRapida");
                }
            }
        }

        public string GenericFilter
        {
            get { return _genericFilter; }
            set
            {
                if (value == null) value = String.Empty;

                if (!_genericFilter.Equals(value))
                {
                    _genericFilter = value;
                    PropertyHasChanged("GenericFilter");
                }
            }
        }

        #endregion

        #region Construtor

        private GrupoGerencialPesquisa() { /* Força uso da factory */ }

        #endregion

        #region Factory Method

        /// <summary>
        /// Returns a search object with every criterion empty, so GetFilter on it yields an empty
        /// string and a list fetch with no WHERE clause.
        /// </summary>
        public static GrupoGerencialPesquisa New()
        {
            return new GrupoGerencialPesquisa();
        }

        #endregion

        #region Get Filter

        /// <summary>
        /// Appends one clause per non-empty criterion, each ending in ' AND ', so clauses chain
        /// without tracking which one comes first. Text values become LIKE '%value%' substring
        /// matches after FilterParser.Parse, and the trailing separator is trimmed at the end.
        /// Example, assuming Parse leaves the values unchanged: Nome "ab" and GenericFilter "x"
        /// give "Nome LIKE '%ab%' AND (Nome LIKE '%x%' OR ... OR NomeIdentificacaoRapida LIKE
        /// '%x%')".
        /// </summary>
        public string GetFilter()
        {
            StringBuilder sbWhere = new StringBuilder();

            if (_id != Guid.Empty)
            {
                // The Guid is written in its default hyphenated text form inside quotes. It skips
                // FilterParser.Parse because Guid text cannot contain quotes.
                sbWhere.Append(String.Format("Id = '{0}' AND ",
                                             _id));
            }

            if (!String.IsNullOrEmpty(_nome))
            {
                sbWhere.Append(String.Format("Nome LIKE '%{0}%' AND ",
                                             FilterParser.Parse(_nome)));
            }

            if (!String.IsNullOrEmpty(_observacao))
            {
                sbWhere.Append(String.Format("Observacao LIKE '%{0}%' AND ",
                                             FilterParser.Parse(_observacao)));
            }

            if (!String.IsNullOrEmpty(_responsavelNome))
            {
                sbWhere.Append(String.Format("ResponsavelNome LIKE '%{0}%' AND ",
                                             FilterParser.Parse(_responsavelNome)));
            }

            if (!String.IsNullOrEmpty(_responsavelTelefoneDDD))
            {
                sbWhere.Append(String.Format("ResponsavelTelefoneDDD LIKE '%{0}%' AND ",
                                             FilterParser.Parse(_responsavelTelefoneDDD)));
            }

            if (!String.IsNullOrEmpty(_responsavelTelefone))
            {
                sbWhere.Append(String.Format("ResponsavelTelefone LIKE '%{0}%' AND ",
                                             FilterParser.Parse(_responsavelTelefone)));
            }

			if (!String.IsNullOrEmpty(_nomeIdentificacaoRapida))
			{
				sbWhere.Append(String.Format("NomeIdentificacaoRapida LIKE '%{0}%' AND ",
					FilterParser.Parse(_nomeIdentificacaoRapida)));
			}

            // The generic group is appended last and wrapped in parentheses. Any ' AND ' left by
            // an earlier clause then joins it as a single condition, and its ORs do not bind to
            // the other clauses.
            if (_genericFilter != string.Empty)
            {
                // Parsed once and reused for all six alternatives.
                string genericFilter = FilterParser.Parse(_genericFilter);
                sbWhere.Append(@"(");
                sbWhere.Append(String.Format(@"Nome LIKE '%{0}%' OR ", genericFilter));
                sbWhere.Append(String.Format(@"Observacao LIKE '%{0}%' OR ", genericFilter));
                sbWhere.Append(String.Format(@"ResponsavelNome LIKE '%{0}%' OR ", genericFilter));
                sbWhere.Append(String.Format(@"ResponsavelTelefoneDDD LIKE '%{0}%' OR ", genericFilter));
                sbWhere.Append(String.Format(@"ResponsavelTelefone LIKE '%{0}%' OR ", genericFilter));
                sbWhere.Append(String.Format(@"NomeIdentificacaoRapida LIKE '%{0}%' OR ", genericFilter));
                sbWhere.Append(@")");
            }

            string sFilter = sbWhere.ToString();
            // Only one of these two trims can apply: the text ends in ' AND ' when no generic
            // filter was given, and in ' OR )' when it was. Any non-empty result is longer than
            // five characters, so Substring cannot go out of range.
            if (sFilter != string.Empty && sFilter.Substring(sFilter.Length - 5, 5) == " AND ")
            {
                sFilter = sFilter.Remove(sFilter.Length - 5, 5);
            }
            if (sFilter != string.Empty && sFilter.Substring(sFilter.Length - 5, 5) == " OR )")
            {
                // Removes only the four characters of ' OR ' and keeps the closing parenthesis, so
                // "... LIKE '%x%' OR )" becomes "... LIKE '%x%')".
                sFilter = sFilter.Remove(sFilter.Length - 5, 4);
            }

			_filter = sFilter;
			return _filter;
        }

        #endregion
    }

    /// <summary>
    /// Read-only snapshot of one view row with no setters. Instances are created only through Get,
    /// which reads the reader's current row.
    /// </summary>
    [Serializable]
    public class GrupoGerencialViewChildInfo : ReadOnlyBase<GrupoGerencialViewChildInfo>
    {

        #region Propriedades

        private Guid _id = Guid.Empty;
		private string _nome = string.Empty;
		private string _observacao = string.Empty;
		private string _responsavelNome = string.Empty;
		private string _responsavelTelefoneDDD = string.Empty;
		private string _responsavelTelefone = string.Empty;
		private string _nomeIdentificacaoRapida = string.Empty;

		[System.ComponentModel.DataObjectField(true, false)]
        public Guid Id
        {
            get { return _id; }
        }

        public string Nome
        {
            get { return _nome; }
        }

        public string Observacao
        {
            get { return _observacao; }
        }

        public string ResponsavelNome
        {
            get { return _responsavelNome; }
        }

        public string ResponsavelTelefoneDDD
        {
            get { return _responsavelTelefoneDDD; }
        }

        public string ResponsavelTelefone
        {
            get { return _responsavelTelefone; }
        }

        public string NomeIdentificacaoRapida
        {
            get { return _nomeIdentificacaoRapida; }
        }

        #endregion

        #region Método auxiliar do Core

        /// <summary>
        /// Supplies the Id as the identity value CSLA uses for this object.
        /// </summary>
        protected override object GetIdValue()
        {
            return _id;
        }

        #endregion

        #region Factory Methods

        /// <summary>
        /// Internal, so only code in this assembly builds items; in this file that is the list
        /// fetch. dr must already be positioned on a row by Read.
        /// </summary>
        internal static GrupoGerencialViewChildInfo Get(SafeDataReader dr)
        {
            return new GrupoGerencialViewChildInfo(dr);
        }

        #endregion

        #region Construtor

        private GrupoGerencialViewChildInfo(SafeDataReader dr)
        {
            Fetch(dr);
        }

        #endregion

        #region Data Access

        private void Fetch(SafeDataReader dr)
        {
            FetchObject(dr);
            FetchChildren(dr);
        }

        /// <summary>
        /// Reads the columns by name from the current row. A missing column or a type mismatch is
        /// rethrown as DataReaderException wrapping the original exception. Csla's SafeDataReader
        /// returns empty strings and Guid.Empty for database nulls, so the fields stay non-null.
        /// </summary>
        private void FetchObject(SafeDataReader dr)
        {
            try
            {
                _id = dr.GetGuid("Id");
                _nome = dr.GetString("Nome");
                _observacao = dr.GetString("Observacao");
                _responsavelNome = dr.GetString("ResponsavelNome");
                _responsavelTelefoneDDD = dr.GetString("ResponsavelTelefoneDDD");
                _responsavelTelefone = dr.GetString("ResponsavelTelefone");
                _nomeIdentificacaoRapida = dr.GetString("NomeIdentificacaoRapida");
            }
            catch (Exception ex)
            {
                throw new DataReaderException(ex);
            }
        }

        private void FetchChildren(SafeDataReader dr)
        {
        }

        #endregion
    }

    /// <summary>
    /// Read-only list of view rows that also reports TotalRowCount. A paged caller can then know
    /// the size of the whole result, not just of the loaded page.
    /// </summary>
    [Serializable]
    public class GrupoGerencialViewListInfo : ReadOnlyListBase<GrupoGerencialViewListInfo, GrupoGerencialViewChildInfo>, Csla.Core.IReportTotalRowCount
    {
        /// <summary>
        /// Set by ExecuteFetch. It equals the number of loaded rows unless the paging rules there
        /// change it.
        /// </summary>
        private int _totalRowCount = 0;
        #region Factory Methods


        private GrupoGerencialViewListInfo()
        {
        }

        /// <summary>
        /// The shorter overloads chain into the paged one with an empty sortOrder and rowStart and
        /// rowEnd both zero, which loads every matching row without ORDER BY.
        /// </summary>
        public static GrupoGerencialViewListInfo Get(string filter)
        {
            return Get(filter, string.Empty);
        }

        public static GrupoGerencialViewListInfo Get(string filter, string sortOrder)
        {
            return Get(filter, sortOrder, 0, 0);
        }

        /// <summary>
        /// The filter is used as given and must already be SQL condition text, as GetFilter
        /// produces; sortOrder goes through FilterParser.Parse. It always asks for the total row
        /// count, which matters only when a page comes back full.
        /// </summary>
        public static GrupoGerencialViewListInfo Get(string filter, string sortOrder, int rowStart, int rowEnd)
        {
            return DataPortal.Fetch<GrupoGerencialViewListInfo>(
                new FilterCriteria(filter,
                                   FilterParser.Parse(sortOrder),
                                   rowStart,
                                   rowEnd,
                                   true));
        }

        /// <summary>
        /// Builds the exact-Id filter through FilterParser.Format. It returns a list, empty when no
        /// row has that Id, rather than a single item.
        /// </summary>
        public static GrupoGerencialViewListInfo GetById(Guid id)
        {
            return Get(FilterParser.Format("Id = '{0}'",
                                     id.ToString()));
        }

        /// <summary>
        /// Returns the Id of the first row the database yields for the filter, with no ordering, or
        /// Guid.Empty when none matches.
        /// </summary>
        public static Guid GetId(string filter)
        {
            return DataPortal.Execute<GetRegistroIdCommand>(
                new GetRegistroIdCommand(filter)).Id;
        }

        /// <summary>
        /// Runs a separate count(*) query with the same filter text.
        /// </summary>
        public static int GetCount(string filter)
        {
            return DataPortal.Execute<GetCountCommand>(
                    new GetCountCommand(filter)).Count;
        }

        /// <summary>
        /// Wraps this list in a sorted view for binding; the list itself keeps its fetch order.
        /// </summary>
        public SortedBindingList<GrupoGerencialViewChildInfo> GetSortedList()
        {
            return new SortedBindingList<GrupoGerencialViewChildInfo>(this);
        }

        /// <summary>
        /// Carries the fetch parameters through the DataPortal, marked Serializable so the portal
        /// can move it between processes.
        /// </summary>
        [Serializable()]
        private class FilterCriteria
        {
            public string Filter = string.Empty;
            public string SortOrder = string.Empty;
            public int RowStart;
            public int RowEnd;
            /// <summary>
            /// When true, a full page triggers an extra count query to learn the real total.
            /// </summary>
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

        [Serializable()]
        private class GetCountCommand : CommandBase
        {
            private int _count;
            public int Count { get { return _count; } }

            private string _filter = string.Empty;

            public GetCountCommand(string filter)
            {
                _filter = filter;
            }

            /// <summary>
            /// Opens its own connection and wraps any open failure in DatabaseConnectionException
            /// together with the SqlConnection. NOLOCK reads at read-uncommitted level, so the
            /// count does not wait on other transactions' locks.
            /// </summary>
            protected override void DataPortal_Execute()
            {
                using (CytatorSqlConnection cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
                {
                    try
                    {
                        cn.Open();
                    }
                    catch (System.Exception ex)
                    {
                        throw new DatabaseConnectionException(cn.SqlConnection, ex);
                    }

                    using (CytatorSqlCommand cm = cn.CreateCommand())
                    {
                        string sqlCommandText = @"SELECT count(*) FROM dbo.Principal_GruposGerenciais_View WITH (NOLOCK)";

                        // An empty filter counts every row in the view; otherwise the filter text
                        // is appended as the WHERE clause.
                        if (_filter != string.Empty) sqlCommandText += @" WHERE " + _filter;

                        cm.CommandType = System.Data.CommandType.Text;
                        cm.CommandText = sqlCommandText;

                        object ret = cm.ExecuteScalar();
                        if (ret != null)
                        {
                            // count(*) comes back as an int, so the unboxing cast matches. If ret
                            // is null, Count stays 0.
                            _count = (int)ret;
                        }
                    }
                }
            }
        }

        [Serializable()]
        private class GetRegistroIdCommand : CommandBase
        {
            private string _filter;
            public Guid Id { get { return _id; } }

            private Guid _id = Guid.Empty;

            public GetRegistroIdCommand(string filter)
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
                        string sqlCommandText = @"SELECT Id FROM dbo.Principal_GruposGerenciais_View WITH (NOLOCK)";

                        if (_filter != string.Empty) sqlCommandText += @" WHERE " + _filter;

                        cm.CommandType = System.Data.CommandType.Text;
                        cm.CommandText = sqlCommandText;

                        // ExecuteScalar gives the first column of the first row, so with several
                        // matches only one Id is returned. With no rows it returns null and Id
                        // stays Guid.Empty.
                        object ret = cm.ExecuteScalar();
                        if (ret != null)
                        {
                            _id = (Guid)ret;
                        }
                    }
                }
            }
        }

        #endregion

        #region Data Access

        /// <summary>
        /// Called by the DataPortal with the criteria built in Get. List-changed events are off
        /// while rows are added, so bound controls do not react to each Add. IsReadOnly is lifted
        /// only during the load because a read-only list rejects Add.
        /// </summary>
        private void DataPortal_Fetch(FilterCriteria criteria)
        {
            RaiseListChangedEvents = false;

            IsReadOnly = false;
            using (CytatorSqlConnection cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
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
            IsReadOnly = true;

            RaiseListChangedEvents = true;
        }

        /// <summary>
        /// Chooses one of three query shapes. RowEnd of 0 or less loads every row. RowEnd above 0
        /// with RowStart 1 uses TOP RowEnd. Any other RowStart numbers the rows with ROW_NUMBER
        /// over the sort order and keeps rows RowStart through RowEnd. For example, RowStart 21 and
        /// RowEnd 40 return rows 21 to 40 of the sorted result, ordered by that numbering.
        /// </summary>
        private void ExecuteFetch(CytatorSqlConnection cn, FilterCriteria criteria)
        {
            string sqlFilterString = string.Empty;
            // The leading space lets each fragment be appended directly after the view name or
            // after the WHERE part.
            if (criteria.Filter != string.Empty) sqlFilterString = ' ' + @"WHERE " + criteria.Filter;
            string sqlOrderByString = string.Empty;
            if (criteria.SortOrder != string.Empty) sqlOrderByString = ' ' + @"ORDER BY " + criteria.SortOrder;

            string sqlCommandText = string.Empty;
            if (criteria.RowEnd > 0)
            {
                if (criteria.RowStart == 1)
                {
                    sqlCommandText = String.Format(@"SELECT TOP {0} * FROM dbo.Principal_GruposGerenciais_View WITH (NOLOCK) {1}{2}",
                        criteria.RowEnd, sqlFilterString, sqlOrderByString);
                }
                else
                {
                    // ROW_NUMBER requires an ORDER BY inside OVER, so without a sort order ORDER
                    // BY (SELECT NULL) is used and the numbering follows whatever order the server
                    // returns. TOP RowEnd caps the rows and is at least the page size whenever
                    // RowStart is 1 or more.
                    sqlCommandText = String.Format(@"SELECT TOP {3} * FROM (SELECT " +
                        "ROW_NUMBER() OVER ({0}) AS Row, * FROM dbo.Principal_GruposGerenciais_View WITH (NOLOCK) {1}) as Result " +
                        "WHERE Row >= {2} AND Row <= {3} ORDER BY Row", sqlOrderByString == string.Empty ? " ORDER BY (SELECT NULL)" : sqlOrderByString, sqlFilterString, criteria.RowStart, criteria.RowEnd);
                }
            }
            else
            {
                sqlCommandText = String.Format(@"SELECT * FROM dbo.Principal_GruposGerenciais_View WITH (NOLOCK) {0}{1}",
                    sqlFilterString, sqlOrderByString);
            }

            using (CytatorSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = System.Data.CommandType.Text;
                cm.CommandText = sqlCommandText;
                using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    while (dr.Read())
                    {
                        Add(GrupoGerencialViewChildInfo.Get(dr));
                    }
                }
            }

            // The default total is the number of rows loaded, which is exact for unpaged fetches.
            _totalRowCount = this.Count;

            // A full page means more rows may exist, so the total is asked from the database when
            // requested. A short page must be the last one, so the total follows from it: RowStart
            // 21, RowEnd 40 and 7 loaded rows give 7 + 21 - 1 = 27.
            if (criteria.RowStart > 0 && criteria.RowEnd > 0)
            {
                if ((criteria.RowEnd - criteria.RowStart + 1) == this.Count)
                {
                    if (criteria.RetrieveTotalRowCount)
                    {
                        // Runs a second query on its own connection, through the static GetCount
                        // and the DataPortal.
                        _totalRowCount = GetCount(criteria.Filter);
                    }
                }
                else
                {
                    _totalRowCount = this.Count + criteria.RowStart - 1;
                }
            }
        }

        #endregion

        #region Pesquisa do objeto

        /// <summary>
        /// Linear search over the loaded rows only. It throws ArgumentException instead of
        /// returning null when the Id is absent.
        /// </summary>
        public GrupoGerencialViewChildInfo FindBy(Guid id)
        {
            foreach (GrupoGerencialViewChildInfo item in this)
                if (item.Id.Equals(id))
                    return item;

            throw new ArgumentException("Elemento não encontrado na lista");
        }

        #endregion

        #region IReportTotalRowCount

        public int TotalRowCount
        {
            get { return _totalRowCount; }
        }

        #endregion

        #region TryGets

        /// <summary>
        /// Each TryGet builds the filter with searchObject.GetFilter, so calling one also refreshes
        /// that object's Filter. CatchGetBlock turns any exception into the returned Mensagem and
        /// obj stays null, so callers must check the message before using obj.
        /// </summary>
        public static OtimizaCoreSF.Mensagem TryGet(ISearchBase searchObject,
                                                    out GrupoGerencialViewListInfo obj)
        {
            obj = null;
            OtimizaCoreSF.Mensagem msg = new OtimizaCoreSF.Mensagem();

            try
            {
                obj = Get(searchObject.GetFilter());
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref msg);
            }

            return msg;
        }

        public static OtimizaCoreSF.Mensagem TryGet(ISearchBase searchObject,
                                                    string sortOrder,
                                                    out GrupoGerencialViewListInfo obj)
        {
            obj = null;
            OtimizaCoreSF.Mensagem msg = new OtimizaCoreSF.Mensagem();

            try
            {
                obj = Get(searchObject.GetFilter(), sortOrder);
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref msg);
            }

            return msg;
        }

        public static OtimizaCoreSF.Mensagem TryGet(ISearchBase searchObject,
                                                    string sortOrder,
                                                    int rowStart,
                                                    int rowEnd,
                                                    out GrupoGerencialViewListInfo obj)
        {
            obj = null;
            OtimizaCoreSF.Mensagem msg = new OtimizaCoreSF.Mensagem();

            try
            {
                obj = Get(searchObject.GetFilter(), sortOrder, rowStart, rowEnd);
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref msg);
            }

            return msg;
        }

        /// <summary>
        /// On failure count stays 0, which only the returned message tells apart from an empty
        /// result.
        /// </summary>
        public static OtimizaCoreSF.Mensagem TryGetCount(ISearchBase searchObject,
                                                         out int count)
        {
            count = 0;
            OtimizaCoreSF.Mensagem msg = new OtimizaCoreSF.Mensagem();

            try
            {
                count = GetCount(searchObject.GetFilter());
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref msg);
            }

            return msg;
        }

        /// <summary>
        /// Same pattern as TryGet, applied to the exact-Id lookup.
        /// </summary>
        public static OtimizaCoreSF.Mensagem TryGetById(Guid id,
                                                        out GrupoGerencialViewListInfo obj)
        {
            obj = null;
            OtimizaCoreSF.Mensagem msg = new OtimizaCoreSF.Mensagem();

            try
            {
                obj = GetById(id);
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref msg);
            }

            return msg;
        }

        #endregion
    }
}
