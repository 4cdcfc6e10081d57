using System;
using System.Data;
using System.Text;
using Csla;
using Csla.Data;
using CoreLibrary;
using System.Data.SqlClient;
using OtimizaCsla;

namespace PrincipalLibrary.UnidadesOrganizacionais.EmpresaCnaeServicos
{
    /// <summary>
    /// Classe que representa uma lista de objetos de leitura, vindas do banco de dados.
    /// Esta lista é populada pela view de EmpresaCnaeServicos.
    /// </summary>
    [Serializable()]
    public class EmpresaCnaeServicoViewListInfo : ReadOnlyListBase<EmpresaCnaeServicoViewListInfo, EmpresaCnaeServicoViewChildInfo>, Csla.Core.IReportTotalRowCount
    {
        #region Business Methods

        private int _totalRowCount = 0;

        private EmpresaCnaeServicoViewListInfo() { /* require use of factory methods */ }
        #endregion

        #region Factory Methods

        /// <summary>
        /// Gets a EmpresaCnaeServicoViewListInfo collection based on the specified filter.
        /// </summary>
        public static EmpresaCnaeServicoViewListInfo Get(string filter)
        {
            // No sort and no paging, so every matching row is returned.
            return Get(filter, string.Empty);
        }

        public static EmpresaCnaeServicoViewListInfo GetByCnaeServico(Guid cnaeId, string cnaeServico)
        {
            // The code is quoted by doubling single quotes, and null is treated as empty. The Guid
            // is formatted directly.
            return Get(string.Format("CnaeId='{0}' AND Codigo='{1}'", cnaeId, (cnaeServico ?? string.Empty).Replace("'", "''")), string.Empty);
        }

        /// <summary>
        /// Gets a EmpresaCnaeServicoInfo collection based on the specified filter and determines the row position of the record in this collection.
        /// </summary>
        public static EmpresaCnaeServicoViewListInfo Get(string filter, string sortOrder)
        {
            return Get(filter, sortOrder, 0, 0);
        }

        /// <summary>
        /// Gets a EmpresaCnaeServicoInfo collection based on the specified filter and returns all records between rowStart and rowEnd based in a sorted order.
        /// </summary>
        public static EmpresaCnaeServicoViewListInfo Get(string filter, string sortOrder, int rowStart, int rowEnd)
        {
            // Only sortOrder goes through FilterParser.Parse; filter is placed in the WHERE clause
            // as given. The total row count is always requested.
            return DataPortal.Fetch<EmpresaCnaeServicoViewListInfo>(new FilterCriteria(filter, OtimizaCsla.FilterParser.Parse(sortOrder), rowStart, rowEnd, true));
        }

        /// <summary>
        /// Gets a EmpresaCnaeServicoInfo collection based on the specified Id.
        /// </summary>
        public static EmpresaCnaeServicoViewListInfo GetById(Guid id)
        {
            return Get(FilterParser.Format("Id = '{0}'", id.ToString()));
        }

        /// <summary>
        /// Gets the GUID of a specified record.
        /// </summary>
        public static Guid GetId(string filter)
        {
            // Returns Guid.Empty when no row matches. With no ORDER BY, the database decides which
            // matching row supplies the Id.
            GetIdCommand cmd = DataPortal.Execute<GetIdCommand>(new GetIdCommand(filter));
            return cmd.Id;
        }

        /// <summary>
        /// Gets the count of a list of EmpresaCnaeServicoViewInfo
        /// </summary>
        public static int GetCount(string filter)
        {
            GetCountCommand cmd = DataPortal.Execute<GetCountCommand>(new GetCountCommand(filter));
            return cmd.Count;
        }

        /// <summary>
        /// Gets a SortedBindingList collection of EmpresaCnaeServicoInfo.
        /// </summary>
        public SortedBindingList<EmpresaCnaeServicoViewChildInfo> GetSortedList()
        {
            // Wraps this list in a sortable view.
            return new SortedBindingList<EmpresaCnaeServicoViewChildInfo>(this);
        }


