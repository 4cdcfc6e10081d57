/*
 * Loads read-only lists of rows from Principal_TiposTelefone_View, optionally sorted and paged,
 * and also gives a match count and a single id for a filter text. Public methods take an
 * ISearchBase, call its GetFilter and pass the text to private overloads. These end in one of
 * three data-portal calls: DataPortal.Fetch into DataPortal_Fetch and ExecuteFetch for lists,
 * GetCountCommand for counts and GetIdCommand for a single id. ExecuteFetch puts the filter after
 * WHERE, picks a full, TOP or ROW_NUMBER query from the row range, adds one
 * TipoTelefoneViewChildInfo per row and then sets TotalRowCount. The TryGet methods wrap these
 * calls and report failures through a Mensagem instead of throwing.
 */
using System;
using System.Linq;
using System.Data;
using Csla;
using OtimizaCsla;
using Csla.Data;
using Csla.Core;
using CoreLibrary;

namespace PrincipalLibrary.TiposTelefones
{
    [global::System.Serializable()]
    public class TipoTelefoneViewListInfo : ReadOnlyListBase<TipoTelefoneViewListInfo, TipoTelefoneViewChildInfo>, IReportTotalRowCount
    {
        #region Métodos estáticos

        #region V.2

        /// <summary>
        /// Without a sort order or a range, every row matching the filter is loaded in the order
        /// the database returns.
        /// </summary>
        public static TipoTelefoneViewListInfo Get(ISearchBase searchObject)
        {
            return Get(searchObject.GetFilter(), String.Empty);
        }

        public static TipoTelefoneViewListInfo Get(ISearchBase searchObject, string sortOrder)
        {
            return Get(searchObject.GetFilter(), sortOrder);
        }

        /// <summary>
        /// rowStart and rowEnd are 1-based inclusive positions, and rowEnd 0 turns paging off; for
        /// example 11 and 20 ask for the second page of ten.
        /// </summary>
        public static TipoTelefoneViewListInfo Get(ISearchBase searchObject, string sortOrder, int rowStart, int rowEnd)
        {
            return Get(searchObject.GetFilter(), sortOrder, rowStart, rowEnd);
        }

        /// <summary>
        /// Wraps this list in a SortedBindingList so a UI can sort it without reloading; the sorted
        /// view is built over this list rather than over a copy.
        /// </summary>
        public SortedBindingList<TipoTelefoneViewChildInfo> GetSortedList()
        {
            return new SortedBindingList<TipoTelefoneViewChildInfo>(this);
        }

        #endregion

        public static int GetCount(ISearchBase searchObject)
        {
            return GetCount(searchObject.GetFilter());
        }

        /// <summary>
        /// Returns, through ExecuteScalar, the Id of the first row the database returns for the
        /// filter, or Guid.Empty when none matches.
        /// </summary>
        public static Guid GetId(ISearchBase searchObject)
        {
            return GetId(searchObject.GetFilter());
        }

        #endregion

        #region Propriedades

        private int _totalRowCount;

        /// <summary>
        /// Number of rows matching the filter, which can exceed Count when a page was requested; it
        /// is set at the end of ExecuteFetch.
        /// </summary>
        public int TotalRowCount
        {
            get
            {
                return _totalRowCount;
            }
        }

        #endregion

        #region Construtores

        // Implementado apenas para impedir o uso do construtor default
        private TipoTelefoneViewListInfo() { }

        #endregion

        /// <summary>
        /// Linear search over the loaded items; a missing id throws ArgumentException rather than
        /// returning null.
        /// </summary>
        public TipoTelefoneViewChildInfo FindBy(Guid id)
        {
            foreach (TipoTelefoneViewChildInfo tipotelefoneview in this)
            {
                if (tipotelefoneview.Id.Equals(id))
                {
                    return tipotelefoneview;
                }
            }
            throw new ArgumentException("Elemento não encontrado na lista");
        }

        #region DataAccess

        #region Criteria

        [global::System.Serializable()]
        private class FilterCriteria
        {
            public string Filter = string.Empty;
            public string SortOrder = string.Empty;
            public int RowStart;
            public int RowEnd;
            /// <summary>
            /// Every list request built in this class sets this to true.
            /// </summary>
            public bool RetrieveTotalRowCount;

            public FilterCriteria(string filter, string sortOrder, int rowStart, int rowEnd, bool retrieveTotalRowCount)
            {
                this.Filter = filter;
                this.SortOrder = sortOrder;
                this.RowStart = rowStart;
                this.RowEnd = rowEnd;
                this.RetrieveTotalRowCount = retrieveTotalRowCount;
            }
        }

