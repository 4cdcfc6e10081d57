/*
 * Builds a read-only list of Id-to-text pairs of service rows for selection controls, each text
 * showing description, code and rate. Each Get overload chooses a FilterCriteria, and DataPortal
 * passes it to DataPortal_Fetch, which runs a procedure without parameters and applies the filter
 * to the rows it reads. The TryGet overloads wrap the Gets and report failures in a Mensagem
 * instead of throwing.
 */
namespace PrincipalLibrary.UnidadesOrganizacionais.EmpresaCnaeServicos
{
    #region Using Directives

    using System;
    using Csla;
    using Csla.Data;
    using CoreLibrary;
    using OtimizaCoreSF;

    #endregion

    [Serializable]
    public class EmpresaCnaeServicoListValue : NameValueListBase<Guid, string>
    {
        [Serializable]
        class FilterCriteria
        {
            public bool InitialValueEnabled = false;
            public string InitialValue = string.Empty;

            public Guid cnaeId = Guid.Empty;
            public Guid CnaeServicoId = Guid.Empty;
            public bool TodosOsCnaes;

            /// <summary>
            /// The parameterless form keeps rows of every CnaeId and adds no leading entry.
            /// </summary>
            public FilterCriteria()
            { 
                TodosOsCnaes = true;
            }

            public FilterCriteria(string initialValue, Guid cnaeId)
            {
                InitialValue = initialValue;
                InitialValueEnabled = true;
                this.cnaeId = cnaeId;
            }

            /// <summary>
            /// cnaeServicoId lets that one row be listed even when its Ativo flag is false.
            /// </summary>
            public FilterCriteria(string initialValue, Guid cnaeId, Guid cnaeServicoId)
            {
                InitialValue = initialValue;
                InitialValueEnabled = true;
                this.cnaeId = cnaeId;
                CnaeServicoId = cnaeServicoId;
            }
        }

        private EmpresaCnaeServicoListValue() 
        { 
  
        }

        public static EmpresaCnaeServicoListValue Get()
        {
            return DataPortal.Fetch<EmpresaCnaeServicoListValue>(new FilterCriteria());
        }

        public static EmpresaCnaeServicoListValue Get(string initialValue, Guid cnaeId)
        {
            return DataPortal.Fetch<EmpresaCnaeServicoListValue>(new FilterCriteria(initialValue, cnaeId));
        }

        public static EmpresaCnaeServicoListValue Get(string initialValue, Guid cnaeId, Guid cnaeServicoId)
        {
            return DataPortal.Fetch<EmpresaCnaeServicoListValue>(new FilterCriteria(initialValue, cnaeId, cnaeServicoId));
        }

        private void DataPortal_Fetch(FilterCriteria criteria)
        {
            // List-changed events are off while rows are added, so bound controls are not notified
            // once per row.
            this.RaiseListChangedEvents = false;
            using (CytatorSqlConnection cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
            {
                using (CytatorSqlCommand cm = cn.CreateCommand())
                {
                    try
                    {
                        cn.Open();
                    }
                    catch (Exception Ex)
                    {
                        throw new DatabaseConnectionException(cn.SqlConnection, Ex);
                    }

                    cm.CommandType = System.Data.CommandType.StoredProcedure;
                    cm.CommandText = "Financeiro_EmpresaCnaeServicos_GetListValue";

                    using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                    {

                        // The list is opened for Add only during loading and made read-only again
                        // at the end.
                        IsReadOnly = false;

                        if (criteria.InitialValueEnabled)
                            Add(new NameValuePair(Guid.Empty, criteria.InitialValue));

                        while (dr.Read())
                        {
                            // The procedure takes no parameters, so filtering by CnaeId happens
                            // here over every row returned. The parameterless Get keeps the rows
                            // of every CnaeId.
                            if (criteria.TodosOsCnaes || dr.GetGuid("CnaeId") == criteria.cnaeId )
                            {
                                // Inactive rows are skipped unless their Id equals CnaeServicoId.
                                // A row with Descricao "Consultoria", Codigo "0101" and Aliquota 5
                                // shows as "Consultoria (0101) (5%)", with the number formatted by
                                // the current culture.
                                if (dr.GetBoolean("Ativo") || dr.GetGuid("Id") == criteria.CnaeServicoId)
                                    Add(new NameValuePair(dr.GetGuid("Id"), String.Format("{0} ({1}) ({2}%)", dr.GetString("Descricao"), dr.GetString("Codigo"), dr.GetDecimal("Aliquota").ToString())));
                            }

                        }

                        IsReadOnly = true;
                    }
                }
            }

            this.RaiseListChangedEvents = true;
        }

        public static Mensagem TryGet(out EmpresaCnaeServicoListValue businessObject)
        {
            Mensagem returnValue = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = Get();
            }
            catch (Exception error)
            {
                // Any fetch failure is recorded in the Mensagem by CatchGetBlock, and
                // businessObject stays null.
                ExceptionHandlerBlock.CatchGetBlock(error, ref returnValue);
            }
            return returnValue;
        }

        public static Mensagem TryGet(string initialValue, Guid cnaeId, out EmpresaCnaeServicoListValue businessObject)
        {
            Mensagem returnValue = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = Get(initialValue, cnaeId);
            }
            catch (Exception error)
            {
                // This is the same wrapping for the filtered list with its leading entry.
                ExceptionHandlerBlock.CatchGetBlock(error, ref returnValue);
            }
            return returnValue;
        }

        public static Mensagem TryGet(string initialValue, Guid cnaeId, Guid cnaeServicoId, out EmpresaCnaeServicoListValue businessObject)
        {
            Mensagem returnValue = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = Get(initialValue, cnaeId, cnaeServicoId);
            }
            catch (Exception error)
            {
                // This is the same wrapping for the overload that also keeps the row with
                // cnaeServicoId when it is inactive.
                ExceptionHandlerBlock.CatchGetBlock(error, ref returnValue);
            }
            return returnValue;
        }

    }
}
