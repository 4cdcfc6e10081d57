/*
 * Holds one read-only row of Financeiro_EmpresaCnaeServicos_View. It is built only through the
 * internal Get(dr), which EmpresaCnaeServicoViewListInfo calls once for each row it reads. The
 * constructor calls Fetch, which copies the reader's current row into the fields through
 * FetchObject and then calls FetchChildren, which is empty. The caller owns the reader and
 * advances it; this class only reads the current row. Fields have no setters, so values never
 * change after construction, and GetIdValue exposes Id as the object's identity.
 */
using System;
using System.ComponentModel;
using System.Text;
using Csla;
using Csla.Data;
using System.Data;
using CoreLibrary;
using System.Data.SqlClient;

namespace PrincipalLibrary.UnidadesOrganizacionais.EmpresaCnaeServicos
{
    /// <summary>
    /// Classe que representa os dados retornados pela view de EmpresaCnaeServicos.
    /// </summary>
    [Serializable()]
    public class EmpresaCnaeServicoViewChildInfo : ReadOnlyBase<EmpresaCnaeServicoViewChildInfo>
    {
        #region Business Properties and Methods

        private Guid _id = Guid.Empty;
        /// <summary>
        /// Marks Id as the primary key for data-bound controls.
        /// </summary>
        [System.ComponentModel.DataObjectField(true, false)]
        public Guid Id
        {
            get { return _id; }
        }

        private Guid _cnaeId = Guid.Empty;
        
        public Guid CnaeId
        {
            get { return _cnaeId; }
        }

        private string _codigo = string.Empty;
        
        public string Codigo
        {
            get { return _codigo; }
        }

        private string _codigoCnaeDescricao = string.Empty;
        
        public string CodigoCnaeDescricao
        {
            get { return _codigoCnaeDescricao; }
        }

        private string _descricao = string.Empty;
        
        public string Descricao
        {
            get { return _descricao; }
        }

        private string _itemListaServico = string.Empty;
        
        public string ItemListaServico
        {
            get { return _itemListaServico; }
        }

        private string _descricaoSubItem = string.Empty;
        
        public string DescricaoSubItem
        {
            get { return _descricaoSubItem; }
        }

        /// <summary>
        /// The database value is held unscaled. EmpresaCnaeServicoListValueNfse displays a rate
        /// from this view without multiplying it.
        /// </summary>
        private decimal _aliquota = 0;
        
        public decimal Aliquota
        {
            get { return _aliquota; }
        }

        private bool _ativo = false;
        
        public bool Ativo
        {
            get { return _ativo; }
        }

        private bool _retemPCC = false;
        
        public bool RetemPCC
        {
            get { return _retemPCC; }
        }

        private bool _retemIR = false;
        
        public bool RetemIR
        {
            get { return _retemIR; }
        }


        /// <summary>
        /// Sobrescreve o metodo GetIdValue, retornando o Id do objeto.
        /// </summary>
        protected override object GetIdValue()
        {
            // Csla uses this value for equality, so two instances with the same Id count as the
            // same object.
            return _id;
        }

        #endregion

        #region Data Access

        /// <summary>
        /// Internal, so only code in this assembly can create instances, and only from an open
        /// reader positioned on a row.
        /// </summary>
        internal static EmpresaCnaeServicoViewChildInfo Get(SafeDataReader dr)
        {
            return new EmpresaCnaeServicoViewChildInfo(dr);
        }

        private EmpresaCnaeServicoViewChildInfo(SafeDataReader dr)
        {
            Fetch(dr);
        }

        #region Data Access - Fetch

        private void Fetch(SafeDataReader dr)
        {
            // Carrega os dados do objeto.
            FetchObject(dr);
            // Runs after FetchObject, so any extra data it might load can rely on the fields
            // already being filled.
            FetchChildren(dr);
        }

        private void FetchObject(SafeDataReader dr)
        {
            try
            {
                // The column names must exist in the reader's result set. A missing column makes
                // the read fail.
                _id = dr.GetGuid("Id");
                _cnaeId = dr.GetGuid("CnaeId");
                _codigo = dr.GetString("Codigo");
                _codigoCnaeDescricao = dr.GetString("CodigoCnaeDescricao");
                _descricao = dr.GetString("Descricao");
                _itemListaServico = dr.GetString("ItemListaServico");
                _descricaoSubItem = dr.GetString("DescricaoSubItem");
                _aliquota = dr.GetDecimal("Aliquota");
                _ativo = dr.GetBoolean("Ativo");
                _retemPCC = dr.GetBoolean("RetemPCC");
                _retemIR = dr.GetBoolean("RetemIR");
            }
            catch (Exception e)
            {
                // Any read failure, such as a missing column or a type mismatch, is rethrown as a
                // DataReaderException wrapping the original, and no partly built object is
                // returned.
                throw new DataReaderException(e);
            }
        }

        /// <summary>
        /// Completa os dados obtidos da tabela, com dados de outras tabelas.
        /// </summary>
        private void FetchChildren(SafeDataReader dr)
        {
        }

        #endregion
        #endregion
    }
}
