/*
 * Holds the search fields of a GUI lookup and turns them into a filter string of column
 * conditions. Its column names are those of Financeiro_EmpresaCnaeServicos_View, which
 * EmpresaCnaeServicoViewListInfo appends after WHERE. Each setter turns null into an empty string
 * and calls PropertyHasChanged only when the value really changes. GetFilter combines every
 * non-empty field with AND, adds an OR group for the generic text, trims the trailing connector,
 * and caches the result in Filter.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Text;
using Csla;
using Csla.Serialization;
using Csla.Data;
using CoreLibrary;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Globalization;
using OtimizaCsla;

namespace PrincipalLibrary.UnidadesOrganizacionais.EmpresaCnaeServicos
{
    /// <summary>
    /// Classe utilizada em campos de pesquisa da camada de Gui.
    /// </summary>
    [Serializable()]
    public class EmpresaCnaeServicoPesquisa : Csla.Core.BusinessBase, ISearchBase
    {
		#region Constructors

        /// <summary>
        /// Private; instances come from New.
        /// </summary>
        private EmpresaCnaeServicoPesquisa()
        { /* Require use of Factory method */ }

		#endregion

        #region Business Properties and Methods

        #region Data Access

        /// <summary>
        /// Cria uma nova instancia da classe.
        /// </summary>
        public static EmpresaCnaeServicoPesquisa New()
        {
            return new EmpresaCnaeServicoPesquisa();
        }

        /// <summary>
        /// Cache of the last GetFilter result. It is not updated when properties change, so Filter
        /// is stale until GetFilter runs again.
        /// </summary>
        private string _filter = string.Empty;

        public string Filter
        {
            get { return _filter; }
        }

        private Guid _id = Guid.Empty;
        /// <summary>
        /// Marks Id as the primary key for data-bound controls.
        /// </summary>
        [System.ComponentModel.DataObjectField(true, false)]
        public Guid Id
        {
            get { return _id; }
            set
            {
                // Comparing first avoids raising a property-changed notification when the same
                // value is assigned again.
                if (!_id.Equals(value))
                {
                    _id = value;
                    PropertyHasChanged("Id");
                }
            }
        }

        private Guid _cnaeId = Guid.Empty;
        
        public Guid CnaeId
        {
            get { return _cnaeId; }
            set
            {
                if (!_cnaeId.Equals(value))
                {
                    _cnaeId = value;
                    PropertyHasChanged("CnaeId");
                }
            }
        }

        private string _codigo = string.Empty;
        
        public string Codigo
        {
            get { return _codigo; }
            set
            {
                // Normalising null to empty keeps the Equals call below from failing and lets
                // GetFilter rely on IsNullOrEmpty.
                if (value == null) value = string.Empty;
                if (!_codigo.Equals(value))
                {
                    _codigo = value;
                    PropertyHasChanged("Codigo");
                }
            }
        }

        private string _descricao = string.Empty;
        
        public string Descricao
        {
            get { return _descricao; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_descricao.Equals(value))
                {
                    _descricao = value;
                    PropertyHasChanged("Descricao");
                }
            }
        }

        private string _itemListaServico = string.Empty;
        
        public string ItemListaServico
        {
            get { return _itemListaServico; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_itemListaServico.Equals(value))
                {
                    _itemListaServico = value;
                    PropertyHasChanged("ItemListaServico");
                }
            }
        }

        /// <summary>
        /// Kept as a string so whatever the user typed can go into a LIKE condition, unlike the
        /// decimal in EmpresaCnaeServicoViewChildInfo.
        /// </summary>
        private string _aliquota = string.Empty;
        
        public string Aliquota
        {
            get { return _aliquota; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_aliquota.Equals(value))
                {
                    _aliquota = value;
                    PropertyHasChanged("Aliquota");
                }
            }
        }

        /// <summary>
        /// Also text. GetFilter compares it without wildcards, so it must match the stored value's
        /// text form.
        /// </summary>
        private string _ativo = string.Empty;
        
        public string Ativo
        {
            get { return _ativo; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_ativo.Equals(value))
                {
                    _ativo = value;
                    PropertyHasChanged("Ativo");
                }
            }
        }

        private string _retemPCC = string.Empty;
        
        public string RetemPCC
        {
            get { return _retemPCC; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_retemPCC.Equals(value))
                {
                    _retemPCC = value;
                    PropertyHasChanged("RetemPCC");
                }
            }
        }

        private string _retemIR = string.Empty;
        
        public string RetemIR
        {
            get { return _retemIR; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_retemIR.Equals(value))
                {
                    _retemIR = value;
                    PropertyHasChanged("RetemIR");
                }
            }
        }

        private string _descricaoSubItem = string.Empty;
        
        public string DescricaoSubItem
        {
            get { return _descricaoSubItem; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_descricaoSubItem.Equals(value))
                {
                    _descricaoSubItem = value;
                    PropertyHasChanged("DescricaoSubItem");
                }
            }
        }

        private string _codigoCnaeDescricao = string.Empty;
        
        public string CodigoCnaeDescricao
        {
            get { return _codigoCnaeDescricao; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_codigoCnaeDescricao.Equals(value))
                {
                    _codigoCnaeDescricao = value;
                    PropertyHasChanged("CodigoCnaeDescricao");
                }
            }
        }

        private Guid _unidadeOrganizacionalId = Guid.Empty;
        
        public Guid UnidadeOrganizacionalId
        {
            get { return _unidadeOrganizacionalId; }
            set
            {
                if (!_unidadeOrganizacionalId.Equals(value))
                {
                    _unidadeOrganizacionalId = value;
                    PropertyHasChanged("UnidadeOrganizacionalId");
                }
            }
        }

        /// <summary>
        /// Free text that is matched against several columns at once, with OR between them.
        /// </summary>
        private string _genericFilter = string.Empty;

        public string GenericFilter
        {
            get { return _genericFilter; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_genericFilter.Equals(value))
                {
                    _genericFilter = value;
                    PropertyHasChanged("GenericFilter");
                }
            }
        }


        /// <summary>
        /// Método que retorna o filtro a partir dos campos desta classe.
        /// </summary>
        /// <returns>Filtro gerado.</returns>
        public string GetFilter()
        {
            // Every clause is appended with a trailing " AND " or " OR ", and the one left
            // dangling at the end is trimmed after the builder is complete.
            StringBuilder sbFilter = new StringBuilder();

            // Guid fields use equality and are skipped when empty, so Guid.Empty can never be
            // searched for.
            if (_id != Guid.Empty)
                sbFilter.Append(string.Format(@"Id = '{0}' AND ", _id));

            if (_cnaeId != Guid.Empty)
                sbFilter.Append(string.Format(@"CnaeId = '{0}' AND ", _cnaeId));

            // Text fields are passed through FilterParser.Parse and wrapped in % on both sides,
            // giving a contains-match. For example, "01" yields "Codigo LIKE '%01%'".
            if (!String.IsNullOrEmpty(_codigo))            
                sbFilter.Append(string.Format(@"Codigo LIKE '%{0}%' AND ", FilterParser.Parse(_codigo)));

            if (!String.IsNullOrEmpty(_descricao))            
                sbFilter.Append(string.Format(@"Descricao LIKE '%{0}%' AND ", FilterParser.Parse(_descricao)));

            if (!String.IsNullOrEmpty(_itemListaServico))            
                sbFilter.Append(string.Format(@"ItemListaServico LIKE '%{0}%' AND ", FilterParser.Parse(_itemListaServico)));

            // No % is added here, so the LIKE matches the whole value unless the user's text
            // contains wildcards itself.
            if (!String.IsNullOrEmpty(_aliquota))            
                sbFilter.Append(string.Format(@"Aliquota LIKE '{0}' AND ", FilterParser.Parse(_aliquota)));

            if (!String.IsNullOrEmpty(_ativo))
                sbFilter.Append(string.Format(@"Ativo LIKE '{0}' AND ", FilterParser.Parse(_ativo)));

            if (!String.IsNullOrEmpty(_retemPCC))
                sbFilter.Append(string.Format(@"RetemPCC LIKE '{0}' AND ", FilterParser.Parse(_retemPCC)));

            if (!String.IsNullOrEmpty(_retemIR))
                sbFilter.Append(string.Format(@"RetemIR LIKE '{0}' AND ", FilterParser.Parse(_retemIR)));

            if (!String.IsNullOrEmpty(_descricaoSubItem))            
                sbFilter.Append(string.Format(@"DescricaoSubItem LIKE '%{0}%' AND ", FilterParser.Parse(_descricaoSubItem)));

            if (!String.IsNullOrEmpty(_codigoCnaeDescricao))            
                sbFilter.Append(string.Format(@"CodigoCnaeDescricao LIKE '%{0}%' AND ", FilterParser.Parse(_codigoCnaeDescricao)));

            if (_unidadeOrganizacionalId != Guid.Empty)
                sbFilter.Append(string.Format(@"UnidadeOrganizacionalId = '{0}' AND ", _unidadeOrganizacionalId));

            // The generic group omits RetemPCC, RetemIR and the Guid columns.
            if (_genericFilter != string.Empty)
            {
                // Parsed once and reused in all seven conditions.
                string filterAux = FilterParser.Parse(_genericFilter);

                // The parentheses keep the OR group as a single AND term after any field clauses,
                // for example "Id = '…' AND (Codigo LIKE … OR …)".
                sbFilter.Append(@"(");
                sbFilter.Append(string.Format(@"Codigo LIKE '%{0}%' OR ", filterAux));
                sbFilter.Append(string.Format(@"Descricao LIKE '%{0}%' OR ", filterAux));
                sbFilter.Append(string.Format(@"ItemListaServico LIKE '%{0}%' OR ", filterAux));
                sbFilter.Append(string.Format(@"Aliquota LIKE '{0}' OR ", filterAux));
                sbFilter.Append(string.Format(@"Ativo LIKE '{0}' OR ", filterAux));
                sbFilter.Append(string.Format(@"DescricaoSubItem LIKE '%{0}%' OR ", filterAux));
                sbFilter.Append(string.Format(@"CodigoCnaeDescricao LIKE '%{0}%' OR ", filterAux));
                sbFilter.Append(@")");
            }

            string strAux = sbFilter.ToString();
            // With only field clauses, the builder ends in " AND ", and these five characters are
            // removed.
            if (strAux != string.Empty && strAux.Substring(strAux.Length - 5, 5) == " AND ")
                strAux = strAux.Remove(strAux.Length - 5, 5);
            // Removes four characters starting five from the end, which cuts " OR " but keeps the
            // ")". For example, "… '%x%' OR )" becomes "… '%x%')".
            if (strAux != string.Empty && strAux.Substring(strAux.Length - 5, 5) == " OR )")
                strAux = strAux.Remove(strAux.Length - 5, 4);            
            // An empty result means no field was set. The caller then receives an empty filter.
            _filter = strAux;

            return _filter;
        }

        #endregion

        #endregion
    }
}
