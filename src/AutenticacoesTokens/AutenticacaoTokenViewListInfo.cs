/*
 * Loads read-only lists of authentication token rows from the
 * dbo.Principal_AutenticacoesTokens_View SQL view through the CSLA data portal. The Get overloads
 * feed one FilterCriteria object into DataPortal_Fetch. DataPortal_Fetch opens a connection, and
 * ExecuteFetch builds a SELECT from the raw filter and sort strings, optionally paged by row
 * numbers, and turns each row into an AutenticacaoToken. Two private commands run scalar queries
 * against the same view, one for a row count and one for a single Id. The Try methods wrap these
 * calls and return a Mensagem instead of letting exceptions escape.
 */
using System;
using Csla;

namespace PrincipalLibrary.AutenticacoesTokens
{
    #region Business Object.

    [System.Serializable()]
    public class AutenticacaoTokenViewListInfo : Csla.ReadOnlyListBase<AutenticacaoTokenViewListInfo, AutenticacaoToken>, Csla.Core.IReportTotalRowCount
    {
        #region Properties and Methods.

        /// <summary>
        /// Total number of matching rows, for paging. It is set at the end of ExecuteFetch and can
        /// be larger than Count when only one page was loaded.
        /// </summary>
        private int _totalRowCount;

        /// <summary>
        /// Construtor.
        /// </summary>
        private AutenticacaoTokenViewListInfo()
        { /* required by child classes */ }

        /// <summary>
        /// Retorna uma lista usando criterios padrões de filtro, ordenação e paginação.
        /// </summary>
        public static AutenticacaoTokenViewListInfo Get(string filter)
        {
            // An empty sortOrder means ExecuteFetch adds no ORDER BY clause.
            return Get(filter, string.Empty);
        }

        /// <summary>
        /// Retorna uma lista, ordenada por um campo de modo ascendente ou decrescente, usando criterios padrões de filtro e paginação.
        /// </summary>
        public static AutenticacaoTokenViewListInfo Get(string filter, string sortOrder)
        {
            // Passing 0 for both row bounds sends ExecuteFetch down the unpaged branch, which
            // returns every matching row.
            return Get(filter, sortOrder, 0, 0);
        }

        /// <summary>
        /// Retorna uma lista, ordenada por um campo de modo ascendente ou decrescente, usando os critérios de paginação de linhas.
        ///     A paginação por linhas traduz o numero da página e o tamanho da página  para as respectivas linha inicial e linha final de um resultado, de forma booleana. 
        ///     Se o tamanho da página for zero, não realiza a paginação.
        /// </summary>
        public static AutenticacaoTokenViewListInfo Get(string filter, string sortOrder, int rowStart, int rowEnd)
        {
            // Every fetch started here asks for the total row count. Row bounds are 1-based and
            // inclusive, so the second page of ten is 11 and 20.
            return DataPortal.Fetch<AutenticacaoTokenViewListInfo>(
                new FilterCriteria(
                    filter, sortOrder, rowStart, rowEnd, true));
        }
        /// <summary>
        /// Filters the view on its Id column. The result is still a list, and it is empty when no
        /// row has that Id.
        /// </summary>
        public static AutenticacaoTokenViewListInfo GetById(System.Guid id)
        {
            return Get(OtimizaCsla.FilterParser.Format("Id = '{0}'", id.ToString()));
        }

        /// <summary>
        /// Retorna o Id do objeto filho da classe (usado para acessar o objeto quando a coleção for utilizada em um grid)
        /// </summary>
        public static System.Guid GetId(string filter)
        {
            
            // The command runs through the data portal. Id comes back as Guid.Empty when no row
            // matches the filter.
            GetIdCommand cmd = DataPortal.Execute<GetIdCommand>(new GetIdCommand(filter));
           return cmd.Id;

        }

        /// <summary>
        /// Retorna a quantidade de registros que atendem ao filtro
        /// </summary>
        public static int GetCount(string filter)
        {
            // ExecuteFetch also calls this to size a full page, so it runs as a separate query on
            // its own connection.
            GetCountCommand cmd = DataPortal.Execute<GetCountCommand>(new GetCountCommand(filter));
            return cmd.Count;
        }

