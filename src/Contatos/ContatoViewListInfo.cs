/*
 * Loads read-only lists of contacts from the dbo.Principal_Contatos_View view through the CSLA
 * data portal. A list can be filtered by a raw SQL WHERE fragment, sorted, paged by an inclusive
 * row range and restricted to one management group. The static Get overloads pack these options
 * into a FilterCriteria, and DataPortal_Fetch opens the connection. ExecuteFetch then composes the
 * SELECT, turns each row into a Contato and computes TotalRowCount. GetCountCommand and
 * GetIdCommand run a COUNT(*) or a single-Id query over the same view. The Try methods catch
 * exceptions and hand them to CatchGetBlock with the returned Mensagem, and the wrappers build
 * filter text for common searches.
 */
using System;
using Csla.Data;
using PrincipalLibrary.Contatos;
using Otimiza;
using CoreLibrary;


namespace PrincipalLibrary.Contatos
{
    /// <summary>
    /// Implements IReportTotalRowCount so a paging consumer can read TotalRowCount. The list can
    /// only be built through the data portal, because the constructor is private.
    /// </summary>
    [Serializable]
    public class ContatoViewListInfo : Csla.ReadOnlyListBase<ContatoViewListInfo, Contato>, Csla.Core.IReportTotalRowCount
    {
        #region Métodos de instância

        /// <summary>
        /// Set at the end of ExecuteFetch. It is the number of loaded items unless paging replaces
        /// it with a database count or an estimate.
        /// </summary>
        private int _totalRowCount;

        /// <summary>
        /// Private, so instances come only from the static factories via DataPortal.Fetch.
        /// </summary>
        private ContatoViewListInfo()
        { }

        #endregion

        #region Métodos de Compartilhados

        /// <summary>
        /// Loads with no filter, sort or paging. Because RowEnd is 0, the group is not part of the
        /// SQL, so every row of the view is read and rows of other groups are dropped while
        /// reading.
        /// </summary>
        public static ContatoViewListInfo Get(Guid grupoGerencialId)
        {
            return Get(string.Empty, string.Empty, grupoGerencialId);
        }

        public static ContatoViewListInfo GetAtivos(Guid grupoGerencialId)
        {
            // Same as Get(Guid) but with the SQL condition Ativo = 1.
            return Get("Ativo = 1", string.Empty, grupoGerencialId);
        }

        public static ContatoViewListInfo Get(Guid grupoGerencialId, bool status)
        {
            // true becomes Ativo = '1' and false becomes Ativo = '0'; the value is compared as a
            // quoted literal.
            return Get(string.Format("Ativo = '{0}'", (status ? 1 : 0)), string.Empty, grupoGerencialId);
        }

        public static ContatoViewListInfo Get(Guid grupoGerencialId, int rowStart, int rowEnd)
        {
            // Paged load without filter or sort; it goes through the five-argument overload, so
            // RetrieveTotalRowCount is true.
            return Get(string.Empty, string.Empty, rowStart, rowEnd, grupoGerencialId);
        }

        public static ContatoViewListInfo Get(string filter, Guid grupoGerencialId)
        {
            return Get(filter, string.Empty, grupoGerencialId);
        }

        /// <summary>
        /// Non-paged: RowStart and RowEnd are 0 and RetrieveTotalRowCount is false, so ExecuteFetch
        /// issues a plain SELECT and TotalRowCount ends up equal to Count.
        /// </summary>
        public static ContatoViewListInfo Get(string filter, string sortOrder, Guid grupoGerencialId)
        {
            return Csla.DataPortal.Fetch<ContatoViewListInfo>(new FilterCriteria(filter, sortOrder, 0, 0, false, grupoGerencialId));
        }

        public static ContatoViewListInfo Get(string filter, string sortOrder, int rowStart, int rowEnd, Guid grupoGerencialId)
        {
            // Paged fetch that asks for the total row count. With RowEnd > 0 and a non-empty
            // group, ExecuteFetch moves the group into the SQL as a parameter.
            return Csla.DataPortal.Fetch<ContatoViewListInfo>(
              new FilterCriteria(filter, sortOrder, rowStart, rowEnd, true, grupoGerencialId));
        }

        public Csla.SortedBindingList<Contato> GetSortedList()
        {
            // Returns a sortable view over this list; the list itself stays read-only.
            return new Csla.SortedBindingList<Contato>(this);
        }

