/*
 * Holds one read-only row describing an IP recorded for a contact: the internal Get factory builds
 * it from a SafeDataReader that the caller has already positioned on a row. The private
 * constructor runs Fetch, which copies the Id, ContatoId, IP and IncluidoDataHora columns into
 * fields. FetchChildren has nothing to load. After construction the object exposes only getters.
 */
using System;
using System.Text;
using Csla;

namespace PrincipalLibrary.ContatosIpsExterno
{
    #region ReadOnly - ContatosIPsExternoViewChildInfo

    [Serializable]
    public class ContatosIPsExternoViewChildInfo : ReadOnlyBase<ContatosIPsExternoViewChildInfo>
    {
        #region Properties

        [System.ComponentModel.DataObjectField(true, false)]
        public Guid Id
        {
            get { return _id; }
        }

        public Guid ContatoId
        {
            get { return _contatoId; }
        }
        public String IP
        {
            get
            {
                return _ip;
            }
        }

        public DateTime IncluidoDataHora
        {
            get
            {
                // Returns the SmartDate's Date. The field starts as SmartDate(true), so an empty
                // date reads as DateTime.MinValue rather than MaxValue.
                return _incluidoDataHora.Date;
            }
        }

        public String IncluidoDataHoraString
        {
            get
            {
                // Text of the SmartDate. For an empty date this is an empty string, not a
                // formatted minimum date.
                return _incluidoDataHora.Text;
            }
        }

        protected override object GetIdValue()
        {
            return _id;
        }

        #endregion

        #region Data Access

        /// <summary>
        /// Does not call Read on the reader, so it reads whatever row the reader is currently on.
        /// </summary>
        internal static ContatosIPsExternoViewChildInfo Get(Csla.Data.SafeDataReader dr)
        {
            return new ContatosIPsExternoViewChildInfo(dr);
        }

        #endregion
        #region Variables

        private Guid _id = Guid.Empty;
        private Guid _contatoId = Guid.Empty; 
        private String _ip = string.Empty;
        private SmartDate _incluidoDataHora = new SmartDate(true);  

        #endregion

        private ContatosIPsExternoViewChildInfo(Csla.Data.SafeDataReader dr)
        {
            Fetch(dr);
        }

        #region Data Access Helpers

        private void Fetch(Csla.Data.SafeDataReader dr)
        {
            FetchObject(dr);
            FetchChildren(dr);
        }

        #region Data Access - Fetch Manipulation

        private void FetchObject(Csla.Data.SafeDataReader dr)
        {
            try
            {
                // Value properties
                _id = dr.GetGuid("Id");
                _contatoId = dr.GetGuid("ContatoId");
                _ip = dr.GetString("IP");
                // Passes the field's own EmptyIsMin flag, so a null column keeps the
                // empty-is-minimum convention set at construction.
                _incluidoDataHora = dr.GetSmartDate("IncluidoDataHora", _incluidoDataHora.EmptyIsMin, System.DateTimeKind.Local);  

            }
            catch (Exception ex)
            {
                // Any read failure is rethrown wrapped in DataReaderException, including a missing
                // column or a wrong type. Fields assigned before the failure keep their new
                // values.
                throw new Csla.DataReaderException(ex);
            }
        }

        private void FetchChildren(Csla.Data.SafeDataReader dr)
        {

        }

        #endregion

        #endregion
    }

    #endregion
}
