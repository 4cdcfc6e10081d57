/*
 * Holds one read-only row of Principal_TiposTelefone_View: a phone type's id, name, group id,
 * group name and active flag. The list class creates each item through Get while iterating its
 * reader. The private constructor copies the current row's columns at once, so the reader must
 * already be positioned on a row.
 */
using System;
using System.Text;
using System.Data;
using System.ComponentModel;
using Csla;
using Csla.Data;

namespace PrincipalLibrary.TiposTelefones
{
    [Serializable]
    public class TipoTelefoneViewChildInfo : ReadOnlyBase<TipoTelefoneViewChildInfo>
    {
        #region Campos

        private Guid _id = Guid.Empty;
        private Guid _principal_GruposGerenciaisId = Guid.Empty;
        private string _nome = string.Empty;
        private string _principal_GruposGerencialNome = string.Empty;
        private bool _ativo;

        #endregion

        #region Propriedades

        [DataObjectField(true, false)]
        public Guid Id
        {
            get
            {
                return _id;
            }
        }

        public Guid Principal_GruposGerenciaisId
        {
            get
            {
                return _principal_GruposGerenciaisId;
            }
        }

        public String Nome
        {
            get
            {
                return _nome;
            }
        }

        public String Principal_GruposGerencialNome
        {
            get
            {
                return _principal_GruposGerencialNome;
            }
        }

        public bool Ativo
        {
            get
            {
                return _ativo;
            }
        }

        /// <summary>
        /// The row Id is what identifies the item to the CSLA base class.
        /// </summary>
        protected override object GetIdValue()
        {
            return _id;
        }

        #endregion

        #region Construtores

        /// <summary>
        /// Called once per reader row by TipoTelefoneViewListInfo.ExecuteFetch; it does not advance
        /// the reader.
        /// </summary>
        internal static TipoTelefoneViewChildInfo Get(SafeDataReader dr)
        {
            return new TipoTelefoneViewChildInfo(dr);
        }

        private TipoTelefoneViewChildInfo(SafeDataReader dr)
        {
            Fetch(dr);
        }

        #endregion

        #region DataAccess

        /// <summary>
        /// Reads the row's own columns first, then runs FetchChildren.
        /// </summary>
        private void Fetch(SafeDataReader dr)
        {
            FetchObject(dr);
            FetchChildren(dr);
        }

        private void FetchObject(SafeDataReader dr)
        {
            // A missing column or an unexpected type while reading is passed into a
            // DataReaderException and thrown.
            try
            {
                _id = dr.GetGuid("Id");
                _principal_GruposGerenciaisId = dr.GetGuid("Principal_GruposGerenciaisId");
                _nome = dr.GetString("Nome");
                _principal_GruposGerencialNome = dr.GetString("Principal_GruposGerencialNome");
                _ativo = dr.GetBoolean("Ativo");
            }
            catch (Exception ex)
            {
                throw new DataReaderException(ex);
            }
        }

        private void FetchChildren(SafeDataReader dr)
        {
        }

        #endregion
    }
}