        /// <summary>
        /// Load list from database.
        /// </summary>
        private void DataPortal_Fetch(FilterCriteria criteria)
        {
            // Unlocks the read-only list and silences change events for the load; both are
            // restored after the connection closes.
            this.RaiseListChangedEvents = false;
            this.IsReadOnly = false;

            using (CytatorSqlConnection cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
            {
                try { cn.Open(); }
                catch (Exception ex) { throw new DatabaseConnectionException(cn.SqlConnection, ex); }

                ExecuteFetch(cn, criteria);
            }

            this.IsReadOnly = true;
            this.RaiseListChangedEvents = true;
        }

        private void ExecuteFetch(CytatorSqlConnection cn, FilterCriteria criteria)
        {
            // Monta WHERE
            string sqlWhere = string.Empty;
            // The filter text becomes the WHERE clause verbatim.
            if (criteria.Filter != string.Empty) sqlWhere = " WHERE " + criteria.Filter;

            // Monta ORDER BY
            string sqlOrderBy = string.Empty;
            if (criteria.SortOrder != string.Empty) sqlOrderBy = " ORDER BY " + criteria.SortOrder;

            // Monta SQL
            string sqlCommandText = string.Empty;
            // A rowEnd of 0 or less means no paging. Starting from row 1, a plain TOP is enough.
            // Any other start numbers the rows and keeps the range, e.g. rowStart 21 and rowEnd 40
            // return rows 21 to 40. A rowStart of 0 also takes the numbered path and returns the
            // first rowEnd rows.
            if (criteria.RowEnd > 0)
            {
                if (criteria.RowStart == 1)
                {
                    sqlCommandText = string.Format(@"SELECT TOP {0} * FROM dbo.Financeiro_EmpresaCnaeServicos_View WITH (NOLOCK) {1}{2}", criteria.RowEnd, sqlWhere, sqlOrderBy);
                }
                else
                {
                    // ROW_NUMBER needs an ORDER BY inside OVER. Without a sort order, "ORDER BY
                    // (SELECT NULL)" is used and the numbering is arbitrary. The requested sort
                    // becomes the OVER clause, and the outer query orders by Row.
                    sqlCommandText = string.Format(@"SELECT TOP {3} * FROM (SELECT ROW_NUMBER() OVER ({0}) AS Row, * FROM dbo.Financeiro_EmpresaCnaeServicos_View WITH (NOLOCK) {1}) as Result WHERE Row >= {2} AND Row <= {3} ORDER BY Row", sqlOrderBy == string.Empty ? " ORDER BY (SELECT NULL)" : sqlOrderBy, sqlWhere, criteria.RowStart, criteria.RowEnd);
                }
            }
            else
            {
                sqlCommandText = string.Format(@"SELECT * FROM dbo.Financeiro_EmpresaCnaeServicos_View WITH (NOLOCK) {0}{1}", sqlWhere, sqlOrderBy);
            }

            using (CytatorSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.Text;
                cm.CommandText = sqlCommandText;

                using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    while (dr.Read())
                    {
                        this.Add(EmpresaCnaeServicoViewChildInfo.Get(dr));
                    }
                }
            }

            // Unpaged, or with a rowStart of 0, the total is simply the number of loaded rows.
            _totalRowCount = base.Count;
            if (criteria.RowStart > 0 && criteria.RowEnd > 0)
            {
                // A full page may be followed by more rows, so the true total is counted with the
                // same filter. A short page must be the last one: rowStart 21, rowEnd 40 and 7
                // rows give 27. With RetrieveTotalRowCount off, a full page reports only its own
                // size.
                if (criteria.RowEnd - criteria.RowStart + 1 == Count)
                {
                    if (criteria.RetrieveTotalRowCount)
                    {
                        // Runs a second query on its own connection while this one is still open.
                        _totalRowCount = GetCount(criteria.Filter);
                    }
                }
                else
                {
                    _totalRowCount = Count + criteria.RowStart - 1;
                }
            }
        }

        #endregion

        #region Find Methods

