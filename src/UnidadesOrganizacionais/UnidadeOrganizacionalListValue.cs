/*
 * Builds a read-only list that maps organizational unit Guids to display names. Each Get overload
 * wraps its arguments in a FilterCriteria and hands it to DataPortal.Fetch, which ends in
 * DataPortal_Fetch. That method runs one stored procedure that returns units and filters the rows
 * in memory: an optional leading entry, active state, management group, and a per-unit permission
 * check. TryGet wraps the default Get so a failure comes back as a Mensagem rather than an
 * exception.
 */
using System;

using OtimizaCoreSF;

using Csla;
using Csla.Data;

using CoreLibrary;
using CoreLibraryResources = CoreLibrary.Resources;

namespace PrincipalLibrary.UnidadesOrganizacionais
{
    [Serializable]
    public class UnidadeOrganizacionalListValue : NameValueListBase<Guid, string>
    {
        #region Constructors

        private UnidadeOrganizacionalListValue()
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// With default criteria there is no leading entry and no active or group filter, but each
        /// unit must still pass UnidadeOrganizacional.CanGetObject.
        /// </summary>
        public static UnidadeOrganizacionalListValue Get()
        {
            return DataPortal.Fetch<UnidadeOrganizacionalListValue>(new FilterCriteria());
        }

        /// <summary>
        /// Passing true skips the per-unit permission check, so every row returned by the procedure
        /// is listed.
        /// </summary>
        public static UnidadeOrganizacionalListValue Get(bool verTodosRegistros)
        {
            return DataPortal.Fetch<UnidadeOrganizacionalListValue>(new FilterCriteria(verTodosRegistros));
        }
        
        /// <summary>
        /// A non-empty valorInicial becomes the first entry, keyed Guid.Empty. A grupoGerencialId
        /// of Guid.Empty means any group.
        /// </summary>
        public static UnidadeOrganizacionalListValue Get(string valorInicial, Guid grupoGerencialId, bool somenteAtivas)
        {
            return DataPortal.Fetch<UnidadeOrganizacionalListValue>(new FilterCriteria(valorInicial, grupoGerencialId, somenteAtivas));
        }

        #endregion

        #region Criteria

        /// <summary>
        /// The criteria is marked Serializable so the data portal can carry it with the fetch
        /// request.
        /// </summary>
        [Serializable]
        private class FilterCriteria
        {
            public bool InitialValueEnabled = false;

            public string InitialValue = string.Empty;

            public Guid GrupoGerencialId = Guid.Empty;
            
            public bool SomenteAtivas = false;

            public bool VerTodosRegistros = false;

            public FilterCriteria(string initialValue, Guid grupoGerencialId, bool somenteAtivas)
            {
                this.InitialValue = initialValue;
                this.InitialValueEnabled = true;
                this.GrupoGerencialId = grupoGerencialId;
                this.SomenteAtivas = somenteAtivas;
            }

            public FilterCriteria(bool verTodosRegistros)
            {
                VerTodosRegistros = verTodosRegistros;
            }

            public FilterCriteria()
            { }
        }

        #endregion

        #region Data Access

        private void DataPortal_Fetch(FilterCriteria criteria)
        {
            // Turning off list-changed events avoids one notification per added row. They are
            // turned back on after loading.
            RaiseListChangedEvents = false;
            
            using (CytatorSqlConnection connection = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
            {
                using (CytatorSqlCommand command = connection.CreateCommand())
                {
                    try
                    {
                        connection.Open();
                    }
                    catch (Exception connexp)
                    {
                        // Any failure to open the connection is rethrown as a
                        // DatabaseConnectionException that carries the connection and the original
                        // exception.
                        throw new Csla.DatabaseConnectionException(connection.SqlConnection, connexp);
                    }

                    command.CommandType = System.Data.CommandType.StoredProcedure;
                    command.CommandText = "Principal_UnidadesOrganizacionais_GetListValue";

                    using (SafeDataReader data = new SafeDataReader(command.ExecuteReader()))
                    {
                        // The list is read-only to callers. It is unlocked only while rows are
                        // added and locked again once reading ends.
                        IsReadOnly = false;

                        // For example, Get("Select...", Guid.Empty, true) puts (Guid.Empty,
                        // "Select...") first. An empty initial value adds nothing.
                        if (criteria.InitialValue != string.Empty)
                        {
                            this.Add(new NameValuePair(Guid.Empty, criteria.InitialValue));
                        }

                        while (data.Read())
                        {
                            // A row passes when it is active or when inactive units are allowed.
                            // With SomenteAtivas false, every row passes this test.
                            if (data.GetBoolean("Ativo") || !criteria.SomenteAtivas)
                            {
                                Guid id = data.GetGuid("Id");
                                Guid grupoGerencialId = data.GetGuid("GrupoGerencialId");
                                
                                // If the criteria group is Guid.Empty, this filter is off.
                                // Otherwise only rows with exactly that group id are kept.
                                if (criteria.GrupoGerencialId == Guid.Empty || grupoGerencialId == criteria.GrupoGerencialId)
                                {
                                    // The display name falls back to the first non-empty of quick
                                    // name, trade name and legal name. For example, an empty
                                    // NomeIdentificacaoRapida with NomeFantasia "ABC" gives "ABC".
                                    string nome = data.GetString("NomeIdentificacaoRapida");
                                    if (string.IsNullOrEmpty(nome))
                                        nome = data.GetString("NomeFantasia");

                                    if (string.IsNullOrEmpty(nome))
                                        nome = data.GetString("NomeRazaoSocial");
                                    // The permission check runs once per remaining row, unless the
                                    // criteria asked to see all records.
                                    if (UnidadeOrganizacional.CanGetObject(id) || criteria.VerTodosRegistros)
                                    {
                                        this.Add(new NameValuePair(id, nome));
                                    }

                                }
                            }
                        }

                        IsReadOnly = true;
                    }
                }
            }

            RaiseListChangedEvents = true;
        }

        #endregion

        #region Testes

        /// <summary>
        /// Any exception from Get is passed to ExceptionHandlerBlock.CatchGetBlock, which fills
        /// mensagem. In that case businessObject stays null.
        /// </summary>
        public static Mensagem TryGet(Guid grupoGerencial, out UnidadeOrganizacionalListValue businessObject)
        {
            Mensagem mensagem = new Mensagem();
            businessObject = null;

            try
            {
                businessObject = Get();
            }
            catch (Exception exp)
            {
                ExceptionHandlerBlock.CatchGetBlock(exp, ref mensagem);
            }

            return mensagem;
        }

        #endregion
    }
}
