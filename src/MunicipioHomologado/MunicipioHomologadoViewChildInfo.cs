/*
 * Holds one read-only row of Fiscal_MunicipiosHomologados_View. The list class's fetch loop
 * creates it through the internal Get factory while the reader sits on that row. Construction runs
 * Fetch, which copies five columns into the private fields and then calls FetchChildren.
 */
using System;
using System.ComponentModel;
using CoreLibrary;
using Csla;
using Csla.Data;

namespace PrincipalLibrary.MunicipioHomologado
{
    [Serializable()]
    public class MunicipioHomologadoViewChildInfo : ReadOnlyBase<MunicipioHomologadoViewChildInfo>
    {
        #region Business Methods

        private int _codIbge = 0;
        /// <summary>
        /// Marks CodIbge as the primary key, and not an identity column, for data-bound designers
        /// and data sources.
        /// </summary>
        [System.ComponentModel.DataObjectField(true, false)]
        public int CodIbge
        {
            get { return _codIbge; }
        }
        private string _municipio = string.Empty;
        public string Municipio
        {
            get { return _municipio; }
        }
        private string _uf = string.Empty;
        public string Uf
        {
            get { return _uf; }
        }
        private string _padrao = string.Empty;
        public string Padrao
        {
            get { return _padrao; }
        }
        private string _municipioTecnospeed = string.Empty;
        public string MunicipioTecnospeed
        {
            get { return _municipioTecnospeed; }
        }

        /// <summary>
        /// The CSLA base uses this value as the object's identity, so two items with the same
        /// CodIbge compare as equal.
        /// </summary>
        protected override object GetIdValue()
        {
            return _codIbge;
        }

        #endregion // Business Methods

        #region Factory Methods

        /// <summary>
        /// Expects a reader that Read has already advanced to a row. This method and its callees
        /// never move the reader themselves.
        /// </summary>
        internal static MunicipioHomologadoViewChildInfo Get(SafeDataReader dr)
        {
            return new MunicipioHomologadoViewChildInfo(dr);
        }

        private MunicipioHomologadoViewChildInfo(SafeDataReader dr)
        {
            // Inicializar a linha
            Fetch(dr);
        }

        #endregion // Factory Methods

        #region Data Access

        private void Fetch(SafeDataReader dr)
        {
            // Atribuir dados aos objetos
            FetchObject(dr);
            FetchChildren(dr);
        }

        private void FetchObject(SafeDataReader dr)
        {
            // Any reading failure, such as a missing column or a value that GetInt32 or GetString
            // cannot read, is rethrown as a DataReaderException that wraps the original exception.
            try
            {
                _codIbge = dr.GetInt32("CodIbge");
                _municipio = dr.GetString("Municipio");
                _uf = dr.GetString("Uf");
                _padrao = dr.GetString("Padrao");
                _municipioTecnospeed = dr.GetString("MunicipioTecnospeed");
            }
            catch (Exception e)
            {
                throw new DataReaderException(e);
            }
        }

        private void FetchChildren(SafeDataReader dr)
        {
        }

        #endregion
    }
}
