/*
 * Queries Fiscal_MunicipiosHomologados_View with caller-supplied WHERE and ORDER BY text and loads
 * each row as a read-only MunicipioHomologadoViewChildInfo. The Get overloads funnel into one
 * data-portal fetch that carries a FilterCriteria. There, ExecuteFetch chooses a query shape from
 * the requested row window and then works out TotalRowCount for paging. Two private commands
 * return a row count or a single CodIbge for the same filter text, each on its own connection. The
 * TryGet methods call the factories and report failures as a Mensagem instead of throwing.
 */
using System;
using System.Data;
using CoreLibrary;
using Csla;
using Csla.Data;
using Csla.Core;
using OtimizaCoreSF;
using OtimizaCsla;

namespace PrincipalLibrary.MunicipioHomologado
{
    [Serializable()]
    public class MunicipioHomologadoViewListInfo : ReadOnlyListBase<MunicipioHomologadoViewListInfo, MunicipioHomologadoViewChildInfo>, IReportTotalRowCount
    {
        #region Business Methods

        /// <summary>
        /// Total number of matching rows, for paging. It is set at the end of ExecuteFetch and can
        /// exceed Count when only one page was loaded.
        /// </summary>
        private int _totalRowCount = 0;

        #endregion

        #region Factory Methods

        /// <summary>
        /// Private, so instances come only from the factories through the data portal.
        /// </summary>
        private MunicipioHomologadoViewListInfo()
        { /* require use of factory methods */ }


        public static MunicipioHomologadoViewListInfo Get(string filter)
        {
            return Get(filter, string.Empty);
        }

        public static MunicipioHomologadoViewListInfo Get(string filter, string sortOrder)
        {
            // Row bounds of 0 and 0 select the unpaged query in ExecuteFetch, which returns every
            // matching row.
            return Get(filter, sortOrder, 0, 0);
        }

        public static MunicipioHomologadoViewListInfo Get(string filter, string sortOrder, int rowStart, int rowEnd)
        {
            // Only the sort order passes through FilterParser.Parse; the filter text goes through
            // unchanged. The total row count is always requested.
            return DataPortal.Fetch<MunicipioHomologadoViewListInfo>(new FilterCriteria(filter, FilterParser.Parse(sortOrder), rowStart, rowEnd, true));
        }

        public static MunicipioHomologadoViewListInfo GetByCodIbge(int codIbge)
        {
            // Builds the filter "CodIbge = n", so the result is a list with zero or more rows, not
            // a single item.
            string filter = FilterParser.Format("CodIbge = {0}", codIbge);
            return Get(filter);
        }

        public static int GetCodIbge(string filter)
        {
            // Returns the CodIbge of the first row the query yields, or 0 when nothing matches.
            return DataPortal.Execute<GetCodIbgeCommand>(new GetCodIbgeCommand(filter)).CodIbge;
        }

        public static int GetCount(string filter)
        {
            return DataPortal.Execute<GetCountCommand>(new GetCountCommand(filter)).Count;
        }

        public SortedBindingList<MunicipioHomologadoViewChildInfo> GetSortedList()
        {
            return new SortedBindingList<MunicipioHomologadoViewChildInfo>(this);
        }

        #endregion // Factory Methods

        #region Data Access

        /// <summary>
        /// Carries the fetch parameters through the data portal, which is why it is Serializable.
        /// </summary>
        [Serializable()]
        private class FilterCriteria
        {
            public string Filter = string.Empty;
            public string SortOrder = string.Empty;
            public int RowStart = 0;
            public int RowEnd = 0;
            public bool RetrieveTotalRowCount = false;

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
                    catch (Exception e)
                    {
                        throw new DatabaseConnectionException(cn.SqlConnection, e);
                    }

