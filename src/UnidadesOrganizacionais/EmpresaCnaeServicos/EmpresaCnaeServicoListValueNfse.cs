/*
 * Builds a read-only list of service-code name/value pairs for combo boxes and list filtering. The
 * key is the service code and the text is its description, code and rate. DataPortal.Fetch routes
 * each Get call to DataPortal_Fetch, passing a FilterCriteria. That method reads every row
 * returned by the Financeiro_EmpresaCnaeServicos_GetListValue stored procedure and filters the
 * rows in memory against the criteria. The criteria decide the CNAE to match, whether a leading
 * placeholder entry is added, and which code must appear even when inactive. The TryGet overloads
 * wrap each Get so that failures come back as an OtimizaCoreSF.Mensagem instead of an exception.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Csla;
using Csla.Data;
using CoreLibrary;
using System.Data.SqlClient;

namespace PrincipalLibrary.UnidadesOrganizacionais.EmpresaCnaeServicos
{
    /// <summary>
    /// Class to retrieve list of Empresa Cnae Serviço. To be used in Combobox and List Filtering.
    /// </summary>
    [Serializable()]
    public class EmpresaCnaeServicoListValueNfse : NameValueListBase<string, string>
    {
        #region Constructors


        /// <summary>
        /// Private, so callers must use Get or TryGet and every instance passes through
        /// DataPortal_Fetch.
        /// </summary>
        private EmpresaCnaeServicoListValueNfse() { /* Require use of factory methods */ }


        #endregion


        #region Factory Methods


        public static EmpresaCnaeServicoListValueNfse Get()
        {
            EmpresaCnaeServicoListValueNfse.FilterCriteria criteria = new EmpresaCnaeServicoListValueNfse.FilterCriteria();

            return DataPortal.Fetch<EmpresaCnaeServicoListValueNfse>(criteria);
        }

        /// <summary>
        /// The criteria constructor runs here, in the caller's process, and resolves codigoCnae to
        /// a CnaeId through EmpresaCnae. A failed lookup therefore throws before the data portal is
        /// reached.
        /// </summary>
        public static EmpresaCnaeServicoListValueNfse Get(string initialValue, Guid unidadeOrganizacionalId, int codigoCnae, string cnaeServico, string cnaeServicoDescricao, decimal aliquota)
        {
            EmpresaCnaeServicoListValueNfse.FilterCriteria criteria = new EmpresaCnaeServicoListValueNfse.FilterCriteria(initialValue, unidadeOrganizacionalId, codigoCnae, cnaeServico, cnaeServicoDescricao, aliquota);
            return DataPortal.Fetch<EmpresaCnaeServicoListValueNfse>(criteria);
        }

        #endregion


        #region Data Access

        

        /// <summary>
        /// Load values from database.
        /// </summary>
        private void DataPortal_Fetch(FilterCriteria criteria)
        {
            // List-changed events stay off while the list is rebuilt, so bound controls are not
            // refreshed once per added item.
            this.RaiseListChangedEvents = false;
            using (CytatorSqlConnection cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
            {
                using (CytatorSqlCommand cm = cn.CreateCommand())
                {
                    // Wraps any open failure in DatabaseConnectionException, which carries the
                    // underlying SqlConnection.
                    try { cn.Open(); }
                    catch (Exception ex) { throw new DatabaseConnectionException(cn.SqlConnection, ex); }

                    cm.CommandType = CommandType.StoredProcedure;
                    // No parameters are sent to the procedure, so all of its rows come back and
                    // the filtering below happens in memory.
                    cm.CommandText = "Financeiro_EmpresaCnaeServicos_GetListValue";

                    using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                    {
                        #region Populate BusinessListBase

                        IsReadOnly = false; // set editable
                        // Only the parameterised Get enables this. The entry has an empty key and
                        // criteria.InitialValue as its display text.
                        if (criteria.InitialValueEnabled)
                            Add(new NameValuePair(String.Empty, criteria.InitialValue)); // Add initial blank value (opcional)
                       
                        while (dr.Read())
                        {
                            if (criteria.TodosOsCnaes || dr.GetGuid("CnaeId") == criteria.CnaeId)
                            {
                                // Inactive rows are skipped unless their code equals the currently
                                // selected CnaeServico, so an existing selection stays visible.
                                // The rate from the database is shown unscaled.
                                if (dr.GetBoolean("Ativo") || dr.GetString("Codigo").Equals(criteria.CnaeServico))
                                    Add(new NameValuePair(dr.GetString("Codigo"), String.Format("{0} ({1}) ({2}%)", dr.GetString("Descricao"), dr.GetString("Codigo"), dr.GetDecimal("Aliquota").ToString())));
                            }
                        }

                        // If the selected code was not among the matching rows, an entry is built
                        // from the caller's values so the selection can still be displayed. An
                        // empty CnaeServico adds nothing.
                        if ((!this.ContainsKey(criteria.CnaeServico)) && criteria.CnaeServico != string.Empty)
                        {
                            // Here the rate is multiplied by 100 and formatted with two decimals
                            // in the current culture. For example, 0.05 becomes 5.00, displayed as
                            // "Desc (X) (5.00%)".
                            Add(new NameValuePair(criteria.CnaeServico, String.Format("{0} ({1}) ({2}%)", criteria.CnaeServicoDescricao, criteria.CnaeServico, String.Format("{0:0.00}", criteria.Aliquota * 100))));
                        }

                        IsReadOnly = true; // set readonly

                        #endregion
                    }
                }
            }

            // Events are turned back on only after a successful load. An exception thrown above
            // leaves them disabled on the discarded instance.
            this.RaiseListChangedEvents = true;
        }        

        #endregion

        #region Common DataPortal Criteria

        /// <summary>
        /// Serializable so it can cross the data portal. Its fields are read only by
        /// DataPortal_Fetch.
        /// </summary>
        [Serializable()]
        private class FilterCriteria
        {
            public string InitialValue = string.Empty;
            public bool InitialValueEnabled = false;
            public Guid CnaeId = Guid.Empty;
            public int CodigoCnae = 0;
            public string CnaeServico = string.Empty;
            public string CnaeServicoDescricao = string.Empty;
            public decimal Aliquota = 0;
            /// <summary>
            /// True only when the parameterless constructor is used. The other constructor leaves
            /// it false, which makes the CnaeId comparison apply.
            /// </summary>
            public bool TodosOsCnaes;

            /// <summary>
            /// unidadeOrganizacionalId is used only for the EmpresaCnae lookup and is not stored.
            /// The initial entry is always enabled by this constructor.
            /// </summary>
            public FilterCriteria(string initialValue, Guid unidadeOrganizacionalId, int codCnae, string cnaeServico, string cnaeServicoDescricao, decimal aliquota)
            {
                InitialValue = initialValue;
                InitialValueEnabled = true;
                CodigoCnae = codCnae;
                CnaeServico = cnaeServico;
                CnaeServicoDescricao = cnaeServicoDescricao;
                Aliquota = aliquota;

                // A code of 0 skips the lookup entirely and leaves CnaeId empty.
                if (codCnae == 0)
                {
                    CnaeId = Guid.Empty;
                    return;
                }

                PrincipalLibrary.UnidadesOrganizacionais.EmpresaCnae.EmpresaCnae empresaCnae;
                OtimizaCoreSF.Mensagem mensagem = PrincipalLibrary.UnidadesOrganizacionais.EmpresaCnae.EmpresaCnae.TryGetByCodigoEUnidadeOrganizacional(unidadeOrganizacionalId, codCnae, out empresaCnae);
                // Rethrows the exception carried in the lookup's message, so it surfaces from Get
                // or is caught by TryGet.
                if (!mensagem.Sucesso)
                    throw mensagem.Exception;
                // A successful lookup that finds nothing leaves CnaeId as Guid.Empty rather than
                // throwing.
                if (empresaCnae != null)
                {
                    CnaeId = empresaCnae.Id;
                }
            }

            public FilterCriteria()
            { TodosOsCnaes = true; }
        }

        #endregion

        #region Exception Handler Methods

        /// <summary>
        /// Tenta retornar uma instancia da classe solicitada e, caso não tenha sucesso, retorna uma mensagem descritiva do erro ocorrido.
        /// </summary>
        /// <param name="businessObject">Instancia da classe solicitada.</param>
        /// <returns>Mensagem descritiva do erro ocorrido.</returns>
        public static OtimizaCoreSF.Mensagem TryGet(out EmpresaCnaeServicoListValueNfse businessObject)
        {
            OtimizaCoreSF.Mensagem message = new OtimizaCoreSF.Mensagem();
            // businessObject is null whenever the message reports a failure. Callers should check
            // the message before using it.
            businessObject = null;

            try
            {
                businessObject = Get();
            }
            catch (Exception ex)
            {
                // CatchGetBlock fills the message from the exception instead of letting it
                // propagate.
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref message);
            }

            return message;
        }

        /// <summary>
        /// Tenta retornar uma instancia da classe solicitada e, caso não tenha sucesso, retorna uma mensagem descritiva do erro ocorrido.
        /// </summary>
        /// <param name="businessObject">Instancia da classe solicitada.</param>
        /// <returns>Mensagem descritiva do erro ocorrido.</returns>
        public static OtimizaCoreSF.Mensagem TryGet(string initialValue, Guid unidadeOrganizacionalId, int codigoCnae, string cnaeServico, string cnaeServicoDescricao, decimal aliquota, out EmpresaCnaeServicoListValueNfse businessObject)
        {
            OtimizaCoreSF.Mensagem message = new OtimizaCoreSF.Mensagem();
            businessObject = null;

            try
            {
                // Exceptions from the EmpresaCnae lookup inside FilterCriteria are also captured
                // here, because Get constructs the criteria.
                businessObject = Get(initialValue, unidadeOrganizacionalId, codigoCnae, cnaeServico, cnaeServicoDescricao, aliquota);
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
