/*
 * Loads rows of the database view Principal_ContatosIPsExterno_View into a read-only list of
 * ContatosIPsExternoViewChildInfo items, with optional filtering, sorting and paging. The static
 * Get overloads pack their arguments into a FilterCriteria and call DataPortal.Fetch, which runs
 * DataPortal_Fetch; that opens a connection and hands off to ExecuteFetch, which builds the SQL
 * text, adds one child per row and works out TotalRowCount. GetCount and GetId run small command
 * objects through DataPortal.Execute for scalar queries against the same view. The TryGet methods
 * wrap these calls so that exceptions go into a returned Mensagem instead of propagating.
 */
#region

using System;
using System.Data;
using CoreLibrary;
using Csla;
using Csla.Data;
using OtimizaCoreSF;
using OtimizaCsla;

#endregion

namespace PrincipalLibrary.ContatosIpsExterno
{
    [Serializable]
    public class ContatosIPsExternoViewListInfo : ReadOnlyListBase<ContatosIPsExternoViewListInfo, ContatosIPsExternoViewChildInfo>, Csla.Core.IReportTotalRowCount
    {
        /// <summary>
        /// Value reported through TotalRowCount, set at the end of ExecuteFetch; for a paged fetch
        /// it can exceed Count.
        /// </summary>
        private int _totalRowCount;

        #region Constructors

        /// <summary>
        /// Private so instances are made only through the factory methods and the data portal.
        /// </summary>
        private ContatosIPsExternoViewListInfo()
        {
        }

        #endregion

        #region Factory Methods

        /// <summary>
        /// An empty sort order means no ORDER BY clause, so row order is whatever the database
        /// returns.
        /// </summary>
        public static ContatosIPsExternoViewListInfo Get(string filter)
        {
            return Get(filter, string.Empty);
        }

        public static ContatosIPsExternoViewListInfo Get(string filter, string sortOrder)
        {
            // A row range of 0, 0 turns paging off, and every matching row is loaded.
            return Get(filter, sortOrder, 0, 0);
        }

        public static ContatosIPsExternoViewListInfo Get(string filter, string sortOrder, int rowStart, int rowEnd)
        {
            // The factory always asks for the total row count, so a full page costs an extra count
            // query.
            var criteria = new FilterCriteria(filter, sortOrder, rowStart, rowEnd, true);
            return DataPortal.Fetch<ContatosIPsExternoViewListInfo>(criteria);
        }

        /// <summary>
        /// Returns the Id of the first row the filter yields, or Guid.Empty when no row matches.
        /// </summary>
        public static Guid GetId(string filter)
        {
            var command = new GetIdCommand(filter);
            command = DataPortal.Execute<GetIdCommand>(command);
            return command.Id;
        }

        /// <summary>
        /// Runs SELECT count(*) on the view with the same filter syntax as Get.
        /// </summary>
        public static int GetCount(string filter)
        {
            var command = new GetCountCommand(filter);
            command = DataPortal.Execute<GetCountCommand>(command);
            return command.Count;
        }

        /// <summary>
        /// Gives a sortable view over this list for binding, without changing the list's own order.
        /// </summary>
        public SortedBindingList<ContatosIPsExternoViewChildInfo> GetSortedList()
        {
            return new SortedBindingList<ContatosIPsExternoViewChildInfo>(this);
        }

        #endregion

        #region Server-Side Data Access Methods

        /// <summary>
        /// Serializable so it can travel through the data portal to the server-side fetch.
        /// </summary>
        [Serializable]
        private class FilterCriteria
        {
            public int RowEnd = 0;
            public string Filter = string.Empty;
            public string SortOrder = string.Empty;
            public int RowStart = 0;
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