                    using (CytatorSqlCommand cmd = cn.CreateCommand())
                    {
                        // Only an exactly empty filter drops the WHERE clause; any other text is
                        // appended verbatim. NOLOCK reads without shared locks, so the count can
                        // include uncommitted rows.
                        string commandText = "SELECT count(*) FROM dbo.Fiscal_MunicipiosHomologados_View WITH (NOLOCK)";
                        if (_filter != string.Empty)
                        {
                            commandText += " WHERE " + _filter;
                        }
                        cmd.CommandType = CommandType.Text;
                        cmd.CommandText = commandText;
                        // count(*) yields one row even when nothing matches, so _count receives 0
                        // in that case.
                        object lobj_Result = cmd.ExecuteScalar();
                        if (lobj_Result != null)
                        {
                            _count = (int)lobj_Result;
                        }
                    }
                }
            }
        }

        [Serializable()]
        private class GetCodIbgeCommand : CommandBase
        {
            private int _codIbge;
            public int CodIbge
            {
                get { return _codIbge; }
            }

            private string _filter;

            public GetCodIbgeCommand(string filter)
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
                    catch (Exception e)
                    {
                        throw new DatabaseConnectionException(cn.SqlConnection, e);
                    }

                    using (CytatorSqlCommand cmd = cn.CreateCommand())
                    {
                        string commandText = "SELECT CodIbge FROM dbo.Fiscal_MunicipiosHomologados_View WITH (NOLOCK)";
                        if (_filter != string.Empty)
                        {
                            commandText += " WHERE " + _filter;
                        }
                        cmd.CommandType = CommandType.Text;
                        cmd.CommandText = commandText;
                        // ExecuteScalar takes the first column of the first row. With several
                        // matches only one CodIbge comes back, and with no rows _codIbge stays 0.
                        object lobj_Result = cmd.ExecuteScalar();
                        if (lobj_Result != null)
                        {
                            _codIbge = (int)lobj_Result;
                        }
                    }
                }
            }
        }
        #endregion

        #region Data Access - FetchList

        /// <summary>
        /// Procura na Lista e traz a linha desejada
        /// </summary>
        public MunicipioHomologadoViewChildInfo FindBy(int codIbge)
        {
            // Linear scan that returns the first item with the given CodIbge. A code that is not
            // in the list throws ArgumentException instead of returning null.
            foreach (MunicipioHomologadoViewChildInfo lc_Item in this)
            {
                if (lc_Item.CodIbge.Equals(codIbge))
                    return lc_Item;
            }
            throw new ArgumentException("Elemento não encontrado na lista");
        }

        private void DataPortal_Fetch(FilterCriteria criteria)
        {
            // Change events are suppressed and the list is writable only while rows are loaded.
            // Both are restored after the connection is disposed.
            RaiseListChangedEvents = false;
            IsReadOnly = false;
            using (CytatorSqlConnection cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
            {
                try
                {
                    cn.Open();
                }
                catch (Exception e)
                {
                    // Only a failure to open the connection is wrapped as
                    // DatabaseConnectionException; errors from the query itself propagate as
                    // thrown.
                    throw new DatabaseConnectionException(cn.SqlConnection, e);
                }
                ExecuteFetch(cn, criteria);
            }
            IsReadOnly = true;
            RaiseListChangedEvents = true;
        }

        private void ExecuteFetch(CytatorSqlConnection cn, FilterCriteria criteria)
        {
            string filterClause = string.Empty;
            if (criteria.Filter != string.Empty)
            {
                // Each clause carries its own keyword and leading space, and stays empty when its
                // input is exactly the empty string.
                filterClause = " WHERE " + criteria.Filter;
            }

            string sortOrderClause = string.Empty;
            if (criteria.SortOrder != string.Empty)
            {
                sortOrderClause = " ORDER BY " + criteria.SortOrder;
            }

            string commandText = string.Empty;
            // Three query shapes: a RowEnd of 0 or less loads everything; a RowStart of 1 uses TOP
            // RowEnd; any other RowStart numbers the rows and keeps a window.
            if (criteria.RowEnd > 0)
            {
                if (criteria.RowStart == 1)
                {
                    // Example: RowStart 1 with RowEnd 20 gives SELECT TOP 20 with the filter and
                    // sort, which is the first 20 rows.
                    commandText = string.Format("SELECT TOP {0} * FROM dbo.Fiscal_MunicipiosHomologados_View WITH (NOLOCK) {1}{2}", criteria.RowEnd, filterClause, sortOrderClause);
                }
                else
                {
                    // ROW_NUMBER needs an ORDER BY inside OVER, so ORDER BY (SELECT NULL) is used
                    // when no sort is given, which leaves the numbering order to the server.
                    // Example: RowStart 21 with RowEnd 30 keeps the rows numbered 21 to 30, at
                    // most 10 of them. A RowStart of 0 also lands here and returns rows 1 to
                    // RowEnd.
                    commandText = string.Format("SELECT TOP {3} * FROM (SELECT ROW_NUMBER() OVER ({0}) AS Row, * FROM dbo.Fiscal_MunicipiosHomologados_View WITH (NOLOCK) {1}) as Result WHERE Row >= {2} AND Row <= {3} ORDER BY Row",
                        sortOrderClause == string.Empty ? " ORDER BY (SELECT NULL)" : sortOrderClause,
                        filterClause,
                        criteria.RowStart,
                        criteria.RowEnd);
                }
            }
            else
            {
                commandText = string.Format("SELECT * FROM dbo.Fiscal_MunicipiosHomologados_View WITH (NOLOCK) {0}{1}", filterClause, sortOrderClause);
            }
            using (CytatorSqlCommand cmd = cn.CreateCommand())
            {
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = commandText;
                using (SafeDataReader dr = new SafeDataReader(cmd.ExecuteReader()))
                {
                    while (dr.Read())
                    {
                        // Each child copies its columns from the current row, so the reader must
                        // stay on that row while Get runs.
                        this.Add(MunicipioHomologadoViewChildInfo.Get(dr));
                    }
                }
            }
            // The default total is the number of rows loaded. It is kept when no window was
            // requested or when RowStart is 0.
            _totalRowCount = this.Count;
            if (criteria.RowStart > 0 && criteria.RowEnd > 0)
            {
                // A full page means more rows may follow, so the true total comes from a second
                // query over the same filter, run on a new connection through GetCount.
                if (criteria.RowEnd - criteria.RowStart + 1 == this.Count
                    )
                {
                    if (criteria.RetrieveTotalRowCount)
                    {
                        _totalRowCount = GetCount(criteria.Filter);
                    }
                }
                else
                {
                    // A short page is the last page. Example: RowStart 21 with RowEnd 30 and 4
                    // rows loaded gives 4 + 20 = 24.
                    _totalRowCount = this.Count + (criteria.RowStart - 1);
                }
            }
        }

        public int TotalRowCount
        {
            get
            {
                return _totalRowCount;
            }
        }

        #endregion

        #region TryGet

        public static Mensagem TryGet(string filter, out MunicipioHomologadoViewListInfo businessObject)
        {
            Mensagem lc_Mensagem = new Mensagem();
            // Every TryGet sets the out value to null first, so after an exception it stays null.
            // The exception goes to ExceptionHandlerBlock.CatchGetBlock, which fills the returned
            // Mensagem instead of letting it propagate.
            businessObject = null;
            try
            {
                businessObject = MunicipioHomologadoViewListInfo.Get(filter);
            }
            catch (Exception e)
            {
                ExceptionHandlerBlock.CatchGetBlock(e, ref lc_Mensagem);
            }
            return lc_Mensagem;
        }

        public static Mensagem TryGet(string filter, string sortOrder, out MunicipioHomologadoViewListInfo businessObject)
        {
            Mensagem lc_Mensagem = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = MunicipioHomologadoViewListInfo.Get(filter, sortOrder);
            }
            catch (Exception e)
            {
                ExceptionHandlerBlock.CatchGetBlock(e, ref lc_Mensagem);
            }
            return lc_Mensagem;
        }

        public static Mensagem TryGet(string filter, string sortOrder, int rowStart, int rowEnd, out MunicipioHomologadoViewListInfo businessObject)
        {
            Mensagem lc_Mensagem = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = MunicipioHomologadoViewListInfo.Get(filter, sortOrder, rowStart, rowEnd);
            }
            catch (Exception e)
            {
                ExceptionHandlerBlock.CatchGetBlock(e, ref lc_Mensagem);
            }
            return lc_Mensagem;
        }

        public static Mensagem TryGetByCodIbge(int codIbge, out MunicipioHomologadoViewListInfo businessObject)
        {
            Mensagem lc_Mensagem = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = MunicipioHomologadoViewListInfo.GetByCodIbge(codIbge);
            }
            catch (Exception e)
            {
                ExceptionHandlerBlock.CatchGetBlock(e, ref lc_Mensagem);
            }
            return lc_Mensagem;
        }

        public static Mensagem TryGetByMunicipio(string municipio, out MunicipioHomologadoViewListInfo businessObject)
        {
            Mensagem lc_Mensagem = new Mensagem();
            businessObject = null;
            try
            {
                // The parsed name fills both quoted placeholders, so a row matches when either
                // name column is LIKE that text.
                string filter = string.Format("Municipio LIKE '{0}' OR MunicipioTecnoSpeed LIKE '{0}'", FilterParser.Parse(municipio));
                businessObject = MunicipioHomologadoViewListInfo.Get(filter);
            }
            catch (Exception e)
            {
                ExceptionHandlerBlock.CatchGetBlock(e, ref lc_Mensagem);
            }
            return lc_Mensagem;
        }

        public static Mensagem TryGetCount(string filter, out int count)
        {
            Mensagem lc_Mensagem = new Mensagem();
            // count stays 0 when GetCount throws; check the returned Mensagem to tell a failure
            // from a filter that matched nothing.
            count = 0;
            try
            {
                count = MunicipioHomologadoViewListInfo.GetCount(filter);
            }
            catch (Exception e)
            {
                ExceptionHandlerBlock.CatchGetBlock(e, ref lc_Mensagem);
            }
            return lc_Mensagem;
        }
        #endregion TryGet
    }
}
