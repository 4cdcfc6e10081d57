/*
 * Loads a read-only key/value list from the Fiscal_MunicipiosHomologados_GetListValue stored
 * procedure, pairing each CodIbge with a "Municipio/Uf" label. The parameterless Get fetches once,
 * keeps the list in a static field and returns that same list on later calls. Get with an initial
 * value fetches a fresh list on every call, with an extra leading entry. Both reach
 * DataPortal_Fetch through the data portal.
 */
using System;
using System.Data;
using CoreLibrary;
using Csla;
using Csla.Data;

namespace PrincipalLibrary.MunicipioHomologado
{
    [Serializable()]
    public class MunicipioHomologadoListValue : NameValueListBase<int, string>
    {
        #region Factory Methods

        /// <summary>
        /// Cache used by the parameterless Get. Nothing here clears or refreshes it, so rows added
        /// to the database after the first call do not appear.
        /// </summary>
        private static MunicipioHomologadoListValue _instance;


        private MunicipioHomologadoListValue()
        { /* require use of factory method */
        }

        public static MunicipioHomologadoListValue Get()
        {
            if (_instance == null)
                _instance = DataPortal.Fetch<MunicipioHomologadoListValue>(new FilterCriteria());

            return _instance;
        }

        public static MunicipioHomologadoListValue Get(string initialValue)
        {
            // Not cached: each call queries again, and the result is not stored in _instance.
            return DataPortal.Fetch<MunicipioHomologadoListValue>(new FilterCriteria(initialValue));
        }

        #endregion // Factory Methods

        #region Data Access

        [Serializable()]
        private class FilterCriteria
        {
            /// <summary>
            /// The flag, not the text, decides whether the leading entry is added, so an empty
            /// initial text still produces an entry.
            /// </summary>
            public bool InitialValueEnabled = false;
            public string InitialValue = string.Empty;

            public FilterCriteria(string initialValue)
            {
                InitialValue = initialValue;
                InitialValueEnabled = true;
            }

            public FilterCriteria()
            { }
        }

        private void DataPortal_Fetch(FilterCriteria criteria)
        {
            // Change notifications are suppressed during the bulk load, and the list is unlocked
            // only around the Add calls.
            RaiseListChangedEvents = false;
            using (CytatorSqlConnection cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
            {
                using (CytatorSqlCommand cmd = cn.CreateCommand())
                {
                    cn.Open();
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandText = "Fiscal_MunicipiosHomologados_GetListValue";
                    using (SafeDataReader dr = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        IsReadOnly = false;
                        // The leading pair always uses key 0; for example, Get("Select") yields
                        // (0, "Select") ahead of the database rows.
                        if (criteria.InitialValueEnabled)
                            this.Add(new NameValuePair(0, criteria.InitialValue));

                        while (dr.Read())
                        {
                            // Example: a row with CodIbge 123, Municipio "Alfa" and Uf "XY"
                            // becomes the pair (123, "Alfa/XY").
                            this.Add(new NameValuePair(dr.GetInt32("CodIbge"), string.Format("{0}/{1}", dr.GetString("Municipio"), dr.GetString("Uf"))));
                        }
                        IsReadOnly = true;
                    }
                }
            }
            RaiseListChangedEvents = true;
        }

        #endregion
    }

}
