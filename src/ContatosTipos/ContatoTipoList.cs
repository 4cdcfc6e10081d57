/*
 * An editable list of ContatoTipo items loaded through Principal_ContatosTipos_GetList, with
 * filter and order strings passed to the procedure. It can optionally place a blank placeholder
 * item first. Saving runs on one connection: deleted items are processed first, then every
 * remaining item is inserted or updated, and the transaction is committed at the end. Items are
 * built with ContatoTipo.GetChild and written with its InsertChild, UpdateChild and DeleteChild
 * methods.
 */
using System;
using System.Linq;
using Csla;
using Csla.Data;
using System.Data.SqlClient;
using CoreLibrary;
using OtimizaCsla;

namespace PrincipalLibrary.ContatosTipos
{
    #region Collection - ContatosTiposList

    [Serializable]
    public class ContatoTipoList : BusinessListBase<ContatoTipoList, ContatoTipo>
    {
        protected override object AddNewCore()
        {
            // NewChild goes through the DataPortal Create, so an added row starts with broken
            // rules for the empty Codigo and Descricao.
            ContatoTipo item = ContatoTipo.NewChild();
            Add(item);
            return item;
        }


        private ContatoTipoList() { /* require use of factory methods */ }

        public static ContatoTipoList New()
        {
            return new ContatoTipoList();
        }

        public static ContatoTipoList Get(bool emptyItem)
        {
            // Passes empty strings for both filter and order.
            return DataPortal.Fetch<ContatoTipoList>(new FilterCriteria(string.Empty, string.Empty, emptyItem));
        }

        public static ContatoTipoList Get(string filter, bool emptyItem)
        {
            return DataPortal.Fetch<ContatoTipoList>(new FilterCriteria(filter, string.Empty, emptyItem));
        }

        public static ContatoTipoList Get(string filter, string order, bool emptyItem)
        {
            return DataPortal.Fetch<ContatoTipoList>(new FilterCriteria(filter, order, emptyItem));
        }

        #region Data Access

        [Serializable]
        private class FilterCriteria
        {
            public string Filter;
            public string Order;
            public bool EmptyItem;

            public FilterCriteria(string filter, string order, bool emptyItem)
            {
                Filter = filter;
                Order = order;
                EmptyItem = emptyItem;
            }
        }

        private void DataPortal_Fetch(FilterCriteria criteria)
        {
            // List change events are suppressed while items are added and turned back on after the
            // connection closes.
            this.RaiseListChangedEvents = false;
            using (CytatorSqlConnection cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
            {
                cn.Open();
                ExecuteFetch(cn, criteria);
            }
            this.RaiseListChangedEvents = true;
        }

        private void ExecuteFetch(CytatorSqlConnection cn, FilterCriteria criteria)
        {
            using (CytatorSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = System.Data.CommandType.StoredProcedure;
                cm.CommandText = "Principal_ContatosTipos_GetList";

                cm.Parameters.AddWithValue("@Filter", criteria.Filter);
                cm.Parameters.AddWithValue("@Order", criteria.Order);

                using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    if (criteria.EmptyItem)
                    {
                        // The placeholder is a new object with Id Guid.Empty and empty text, added
                        // before any fetched row, so it sits at index 0. Being new, it would reach
                        // InsertChild if the list were saved.
                        ContatoTipo item = ContatoTipo.New();
                        item.SetGuidEmpty();
                        Add(item);
                    }

                    while (dr.Read())
                    {
                        // Each row becomes an old, non-new item, so a later save updates it rather
                        // than inserting it.
                        Add(ContatoTipo.GetChild(dr));
                    }
                }
            }
        }

        protected override void DataPortal_Update()
        {
            this.RaiseListChangedEvents = false;
            using (CytatorSqlConnection cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
            {
                cn.Open();
                SqlTransaction transaction = cn.BeginTransaction();

                // Deletions run first. DeleteChild skips items that are clean or new, and
                // DeletedList is then cleared.
                foreach (ContatoTipo item in DeletedList)
                    item.DeleteChild(cn);

                DeletedList.Clear();

                foreach (ContatoTipo item in this)
                {
                    // New items are inserted. Every other item is updated, including unchanged
                    // ones, because UpdateChild does not check IsDirty.
                    if (item.IsNew)
                    {
                        item.InsertChild(cn);
                    }
                    else
                    {
                        item.UpdateChild(cn);
                    }
                }
                transaction.Commit();
            }
            this.RaiseListChangedEvents = true;
        }

        #endregion
    }

    #endregion
}