        #region Criteria

        /// <summary>
        /// Serializable so the criteria can cross the data portal to DataPortal_Fetch, which
        /// receives it by parameter type.
        /// </summary>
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

        #endregion

        /// <summary>
        /// Wraps this list in a sorted view; sorting the view leaves this list's own order
        /// unchanged.
        /// </summary>
        public Csla.SortedBindingList<AutenticacaoToken> GetSortedList()
        {
            return new Csla.SortedBindingList<AutenticacaoToken>(this);
        }

        #region Data Access

        [Serializable()]
        private class GetCountCommand : Csla.CommandBase
        {
            private string _filter = string.Empty;
            private int _count = 0;

            public int Count
            {
                get { return _count; }
            }

            public GetCountCommand(string filter)
            {
                _filter = filter;
            }

            protected override void DataPortal_Execute()
            {
                using (var cn = new CoreLibrary.CytatorSqlConnection(CoreLibrary.CoreDatabase.PrincipalConnections))
                {
                    try
                    {
                        cn.Open();
                    }
                    catch (Exception ex)
                    {
                        // A failure to open is rethrown as a CSLA DatabaseConnectionException that
                        // carries the underlying connection.
                        throw new Csla.DatabaseConnectionException(cn.SqlConnection, ex);
                    }

                    using (var cmd = cn.CreateCommand())
                    {
                        string commandText = "SELECT count(*) FROM dbo.Principal_AutenticacoesTokens_View WITH (NOLOCK)";
                        // An empty filter counts every row in the view. Otherwise the filter text
                        // is appended verbatim as the WHERE condition.
                        if (_filter != string.Empty)
                        {
                            commandText += " WHERE " + _filter;
                        }
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.CommandText = commandText;
                        object ret = cmd.ExecuteScalar();
                        if (ret != null)
                        {
                            // count(*) comes back as a SQL int, so the direct unboxing cast to int
                            // matches its type.
                            _count = (int)ret;
                        }
                    }// using command

                }// using Connection

            }
        }

        #region GetIdCommand

        [Serializable()]
        private class GetIdCommand : Csla.CommandBase
        {
            public System.Guid Id
            {
                get { return _id; }
            }
            private System.Guid _id = System.Guid.Empty;

            private string _filter;


            public GetIdCommand(string filter)
            {
                _filter = filter;
            }

            protected override void DataPortal_Execute()
            {
                using (var cn = new CoreLibrary.CytatorSqlConnection(CoreLibrary.CoreDatabase.PrincipalConnections))
                {
                    try
                    {
                        cn.Open();
                    }
                    catch (Exception ex)
                    {
                        throw new Csla.DatabaseConnectionException(cn.SqlConnection, ex);
                    }

                    using (var cmd = cn.CreateCommand())
                    {
                        // Reads only the Id column, and the filter is appended the same way as in
                        // GetCountCommand.
                        string commandText = "SELECT Id FROM dbo.Principal_AutenticacoesTokens_View WITH (NOLOCK)";
                        if (_filter != string.Empty)
                        {
                            commandText += " WHERE " + _filter;
                        }
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.CommandText = commandText;
                        // ExecuteScalar returns the first column of the first row. With no ORDER
                        // BY, the server decides which row comes first among several matches. When
                        // no rows match, it returns null and _id stays Guid.Empty.
                        object ret = cmd.ExecuteScalar();
                        if (ret != null)
                        {
                            _id =  (System.Guid)ret;
                        }
                    }// using command

                }// using Connection

            }
        }

        #endregion

