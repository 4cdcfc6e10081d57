/*
 * An editable contact-type record with a Guid Id, a Codigo of at most 2 characters and a Descricao
 * of at most 50, both required. Static factories go through the DataPortal to create, fetch and
 * delete it. The DataPortal_* methods call Principal_ContatosTipos_* stored procedures, either on
 * ExistingConnection when a caller supplies one or on a connection they open and dispose
 * themselves. The internal *Child methods let ContatoTipoList load and save items on the list's
 * connection. The static Try* helpers turn exceptions into Mensagem results, and ObterNome builds
 * on TryGet.
 */
using System;
using System.Text;
using Csla;
using Csla.Data;
using System.Data.SqlClient;
using CoreLibrary.Core.Helpers;
using CoreLibrary;
using OtimizaCsla;
using Csla.Validation;
using OtimizaCsla.CslaExtensions;
using System.ComponentModel;
using System.Data;
using PrincipalLibrary.Historicos;

namespace PrincipalLibrary.ContatosTipos
{
    #region Business Object - ContatosTipo

    [Serializable]
    public class ContatoTipo : HistoricoBusinessBase<ContatoTipo>
    {
        #region Variables

        /// <summary>
        /// Each new instance gets a fresh Guid, so inserts carry their own key. SetGuidEmpty
        /// overwrites it with Guid.Empty.
        /// </summary>
        private Guid _id = Guid.NewGuid();
        private String _codigo = string.Empty;
        private String _descricao = string.Empty;

        #endregion

        #region Properties

        /// <summary>
        /// Connection string recorded by ExecuteFetch and by a successful ExecuteInsert.
        /// DataPortal_Update opens its own connection from this value rather than from
        /// PrincipalConnections.
        /// </summary>
        private string _databaseConnection;

        [NotNotifyPropertyChange]
        public CytatorSqlConnection ExistingConnection { get; set; }

        [System.ComponentModel.DataObjectField(true, false)]
        public Guid Id
        {
            get { return _id; }
        }

        [DisplayName("Código")]
        public String Codigo
        {
            get
            {
                return _codigo;
            }
            set
            {
                // Null becomes empty and the value is trimmed before comparing, so "  AB " is
                // stored as "AB". It marks a change only when the trimmed text differs.
                if (value == null)
                    value = string.Empty;
                value = value.Trim();
                if (!_codigo.Equals(value))
                {
                    _codigo = value;
                    PropertyHasChanged("Codigo");
                }
            }
        }

        [DisplayName("Descrição")]
        public String Descricao
        {
            get
            {
                return _descricao;
            }
            set
            {
                if (value == null)
                    value = string.Empty;
                value = value.Trim();
                if (!_descricao.Equals(value))
                {
                    _descricao = value;
                    PropertyHasChanged("Descricao");
                }
            }
        }

        protected override object GetIdValue()
        {
            return _id;
        }

        public void SetGuidEmpty()
        {
            _id = Guid.Empty;
        }

        #endregion

        #region Validation Rules

        private void AddCustomRules()
        {
        }

        private void AddCommonRules()
        {
            ValidationRules.AddRule(CommonRules.StringRequired, "Codigo");
            // Because the setter trims first, the 2-character limit applies to the trimmed value:
            // " AB " passes and "ABC" fails. Values loaded by FetchObject are not trimmed.
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Codigo", 2));

            ValidationRules.AddRule(CommonRules.StringRequired, "Descricao");
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Descricao", 50));
        }

        
        /// <summary>
        /// Common rules are registered before the custom ones. AddCustomRules currently adds none.
        /// </summary>
        protected override void AddBusinessRules()
        {
            AddCommonRules();
            AddCustomRules();
        }

        #endregion

        #region Factory Methods

        public static bool CanGetObject()
        {
            // These role checks are not called by any of the factory methods here, so callers must
            // check permissions themselves.
            return ApplicationContext.User.IsInRole("Financeiro_ContatoTipoGet");
        }

        public static bool CanAddObject()
        {
            return ApplicationContext.User.IsInRole("Financeiro_ContatoTipoAdd");
        }

        public static bool CanUpdateObject()
        {
            return ApplicationContext.User.IsInRole("Financeiro_ContatoTipoUpdate");
        }

        public static bool CanDeleteObject()
        {
            return ApplicationContext.User.IsInRole("Financeiro_ContatoTipoDelete");
        }

        protected ContatoTipo() { /* require use of factory method */ }

        public static ContatoTipo New()
        {
            return DataPortal.Create<ContatoTipo>();
        }

