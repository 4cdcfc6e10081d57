/*
 * Read-only snapshot of one additional-description row, built by the internal Get from the current
 * row of a SafeDataReader that the caller owns and positions. The constructor runs Fetch, which
 * copies the same columns the editable DescricoesAdicionais reads, including
 * Principal_UnidadesOrganizacionaisId into the Financeiro_ property. Any read failure is wrapped
 * in DataReaderException, and no validation or database command happens here.
 */
using System;
using Csla;
using Csla.Data;
using OtimizaCoreSF;

namespace PrincipalLibrary.UnidadesOrganizacionais.DescricoesAdicionais
{
    /// <summary>
    /// Class ViewChildInfo
    /// </summary>
    [Serializable]
    public class DescricoesAdicionaisViewChildInfo : ReadOnlyBase<DescricoesAdicionaisViewChildInfo>
    {
        #region atributos

        /// <summary>
        /// Starts as Guid.Empty rather than a new Guid, because the only constructor fills it from
        /// a row.
        /// </summary>
        private Guid _id = Guid.Empty;
        private int _ordem;
        private string _condicao = string.Empty;
        private string _descricao = string.Empty;
        private Guid _financeiro_UnidadesOrganizacionaisId = Guid.Empty;
        private bool _ativo;

        #endregion

        #region propriedades comportamentais

        #region propriedade ID

        [System.ComponentModel.DataObjectField(true, false)]
        public Guid ID
        {
            get { return _id; }
        }

        #endregion

        #region propriedade ordem

        public int Ordem
        {
            get { return this._ordem; }
        }

        #endregion

        #region propriedade condicao

        public string Condicao
        {
            get { return this._condicao; }
        }

        #endregion

        #region propriedade descricao

        public string Descricao
        {
            get { return this._descricao; }
        }

        #endregion

        #region propriedade Financeiro_UnidadesOrganizacionaisId

        public Guid Financeiro_UnidadesOrganizacionaisId
        {
            get { return _financeiro_UnidadesOrganizacionaisId; }
        }

        #endregion

        #region propriedade Ativo

        public bool Ativo
        {
            get { return this._ativo; }
        }

        #endregion

        #endregion

        #region Padrão de objetos de negócios

        /// <summary>
        /// The row ID serves as the identity CSLA uses to compare these snapshots.
        /// </summary>
        protected override object GetIdValue()
        {
            return _id;
        }

        /// <summary>
        /// Does not advance the reader, so the caller must already have it positioned on the row to
        /// read.
        /// </summary>
        internal static DescricoesAdicionaisViewChildInfo Get(SafeDataReader dr)
        {
            return new DescricoesAdicionaisViewChildInfo(dr);
        }

        #endregion
        #region construtores

        private DescricoesAdicionaisViewChildInfo(SafeDataReader dr)
        {
            Fetch(dr);
        }

        private void Fetch(SafeDataReader dr)
        {
            FetchObject(dr);
            FetchChildren(dr);
        }



        /// <summary>
        /// A failing column stops construction with DataReaderException, so no partly filled
        /// snapshot reaches callers.
        /// </summary>
        private void FetchObject(SafeDataReader dr)
        {
            try
            {
                _id = dr.GetGuid("ID");
                _ordem = dr.GetInt32("Ordem");
                _condicao = dr.GetString("Condicao");
                _descricao = dr.GetString("Descricao");
                _financeiro_UnidadesOrganizacionaisId = dr.GetGuid("Principal_UnidadesOrganizacionaisId");
                _ativo = dr.GetBoolean("Ativo");
            }
            catch (Exception ex)
            {
                throw new DataReaderException(ex);
            }
        }
        /// <summary>
        /// Empty; no nested data is read from the row.
        /// </summary>
        private void FetchChildren(SafeDataReader dr)
        {
        }

        #endregion

    }
}