        private void DataPortal_Fetch(FilterCriteria criteria)
        {
            // Turns off change notifications and the read-only flag so Add can fill the list. Both
            // are switched back after the connection is disposed.
            this.RaiseListChangedEvents = false;
            IsReadOnly = false;

            using (var cn = new CoreLibrary.CytatorSqlConnection(CoreLibrary.CoreDatabase.PrincipalConnections))
            {
                try
                {
                    cn.Open();
                }
                catch (Exception ex)
                {
                    throw new Csla.DatabaseConnectionException(cn.SqlConnection, ex);
                }

                ExecuteFetch(cn, criteria);

            }// using Connection
            IsReadOnly = true;
            this.RaiseListChangedEvents = true;
        }

        private void ExecuteFetch(CoreLibrary.CytatorSqlConnection cn, FilterCriteria criteria)
        {
            string strWhereClause = string.Empty;
            if (criteria.Filter != string.Empty)
            {
                strWhereClause = " WHERE " + criteria.Filter;
            }

            string strOrderBy = string.Empty;
            if (criteria.SortOrder != string.Empty)
            {
                strOrderBy = " ORDER BY " + criteria.SortOrder;
            }

            string strQuery = string.Empty;
            // A positive RowEnd turns on paging. RowEnd of 0 or less returns all matching rows.
            if (criteria.RowEnd > 0)
            {
                // On the first page, TOP RowEnd is enough; rows 1 to 10 become TOP 10.
                if (criteria.RowStart == 1)
                {
                    strQuery = string.Format(
                        "SELECT TOP {0} * FROM dbo.Principal_AutenticacoesTokens_View WITH (NOLOCK) {1}{2}",
                        criteria.RowEnd,
                        strWhereClause,
                        strOrderBy);
                }
                else
                {
                    // Later pages number the rows with ROW_NUMBER over the sort order and keep
                    // RowStart through RowEnd inclusive, so rows 21 to 30 keep Row 21 to 30.
                    // ROW_NUMBER needs an ORDER BY, so ORDER BY (SELECT NULL) is used when no sort
                    // is given. A RowStart of 0 also lands here and yields rows 1 to RowEnd.
                    strQuery = string.Format(
                        "SELECT TOP {3} " +
                        "  * " +
                        "FROM " +
                        "  (SELECT " +
                        "        ROW_NUMBER() OVER ({0}) " +
                        "        AS Row,* " +
                        "      FROM dbo.Principal_AutenticacoesTokens_View WITH (NOLOCK) " +
                        "      {1}) as Result " +
                        "WHERE Row >= {2} AND Row <= {3} ORDER BY Row",
                        strOrderBy == string.Empty ? " ORDER BY (SELECT NULL)" : strOrderBy,
                        strWhereClause,
                        criteria.RowStart,
                        criteria.RowEnd);
                }
            }
            else
            {
                // No paging: every matching row, in the given order if one was supplied.
                strQuery = string.Format(
                    "SELECT * FROM dbo.Principal_AutenticacoesTokens_View WITH (NOLOCK) {0}{1}",
                    strWhereClause,
                    strOrderBy);
            }

            using (CoreLibrary.CytatorSqlCommand cmd = cn.CreateCommand())
            {
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.CommandText = strQuery;

                using (var dr = new Csla.Data.SafeDataReader(cmd.ExecuteReader()))
                {
                    while (dr.Read())
                    {
                        // Each row becomes a child through AutenticacaoToken.Get, which receives
                        // the connection string and the reader positioned on that row.
                        this.Add(AutenticacaoToken.Get(cn.ConnectionString, dr));
                    }
                }
            }//using command;

            // Starts from the loaded count, which stays the total when paging was off or RowStart
            // was 0.
            _totalRowCount = Count;
            if (criteria.RowStart > 0 &&
                criteria.RowEnd > 0)
            {
                // A full page means more rows may follow, so the real total needs a separate count
                // query. For example, rows 21 to 30 returning 10 rows triggers GetCount.
                if ((criteria.RowEnd - criteria.RowStart + 1) == Count)
                {
                    if (criteria.RetrieveTotalRowCount)
                    {
                        _totalRowCount = GetCount(criteria.Filter);
                    }
                }
                else
                {
                    // A short page is the last one, so its position gives the total: rows 21 to 30
                    // returning 7 rows gives 7 + 21 - 1 = 27.
                    _totalRowCount = Count + criteria.RowStart - 1;
                }
            }
        }
        #endregion