        public static ContatoTipo Get(Guid id)
        {
            return DataPortal.Fetch<ContatoTipo>(new Criteria(id));
        }

        /// <summary>
        /// Returns RowCount read from this criteria instance after the call. ExecuteDelete stores
        /// ExecuteNonQuery's result there.
        /// </summary>
        public static int Delete(Guid id)
        {
            DeleteCriteria criteria = new DeleteCriteria(id);
            DataPortal.Delete(criteria);
            return criteria.RowCount;
        }

        #endregion

        #region Data Access

        [Serializable]
        protected class Criteria
        {
            public Guid id;

            public Criteria(Guid id)
            {
                this.id = id;
            }
        }

        [Serializable]
        protected class DeleteCriteria
        {
            public Guid Id;
            public int RowCount;

            public DeleteCriteria(Guid id)
            {
                Id = id;
            }
        }

        [Csla.RunLocal]
        protected override void DataPortal_Create()
        {
            // Only runs the rules, so a new object starts invalid: Codigo and Descricao are empty
            // and both are required.
            ValidationRules.CheckRules();
        }

        private void DataPortal_Fetch(Criteria criteria)
        {
            using (CytatorSqlConnection cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
            {
                try
                {
                    cn.Open();
                }
                catch (Exception ex)
                {
                    // A failed Open is wrapped with the connection in DatabaseConnectionException,
                    // and the fetch is not attempted.
                    throw new DatabaseConnectionException(cn.SqlConnection, ex);
                }
                ExecuteFetch(cn, criteria);
            }
        }

        private void ExecuteFetch(CytatorSqlConnection cn, Criteria criteria)
        {
            using (CytatorSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Principal_ContatosTipos_Get";

                cm.Parameters.AddWithValue("@Id", criteria.id);

                using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    // Recorded before reading so that a later DataPortal_Update reconnects to the
                    // same database, even when no row is found.
                    _databaseConnection = cn.ConnectionString;
                    // When ReadData reports no row, the rules are checked on the defaults: a fresh
                    // Guid and empty strings. TryGet relies on HasData to detect this case.
                    if (!ReadData(dr))
                    {
                        ValidationRules.CheckRules();
                        return;
                    }

                    FetchObject(dr);
                    FetchChildren(dr);
                }
            }
        }

        #region Data Access - Fetch Manipulation

        private void FetchObject(SafeDataReader dr)
        {
            try
            {
                // Value properties
                _id = dr.GetGuid("Id");
                _codigo = dr.GetString("Codigo");
                _descricao = dr.GetString("Descricao");

            }
            catch (Exception ex)
            {
                throw new DataReaderException(ex);
            }
            // Rules are checked after loading, so stored data that breaks them, for example a
            // 3-character Codigo, leaves IsValid false.
            ValidationRules.CheckRules();
        }

        private void FetchChildren(SafeDataReader dr)
        {
        }

        #endregion

        #endregion

        #region Data Access - Insert

