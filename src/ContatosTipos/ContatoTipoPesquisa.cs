/*
 * A search object holding the Codigo, Descricao and GenericFilter criteria. GetFilter combines
 * them into a WHERE-clause fragment of LIKE conditions, passing each value through
 * FilterParser.Parse. The result is stored in Filter and also returned. Filter stays empty until
 * GetFilter is called, and setting a property does not rebuild it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Csla;
using Csla.Data;
using System.Data.SqlClient;
using CoreLibrary;
using CoreLibrary.Core.Helpers;
using OtimizaCsla;

namespace PrincipalLibrary.ContatosTipos
{
    #region Search Object - ContatosTipoPesquisa

    [Serializable]
    public class ContatoTipoPesquisa : Csla.Core.BusinessBase, ISearchBase
    {
        #region Variables
        private string _filter = string.Empty;
        private string _codigo = string.Empty;
        private String _descricao = string.Empty;
        private String _genericFilter = string.Empty;
        #endregion

        #region Properties
        public string Filter
        {
            // Reflects only the last GetFilter call.
            get { return _filter; }
        }

        [System.ComponentModel.DataObjectField(true, false)]
        public String Codigo
        {
            get { return _codigo; }
            set
            {
                // Null becomes empty, but unlike ContatoTipo the value is not trimmed, so spaces
                // become part of the LIKE pattern.
                if (value == null)
                    value = string.Empty;
                if (!_codigo.Equals(value))
                {
                    _codigo = value;
                    PropertyHasChanged("Codigo");
                }
            }
        }
        
        public String Descricao
        {
            get { return _descricao; }
            set
            {
                if (value == null)
                    value = string.Empty;
                if (!_descricao.Equals(value))
                {
                    _descricao = value;
                    PropertyHasChanged("Descricao");
                }
            }
        }

        public String GenericFilter
        {
            get { return _genericFilter; }
            set
            {
                if (value == null)
                    value = string.Empty;
                if (!_genericFilter.Equals(value))
                {
                    _genericFilter = value;
                    PropertyHasChanged("GenericFilter");
                }
            }
        }
        #endregion
        
        #region Construtor

        private ContatoTipoPesquisa()
        {
        } 
        #endregion

        
        public static ContatoTipoPesquisa New()
        {
            return new ContatoTipoPesquisa();
        }



        #region Data Access
        public string GetFilter()
        {
            StringBuilder clausulaWhere = new StringBuilder();
            // Each set field adds a condition ending in " AND ". With Codigo "c" and Descricao
            // "d", and Parse leaving them unchanged, this gives "Codigo LIKE '%c%' AND Descricao
            // LIKE '%d%' AND ".
            if (!string.IsNullOrEmpty(_codigo))
                clausulaWhere.Append(string.Format("Codigo LIKE '%{0}%' AND ", FilterParser.Parse(_codigo)));
            if (!string.IsNullOrEmpty(_descricao))
                clausulaWhere.Append(string.Format("Descricao LIKE '%{0}%' AND ", FilterParser.Parse(_descricao)));
            // The setter never stores null, so comparing with string.Empty is enough here. The
            // group is always written as "(Descricao LIKE '%g%' OR )".
            if (_genericFilter != string.Empty)
            {
                string genericFilter = FilterParser.Parse(_genericFilter);
                clausulaWhere.Append("(");
                clausulaWhere.Append(string.Format("Descricao LIKE '%{0}%' OR ", genericFilter));
                clausulaWhere.Append(")");
            }


            string result = clausulaWhere.ToString();
            if (result != string.Empty)
                if (result.Substring(result.Length - 5, 5) == " AND ")
                    result = result.Remove(result.Length - 5, 5);

            if (result != string.Empty)
                if (result.Substring(result.Length - 5, 5) == " OR )")
                    result = result.Remove(result.Length - 5, 4);


            _filter = result;

            return _filter;

        }

        
        #endregion
    }

    #endregion

}
