/*
 * Loads, validates, saves and deletes one record of a name, an active flag and an owning group id,
 * as an editable CSLA business object stored through the Principal_TiposTelefone_* stored
 * procedures. The static factories go through the DataPortal, which calls DataPortal_Create,
 * Fetch, Insert, Update or DeleteSelf. Each of these data methods reuses ExistingConnection when a
 * caller has set it, and otherwise opens and disposes its own connection. Fetch and Insert record
 * the connection string, and Update opens that string later. CheckDataBaseRules turns SQL errors
 * into validation exceptions, and the Try* wrappers report failures as Mensagem results instead of
 * throwing.
 */
using System;
using Csla;
using System.ComponentModel;
using CoreLibrary;
using Csla.Validation;
using System.Data.SqlClient;
using Csla.Data;
using System.Data;
using OtimizaCoreSF;
using Mensagens;
using OtimizaCsla;
using PrincipalLibrary.Historicos;

namespace PrincipalLibrary.TiposTelefones
{
    [Serializable()]
    public class TipoTelefone : HistoricoBusinessBase<TipoTelefone>
    {
        #region "Atributos"

        private Guid _id = Guid.NewGuid();
        /// <summary>
        /// Connection string of the database this object was read from or inserted into;
        /// DataPortal_Update opens it when no ExistingConnection is supplied.
        /// </summary>
        private string _databaseConnection;
        /// <summary>
        /// Caller-owned connection: when set, insert, update and delete run on it and never open or
        /// dispose it themselves.
        /// </summary>
        private CytatorSqlConnection _existingConnection;
        private Guid _principal_GruposGerenciaisId = Guid.Empty;
        private string _nome = string.Empty;
        private bool _ativo = true;

        #endregion

        #region "Propriedades"

        [NotNotifyPropertyChange()]
        public CytatorSqlConnection ExistingConnection
        {
            get { return _existingConnection; }
            set { _existingConnection = value; }
        }

        [DataObjectField(true, true)]
        public Guid Id
        {
            get { return _id; }
        }

        [NotNotifyPropertyChange()]
        public Guid Principal_GruposGerenciaisId
        {
            get
            {
                return _principal_GruposGerenciaisId;
            }
            set
            {
                if (!_principal_GruposGerenciaisId.Equals(value))
                {
                    _principal_GruposGerenciaisId = value;
                    PropertyHasChanged("Principal_GruposGerenciaisId");
                }
            }
        }

        public string Nome
        {
            get
            {
                return _nome;
            }
            set
            {
                // Null becomes empty and the value is trimmed before comparing, so assigning " abc
                // " over "abc" is not a change and does not mark the object dirty.
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_nome.Equals(value))
                {
                    _nome = value;
                    PropertyHasChanged("Nome");
                }
            }
        }

        public bool Ativo
        {
            get
            {
                return _ativo;
            }
            set
            {
                if (!_ativo.Equals(value))
                {
                    _ativo = value;
                    PropertyHasChanged("Ativo");
                }
            }
        }

        #endregion

        #region "Métodos"

        /// <summary>
        /// CSLA uses this id to identify the object, so two instances with the same Id count as the
        /// same object.
        /// </summary>
        protected override object GetIdValue()
        {
            return _id;
        }

        #endregion

        #region [ "Regras" ]

        private void AddCustomRules()
        {
        }

        /// <summary>
        /// The 50-character limit applies to the trimmed value, because the Nome setter trims
        /// before storing.
        /// </summary>
        private void AddCommonRules()
        {
            ValidationRules.AddRule(CommonRules.GuidRequired, "Principal_GruposGerenciaisId", "O grupo gerencial não foi informado");
            ValidationRules.AddRule(CommonRules.StringRequired, "Nome", "O campo 'Nome' é obrigatório");
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Nome", 50));
        }

        protected override void AddBusinessRules()
        {
            AddCommonRules();
            AddCustomRules();
        }

        #endregion

        #region "Funções de segurança"

        /// <summary>
        /// Each permission check asks the current CSLA principal for one fixed role name; the view,
        /// add, edit and delete roles are all distinct.
        /// </summary>
        public static bool CanGetObject()
        {
            return Csla.ApplicationContext.User.IsInRole("Financeiro_TipoTelefoneViewGroup");
        }

        public static bool CanAddObject()
        {
            return Csla.ApplicationContext.User.IsInRole("Financeiro_TipoTelefoneAddGroup");
        }

        public static bool CanEditObject()
        {
            return Csla.ApplicationContext.User.IsInRole("Financeiro_TipoTelefoneEditGroup");
        }

        public static bool CanDeleteObject()
        {
            return Csla.ApplicationContext.User.IsInRole("Financeiro_TipoTelefoneDeleteGroup");
        }

        #endregion

        #region "Construtor"

        protected TipoTelefone() { }

        #endregion

        #region "Factory Methods"