        /// <summary>
        /// Encontra um item na lista pela Guid.
        /// </summary>
        /// <returns>Item da lista.</returns>
        public EmpresaCnaeServicoViewChildInfo FindBy(Guid id)
        {
            // Linear scan over the loaded items. A missing id throws ArgumentException rather than
            // returning null.
            foreach (EmpresaCnaeServicoViewChildInfo item in this)
            {
                if (item.Id.Equals(id))
                {
                    return item;
                }
            }

            throw new ArgumentException("Elemento não encontrado na lista");
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns a the total row count available if paged data.
        /// </summary>
        public int TotalRowCount
        {
            get { return _totalRowCount; }
        }

        #endregion

        #region Common DataPortal Criteria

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

        /// <summary>
        /// Command Pattern to get a filtered count of a list of EmpresaCnaeServicoInfo.
        /// </summary>
        [Serializable()]
        private class GetCountCommand : CommandBase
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
                using (CytatorSqlConnection cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
                {
                    try { cn.Open(); }
                    catch (Exception ex) { throw new DatabaseConnectionException(cn.SqlConnection, ex); }

                    using (CytatorSqlCommand cm = cn.CreateCommand())
                    {
                        StringBuilder sbCommand = new StringBuilder();
                        sbCommand.Append(@"SELECT count(*) FROM dbo.Financeiro_EmpresaCnaeServicos_View WITH (NOLOCK)");
                        // An empty filter counts every row in the view. Otherwise the filter is
                        // appended verbatim.
                        if (_filter != string.Empty)
                        {
                            sbCommand.Append(@" WHERE ");
                            sbCommand.Append(_filter);
                        }

                        cm.CommandType = CommandType.Text;
                        cm.CommandText = sbCommand.ToString();

                        object countObject = cm.ExecuteScalar();
                        // ExecuteScalar gives null when no row comes back, which leaves the count
                        // at 0. count(*) yields an int, so the cast matches.
                        if (countObject != null)
                        {
                            _count = (int)countObject;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Command pattern to get the Id of the first filtered record.
        /// </summary>
        [Serializable()]
        private class GetIdCommand : CommandBase
        {
            private string _filter;
            private Guid _id = Guid.Empty;
            public Guid Id
            {
                get { return _id; }
            }

            public GetIdCommand(string filter)
            {
                _filter = filter;
            }

            protected override void DataPortal_Execute()
            {
                using (CytatorSqlConnection cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
                {
                    try { cn.Open(); }
                    catch (Exception ex) { throw new DatabaseConnectionException(cn.SqlConnection, ex); }

                    using (CytatorSqlCommand cm = cn.CreateCommand())
                    {
                        StringBuilder sbCommand = new StringBuilder();
                        sbCommand.Append(@"SELECT Id FROM dbo.Financeiro_EmpresaCnaeServicos_View WITH (NOLOCK)");
                        if (_filter != string.Empty)
                        {
                            sbCommand.Append(@" WHERE ");
                            sbCommand.Append(_filter);
                        }

                        cm.CommandType = CommandType.Text;
                        cm.CommandText = sbCommand.ToString();

                        object idObject = cm.ExecuteScalar();
                        // Null means no row matched, so Id stays Guid.Empty.
                        if (idObject != null)
                        {
                            _id = (Guid)idObject;
                        }
                    }
                }
            }
        }

        #endregion

        #region Exception Handler Methods

        /// <summary>
        /// Tenta retornar uma instancia da classe solicitada e, caso não tenha sucesso, retorna uma mensagem descritiva do erro ocorrido.
        /// </summary>
        /// <param name="businessObject">Instancia da classe solicitada.</param>
        /// <returns>Mensagem descritiva do erro ocorrido.</returns>
        public static OtimizaCoreSF.Mensagem TryGet(string filter ,out EmpresaCnaeServicoViewListInfo businessObject)
        {
            OtimizaCoreSF.Mensagem message = new OtimizaCoreSF.Mensagem();
            // On failure the returned message describes the error and businessObject stays null.
            // The other TryGet methods below follow the same pattern.
            businessObject = null;

            try
            {
                businessObject = Get(filter);
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref message);
            }

            return message;
        }

        /// <summary>
        /// Tenta retornar uma instancia da classe solicitada e, caso não tenha sucesso, retorna uma mensagem descritiva do erro ocorrido.
        /// </summary>
        /// <param name="businessObject">Instancia da classe solicitada.</param>
        /// <returns>Mensagem descritiva do erro ocorrido.</returns>
        public static OtimizaCoreSF.Mensagem TryGet(string filter ,string sortOrder, out EmpresaCnaeServicoViewListInfo businessObject)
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
            }

            return message;
        }

        /// <summary>
        /// Tenta retornar uma instancia da classe solicitada e, caso não tenha sucesso, retorna uma mensagem descritiva do erro ocorrido.
        /// </summary>
        /// <param name="businessObject">Instancia da classe solicitada.</param>
        /// <returns>Mensagem descritiva do erro ocorrido.</returns>
        public static OtimizaCoreSF.Mensagem TryGet(string filter ,string sortOrder ,int rowStart, int rowEnd, out EmpresaCnaeServicoViewListInfo businessObject)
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
            }

            return message;
        }

        /// <summary>
        /// Tenta retornar uma instancia da classe solicitada e, caso não tenha sucesso, retorna uma mensagem descritiva do erro ocorrido.
        /// </summary>
        /// <param name="businessObject">Instancia da classe solicitada.</param>
        /// <returns>Mensagem descritiva do erro ocorrido.</returns>
        public static OtimizaCoreSF.Mensagem TryGetById(Guid id, out EmpresaCnaeServicoViewListInfo businessObject)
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
            }

