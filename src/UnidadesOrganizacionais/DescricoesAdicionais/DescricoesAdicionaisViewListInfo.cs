/*
 * Fetches read-only lists of rows from dbo.Fiscal_NfseDescricoesAdicionais_View, optionally
 * filtered, sorted and paged, along with single-value lookups of an ID or a row count. The Get
 * overloads build a FilterCriteria for the DataPortal, which calls DataPortal_Fetch; ExecuteFetch
 * then composes the SQL text from the filter and sort strings and adds one child per row. A
 * caller's filter is pasted into the WHERE clause as raw SQL text. After a paged fetch,
 * TotalRowCount is inferred from the page size or queried through GetCountCommand. The Try*
 * methods wrap these calls and return failures as Mensagem results.
 */
using System;
using System.Data;
using OtimizaCoreSF;
using CoreLibrary;
using Csla.Data;
using Csla;
using Mensagens;
using OtimizaCsla;

namespace PrincipalLibrary.UnidadesOrganizacionais.DescricoesAdicionais
{
    [Serializable()]
    public class DescricoesAdicionaisViewListInfo : ReadOnlyListBase<DescricoesAdicionaisViewListInfo, DescricoesAdicionaisViewChildInfo>, Csla.Core.IReportTotalRowCount
    {
        #region [ Business methods ]

        #region [ Propriedades ]

        /// <summary>
        /// Total rows matching the filter, not just the rows loaded here; set by ExecuteFetch and
        /// exposed through TotalRowCount for paging.
        /// </summary>
        private int _totalRowCount;

        #endregion

        #region [ Constructor ]

        private DescricoesAdicionaisViewListInfo()
        { /* Require use of factory methods */ }

        #endregion 
        #endregion
        #region [ Factory methods ]

        public static DescricoesAdicionaisViewListInfo Get(string filter)
        {
            return Get(filter, string.Empty);
        }

        public static DescricoesAdicionaisViewListInfo Get(string filter, string sortOrder)
        {
            // Rows 0 to 0 mean no paging: ExecuteFetch then selects every matching row.
            return Get(filter, sortOrder, 0, 0);
        }

        public static DescricoesAdicionaisViewListInfo Get(string filter, string sortOrder, int rowStart, int rowEnd)
        {
            // Every public Get asks for the total row count, so a full page triggers an extra
            // count query.
            return DataPortal.Fetch<DescricoesAdicionaisViewListInfo>(new FilterCriteria(filter, FilterParser.Parse(sortOrder), rowStart, rowEnd, true));
        }

        public static DescricoesAdicionaisViewListInfo GetByID(Guid id)
        {
            return Get(FilterParser.Format("ID = '{0}'", id.ToString()));
        }

        public static Guid GetID(string filter)
        {
            GetIDCommand cmd = DataPortal.Execute<GetIDCommand>(new GetIDCommand(filter));
            return cmd.ID;
        }

        [Serializable()]
        private class GetIDCommand : CommandBase
        {
            private string _filter;

            public Guid ID
            {
                get { return _id; }
            }
            private Guid _id = Guid.Empty;

            public GetIDCommand(string filter)
            {
                _filter = filter;
            }

            /// <summary>
            /// ExecuteScalar returns the ID of the first row the query yields; with no rows the
            /// result is null and ID stays Guid.Empty.
            /// </summary>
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
                        string sql = "SELECT ID FROM dbo.Fiscal_NfseDescricoesAdicionais_View WITH (NOLOCK)";

                        if (_filter != string.Empty)
                            sql += " WHERE " + _filter;

                        cm.CommandType = CommandType.Text;
                        cm.CommandText = sql;
                        object result = cm.ExecuteScalar();