        /// <summary>
        /// Linear search that returns the first item whose Id equals the argument.
        /// </summary>
        public AutenticacaoToken FindBy(System.Guid id)
        {
            foreach (AutenticacaoToken item in this)
            {
                if (item.Id.Equals(id))
                    return item;
            }
            // When there is no match, it throws instead of returning null.
            throw new ArgumentException("Elemento não encontrado na lista");
        }

        /// <summary>
        /// Reported through IReportTotalRowCount, so bound controls can size paging beyond the rows
        /// loaded.
        /// </summary>
        public int TotalRowCount
        {
            get { return _totalRowCount; }
        }

        #region Static methods

        #region Try methods

        /// <summary>
        /// businessObject is null whenever an exception occurs. The exception goes to CatchGetBlock
        /// with the message by ref, and that message is returned instead of throwing.
        /// </summary>
        public static OtimizaCoreSF.Mensagem TryGet(string filter, out AutenticacaoTokenViewListInfo businessObject)
        {
            OtimizaCoreSF.Mensagem message = new OtimizaCoreSF.Mensagem();

            businessObject = null;

            try
            {
                businessObject = AutenticacaoTokenViewListInfo.Get(filter);
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref message);
            }

            return message;
        }

        public static OtimizaCoreSF.Mensagem TryGet(string filter, string sortOrder, out AutenticacaoTokenViewListInfo businessObject)
        {
            OtimizaCoreSF.Mensagem message = new OtimizaCoreSF.Mensagem();

            businessObject = null;

            try
            {
                businessObject = AutenticacaoTokenViewListInfo.Get(filter, sortOrder);
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref message);
            }

            return message;
        }

        /// <summary>
        /// Same wrapping as the shorter overloads, with the 1-based inclusive row bounds passed
        /// through to Get.
        /// </summary>
        public static OtimizaCoreSF.Mensagem TryGet(string filter, string sortOrder, int rowStart, int rowEnd, out AutenticacaoTokenViewListInfo businessObject)
        {
            OtimizaCoreSF.Mensagem message = new OtimizaCoreSF.Mensagem();

            businessObject = null;

            try
            {
                businessObject = AutenticacaoTokenViewListInfo.Get(filter, sortOrder, rowStart, rowEnd);
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref message);
            }

            return message;
        }
        public static OtimizaCoreSF.Mensagem TryGetById(System.Guid id, out AutenticacaoTokenViewListInfo businessObject)
        {
            OtimizaCoreSF.Mensagem message = new OtimizaCoreSF.Mensagem();

            businessObject = null;

            try
            {
                businessObject = AutenticacaoTokenViewListInfo.GetById(id);
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref message);
            }

            return message;
        }
        /// <summary>
        /// count stays 0 when GetCount throws, and the failure is reported only through the
        /// returned message.
        /// </summary>
        public static OtimizaCoreSF.Mensagem TryGetCount(string filter, out int count)
        {
            OtimizaCoreSF.Mensagem message = new OtimizaCoreSF.Mensagem();

            count = 0;

            try
            {
                count = AutenticacaoTokenViewListInfo.GetCount(filter);
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref message);
            }

            return message;
        }

        public static OtimizaCoreSF.Mensagem TryGetByLogin(System.Guid Id, string login, out AutenticacaoTokenViewListInfo businessObject)
        {
            OtimizaCoreSF.Mensagem message = new OtimizaCoreSF.Mensagem();

            businessObject = null;

            // The filter is built before the try, so an exception from FilterParser.Format is not
            // caught here.
            string filter = OtimizaCsla.FilterParser.Format("Id='{0}' AND Login='{1}'", Id, login);

            try
            {
                businessObject = AutenticacaoTokenViewListInfo.Get(filter);
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref message);
            }

            return message;
        }

        #endregion

        #endregion Static methods

        #endregion

    }

    #endregion
}