            return message;
        }

        /// <summary>
        /// Tenta retornar uma instancia da classe solicitada e, caso não tenha sucesso, retorna uma mensagem descritiva do erro ocorrido.
        /// </summary>
        /// <param name="businessObject">Instancia da classe solicitada.</param>
        /// <returns>Mensagem descritiva do erro ocorrido.</returns>
        public static OtimizaCoreSF.Mensagem TryGetByCnaeId(Guid cnaeId, out EmpresaCnaeServicoViewListInfo businessObject)
        {
            OtimizaCoreSF.Mensagem message = new OtimizaCoreSF.Mensagem();
            businessObject = null;

            try
            {
                // Filters by CNAE only, with no sort and no paging.
                businessObject = Get(string.Format("CnaeId='{0}'", cnaeId));
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref message);
            }

            return message;
        }

        /// <summary>
        /// Tenta retornar uma instancia da classe solicitada e, caso não tenha sucesso, retorna uma mensagem descritiva do erro ocorrido.
        /// </summary>
        /// <param name="businessObject">Instancia da classe solicitada.</param>
        /// <returns>Mensagem descritiva do erro ocorrido.</returns>
        public static OtimizaCoreSF.Mensagem TryGetByUnidadeOrganizacionalId(Guid unidadeOrganizacionalId, out EmpresaCnaeServicoViewListInfo businessObject)
        {
            OtimizaCoreSF.Mensagem message = new OtimizaCoreSF.Mensagem();
            businessObject = null;

            try
            {
                // Returns every row of the unit, sorted by Descricao.
                businessObject = EmpresaCnaeServicoViewListInfo.Get(string.Format(@"UnidadeOrganizacionalId='{0}'", unidadeOrganizacionalId), "Descricao");
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref message);
            }

            return message;
        }

        /// <summary>
        /// Tenta retornar a quantidade de registros de uma lista e, caso não tenha sucesso, retorna uma mensagem descritiva do erro ocorrido.
        /// </summary>
        /// <param name="count">Quantidade de registros.</param>
        public static OtimizaCoreSF.Mensagem TryGetCount(string filter, out int count)
        {
            OtimizaCoreSF.Mensagem message = new OtimizaCoreSF.Mensagem();
            // count stays 0 when the query fails.
            count = 0;

            try
            {
                count = GetCount(filter);
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref message);
            }

            return message;
        }
        #endregion
    }
}
