/*
 * Holds search criteria for phone types and turns them into a SQL filter fragment. Callers create
 * it with New, which fixes the management group id, then set any of Id, Nome,
 * Principal_GruposGerencialNome, Ativo and GenericFilter. Each setter turns null into an empty
 * string and calls PropertyHasChanged only when the value really changes. GetFilter joins the
 * non-empty criteria with AND, without the WHERE keyword, stores the text in Filter and returns
 * it; TipoTelefoneViewListInfo.Get calls it through ISearchBase and appends the result after
 * WHERE.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Globalization;
using Otimiza;
using OtimizaCsla;
using Csla;
using Mensagens;
using Csla.Data;
using Csla.Security;
using CoreLibrary;

namespace PrincipalLibrary.TiposTelefones
{
    [Serializable]
    public class TipoTelefonePesquisa : Csla.Core.BusinessBase, OtimizaCsla.ISearchBase
    {
        #region Campos

        /// <summary>
        /// Last text built by GetFilter; it is empty until GetFilter runs and is not refreshed when
        /// criteria change afterwards.
        /// </summary>
        private string _filter = string.Empty;

        private Guid _id = Guid.Empty;
        private Guid _principal_GruposGerenciaisId = Guid.Empty;
        private string _nome = string.Empty;
        private string _ativo = string.Empty;
        private string _principal_GruposGerencialNome = string.Empty;
        private string _genericFilter = string.Empty;

        #endregion

        #region Propriedades

        public String Filter
        {
            get { return _filter; }
        }

        [DataObjectField(true, false)]
        public Guid Id
        {
            get
            {
                return _id;
            }
            set
            {
                // Assigning the same Guid again does nothing, so no change notification is raised.
                if (!_id.Equals(value))
                {
                    _id = value;
                    PropertyHasChanged("Id");
                }
            }
        }

        public Guid Principal_GruposGerenciaisId
        {
            get
            {
                return _principal_GruposGerenciaisId;
            }
            set
            {
                if (!_principal_GruposGerenciaisId.Equals(value))
                {
                    _principal_GruposGerenciaisId = value;
                    PropertyHasChanged("Principal_GruposGerenciaisId");
                }
            }
        }

        public String Nome
        {
            get
            {
                return _nome;
            }
            set
            {
                // Null is stored as an empty string, so GetFilter's IsNullOrEmpty checks and the
                // Equals call on the field never see null.
                if (value == null)
                {
                    value = string.Empty;
                }

                if (!_nome.Equals(value))
                {
                    _nome = value;
                    PropertyHasChanged("Nome");
                }
            }
        }

        public String Principal_GruposGerencialNome
        {
            get
            {
                return _principal_GruposGerencialNome;
            }
            set
            {
                if (value == null)
                {
                    value = string.Empty;
                }

                if (!_principal_GruposGerencialNome.Equals(value))
                {
                    _principal_GruposGerencialNome = value;
                    PropertyHasChanged("Principal_GruposGerencialNome");
                }
            }
        }

        /// <summary>
        /// Kept as text. GetFilter turns it into 1 or 0 with Convert.ToBoolean, so it must read
        /// "true" or "false" in any case, or GetFilter will throw.
        /// </summary>
        public String Ativo
        {
            get
            {
                return _ativo;
            }
            set
            {
                if (value == null)
                {
                    value = string.Empty;
                }

                if (!_ativo.Equals(value))
                {
                    _ativo = value;
                    PropertyHasChanged("Ativo");
                }
            }
        }

        public String GenericFilter
        {
            get
            {
                return _genericFilter;
            }
            set
            {
                if (value == null)
                {
                    value = string.Empty;
                }

                if (!_genericFilter.Equals(value))
                {
                    _genericFilter = value;
                    PropertyHasChanged("GenericFilter");
                }
            }
        }

        #endregion

        #region Construtores

        /// <summary>
        /// The group id is set on the field directly, so creating the object raises no
        /// PropertyHasChanged.
        /// </summary>
        private TipoTelefonePesquisa(Guid principal_GruposGerenciaisId)
        {
            _principal_GruposGerenciaisId = principal_GruposGerenciaisId;
        }

        #endregion

        #region Construtores estático

        public static TipoTelefonePesquisa New(Guid principal_GruposGerenciaisId)
        {
            return new TipoTelefonePesquisa(principal_GruposGerenciaisId);
        }

        #endregion

        #region Métodos

        public String GetFilter()
        {
            StringBuilder stbFilter = new StringBuilder();

            // Each criterion that is set adds a clause followed by " AND "; with Id g and group h
            // the builder holds "Id = 'g' AND Principal_GruposGerenciaisId = 'h' AND ".
            if (_id != Guid.Empty)
            {
                stbFilter.Append(string.Format("Id = '{0}' AND ", _id));
            }
            if (_principal_GruposGerenciaisId != Guid.Empty)
            {
                stbFilter.Append(string.Format("Principal_GruposGerenciaisId = '{0}' AND ", _principal_GruposGerenciaisId));
            }
            if (!string.IsNullOrEmpty(_nome))
            {
                stbFilter.Append(string.Format("Nome LIKE '%{0}%' AND ", FilterParser.Parse(_nome)));
            }
            if (!string.IsNullOrEmpty(_principal_GruposGerencialNome))
            {
                stbFilter.Append(string.Format("Principal_GruposGerencialNome LIKE '%{0}%' AND ", FilterParser.Parse(_principal_GruposGerencialNome)));
            }
            if (!string.IsNullOrEmpty(_ativo))
            {
                // For example, Ativo "True" gives "Ativo LIKE '1' AND ".
                stbFilter.Append(string.Format("Ativo LIKE '{0}' AND ", Convert.ToBoolean(_ativo) ? 1 : 0));
            }

            // The free-text search adds "(Nome LIKE '%x%' OR )", with the OR left open for the
            // trimming below.
            if (_genericFilter != string.Empty)
            {
                string genericFilter = FilterParser.Parse(_genericFilter);
                stbFilter.Append("(");
                stbFilter.Append(string.Format("Nome LIKE '%{0}%' OR ", genericFilter));
                stbFilter.Append(")");
            }

            String str = stbFilter.ToString();

            // Removes the trailing " AND " left by the last criterion. When the generic filter was
            // added the text ends with ")" instead, so the AND before the parenthesis stays as the
            // connector.
            if ((str != string.Empty) &&
                (str.Substring(str.Length - 5, 5) == " AND "))
            {
                str = str.Remove(str.Length - 5, 5);
            }
            // Removing 4 of the last 5 characters drops " OR " but keeps ")": "Id = 'g' AND (Nome
            // LIKE '%x%' OR )" becomes "Id = 'g' AND (Nome LIKE '%x%')". If nothing was set the
            // result is an empty string.
            if ((str != string.Empty) &&
                (str.Substring(str.Length - 5, 5) == " OR )"))
            {
                str = str.Remove(str.Length - 5, 4);
            }

            _filter = str;
            return _filter;
        }

        #endregion
    }
}
