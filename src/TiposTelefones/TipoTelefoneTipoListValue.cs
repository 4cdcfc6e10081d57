/*
 * Builds a read-only id/name list of phone types for one management group, for use as a selection
 * list. Both Get overloads send a FilterCriteria through DataPortal.Fetch to DataPortal_Fetch,
 * which runs Principal_TiposTelefone_GetList_Value and copies the rows into the list.
 */
using System;
using System.Text;
using System.Data;
using Otimiza;
using OtimizaCsla;
using Csla;
using Mensagens;
using Csla.Data;
using CoreLibrary;

namespace PrincipalLibrary.TiposTelefones
{
    [Serializable]
    public class TipoTelefoneTipoListValue : NameValueListBase<Guid, String>
    {
        #region Construtores

        private TipoTelefoneTipoListValue() { }

        #endregion

        #region Métodos estáticos

        public static TipoTelefoneTipoListValue Get(Guid gruposGerenciaisId)
        {
            // These one-argument criteria leave ValorAtual at Guid.Empty and add no placeholder
            // entry.
            return DataPortal.Fetch<TipoTelefoneTipoListValue>(new FilterCriteria(gruposGerenciaisId));
        }

        public static TipoTelefoneTipoListValue Get(string initialValue, Guid valorAtual, Guid gruposGerenciaisId)
        {
            return DataPortal.Fetch<TipoTelefoneTipoListValue>(new FilterCriteria(initialValue, valorAtual, gruposGerenciaisId));
        }

        #endregion

        #region DataAccess (Client)

        [Serializable]
        private class FilterCriteria
        {
            /// <summary>
            /// Text of an optional first entry keyed by Guid.Empty; it is used only when
            /// InitialValueEnabled is true, and only the three-argument constructor sets that flag.
            /// </summary>
            public string InitialValue = string.Empty;
            public bool InitialValueEnabled;
            public Guid GruposGerenciaisId;
            /// <summary>
            /// Id of the currently chosen type, which is listed even when it is inactive.
            /// </summary>
            public Guid ValorAtual = Guid.Empty;

            public FilterCriteria(string initialValue, Guid valorAtual, Guid gruposGerenciaisId)
            {
                InitialValue = initialValue;
                InitialValueEnabled = true;
                GruposGerenciaisId = gruposGerenciaisId;
                ValorAtual = valorAtual;
            }

            public FilterCriteria(Guid gruposGerenciaisId)
            {
                GruposGerenciaisId = gruposGerenciaisId;
            }
        }

        #endregion

        #region DataAccess (Server)

        private void DataPortal_Fetch(FilterCriteria criteria)
        {
            // List events are off, and the list is made writable only while rows are added; both
            // are restored afterwards.
            this.RaiseListChangedEvents = false;

            using (CytatorSqlConnection cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
            {
                using (CytatorSqlCommand cm = cn.CreateCommand())
                {
                    cn.Open();

                    cm.CommandType = CommandType.StoredProcedure;
                    cm.CommandText = "Principal_TiposTelefone_GetList_Value";
                    cm.Parameters.AddWithValue("@Principal_GruposGerenciaisId", criteria.GruposGerenciaisId);

                    using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                    {
                        this.IsReadOnly = false;
                        if (criteria.InitialValueEnabled)
                        {
                            // The optional placeholder is added first, so it appears at the top,
                            // with Guid.Empty as its key.
                            this.Add(new NameValuePair(Guid.Empty, criteria.InitialValue));
                        }

                        while (dr.Read())
                        {
                            // A row is kept when it is the current value or is active: an inactive
                            // type is kept only when its Id equals ValorAtual, and active ones are
                            // always kept.
                            if (dr.GetGuid("Id") == criteria.ValorAtual)
                            {
                                this.Add(new NameValuePair(dr.GetGuid("Id"), dr.GetString("Nome")));
                            }
                            else if (dr.GetBoolean("Ativo"))
                            {
                                this.Add(new NameValuePair(dr.GetGuid("Id"), dr.GetString("Nome")));
                            }
                        }
                        this.IsReadOnly = true;
                    }
                }
            }

            this.RaiseListChangedEvents = true;
        }

        #endregion
    }
}