        public static int GetCount()
        {
            return GetCount(string.Empty);
        }

        public static int GetCount(string filter)
        {
            // Uses the single-argument command, so no @GrupoGerencialId parameter is added; a
            // filter here must not reference it.
            return Csla.DataPortal.Execute<GetCountCommand>(new GetCountCommand(filter)).Count;
        }

        public static Guid GetId(string filter)
        {
            // Returns the Id of the first row matched by the filter, or Guid.Empty when no row
            // matches.
            return Csla.DataPortal.Execute<GetIdCommand>(new GetIdCommand(filter)).Id;
        }

        #endregion

        #region Conexão

        /// <summary>
        /// List-changed events are turned off and IsReadOnly is lowered so ExecuteFetch can call
        /// Add. Both are set back after the load.
        /// </summary>
        private void DataPortal_Fetch(FilterCriteria criteria)
        {
            this.RaiseListChangedEvents = false;
            IsReadOnly = false;

            using (CytatorSqlConnection cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
            {
                try
                {
                    cn.Open();
                }
                catch (Exception ex)
                {
                    // Wraps an open failure in a DatabaseConnectionException that carries the
                    // SqlConnection and the original exception.
                    throw new Csla.DatabaseConnectionException(cn.SqlConnection, ex);
                }
                ExecuteFetch(cn, criteria);
            }
            IsReadOnly = true;
            this.RaiseListChangedEvents = true;
        }

        private void ExecuteFetch(CytatorSqlConnection cn, FilterCriteria criteria)
        {
            // com paginação o grupo entra no filtro do SQL, para que a página e o total sejam só do grupo
            string filter = criteria.Filter;
            // True only for a paged fetch (RowEnd > 0) with a real group id; otherwise the group
            // is checked in memory further down.
            bool grupoNoFiltro = criteria.RowEnd > 0 && criteria.GrupoGerencialId != Guid.Empty;
            if (grupoNoFiltro)
            {
                // Example: filter "Ativo = 1" becomes "Principal_GrupoGerencialId =
                // @GrupoGerencialId AND (Ativo = 1)". The parentheses keep an OR inside the
                // caller's filter from escaping the group condition.
                filter = "Principal_GrupoGerencialId = @GrupoGerencialId" + (filter != string.Empty ? " AND (" + filter + ")" : string.Empty);
            }

            string whereCondition = string.Empty;
            if (filter != string.Empty)
            {
                whereCondition = " WHERE " + filter;
            }

            string orderByCondition = string.Empty;
            if (criteria.SortOrder != string.Empty)
            {
                orderByCondition = " ORDER BY " + criteria.SortOrder;
            }

            string cmdText = string.Empty;

            // Three query shapes: TOP for a page that starts at row 1, ROW_NUMBER windowing for
            // later pages, and a plain SELECT when not paging.
            if (criteria.RowEnd > 0)
            {
                // First page: RowStart 1, RowEnd 20 gives SELECT TOP 20 * ... with the WHERE and
                // ORDER BY appended.
                if (criteria.RowStart == 1)
                {
                    cmdText = String.Format(
                        "SELECT TOP {0} * FROM dbo.Principal_Contatos_View{1}{2}",
                        criteria.RowEnd, whereCondition, orderByCondition);
                }
                else
                {
                    // Later pages number the filtered rows in sort order and keep Row between
                    // RowStart and RowEnd inclusive. ROW_NUMBER requires an ORDER BY, so ORDER BY
                    // (SELECT NULL) is used when no sort is given. Example: 21 to 40 returns rows
                    // numbered 21 through 40, which fit under TOP 40.
                    cmdText = string.Format("SELECT TOP {3} * "
                        + "FROM (SELECT ROW_NUMBER() OVER ({0}) AS Row, * "
                        + "FROM dbo.Principal_Contatos_View{1}) as Result "
                        + "WHERE Row >= {2} AND Row <= {3} ORDER BY Row",
                        orderByCondition == string.Empty ? " ORDER BY (SELECT NULL)" : orderByCondition, whereCondition, criteria.RowStart, criteria.RowEnd);
                }
            }
            else
            {
                // No paging: the whole filtered, sorted view is read.
                cmdText = string.Format("SELECT * FROM dbo.Principal_Contatos_View{0}{1}", whereCondition, orderByCondition);
            }

            using (CytatorSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = System.Data.CommandType.Text;
                cm.CommandText = cmdText;
                if (grupoNoFiltro)
                {
                    // Added only when the composed filter references the parameter, so the
                    // parameter list always matches the SQL text.
                    cm.Parameters.AddWithValue("@GrupoGerencialId", criteria.GrupoGerencialId);
                }

                using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    while (dr.Read())
                    {
                        // Each row is materialised through Contato.Get, which receives the
                        // connection string and the current reader.
                        Contato obj = Contato.Get(cn.ConnectionString, dr);
                        // In-memory group check. On a non-paged fetch this is the only group
                        // restriction. On a paged fetch the SQL has already limited rows to the
                        // group, and with Guid.Empty every row is kept.
                        if (criteria.GrupoGerencialId == Guid.Empty || 
                            obj.Principal_GrupoGerencialId == criteria.GrupoGerencialId)
                        {
                            this.Add(obj);
                        }
                    }
                }
            }

            // pega o número total de linhas da Grid caso especificado 
            // através da extensão do método Get()
            _totalRowCount = Count;
            // Adjusts the total only when paging. A full page (RowEnd - RowStart + 1 equals Count)
            // means more rows may follow, so the database is asked if requested. A short page is
            // the last one, so the total is inferred. Example: 21 to 40 with 7 rows gives 7 + 20 =
            // 27.
            if (criteria.RowStart > 0 && criteria.RowEnd > 0)
            {
                if ((criteria.RowEnd - criteria.RowStart + 1) == Count)
                {
                    if (criteria.RetrieveTotalRowCount)
                    {
                        // Counts with the composed filter, which includes the group condition when
                        // it was added, and passes the group id so @GrupoGerencialId resolves.
                        // With Guid.Empty the command adds no parameter.
                        _totalRowCount = Csla.DataPortal.Execute<GetCountCommand>(new GetCountCommand(filter, criteria.GrupoGerencialId)).Count;
                    }
                }
                else
                {
                    _totalRowCount = (Count + (criteria.RowStart - 1));
                }
            }
        }