        /// <summary>
        /// Called by the data portal with the criteria built in Get.
        /// </summary>
        private void DataPortal_Fetch(FilterCriteria criteria)
        {
            // Suppresses a ListChanged event for every row added during the load.
            RaiseListChangedEvents = false;

            // The base list refuses Add while read-only, so it is opened for the load and locked
            // again afterwards.
            IsReadOnly = false;
            using (var cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
            {
                #region Open Connection

                try
                {
                    cn.Open();
                }
                catch (Exception ex)
                {
                    // A failed Open is rethrown wrapped together with the connection that failed.
                    throw new DatabaseConnectionException(cn.SqlConnection, ex);
                }
                #endregion

                ExecuteFetch(cn, criteria);
            }
            IsReadOnly = true;

            RaiseListChangedEvents = true;

        }



        #endregion

        /// <summary>
        /// Filter and SortOrder are raw SQL fragments pasted into the statement: Filter becomes the
        /// WHERE condition and SortOrder the ORDER BY list.
        /// </summary>
        private void ExecuteFetch(CytatorSqlConnection cn, FilterCriteria criteria)
        {

            string filter = string.Empty;
            if (criteria.Filter != string.Empty)
            {
                filter = " WHERE " + criteria.Filter;
            }
            string order = string.Empty;
            if (criteria.SortOrder != string.Empty)
            {
                order = " ORDER BY " + criteria.SortOrder;
            }
            string strSql = string.Empty;
            // Paging applies only when RowEnd is positive; RowStart and RowEnd are 1-based and
            // inclusive.
            if (criteria.RowEnd > 0)
            {
                // A page starting at row 1 needs only TOP RowEnd, e.g. rows 1 to 20 become SELECT
                // TOP 20.
                if (criteria.RowStart == 1)
                {
                    strSql = string.Format(@"SELECT TOP {0} * FROM dbo.Principal_ContatosIPsExterno_View WITH (NOLOCK) {1}{2}",
                           criteria.RowEnd, filter, order);
                }
                else
                {
                    // Other pages number the rows with ROW_NUMBER over the sort order and keep
                    // rows RowStart to RowEnd, e.g. 21 to 40. ROW_NUMBER requires an ORDER BY, so
                    // ORDER BY (SELECT NULL) fills in when no sort is given.
                    strSql = string.Format(@"SELECT TOP {3} * FROM (SELECT ROW_NUMBER() OVER ({0}) AS Row, * FROM dbo.Principal_ContatosIPsExterno_View WITH (NOLOCK) {1}) as Result WHERE Row >= {2} AND Row <= {3} ORDER BY Row",
                            order == string.Empty ? " ORDER BY (SELECT NULL)" : order, filter, criteria.RowStart, criteria.RowEnd);
                }
            }
            else
            {
                strSql = string.Format(@"SELECT * FROM dbo.Principal_ContatosIPsExterno_View WITH (NOLOCK) {0}{1}",
                    filter, order);
            }

            using (var cmd = cn.CreateCommand())
            {
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = strSql;
                using (var dr = new SafeDataReader(cmd.ExecuteReader()))
                {
                    // Each row becomes one child built from the reader, and rows are added in the
                    // order they are read.
                    while (dr.Read())
                        Add(ContatosIPsExternoViewChildInfo.Get(dr));
                }
            }
            // Without paging, the number of rows loaded is the total.
            _totalRowCount = Count;
            if ((criteria.RowStart > 0) && (criteria.RowEnd > 0))
            {
                // A full page, e.g. 20 rows for 21 to 40, means more rows may follow, so the total
                // is fetched with a separate count query on the same filter.
                if (criteria.RowEnd - criteria.RowStart + 1 == Count)
                {
                    if (criteria.RetrieveTotalRowCount)
                    {
                        _totalRowCount= GetCount(criteria.Filter);
                    }

                    return;
                }
                // A short page means the data ends here, so the total follows from the page, e.g.
                // 7 rows from RowStart 21 gives 7 + 21 - 1 = 27.
                _totalRowCount = Count + criteria.RowStart - 1;

            }
        }

        /// <summary>
        /// Linear search by Id; throws ArgumentException instead of returning null when no item
        /// matches.
        /// </summary>
        public ContatosIPsExternoViewChildInfo FindBy( Guid id)
        {
            foreach (var item in this)
                if ((item.Id.Equals(id)))
                    return item;
            throw new ArgumentException("Elemento não encontrado na lista");
        }

        public int TotalRowCount
        {
            get { return _totalRowCount; }
        }

        #region Command
        /// <summary>
        /// Runs the count query for GetCount and also for the full-page total in ExecuteFetch.
        /// </summary>
        [Serializable]
        private class GetCountCommand : CommandBase
        {
            private int _count = 0;
            public int Count { get { return _count; } }
            private string _filter = string.Empty;


            public GetCountCommand(string filter)
            {
                _filter = filter;
            }

            protected override void DataPortal_Execute()
            {
                using (var cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
                {
                    #region Open connection
                    try
                    {
                        cn.Open();
                    }
                    catch (Exception ex)
                    {
                        throw new DatabaseConnectionException(cn.SqlConnection, ex);
                    }
                    #endregion

                    using (var cmd = cn.CreateCommand())
                    {
                        string cmdText = "SELECT count(*) FROM dbo.Principal_ContatosIPsExterno_View WITH (NOLOCK)";
                        if (_filter != string.Empty)
                        {
                            cmdText = cmdText + " WHERE " + _filter;
                        }
                        cmd.CommandType = CommandType.Text;
                        cmd.CommandText = cmdText;
                        var result = cmd.ExecuteScalar();
                        // With no result Count stays 0; otherwise the scalar is unboxed as int,
                        // the type count(*) returns.
                        if (result != null)
                        {
                            _count = (int)result;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// ExecuteScalar takes the first column of the first row, so with several matches the Id
        /// returned depends on the order the database gives.
        /// </summary>
        [Serializable]
        private class GetIdCommand : CommandBase
        {
            private Guid _id = Guid.Empty;
            public Guid Id { get { return _id; } }
            private string _filter;


            public GetIdCommand(string filter)
            {
                _filter = filter;
            }

            protected override void DataPortal_Execute()
            {
                using (var cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
                {
                    #region Open connection

                    try
                    {
                        cn.Open();
                    }
                    catch (Exception ex)
                    {
                        throw new DatabaseConnectionException(cn.SqlConnection, ex);
                    }
                    #endregion

                    using (var cmd = cn.CreateCommand())
                    {
                        string cmdText = "SELECT Id FROM dbo.Principal_ContatosIPsExterno_View WITH (NOLOCK)";
                        if (_filter != string.Empty)
                        {
                            cmdText = cmdText + " WHERE " + _filter;
                        }
                        cmd.CommandType = CommandType.Text;
                        cmd.CommandText = cmdText;
                        var result = cmd.ExecuteScalar();
                        // No matching row gives a null result and leaves Id at Guid.Empty.
                        if (result != null)
                        {
                            _id = (Guid)result;
                        }
                    }
                }
            }
        }
        #endregion

        #region TryGets
        /// <summary>
        /// On any exception the out parameter stays null and the error is recorded in the returned
        /// Mensagem through CatchGetBlock.
        /// </summary>
        public static Mensagem TryGet(string filter, out ContatosIPsExternoViewListInfo businessObject)
        {
            var mensagem = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = Get(filter);
            }
            catch (Exception ex)
            {
                mensagem.CatchGetBlock(ex);
            }
            return mensagem;
        }
        public static Mensagem TryGet(string filter, string sortOrder, out ContatosIPsExternoViewListInfo businessObject)
        {
            var mensagem = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = Get(filter, sortOrder);
            }
            catch (Exception ex)
            {
                mensagem.CatchGetBlock(ex);
            }
            return mensagem;
        }
        public static Mensagem TryGet(string filter, string sortOrder, int rowStart, int rowEnd, out ContatosIPsExternoViewListInfo businessObject)
        {
            var mensagem = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = Get(filter, sortOrder, rowStart, rowEnd);
            }
            catch (Exception ex)
            {
                mensagem.CatchGetBlock(ex);
            }
            return mensagem;
        }
        public static Mensagem TryGetById(Guid id, out ContatosIPsExternoViewListInfo businessObject)
        {
            var mensagem = new Mensagem();
            businessObject = null;
            try
            {
                // Builds an equality filter on Id through FilterParser.Format, then loads through
                // the unpaged Get.
                string filter = FilterParser.Format(" Id = '{0}'", id.ToString());

                businessObject = Get(filter);
            }
            catch (Exception ex)
            {
                mensagem.CatchGetBlock(ex);
            }
            return mensagem;
        }
        public static Mensagem TryGetCount(string filter, out int count)
        {
            var mensagem = new Mensagem();
            // count is 0 when the call fails, so callers should check the returned Mensagem rather
            // than the value.
            count = 0;
            try
            {
                count = GetCount(filter);
            }
            catch (Exception ex)
            {
                mensagem.CatchGetBlock(ex);
            }
            return mensagem;
        }
        public static Mensagem TryGetByContatoId(Guid contatoId, out ContatosIPsExternoViewListInfo businessObject)
        {
            var mensagem = new Mensagem();
            businessObject = null;
            try
            {
                // Same pattern as TryGetById, filtering on ContatoId, so several rows may be
                // returned.
                string filter = FilterParser.Format(" ContatoId = '{0}'", contatoId.ToString());

                businessObject = Get(filter);
            }
            catch (Exception ex)
            {
                mensagem.CatchGetBlock(ex);
            }
            return mensagem;
        }
        #endregion
    }
}