                        if (result != null)
                            _id = (Guid)result;
                    }
                }
            }
        }

        public static int GetCount(string filter)
        {
            GetCountCommand cmd = DataPortal.Execute<GetCountCommand>(new GetCountCommand(filter));
            return cmd.Count;
        }

        [Serializable()]
        private class GetCountCommand : CommandBase
        {
            public int Count
            {
                get { return _count; }
            }
            private int _count;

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
                        string sql = "SELECT count(*) FROM dbo.Fiscal_NfseDescricoesAdicionais_View WITH (NOLOCK)";

                        if (_filter != string.Empty)
                            sql += " WHERE " + _filter;

                        cm.CommandType = CommandType.Text;
                        cm.CommandText = sql;
                        object result = cm.ExecuteScalar();

                        // count(*) comes back as an int, so the unboxing cast matches; the null
                        // check only leaves Count at zero.
                        if (result != null)
                            _count = (int)result;
                    }
                }
            }
        }

        public SortedBindingList<DescricoesAdicionaisViewChildInfo> GetSortedList()
        {
            return new SortedBindingList<DescricoesAdicionaisViewChildInfo>(this);
        }

        #endregion 

        #region [ Data Access ]

        [Serializable()]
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

        private void DataPortal_Fetch(FilterCriteria criteria)
        {
            // The list is read-only and raises change events, so both are switched off while rows
            // are added and restored afterwards.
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
                    throw new DatabaseConnectionException(cn.SqlConnection, ex);
                }

                ExecuteFetch(cn, criteria);
            }
            this.IsReadOnly = true;
            this.RaiseListChangedEvents = true;
        }

        private void ExecuteFetch(CytatorSqlConnection cn, FilterCriteria criteria)
        {
            string filter = string.Empty;
            // Filter and sort text are inserted verbatim after WHERE and ORDER BY, so they must
            // already be valid SQL fragments.
            if (criteria.Filter != string.Empty)
                filter = " WHERE " + criteria.Filter;

            string orderBy = string.Empty;
            if (criteria.SortOrder != string.Empty)
                orderBy = " ORDER BY " + criteria.SortOrder;

            string sql = string.Empty;
            // caso seja passado row End
            if (criteria.RowEnd > 0)
            {
                // caso seja passado row start = não precisa calcular extamente o total de paginas
                if (criteria.RowStart == 1)
                {
                    sql = string.Format(
                        "SELECT TOP {0} * FROM dbo.Fiscal_NfseDescricoesAdicionais_View WITH (NOLOCK) {1}{2}"
                        , criteria.RowEnd
                        , filter
                        , orderBy);
                }
                else
                {
                    // ROW_NUMBER needs an ORDER BY inside OVER, so an empty sort falls back to
                    // ORDER BY (SELECT NULL), which numbers rows in no defined order. For rows 21
                    // to 40 the query keeps Row 21 through 40, ordered by Row.
                    sql = string.Format(
                        "SELECT TOP {3} * FROM (SELECT ROW_NUMBER() OVER ({0}) AS Row, * " +
                        "FROM dbo.Fiscal_NfseDescricoesAdicionais_View WITH (NOLOCK) {1}) as Result " +
                        "WHERE Row >= {2} AND Row <= {3} ORDER BY Row"
                        , orderBy == string.Empty ? " ORDER BY (SELECT NULL)" : orderBy
                        , filter
                        , criteria.RowStart
                        , criteria.RowEnd);
                }
            }
            else
            {
                // Without a positive RowEnd the whole filtered view is returned, and its count is
                // the total.
                sql = string.Format
                    ("SELECT * FROM dbo.Fiscal_NfseDescricoesAdicionais_View WITH (NOLOCK) {0}{1}"
                    , filter
                    , orderBy);
            }

            using (CytatorSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.Text;
                cm.CommandText = sql;

                using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                    while (dr.Read())
                        this.Add(DescricoesAdicionaisViewChildInfo.Get(dr));
            }

            // Defaults the total to the rows loaded, which is exact whenever no paging was
            // requested.
            _totalRowCount = this.Count;

            // caso seja passado row start e rowend
            if (criteria.RowStart > 0 && criteria.RowEnd > 0)
            {
                // caso a quantidade da lista corresponda a diferença do final e inicial esgotou as paginações total
                int pageSize = (criteria.RowEnd - criteria.RowStart) + 1;
                // A full page suggests more rows may follow, so the real total is queried. A short
                // page means the end was reached: rows 21 to 40 returning 7 rows gives a total of
                // 7 + 21 - 1 = 27.
                if (pageSize == this.Count)
                {
                    // necessário o total pois existe uma próxima pagina
                    if (criteria.RetrieveTotalRowCount)
                        _totalRowCount = GetCount(criteria.Filter);
                }
                else
                {
                    // ajustar a quantidade total pois chegou ao final da paginação
                    _totalRowCount = this.Count + criteria.RowStart - 1;
                }
            }
        }

        #endregion //Data Access

        #region [ Methods ]

        /// <summary>
        /// Linear search over the loaded rows only; a missing id throws ArgumentException rather
        /// than returning null.
        /// </summary>
        public DescricoesAdicionaisViewChildInfo FindBy(Guid id)
        {
            foreach (DescricoesAdicionaisViewChildInfo i in this)
                if (i.ID.Equals(id)) return i;

            throw new ArgumentException("Elemento não encontrado na lista");
        }

        /// <summary>
        /// Meaningful only after a fetch, and it can exceed Count when paging left rows out.
        /// </summary>
        public int TotalRowCount
        {
            get { return _totalRowCount; }
        }

        #endregion

        #region [ TryMethods ]

        public static Mensagem TryGet(string filter, out DescricoesAdicionaisViewListInfo businessObject)
        {
            Mensagem msg = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = Get(filter);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref msg);
            }
            return msg;
        }

        public static Mensagem TryGet(string filter, string sortOrder, out DescricoesAdicionaisViewListInfo businessObject)
        {
            Mensagem msg = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = Get(filter, sortOrder);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref msg);
            }
            return msg;
        }

        public static Mensagem TryGet(string filter, string sortOrder, int rowStart, int rowEnd, out DescricoesAdicionaisViewListInfo businessObject)
        {
            Mensagem msg = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = Get(filter, sortOrder, rowStart, rowEnd);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref msg);
            }
            return msg;
        }

        public static Mensagem TryGetByID(Guid id, out DescricoesAdicionaisViewListInfo businessObject)
        {
            Mensagem msg = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = GetByID(id);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref msg);
            }
            return msg;
        }

        public static Mensagem TryGetCount(string filter, out int count)
        {
            Mensagem msg = new Mensagem();
            count = 0;
            try
            {
                count = GetCount(filter);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref msg);
            }
            return msg;
        }

        #endregion //TryMethods

        #region [ Métodos Públicos ]

        public static Mensagem TryGetByUnidadeOrganizacionalId(Guid unidadeOrganizacionalId, out DescricoesAdicionaisViewListInfo businessObject)
        {
            Mensagem msg = new Mensagem();
            businessObject = null;
            try
            {
                // The unit id is quoted inside the filter, and the rows are sorted by the Ordem
                // column.
                businessObject = Get(string.Format("Principal_UnidadesOrganizacionaisId='{0}'", unidadeOrganizacionalId), "Ordem");
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref msg);
            }

            return msg;
        }

        public static Mensagem TryGetByDescricoesAdicionaisAtiva(Guid unidadeOrganizacionalId, out DescricoesAdicionaisViewListInfo businessObject)
        {
            Mensagem msg = new Mensagem();
            businessObject = null;
            try
            {
                // Same as above, but only rows with Ativo = 1 are kept.
                businessObject = Get(string.Format("Principal_UnidadesOrganizacionaisId='{0}' and Ativo=1", unidadeOrganizacionalId), "Ordem");
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref msg);
            }

            return msg;
        }

        #endregion
    }
}