        /// <summary>
        /// Linear scan that returns the first item with a matching Id and throws
        /// IndexOutOfRangeException when none is found.
        /// </summary>
        public Contato FindBy(Guid id)
        {
            foreach (Contato item in this)
            {
                if (item.Id == id)
                {
                    return item;
                }
            }
            throw new IndexOutOfRangeException("Elemento não encontrado na lista");
        }

        /// <summary>
        /// Total rows matching the query: the database count, a last-page estimate, or simply Count
        /// when not paging.
        /// </summary>
        public int TotalRowCount
        {
            get { return _totalRowCount; }
        }
        #endregion

        #region Criteria

        /// <summary>
        /// Carries the fetch options through the data portal, hence Serializable. A RowEnd of 0
        /// means no paging, and Guid.Empty means no group restriction.
        /// </summary>
        [Serializable]
        private class FilterCriteria
        {
            public string Filter = string.Empty;
            public string SortOrder = string.Empty;
            public int RowStart;
            public int RowEnd;
            public bool RetrieveTotalRowCount;
            public Guid GrupoGerencialId = Guid.Empty;

            public FilterCriteria(string filter, string sortOrder, int rowStart,
                int rowEnd, bool retrieveTotalRowCount, Guid grupoGerencialId)
            {
                Filter = filter;
                SortOrder = sortOrder;
                RowStart = rowStart;
                RowEnd = rowEnd;
                RetrieveTotalRowCount = retrieveTotalRowCount;
                GrupoGerencialId = grupoGerencialId;
            }
        }

        #endregion

        #region GetCount

        [Serializable]
        private class GetCountCommand : Csla.CommandBase
        {
            private int _count;

            public int Count
            {
                get { return _count; }
            }

            private string _filter = string.Empty;
            private Guid _grupoGerencialId = Guid.Empty;

            /// <summary>
            /// Group stays Guid.Empty here, so no parameter is added.
            /// </summary>
            public GetCountCommand(string filter)
            {
                _filter = filter;
            }

            public GetCountCommand(string filter, Guid grupoGerencialId) : this(filter)
            {
                _grupoGerencialId = grupoGerencialId;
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
                        throw new Csla.DatabaseConnectionException(cn.SqlConnection, ex);
                    }