        [Serializable]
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
                        // An empty filter counts every row of the view; otherwise the filter text
                        // is appended after WHERE as it stands.
                        string strCmd = "SELECT count(*) FROM dbo.Principal_TiposTelefone_View WITH (NOLOCK)";
                        if (_filter != string.Empty)
                        {
                            strCmd += " WHERE " + _filter;
                        }

                        cm.CommandType = CommandType.Text;
                        cm.CommandText = strCmd;
                        object ret = cm.ExecuteScalar();

                        if (ret != null)
                        {
                            // count(*) comes back as an int; a null scalar leaves the count at 0.
                            _count = (int)ret;
                        }
                    }
                }
            }
        }

        [Serializable]
        private class GetIdCommand : CommandBase
        {
            private Guid _id;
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
                        // No ORDER BY is added, so with several matches the Id returned is
                        // whichever row the database gives first.
                        string strCmd = "SELECT Id FROM dbo.Principal_TiposTelefone_View WITH (NOLOCK)";
                        if (_filter != string.Empty)
                        {
                            strCmd += " WHERE " + _filter;
                        }

                        cm.CommandType = CommandType.Text;
                        cm.CommandText = strCmd;
                        object ret = cm.ExecuteScalar();

                        if (ret != null)
                        {
                            // A null scalar, as when nothing matches, leaves Guid.Empty.
                            _id = (Guid)ret;
                        }
                    }
                }
            }
        }

        #endregion

        #region Métodos

        private static TipoTelefoneViewListInfo Get(string filter)
        {
            return Get(filter, string.Empty);
        }

        /// <summary>
        /// Runs the count through the data portal; the command returned by Execute, not the one
        /// created here, carries the result.
        /// </summary>
        private static int GetCount(string filter)
        {
            GetCountCommand cmd = new GetCountCommand(filter);
            cmd = DataPortal.Execute<GetCountCommand>(cmd);
            return cmd.Count;
        }

        private static Guid GetId(string filter)
        {
            GetIdCommand cmd = new GetIdCommand(filter);
            cmd = DataPortal.Execute<GetIdCommand>(cmd);
            return cmd.Id;
        }

        private static TipoTelefoneViewListInfo Get(string filter, string sortOrder)
        {
            return Get(filter, sortOrder, 0, 0);
        }

        /// <summary>
        /// The sort order passes through FilterParser.Parse while the filter is used as given; the
        /// total-count flag is always true.
        /// </summary>
        private static TipoTelefoneViewListInfo Get(string filter, string sortOrder, int rowStart, int rowEnd)
        {
            return DataPortal.Fetch<TipoTelefoneViewListInfo>(
                new FilterCriteria(
                    filter, 
                    FilterParser.Parse(sortOrder),
                    rowStart, 
                    rowEnd, 
                    true));
        }

        private void DataPortal_Fetch(FilterCriteria criteria)
        {
            // Change events are suppressed and the list is made writable only while rows are
            // added; both are restored once loading ends.
            this.RaiseListChangedEvents = false;
            this.IsReadOnly = false;

            using (CytatorSqlConnection cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
            {
                try
                {
                    cn.Open();
                }
                catch (Exception ex)
                {
                    // A failed open is rethrown as DatabaseConnectionException carrying the
                    // connection, so no query runs.
                    throw new DatabaseConnectionException(cn.SqlConnection, ex);
                }

                ExecuteFetch(cn, criteria);
            }

            this.IsReadOnly = true;
            this.RaiseListChangedEvents = true;
        }

        private void ExecuteFetch(CytatorSqlConnection cn, FilterCriteria criteria)
        {
            string whereClause = string.Empty;
            if (criteria.Filter != string.Empty)
            {
                whereClause = " WHERE " + criteria.Filter;
            }

            string orderClause = string.Empty;
            if (criteria.SortOrder != string.Empty)
            {
                orderClause = " ORDER BY " + criteria.SortOrder;
            }

            string cmdCommand = string.Empty;
            // Paging is used only when RowEnd is positive. RowStart 1 needs no row numbering, so
            // RowStart 1 and RowEnd 10 becomes SELECT TOP 10 with the WHERE and ORDER BY appended.
            if (criteria.RowEnd > 0)
            {
                if (criteria.RowStart == 1)
                {
                    cmdCommand = string.Format(
                        "SELECT TOP {0} * FROM dbo.Principal_TiposTelefone_View WITH (NOLOCK) {1}{2}",
                        criteria.RowEnd, 
                        whereClause, 
                        orderClause);
                }
                else
                {
                    // Any other start numbers the rows in the requested order and keeps positions
                    // RowStart to RowEnd, for example 11 to 20 for the second page of ten.
                    // ROW_NUMBER requires an ORDER BY inside OVER, so ORDER BY (SELECT NULL)
                    // stands in when no sort was given. A RowStart of 0 also takes this path and
                    // returns rows 1 to RowEnd.
                    cmdCommand = string.Format(
                        "SELECT TOP {3} * FROM (SELECT ROW_NUMBER() OVER ({0}) AS Row, * FROM dbo.Principal_TiposTelefone_View WITH (NOLOCK) {1}) as Result WHERE Row >= {2} AND Row <= {3} ORDER BY Row",
                        orderClause == string.Empty ? " ORDER BY (SELECT NULL)" : orderClause,
                        whereClause,
                        criteria.RowStart,
                        criteria.RowEnd);
                }
            }
            else
            {
                // A RowEnd of 0 or less loads every matching row.
                cmdCommand = string.Format(
                    "SELECT * FROM dbo.Principal_TiposTelefone_View WITH (NOLOCK) {0}{1}", 
                    whereClause, 
                    orderClause);
            }

            using (CytatorSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.Text;
                cm.CommandText = cmdCommand;
                using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    while (dr.Read())
                    {
                        // Each row becomes one child item read from the reader's current position.
                        this.Add(TipoTelefoneViewChildInfo.Get(dr));
                    }
                }
            }

            // For an unpaged load the total is simply the number of rows read.
            _totalRowCount = this.Count;

            if ((criteria.RowStart > 0) && (criteria.RowEnd > 0))
            {
                // A full page, for example rows 11 to 20 returning 10 items, means more rows may
                // follow, so the real total is counted with a separate query.
                if ((criteria.RowEnd - criteria.RowStart + 1) == this.Count)
                {
                    if (criteria.RetrieveTotalRowCount)
                    {
                        _totalRowCount = GetCount(criteria.Filter);
                    }
                }
                else
                {
                    // A short page must be the last one, so the total follows from its position:
                    // rows 11 to 20 returning 7 items gives 7 + 11 - 1 = 17.
                    _totalRowCount = this.Count + criteria.RowStart - 1;
                }
            }
        }

        #endregion

        #endregion

        #region Métodos de busca

        /// <summary>
        /// Builds an exact-match filter through FilterParser.Format and loads it unsorted and
        /// unpaged; the result is a list that may be empty, not a single item.
        /// </summary>
        public static TipoTelefoneViewListInfo GetById(Guid id)
        {
            return Get(FilterParser.Format("Id = '{0}'", id));
        }

        public static TipoTelefoneViewListInfo GetByNome(String nome)
        {
            return Get(FilterParser.Format("Nome = '{0}'", nome));
        }

        #endregion

        #region Métodos com Exceptions

        /// <summary>
        /// On success obj holds the list and mensagem stays null; on any exception obj stays null,
        /// CatchGetBlock fills mensagem and false is returned.
        /// </summary>
        public static bool TryGet(ISearchBase searchObject, out TipoTelefoneViewListInfo obj, out OtimizaCoreSF.Mensagem mensagem)
        {
            obj = null; mensagem = null;
            try
            {
                obj = Get(searchObject);

                return true;
            }
            catch (System.Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
                return false;
            }
        }

        public static bool TryGet(ISearchBase searchObject, string sortOrder, out TipoTelefoneViewListInfo obj, out OtimizaCoreSF.Mensagem mensagem)
        {
            obj = null; mensagem = null;
            try
            {
                obj = Get(searchObject, sortOrder);

                return true;
            }
            catch (System.Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
                return false;
            }
        }

        public static bool TryGet(ISearchBase searchObject, string sortOrder, int rowStart, int rowEnd, out TipoTelefoneViewListInfo obj, out OtimizaCoreSF.Mensagem mensagem)
        {
            obj = null; mensagem = null;
            try
            {
                obj = Get(searchObject, sortOrder, rowStart, rowEnd);

                return true;
            }
            catch (System.Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
                return false;
            }
        }

        /// <summary>
        /// The same pattern applies to counts: count is 0 when false is returned.
        /// </summary>
        public static bool TryGetCount(ISearchBase searchObject, out int count, out OtimizaCoreSF.Mensagem mensagem)
        {
            count = 0; mensagem = null;
            try
            {
                count = GetCount(searchObject);

                return true;
            }
            catch (System.Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
                return false;
            }
        }

        public static bool TryGetById(Guid id, out TipoTelefoneViewListInfo obj, out OtimizaCoreSF.Mensagem mensagem)
        {
            obj = null; mensagem = null;
            try
            {
                obj = GetById(id);

                return true;
            }
            catch (System.Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
                return false;
            }
        }

        public static bool TryGetByNome(String nome, out TipoTelefoneViewListInfo obj, out OtimizaCoreSF.Mensagem mensagem)
        {
            obj = null; mensagem = null;
            try
            {
                obj = GetByNome(nome);

                return true;
            }
            catch (System.Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
                return false;
            }
        }

        #endregion
    }
}