        protected override void DataPortal_Insert()
        {
            // With a caller-supplied connection the insert runs there. Otherwise a new connection
            // from PrincipalConnections is opened and disposed. UpdateChildren does nothing in
            // either case.
            if(ExistingConnection!=null)
            {
                ExecuteInsert(ExistingConnection);
                UpdateChildren(ExistingConnection);
            }
            else
            {
                using (CytatorSqlConnection cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
                {
                    try
                    {
                        cn.Open();
                    }
                    catch (Exception ex)
                    {
                        throw new DatabaseConnectionException(cn.SqlConnection, ex);
                    }
                    ExecuteInsert(cn);
                    UpdateChildren(cn);
                }

            }


        }

        private void ExecuteInsert(CytatorSqlConnection cn)
        {
            using (CytatorSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Principal_ContatosTipos_Add";

                AddInsertParameters(cm);

				try
                {
                    cm.ExecuteNonQuery();
                    // Set only after the insert succeeds, so a failed insert leaves the previous
                    // value in place.
                    _databaseConnection = cn.ConnectionString;
                }
                catch (SqlException ex)
                {
                    // CheckDataBaseRules always throws, so no SqlException is ever swallowed here.
                    CheckDataBaseRules(ex);
                }
            }
        }
        
        private void AddInsertParameters(CytatorSqlCommand cm)
        {
			cm.Parameters.AddWithValue("@Id", _id);
			cm.Parameters.AddWithValue("@Codigo", _codigo);
			cm.Parameters.AddWithValue("@Descricao", _descricao);

        }


        #endregion

        #region Data Access - Update

        protected override void DataPortal_Update()
        {
            if(ExistingConnection!=null)
            {
                // The stored procedure runs only when the object has changes. UpdateChildren is
                // still called either way.
                if (base.IsDirty)
                {
                    ExecuteUpdate(ExistingConnection);
                }

                UpdateChildren(ExistingConnection);
            }
            else
            {
                // Uses the connection string recorded at fetch or insert time instead of
                // PrincipalConnections.
                using (CytatorSqlConnection cn = new CytatorSqlConnection(_databaseConnection))
                {
                    try
                    {
                        cn.Open();
                    }
                    catch (Exception ex)
                    {
                        throw new DatabaseConnectionException(cn.SqlConnection, ex);
                    }

                    if (base.IsDirty)
                    {
                        ExecuteUpdate(cn);
                    }

                    UpdateChildren(cn);
                }
            }

        }

        private void ExecuteUpdate(CytatorSqlConnection cn)
        {
            using (CytatorSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Principal_ContatosTipos_Update";

                AddUpdateParameters(cm);

				try
                {
                    cm.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    CheckDataBaseRules(ex);
                }
            }
        }

        #region Data Access - Update Manipulation

        private void AddUpdateParameters(CytatorSqlCommand cm)
        {
			cm.Parameters.AddWithValue("@Id", _id);
			cm.Parameters.AddWithValue("@Codigo", _codigo);
			cm.Parameters.AddWithValue("@Descricao", _descricao);

        }

        #endregion

        #region Data Access - Update Children

        private void UpdateChildren(CytatorSqlConnection cn)
        {
        }

        #endregion

        #endregion

        #region Data Access - Delete

        protected override void DataPortal_DeleteSelf()
        {
            // Builds the criteria from this object's own Id, so the delete uses the same path as
            // the static Delete.
            DataPortal_Delete(new DeleteCriteria(_id));
        }

        private void DataPortal_Delete(DeleteCriteria criteria)
        {
            if(ExistingConnection!=null)
            {
                ExecuteDelete(ExistingConnection, criteria);
            }
            else
            {
                using (CytatorSqlConnection cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
                {
                    try
                    {
                        cn.Open();
                    }
                    catch (Exception ex)
                    {
                        throw new DatabaseConnectionException(cn.SqlConnection, ex);
                    }
                    ExecuteDelete(cn, criteria);
                }
            }

        }

        private void ExecuteDelete(CytatorSqlConnection cn, DeleteCriteria criteria)
        {
            using (CytatorSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Principal_ContatosTipos_Delete";

				cm.Parameters.AddWithValue("@Id", criteria.Id);

				try
                {
                    // Zero when no row matched. The value stays unset if the command throws.
                    criteria.RowCount = cm.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    CheckDataBaseRules(ex);
                }
            }
        }

        #endregion
        
        #region Data Access - Internals

        internal static ContatoTipo NewChild()
        {
            return ContatoTipo.New();
        }

        /// <summary>
        /// Builds the object directly, without the DataPortal, from the reader's current row. It is
        /// then marked old, so a later list save updates it rather than inserting it.
        /// </summary>
        internal static ContatoTipo GetChild(SafeDataReader dr)
        {
            ContatoTipo child = new ContatoTipo();
            child.FetchObject(dr);
            child.MarkOld();
            child.StoreFields();
            return child;
        }

        internal void InsertChild(CytatorSqlConnection cn)
        {
            ExecuteInsert(cn);
            // Marked old after inserting, so the next list save calls UpdateChild instead of
            // inserting again.
            MarkOld();
        }

        internal void UpdateChild(CytatorSqlConnection cn)
        {
            // Runs the update whether or not the object is dirty, unlike DataPortal_Update.
            ExecuteUpdate(cn);

            MarkOld();
        }

        internal void DeleteChild(CytatorSqlConnection cn)
        {
            // Returns without touching the database when the object has no changes.
            if (!base.IsDirty)
            {
                return;
            }

            // A new object was never inserted, so there is no row to delete.
            if(base.IsNew)
            {
                return;
            }
                
            ExecuteDelete(cn, new DeleteCriteria(_id));
            // After the row is removed, the object is marked new, so saving it again would insert
            // it.
            MarkNew();
            base.NotifyDeleted();
            base.StoreFields();
        }

        #endregion

        #region Save Override

        public override ContatoTipo Save()
        {
            return base.Save();
        }

        #endregion

        private void CheckDataBaseRules(SqlException ex)
        {
            // Error number 50000 is what SQL Server gives a RAISERROR raised with message text. It
            // becomes a DatabaseValidationException carrying that message, and every other
            // SqlException is rethrown.
            if (ex.Number == 50000)
                throw new DatabaseValidationException(ex.Message);
            else
                throw ex;
        }
        #region Auxiliares

        #region Métodos Try*
        /// <summary>
        /// Failures from Get are converted by CatchGetBlock into the returned message. When
        /// verificarHasData is true and no row was found, businessObject is still set, and the
        /// message names the type "ContatoTipo".
        /// </summary>
        public static OtimizaCoreSF.Mensagem TryGet(Guid id, out ContatoTipo businessObject, bool verificarHasData)
        {
            OtimizaCoreSF.Mensagem mensagem = new OtimizaCoreSF.Mensagem();
            businessObject = null;
            try
            {
                businessObject = Get(id);
            }
            catch (Exception e)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(e, ref mensagem);
                return mensagem;
            }

            if (verificarHasData)
                if (!businessObject.HasData)
                {
                    mensagem = new OtimizaCoreSF.Mensagem(String.Format(OtimizaCoreSF.MensagemErroSF.RegistroNaoEncontrado, businessObject.GetType().Name));
                    return mensagem;
                }

            return mensagem;
        }
        public static OtimizaCoreSF.Mensagem TryGet(Guid id, out ContatoTipo businessObject)
        {
            // Defaults to checking HasData, so a missing row is reported as not found.
            return TryGet(id, out businessObject, true);
        }
        public static OtimizaCoreSF.Mensagem TryNew(out ContatoTipo businessObject)
        {
            OtimizaCoreSF.Mensagem mensagem = new OtimizaCoreSF.Mensagem();
            businessObject = null;
            try
            {
                businessObject = New();
            }
            catch (Exception e)
            {
                // On failure businessObject stays null and the message comes from CatchNewBlock.
                OtimizaCoreSF.ExceptionHandlerBlock.CatchNewBlock(e, ref mensagem);
            }
            return mensagem;
        }
        public static OtimizaCoreSF.Mensagem TryDelete(Guid id)
        {
            OtimizaCoreSF.Mensagem mensagem = new OtimizaCoreSF.Mensagem();
            try
            {
                // The deleted-row count is discarded, so deleting a missing Id still returns the
                // default message.
                Delete(id);
            }
            catch (Exception e)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchDeleteBlock(e, ref mensagem);
                // Relies on CatchDeleteBlock having stored the exception in mensagem. Its message
                // is wrapped in the FalhaAoExcluir text.
                mensagem = new OtimizaCoreSF.Mensagem(String.Format(Mensagens.MensagemErro.FalhaAoExcluir, mensagem.Exception.Message));
                
            }
            return mensagem;
        }
        public static OtimizaCoreSF.Mensagem TrySave(ref ContatoTipo businessObject)
        {
            OtimizaCoreSF.Mensagem mensagem = new OtimizaCoreSF.Mensagem();
            try
            {
                // The null check throws and catches at once, so that the ArgumentoNulo message can
                // include a stack trace.
                if (businessObject == null)
                    throw new ArgumentNullException("businessObject");
            }
            catch (Exception e)
            {
                mensagem = new OtimizaCoreSF.Mensagem(String.Format(OtimizaCoreSF.MensagemDefeitoSF.ArgumentoNulo, e.StackTrace));
                return mensagem;
            }
            try
            {
                // An invalid object is not saved, and the message lists its broken rules.
                if (!businessObject.IsValid)
                {
                    mensagem = new OtimizaCoreSF.Mensagem(String.Format(OtimizaCoreSF.MensagemErroSF.ObjetoNaoValido,businessObject.BrokenRulesCollection.ToString()));
                    return mensagem;
                }
                businessObject.ApplyEdit();
                // The saved instance replaces the caller's reference. If Save throws, the caller
                // keeps the original object.
                businessObject = businessObject.Save();
            }
            catch (Exception e)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchSaveBlock(e, ref mensagem);
                mensagem = new OtimizaCoreSF.Mensagem(String.Format(Mensagens.MensagemErro.FalhaAoSalvar, mensagem.Exception.Message));
            }
            return mensagem;
        }
        #endregion


        public static string ObterNome(Guid contatoTipoId)
        {
            string item = string.Empty;
            // Guid.Empty, as used by the placeholder item in ContatoTipoList, returns an empty
            // name without querying the database.
            if (contatoTipoId != Guid.Empty)
            {
                ContatoTipo contatoTipo;
                
                // Any TryGet failure, including a row that does not exist, leaves the result
                // empty.
                if (TryGet(contatoTipoId, out contatoTipo).Sucesso)
                {
                    item = contatoTipo.Descricao;
                }
            }

            return item;
        }

        #endregion
    }

    #endregion
}