                    using (CytatorSqlCommand cm = cn.CreateCommand())
                    {
                        string cmdText = "SELECT count(*) FROM dbo.Principal_Contatos_View";
                        if (_filter != string.Empty)
                        {
                            cmdText += " WHERE " + _filter;
                        }
                        cm.CommandType = System.Data.CommandType.Text;
                        cm.CommandText = cmdText;
                        // The parameter is added whenever a group is set, matching the clause
                        // ExecuteFetch puts into the filter for paged fetches.
                        if (_grupoGerencialId != Guid.Empty)
                        {
                            cm.Parameters.AddWithValue("@GrupoGerencialId", _grupoGerencialId);
                        }

                        // COUNT(*) returns an int, so the cast matches. If the result is null,
                        // _count keeps its default of 0.
                        object result = cm.ExecuteScalar();
                        if (result != null)
                        {
                            _count = (int)result;
                        }
                    }
                }
            }
        }

        #endregion

        #region GetId

        [Serializable]
        private class GetIdCommand : Csla.CommandBase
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
                        throw new Csla.DatabaseConnectionException(cn.SqlConnection, ex);
                    }

                    using (CytatorSqlCommand cm = cn.CreateCommand())
                    {
                        string cmdText = "SELECT Id FROM dbo.Principal_Contatos_View";
                        if (_filter != string.Empty)
                        {
                            cmdText += " WHERE " + _filter;
                        }
                        cm.CommandType = System.Data.CommandType.Text;
                        cm.CommandText = cmdText;

                        // ExecuteScalar takes the Id of the first row; with no rows the result is
                        // null and _id stays Guid.Empty.
                        object result = cm.ExecuteScalar();
                        if (result != null)
                        {
                            _id = (Guid)result;
                        }
                    }
                }
            }
        }

        #endregion

        #region Factory methods

        #region Get

        /// <summary>
        /// The out value is set to null before the call, so it is defined even when Get throws. Any
        /// exception goes to CatchGetBlock, which records it in retorno by reference.
        /// </summary>
        public static OtimizaCoreSF.Mensagem TryGet(
            out ContatoViewListInfo businessObject, Guid grupoGerencialId)
        {
            OtimizaCoreSF.Mensagem retorno = new OtimizaCoreSF.Mensagem();
            businessObject = null;
            try
            {
                businessObject = Get(grupoGerencialId);
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref retorno);
            }
            return retorno;
        }

        /// <summary>
        /// Same pattern with a filter and no sort or paging.
        /// </summary>
        public static OtimizaCoreSF.Mensagem TryGet(string filter,
            out ContatoViewListInfo businessObject, Guid grupoGerencialId)
        {
            OtimizaCoreSF.Mensagem retorno = new OtimizaCoreSF.Mensagem();
            businessObject = null;
            try
            {
                businessObject = Get(filter, grupoGerencialId);
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref retorno);
            }
            return retorno;
        }

        /// <summary>
        /// Same pattern with filter and sort, non-paged.
        /// </summary>
        public static OtimizaCoreSF.Mensagem TryGet(string filter, string sortOrder,
            out ContatoViewListInfo businessObject, Guid grupoGerencialId)
        {
            OtimizaCoreSF.Mensagem retorno = new OtimizaCoreSF.Mensagem();
            businessObject = null;
            try
            {
                businessObject = Get(filter, sortOrder, grupoGerencialId);
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref retorno);
            }
            return retorno;
        }

        /// <summary>
        /// Paged variant; TotalRowCount is filled as ExecuteFetch describes.
        /// </summary>
        public static OtimizaCoreSF.Mensagem TryGet(string filter, string sortOrder,
            int rowStart, int rowEnd, out ContatoViewListInfo businessObject, 
            Guid grupoGerencialId)
        {
            OtimizaCoreSF.Mensagem retorno = new OtimizaCoreSF.Mensagem();
            businessObject = null;
            try
            {
                businessObject = Get(filter, sortOrder, rowStart, rowEnd, grupoGerencialId);
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref retorno);
            }
            return retorno;
        }

        #endregion

        #region GetCount

        /// <summary>
        /// count starts at 0 and stays 0 if GetCount throws.
        /// </summary>
        public static OtimizaCoreSF.Mensagem TryGetCount(out int count)
        {
            OtimizaCoreSF.Mensagem retorno = new OtimizaCoreSF.Mensagem();
            count = 0;
            try
            {
                count = GetCount();
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref retorno);
            }
            return retorno;
        }

        /// <summary>
        /// The filter goes to a command without a group parameter.
        /// </summary>
        public static OtimizaCoreSF.Mensagem TryGetCount(string filter, out int count)
        {
            OtimizaCoreSF.Mensagem retorno = new OtimizaCoreSF.Mensagem();
            count = 0;
            try
            {
                count = GetCount(filter);
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref retorno);
            }
            return retorno;
        }

        #endregion

        #region GetId

        /// <summary>
        /// Resolves a single Id from a filter; id stays Guid.Empty on failure or when no row
        /// matches.
        /// </summary>
        public static OtimizaCoreSF.Mensagem TryGetById(string filter, out Guid id)
        {
            OtimizaCoreSF.Mensagem retorno = new OtimizaCoreSF.Mensagem();
            id = Guid.Empty;
            try
            {
                id = GetId(filter);
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref retorno);
            }
            return retorno;
        }

        #endregion

        #region GetById

        /// <summary>
        /// GetById applies no group restriction.
        /// </summary>
        public static OtimizaCoreSF.Mensagem TryGetById(
            Guid id, out ContatoViewListInfo businessObject)
        {
            OtimizaCoreSF.Mensagem retorno = new OtimizaCoreSF.Mensagem();
            businessObject = null;
            try
            {
                businessObject = GetById(id);
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref retorno);
            }
            return retorno;
        }
        #endregion

        #region GetByCpfCnpjNomeRazaoSocial

        /// <summary>
        /// Paged search by name or CPF/CNPJ within a group, active contacts only.
        /// </summary>
        public static OtimizaCoreSF.Mensagem TryGetByCpfCnpjNomeRazaoSocial(
            Guid grupoGerencialId, string filtro,
            int rowStart, int rowEnd, out ContatoViewListInfo businessObject)
        {
            OtimizaCoreSF.Mensagem retorno = new OtimizaCoreSF.Mensagem();
            businessObject = null;
            try
            {
                businessObject = GetByCpfCnpjNomeRazaoSocial(
                    grupoGerencialId, filtro, rowStart, rowEnd);
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref retorno);
            }
            return retorno;
        }

        #endregion
        #region GetByCpfCnpj

        public static OtimizaCoreSF.Mensagem TryGetByCpfCnpj(
            string cpfCnpj, out ContatoViewListInfo businessObject)
        {
            OtimizaCoreSF.Mensagem retorno = new OtimizaCoreSF.Mensagem();
            businessObject = null;
            try
            {
                businessObject = GetByCpfCnpj(cpfCnpj);
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref retorno);
            }
            return retorno;
        }

        #endregion



        #region AutoComplete

        /// <summary>
        /// An explicit id takes precedence over the name text. Without an id, the text must be at
        /// least 3 characters, or the method returns an empty Mensagem and a null list without
        /// querying. A null razaoSocial with an empty id throws inside the try and reaches the
        /// handler.
        /// </summary>
        public static OtimizaCoreSF.Mensagem TryGetPorIdRazaoSocialAutoComplete(Guid id,
            string razaoSocial, string sortOrder, int rowStart, int rowEnd,
            Guid grupoGerencialId, out ContatoViewListInfo businessObject)
        {
            businessObject = null;
            OtimizaCoreSF.Mensagem retorno = new OtimizaCoreSF.Mensagem();
            string where = string.Empty;
            try
            {
                // Example: id empty and razaoSocial "ab" (length 2) returns at once; "abc" would
                // run the LIKE search.
                if (id == Guid.Empty && razaoSocial.Length < 3)
                {
                    return retorno;
                }
                if (id != Guid.Empty)
                {
                    where = string.Format("Id = '{0}' ", id);
                }
                else
                {
                    where = OtimizaCsla.FilterParser.Format("Nome_RazaoSocial LIKE '%{0}%' ", razaoSocial);
                }

                // Paged fetch, so the group is added to the SQL when it is non-empty.
                businessObject = ContatoViewListInfo.Get(where, sortOrder, rowStart, rowEnd, grupoGerencialId);
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref retorno);
            }
            return retorno;
        }

        #endregion

        #region GetPorNomeIdentificacaoRapida

        public static OtimizaCoreSF.Mensagem TryGetByNomeIdentificacaoRapida(
            string nomeIdentificacaoRapida, out ContatoViewListInfo businessObject)
        {
            OtimizaCoreSF.Mensagem retorno = new OtimizaCoreSF.Mensagem();
            businessObject = null;
            try
            {
                businessObject = GetByNomeIdentificacaoRapida(nomeIdentificacaoRapida);
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref retorno);
            }
            return retorno;
        }

        #endregion

        #region Wrappers

        /// <summary>
        /// Keeps only the text before the first " - ", so "123 - abc" searches for "123". Index
        /// &gt; 0 leaves a string that starts with " - " untouched. The search then matches that
        /// text in CPF_CNPJ, Nome_RazaoSocial or NomeFantasia, sorted by CPF_CNPJ.
        /// </summary>
        public static ContatoViewListInfo GetByCpfCnpjNomeRazaoSocialOuNomeFantasia(string filter, Guid grupoGerencialId)
        {
            int index = filter.IndexOf(" - ");
            if (index > 0)
            {
                filter = filter.Substring(0, index);
            }

            return Get(OtimizaCsla.FilterParser.Format(
                "CPF_CNPJ LIKE '%{0}%' OR Nome_RazaoSocial LIKE '%{0}%' OR NomeFantasia LIKE '%{0}%'", 
                filter), "CPF_CNPJ ASC", grupoGerencialId);
        }

        /// <summary>
        /// Builds "Id = '&lt;current&gt;' OR (...) AND Ativo=1". Because AND binds tighter than OR
        /// in SQL, the current contact is returned even if inactive, and every other match must be
        /// active.
        /// </summary>
        public static ContatoViewListInfo GetByCpfCnpjNomeRazaoSocialOuNomeFantasia(Guid contatoAtualId, 
            string filter, int rowStart, int rowEnd, Guid grupoGerencialId)
        {
            string filtroAppend = string.Empty;
            int index = filter.IndexOf(" - ");
            if (index > 0)
            {
                filter = filter.Substring(0, index);
            }

            if (contatoAtualId != Guid.Empty)
            {
                filtroAppend = OtimizaCsla.FilterParser.Format("Id = '{0}' OR ", contatoAtualId.ToString());
            }

            if (filter != string.Empty)
            {
                filtroAppend +=
                    OtimizaCsla.FilterParser.Format(
                    "(CPF_CNPJ LIKE '%{0}%' OR Nome_RazaoSocial LIKE '%{0}%' OR NomeFantasia LIKE '%{0}%') AND Ativo=1"
                    , filter);
            }

            // With an empty search text only "Id = '...' OR " was built, so the trailing four
            // characters are cut to leave "Id = '...'". If both inputs are empty, the filter is
            // empty and no WHERE clause is added.
            if (filtroAppend.EndsWith(" OR "))
            {
                filtroAppend = filtroAppend.Remove(filtroAppend.Length - 4, 4);
            }

            return ContatoViewListInfo.Get(filtroAppend, "CPF_CNPJ ASC", rowStart, rowEnd, grupoGerencialId);
        }

        /// <summary>
        /// Builds the same filter as the overload above, including the current contact regardless
        /// of Ativo.
        /// </summary>
        public static ContatoViewListInfo GetAtivoByCpfCnpjNomeRazaoSocialOuNomeFantasia(Guid contatoAtualId,
            string filter, int rowStart, int rowEnd, Guid grupoGerencialId)
        {
            string filtroAppend = string.Empty;
            int index = filter.IndexOf(" - ");
            if (index > 0)
            {
                filter = filter.Substring(0, index);
            }

            if (contatoAtualId != Guid.Empty)
            {
                filtroAppend = OtimizaCsla.FilterParser.Format("Id = '{0}' OR ", contatoAtualId.ToString());
            }

            if (filter != string.Empty)
            {
                filtroAppend += OtimizaCsla.FilterParser.Format(
                    "(CPF_CNPJ LIKE '%{0}%' OR Nome_RazaoSocial LIKE '%{0}%' OR NomeFantasia LIKE '%{0}%') AND Ativo = 1 ", filter);
            }

            if (filtroAppend.EndsWith(" OR "))
            {
                filtroAppend = filtroAppend.Remove(filtroAppend.Length - 4, 4);
            }

            return ContatoViewListInfo.Get(filtroAppend, "CPF_CNPJ ASC", rowStart, rowEnd, grupoGerencialId);
        }

        public static ContatoViewListInfo GetById(Guid id)
        {
            // Passes Guid.Empty as the group, so the contact is found whatever group it belongs
            // to.
            return Get(string.Format("Id='{0}'", id.ToString()), Guid.Empty);
        }

        public static ContatoViewListInfo GetByCpfCnpj(Guid grupoGerencialId, string cpfCnpj)
        {
            // The group is both written into the filter text and passed on, so the in-memory check
            // of the non-paged fetch also applies.
            return Get(OtimizaCsla.FilterParser.Format(
                "Principal_GrupoGerencialId = '{0}' and CPF_CNPJ = '{1}'", grupoGerencialId, cpfCnpj), grupoGerencialId);
        }

        public static ContatoViewListInfo GetByCpfCnpj(string cpfCnpj)
        {
            // Exact CPF_CNPJ match across all groups.
            return Get(OtimizaCsla.FilterParser.Format("CPF_CNPJ = '{0}'", cpfCnpj), Guid.Empty);
        }

        public static ContatoViewListInfo GetByCep(string cep, Guid grupoGerencialId)
        {
            // Exact CEP match; the group is applied only by the in-memory check, since this fetch
            // is not paged.
            return Get(OtimizaCsla.FilterParser.Format(
                "CEP = '{0}'", cep), grupoGerencialId);
        }

        public static ContatoViewListInfo GetByDescricao(Guid grupoGerencialId, string nome)
        {
            // Active contacts of the group whose name or CPF/CNPJ contains the text, sorted by
            // Nome_RazaoSocial.
            return Get(OtimizaCsla.FilterParser.Format(
                "Principal_GrupoGerencialId = '{0}' and (Nome_RazaoSocial like '%{1}%' or CPF_CNPJ like '%{1}%') and Ativo = 1",
                grupoGerencialId, nome), "Nome_RazaoSocial", grupoGerencialId);
        }

        public static ContatoViewListInfo GetByCondutores(Guid grupoGerencialId, string nome)
        {
            // The filter text carries its own ORDER BY, and no sortOrder is passed. The non-paged
            // SELECT therefore ends with the filter's ORDER BY Nome_RazaoSocial asc.
            return Get(OtimizaCsla.FilterParser.Format(
                "Principal_GrupoGerencialId = '{0}' and LEN(CPF_CNPJ) = 14 and (Nome_RazaoSocial like '%{1}%' or CPF_CNPJ like '%{1}%') and Ativo = 1 ORDER BY Nome_RazaoSocial asc",
                grupoGerencialId, nome), grupoGerencialId);
        }

        public static ContatoViewListInfo GetByCpfCnpjNomeRazaoSocial(Guid grupoGerencialId, string filtro)
        {
            // Strips everything from the first " - " on, as the other search wrappers do.
            int index = filtro.IndexOf(" - ");
            if (index > 0)
            {
                filtro = filtro.Substring(0, index);
            }

            return Get(OtimizaCsla.FilterParser.Format(
                "Principal_GrupoGerencialId = '{0}' and (Nome_RazaoSocial like '%{1}%' or CPF_CNPJ like '%{1}%') and Ativo = 1",
                grupoGerencialId, filtro), "Nome_RazaoSocial", grupoGerencialId);
        }

        public static ContatoViewListInfo GetByCpfCnpjNomeRazaoSocial(Guid grupoGerencialId,
            string filtro, int rowStart, int rowEnd)
        {
            int index = filtro.IndexOf(" - ");
            if (index > 0)
            {
                filtro = filtro.Substring(0, index);
            }

            // Paged form: the group is in the filter text and, because RowEnd > 0, also in the
            // parameterised clause added by ExecuteFetch.
            return Get(OtimizaCsla.FilterParser.Format(
                "Principal_GrupoGerencialId = '{0}' and (Nome_RazaoSocial like '%{1}%' or CPF_CNPJ like '%{1}%') and Ativo = 1", 
                grupoGerencialId, filtro), "Nome_RazaoSocial", rowStart, rowEnd, grupoGerencialId);
        }

        public static ContatoViewListInfo GetByNomeIdentificacaoRapida(string nomeIdentificacaoRapida)
        {
            // Exact match on NomeIdentificacaoRapida across all groups, sorted by that column.
            return Get(OtimizaCsla.FilterParser.Format(
                "NomeIdentificacaoRapida = '{0}'", nomeIdentificacaoRapida), "NomeIdentificacaoRapida", Guid.Empty);
        }
        #endregion

        #endregion
    }
}
