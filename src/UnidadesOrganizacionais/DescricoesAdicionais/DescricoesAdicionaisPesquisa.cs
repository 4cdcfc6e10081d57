/*
 * Holds optional search values for additional descriptions and turns them into a SQL WHERE-clause
 * string through GetFilter, which also stores the result in Filter. Each non-empty field adds one
 * condition joined by AND, and GenericFilter adds a parenthesised OR group that matches one text
 * across several columns. Text values pass through FilterParser.Parse before they are placed
 * inside quotes, while Guids are inserted as they are. No query runs here; the caller applies the
 * returned string.
 */
using System;
using System.Text;
using System.Globalization;
using System.ComponentModel;
using System.Data.SqlClient;
using Csla;
using Csla.Data;
using Csla.Security;
using OtimizaCoreSF;
using OtimizaCsla;

namespace PrincipalLibrary.UnidadesOrganizacionais.DescricoesAdicionais
{
    /// <summary>
    /// Instances come only from New(), which calls the private constructor directly without the
    /// DataPortal.
    /// </summary>
    [Serializable]
    public class DescricoesAdicionaisPesquisa : Csla.Core.BusinessBase, ISearchBase
    {
        #region atributos

        /// <summary>
        /// Last string produced by GetFilter; it stays empty until GetFilter is called and is not
        /// refreshed when other properties change.
        /// </summary>
        private string _filter = string.Empty;

        private Guid _iD = Guid.Empty;

        private string _condicao = string.Empty;

        private string _descricao = string.Empty;

        private Guid _financeiro_UnidadesOrganizacionaisId = Guid.Empty;

        /// <summary>
        /// Kept as text rather than bool, so an empty value means no condition on Ativo.
        /// </summary>
        private string _ativo = string.Empty;

        /// <summary>
        /// While empty, GetFilter adds no OR group.
        /// </summary>
        private string _genericFilter = string.Empty;

        #endregion

        #region propriedades comportamentais

        #region propriedade Filter

        public string Filter
        {
            get { return _filter; }
        }

        #endregion
		
		#region propriedade ID

        [DataObjectField(true, false)]
        public Guid ID
        {
            get { return _iD; }
            set
            {
                if (!_iD.Equals(value))
                {
                    _iD = value;
                    PropertyHasChanged("ID");
                }
            }
        }

		#endregion
	
		#region propriedade Condicao

        public string Condicao
        {
            get { return _condicao; }
            set
            {
                // Unlike the business object, search values are not trimmed, so spaces typed
                // around a term become part of the LIKE pattern.
                if (value == null) value = string.Empty;

                if (!_condicao.Equals(value))
                {
                    _condicao = value;
                    PropertyHasChanged("Condicao");
                }
            }
        }

		#endregion
	
		#region propriedade Descricao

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

		#endregion
	
		#region propriedade Financeiro_UnidadesOrganizacionaisId

        public Guid Financeiro_UnidadesOrganizacionaisId
        {
            get { return _financeiro_UnidadesOrganizacionaisId; }
            set
            {
                if (!_financeiro_UnidadesOrganizacionaisId.Equals(value))
                {
                    _financeiro_UnidadesOrganizacionaisId = value;
                    PropertyHasChanged("Financeiro_UnidadesOrganizacionaisId");
                }
            }
        }

		#endregion
	
		#region propriedade Ativo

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

		#endregion

        #region propriedade GenericFilter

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

        #endregion

        #endregion

        #region Padrão de objetos de negócios

        /// <summary>
        /// Construtor privado
        /// </summary>
        private DescricoesAdicionaisPesquisa() { }

        /// <summary>
        /// Criador do novo objeto
        /// </summary>
        /// <returns></returns>
        public static DescricoesAdicionaisPesquisa New()
        {
            return new DescricoesAdicionaisPesquisa();
        }

       

        #endregion
     
        #region método GetFilter

        /// <summary>
        /// For example, with Condicao "abc" and Ativo "1", and FilterParser.Parse leaving both
        /// unchanged, the result is "Condicao LIKE '%abc%' AND Ativo LIKE '1'".
        /// </summary>
        public string GetFilter()
        {
            StringBuilder whereClause = new StringBuilder();

            if(_iD != Guid.Empty)
                whereClause.Append(string.Format("ID = '{0}' AND ", _iD));
            if(!string.IsNullOrEmpty(_condicao))
                whereClause.Append(string.Format("Condicao LIKE '%{0}%' AND ", FilterParser.Parse(_condicao)));
            if(!string.IsNullOrEmpty(_descricao))
                whereClause.Append(string.Format("Descricao LIKE '%{0}%' AND ", FilterParser.Parse(_descricao)));
            if(_financeiro_UnidadesOrganizacionaisId != Guid.Empty)
                whereClause.Append(string.Format("Principal_UnidadesOrganizacionaisId = '{0}' AND ", _financeiro_UnidadesOrganizacionaisId));
            // Ativo is compared with LIKE but without wildcards, so it matches only the whole
            // stored text.
            if(!string.IsNullOrEmpty(_ativo))
                whereClause.Append(string.Format("Ativo LIKE '{0}' AND ", FilterParser.Parse(_ativo)));
            
            if (_genericFilter != string.Empty)
            {
                string parseFilter = FilterParser.Parse(_genericFilter);
                whereClause.Append("(");
                // ID is compared without wildcards, so the generic text matches an ID only as the
                // whole Guid text; Ordem and the unit Guid are not part of the generic search.
                whereClause.Append(string.Format("ID LIKE '{0}' OR ", parseFilter));
                whereClause.Append(string.Format("Condicao LIKE '%{0}%' OR ", parseFilter));
                whereClause.Append(string.Format("Descricao LIKE '%{0}%' OR ", parseFilter));
                whereClause.Append(string.Format("Ativo LIKE '%{0}%' OR ", parseFilter));
                whereClause.Append(")");
            }

            string where = whereClause.ToString();
            // Every field condition ends with " AND ", so the last one is trimmed here. When the
            // OR group follows, the AND before it stays as the joiner, as in "ID = '...' AND (ID
            // LIKE ... )".
            if (where != string.Empty&& where.Substring(where.Length - 5, 5) == " AND ")
                where = where.Remove(where.Length - 5, 5);

            // Removes only the four characters " OR " and keeps the closing parenthesis, so "...
            // OR )" becomes "...)".
            if (where != string.Empty && where.Substring(where.Length - 5, 5) == " OR )")
                where = where.Remove(where.Length - 5, 4);

            this._filter = where;
            return _filter;
        }

        #endregion
    }
}