        /// <summary>
        /// The group id travels in CreateCriteria so DataPortal_Create can set it on the new
        /// object.
        /// </summary>
        public static TipoTelefone New(Guid grupoGerencialId)
        {
            return DataPortal.Create<TipoTelefone>(new CreateCriteria(grupoGerencialId));
        }

        public static TipoTelefone Get(Guid id)
        {
            return DataPortal.Fetch<TipoTelefone>(new Criteria(id));
        }

        /// <summary>
        /// Returns the affected-row count that ExecuteDelete writes into the criteria object.
        /// </summary>
        public static int Delete(Guid id)
        {
            DeleteCriteria criteria = new DeleteCriteria(id);
            DataPortal.Delete(criteria);
            return criteria.RowCount;
        }

        #endregion

        #region "Data Access"

        /// <summary>
        /// RunLocal keeps creation on the calling side, because it needs no database access.
        /// </summary>
        [RunLocal]
        protected void DataPortal_Create(CreateCriteria createCriteria)
        {
            // Set through the field, so no property-changed notification fires; CheckRules then
            // evaluates every rule, leaving Nome reported as required until it is filled in.
            _principal_GruposGerenciaisId = createCriteria.GrupoGerencialId;
            ApplyEdit();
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
                cm.CommandText = "Principal_TiposTelefone_Get";
                cm.Parameters.AddWithValue("@Id", criteria.Id);

                // The connection string is recorded before reading so a later Update without
                // ExistingConnection reopens the same database; rules are checked after loading so
                // IsValid reflects the stored values.
                using (var dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    _databaseConnection = cn.ConnectionString;
                    FetchObject(dr);
                    ValidationRules.CheckRules();
                    FetchChildren(dr);
                }
            }
        }

        private void FetchObject(SafeDataReader dr)
        {
            // Only the first row is read; an empty result becomes RowNotFoundException instead of
            // an object with default values.
            if (!dr.Read())
                throw new RowNotFoundException();

            try
            {
                _id = dr.GetGuid("Id");
                _principal_GruposGerenciaisId = dr.GetGuid("Principal_GruposGerenciaisId");
                _nome = dr.GetString("Nome");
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

        protected override void DataPortal_Insert()
        {
            // With a supplied connection, the insert shares the caller's connection and the caller
            // keeps it open.
            if (_existingConnection != null)
            {
                ExecuteInsert(_existingConnection);
                UpdateChildren(_existingConnection);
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
                } //da conexão
            }
        }

        private void ExecuteInsert(CytatorSqlConnection cn)
        {
            using (CytatorSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Principal_TiposTelefone_Add";
                AddInsertParameters(cm);
                try
                {
                    cm.ExecuteNonQuery();
                    // Recorded only after a successful insert, so later updates target the same
                    // database.
                    _databaseConnection = cn.ConnectionString;

                }
                catch (SqlException ex)
                {
                    // CheckDataBaseRules always throws, so a failed insert never returns normally.
                    CheckDataBaseRules(ex);
                }
            }
        }

        private void AddInsertParameters(CytatorSqlCommand cm)
        {
            cm.Parameters.AddWithValue("@Id", _id);
            cm.Parameters.AddWithValue("@Principal_GruposGerenciaisId", _principal_GruposGerenciaisId);
            cm.Parameters.AddWithValue("@Nome", _nome);
            cm.Parameters.AddWithValue("@Ativo", _ativo);
        }

        protected override void DataPortal_Update()
        {
            if (_existingConnection != null)
            {
                // A clean object skips the UPDATE statement, but the children step still runs.
                if (IsDirty)
                    ExecuteUpdate(_existingConnection);

                UpdateChildren(_existingConnection);
            }
            else
            {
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

                    if (IsDirty)
                        ExecuteUpdate(cn);

                    UpdateChildren(cn);
                } //da conexão
            }
        }

        private void ExecuteUpdate(CytatorSqlConnection cn)
        {
            using (CytatorSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Principal_TiposTelefone_Update";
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

        private void AddUpdateParameters(CytatorSqlCommand cm)
        {
            cm.Parameters.AddWithValue("@Id", _id);
            cm.Parameters.AddWithValue("@Principal_GruposGerenciaisId", _principal_GruposGerenciaisId);
            cm.Parameters.AddWithValue("@Nome", _nome);
            cm.Parameters.AddWithValue("@Ativo", _ativo);
        }

        private void UpdateChildren(CytatorSqlConnection cn)
        {
        }

        protected override void DataPortal_DeleteSelf()
        {
            // Deleting a loaded object goes through the same delete path as the static Delete,
            // keyed by this object's Id.
            DataPortal_Delete(new DeleteCriteria(_id));
        }

        private void DataPortal_Delete(DeleteCriteria criteria)
        {
            if (_existingConnection != null)
            {
                ExecuteDelete(_existingConnection, criteria);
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

                }//da conexão
            }
        }

        private void ExecuteDelete(CytatorSqlConnection cn, DeleteCriteria criteria)
        {
            using (CytatorSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Principal_TiposTelefone_Delete";
                cm.Parameters.AddWithValue("@Id", criteria.Id);
                try
                {
                    // ExecuteNonQuery's affected-row count is stored so the static Delete can
                    // return it.
                    criteria.RowCount = cm.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    CheckDataBaseRules(ex);
                }
            }
        }

        #endregion

        public override TipoTelefone Save()
        {
            return base.Save();
        }

        /// <summary>
        /// Constraint names found in the SQL message become user-facing messages: duplicate name
        /// becomes the formatted Nome message, and a missing group becomes the foreign-key message.
        /// Error number 50000, the default number for a RAISERROR with message text, passes the
        /// server message through. Anything else is rethrown.
        /// </summary>
        private void CheckDataBaseRules(SqlException ex)
        {
            if (ex.Message.Contains("IX_Principal_TiposTelefone_Nome"))
                throw new DatabaseValidationException(string.Format(MensagemRestricao.IX_Principal_TiposTelefone_Nome, _nome));
            if (ex.Message.Contains("FK_Principal_TiposTelefone_Principal_GruposGerenciais"))
                throw new DatabaseValidationException(MensagemRestricao.FK_Principal_GruposGerenciais_Principal_TiposTelefone);
            if (ex.Number == 50000)
                throw new DatabaseValidationException(ex.Message);
            else
                throw ex;
        }

        [Serializable()]
        protected class DeleteCriteria
        {
            public Guid Id;
            public int RowCount;

            public DeleteCriteria(Guid id)
            {
                Id = id;
            }
        }

        [Serializable()]
        protected class Criteria
        {
            public Guid Id;

            public Criteria(Guid id)
            {
                Id = id;
            }
        }

        [Serializable()]
        protected class CreateCriteria
        {
            public Guid GrupoGerencialId;

            public CreateCriteria(Guid grupoGerencialId)
            {
                GrupoGerencialId = grupoGerencialId;
            }
        }

        /// <summary>
        /// Replaces the generated Id, so calling it before the first save makes the insert store
        /// the given id.
        /// </summary>
        public void InsereIdWebService(Guid tipoTelefoId)
        {
            _id = tipoTelefoId;
        }

        /// <summary>
        /// Returns an empty name both for Guid.Empty, without touching the database, and when the
        /// fetch fails for any reason.
        /// </summary>
        public static string ObterNome(Guid telefoneTipoId)
        {
            string nome = string.Empty;

            if (telefoneTipoId == Guid.Empty)
                return nome;

            TipoTelefone tipoTelefone;

            if (TryGet(telefoneTipoId, out tipoTelefone).Sucesso)
            {
                nome = tipoTelefone.Nome;
            }

            return nome;
        }

        #region [ TryMethods ]

        /// <summary>
        /// The Try wrappers never throw: exceptions are handed to ExceptionHandlerBlock, which
        /// fills the returned Mensagem, and the out object stays null on failure.
        /// </summary>
        public static Mensagem TryGet(Guid id, out TipoTelefone businessObject)
        {
            businessObject = null;
            Mensagem msg = new Mensagem();

            try
            {
                businessObject = Get(id);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref msg);
            }

            return msg;
        }

        public static Mensagem TryNew(Guid grupoGerencialId, out TipoTelefone businessObject)
        {
            businessObject = null;
            Mensagem msg = new Mensagem();

            try
            {
                businessObject = New(grupoGerencialId);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchNewBlock(ex, ref msg);
            }

            return msg;
        }

        public static Mensagem TryDelete(Guid id)
        {
            Mensagem msg = new Mensagem();
            try
            {
                Delete(id);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchDeleteBlock(ex, ref msg);
                // Replaces the handler's message with one that embeds the exception message the
                // handler recorded in msg.
                msg = new Mensagem(string.Format(MensagemErro.FalhaAoExcluir, msg.Exception.Message));
            }

            return msg;
        }

        public static Mensagem TrySave(ref TipoTelefone businessObject)
        {
            Mensagem msg = new Mensagem();

            try
            {
                // A null argument is thrown and caught at once so the returned message can carry
                // the stack trace.
                if (businessObject == null)
                    throw new ArgumentNullException("businessObject");
            }
            catch (Exception ex)
            {
                msg = new Mensagem(string.Format(MensagemDefeitoSF.ArgumentoNulo, ex.StackTrace));
                return msg;
            }

            try
            {
                // Invalid objects are never sent to the database; the message lists the broken
                // rules instead.
                if (!businessObject.IsValid)
                {
                    msg = new Mensagem(string.Format(MensagemErroSF.ObjetoNaoValido, businessObject.BrokenRulesCollection.ToString()));
                    return msg;
                }

                businessObject.ApplyEdit();
                // Save returns a new instance, so it is written back through ref; callers must use
                // the returned object afterwards.
                businessObject = businessObject.Save();
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchSaveBlock(ex, ref msg);
                msg = new Mensagem(string.Format(MensagemErro.FalhaAoSalvar, msg.Exception.Message));
            }

            return msg;
        }

        #endregion //TryMethods
    }
}
