/*
 * Keeps one CNAE code record for an organizational unit and loads, inserts, updates and deletes it
 * through stored procedures, using the CSLA data portal. The static factories and Try methods are
 * the entry points: the Try methods catch exceptions and report through a Mensagem, and the
 * factories route to the DataPortal_* methods below. Every write first checks for a
 * caller-supplied ExistingConnection, and if there is none it opens and closes its own. Fetch and
 * insert record the connection string in _databaseConnection, and a later update reopens that same
 * database. SQL errors from writes pass through CheckDataBaseRules, which turns known constraint
 * names into validation exceptions.
 */
using System;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Data;

using Csla;
using Csla.Data;
using Csla.Validation;
using CoreLibrary;
using Mensagens;
using OtimizaCoreSF;
using OtimizaCsla;

namespace PrincipalLibrary.UnidadesOrganizacionais.EmpresaCnae
{
    [Serializable()]
    public class EmpresaCnae : Historicos.HistoricoBusinessBase<EmpresaCnae>
    {
        #region Propriedades
        private System.Guid _id = System.Guid.NewGuid();

        [DataObjectField(true, false)]
        public System.Guid Id
        {
            get { return _id; }
        }

        /// <summary>
        /// Set only after a successful fetch or insert, and used by DataPortal_Update to open its
        /// connection.
        /// </summary>
        private string _databaseConnection;
        /// <summary>
        /// When set, insert, update and delete run on this connection and neither open nor dispose
        /// it, so the caller owns its lifetime and any transaction on it; fetch always opens its
        /// own.
        /// </summary>
        private CytatorSqlConnection _existingConnection;

        [NotNotifyPropertyChange]
        public CytatorSqlConnection ExistingConnection
        {
            get { return _existingConnection; }
            set { _existingConnection = value; }
        }

        private int _codigoCnae;

        [DisplayName("Código CNAE")]
        public int CodigoCnae
        {
            get { return _codigoCnae; }
            set
            {
                if (!_codigoCnae.Equals(value))
                {
                    _codigoCnae = value;
                    PropertyHasChanged("CodigoCnae");
                }
            }
        }

        private System.Guid _unidadeOrganizacionalId = System.Guid.Empty;

        [NotNotifyPropertyChange]
        public System.Guid UnidadeOrganizacionalId
        {
            get { return _unidadeOrganizacionalId; }
            set
            {
                if (!_unidadeOrganizacionalId.Equals(value))
                {
                    _unidadeOrganizacionalId = value;
                    PropertyHasChanged("UnidadeOrganizacionalId");
                }
            }
        }

        private string _codigoCnaeDescricao = string.Empty;

        [DisplayName("Código CNAE Descrição")]
        public string CodigoCnaeDescricao
        {
            get { return _codigoCnaeDescricao; }
            set
            {
                // Null becomes empty and the value is trimmed before comparing, so setting "  abc
                // " on a value of "abc" raises no change.
                if (value == null)
                    value = string.Empty;
                value = value.Trim();
                if (!_codigoCnaeDescricao.Equals(value))
                {
                    _codigoCnaeDescricao = value;
                    PropertyHasChanged("CodigoCnaeDescricao");
                }
            }
        }

        private bool _ativo = true;

        public bool Ativo
        {
            get { return _ativo; }
            set
            {
                if (!_ativo.Equals(value))
                {
                    _ativo = value;
                    PropertyHasChanged("Ativo");
                }
            }
        }

        /// <summary>
        /// CSLA uses this value as the object's identity.
        /// </summary>
        protected override object GetIdValue()
        {
            return _id;
        }

        #endregion

        #region Regras de Validação

        private void AddCustomRules()
        {
        }

        /// <summary>
        /// A freshly created object breaks rules straight away: CodigoCnae starts at 0, below the
        /// minimum of 1, and the empty description fails StringRequired.
        /// </summary>
        private void AddCommonRules()
        {
            ValidationRules.AddRule(
                CommonRules.IntegerMinValue,
                new CommonRules.IntegerMinValueRuleArgs("CodigoCnae", 1));

            ValidationRules.AddRule(
                CommonRules.StringRequired,
                "CodigoCnaeDescricao");
             
            ValidationRules.AddRule(
                CommonRules.StringMaxLength,
                new CommonRules.MaxLengthRuleArgs("CodigoCnaeDescricao", 255));
        }

        protected override void AddBusinessRules()
        {
            AddCommonRules();
            AddCustomRules();
        }

        #endregion

        #region Autorizações

        /// <summary>
        /// Each of these four checks a single role of the current CSLA principal and returns the
        /// result.
        /// </summary>
        public static bool CanGetObject()
        {
            return
                Csla.ApplicationContext.User.IsInRole("Financeiro_EmpresaCnaeViewGroup");
        }

        public static bool CanAddObject()
        {
            return
                Csla.ApplicationContext.User.IsInRole("Financeiro_EmpresaCnaeAddGroup");
        }

        public static bool CanEditObject()
        {
            return
                Csla.ApplicationContext.User.IsInRole("Financeiro_EmpresaCnaeEditGroup");
        }

        public static bool CanDeleteObject()
        {
            return
                Csla.ApplicationContext.User.IsInRole("Financeiro_EmpresaCnaeDeleteGroup");
        }

        #endregion

        #region Construtores

        protected EmpresaCnae()
        { /* Forçar uso do Factory Methods Create ou Get*/ }
                
        #endregion

        #region Métodos Factory (DataPortal)

        public static EmpresaCnae New()
        {
            return DataPortal.Create<EmpresaCnae>();
        }

        public static EmpresaCnae Get(Guid id)
        {
            return DataPortal.Fetch<EmpresaCnae>(new Criteria(id));
        }

        /// <summary>
        /// Returns the RowCount that ExecuteDelete writes into the criteria object.
        /// </summary>
        public static int Delete(Guid id)
        {
            var criteria = new DeleteCriteria(id);
            DataPortal.Delete(criteria);
            return criteria.RowCount;
        }
        
        #endregion

        #region Ciclo de Vida do Objeto - Create

		[RunLocal()]
		protected override void DataPortal_Create()
		{
			// Running the rules on create makes the new object report the broken rules listed in
			// AddCommonRules until it is filled in.
			ValidationRules.CheckRules();
		}

        #endregion

        #region Ciclo de Vida do Objeto - Fetch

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
                    // Connection failures are wrapped together with the SqlConnection so the
                    // caller can tell them apart from query errors.
                    throw new DatabaseConnectionException(cn.SqlConnection, ex);
                }

                ExecuteFetch(cn, criteria);
            }
        }

        private void ExecuteFetch(CytatorSqlConnection cn, Criteria criteria)
        {
            using (var cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_EmpresaCnae_Get";
                
                cm.Parameters.AddWithValue("@Id", criteria.Id);

                using (var dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    // Remembered so that DataPortal_Update on this instance goes back to the same
                    // database.
                    _databaseConnection = cn.ConnectionString;

                    FetchObject(dr);
                    // Rules run after the fields are loaded straight from the reader, so stored
                    // data that breaks a rule shows up as broken rules on the fetched object.
                    ValidationRules.CheckRules();
                    FetchChildren(dr);
                }
            }
        }

        private void FetchObject(SafeDataReader dr)
        {
            // Only the first row is read, and an empty result raises RowNotFoundException.
            if (!dr.Read())
                throw new Csla.RowNotFoundException();

            try
            {
                _id = dr.GetGuid("Id");
                _codigoCnae = dr.GetInt32("CodigoCnae");
                _unidadeOrganizacionalId = dr.GetGuid("UnidadeOrganizacionalId");
                _codigoCnaeDescricao = dr.GetString("CodigoCnaeDescricao");
                _ativo = dr.GetBoolean("Ativo");
            }
            catch (Exception e)
            {
                // Any read or cast failure on these columns is rethrown as DataReaderException.
                throw new DataReaderException(e);
            }
        }

        private void FetchChildren(SafeDataReader dr)
        {
        }

        #endregion

        #region Ciclo de Vida do Objeto - Insert

        protected override void DataPortal_Insert()
        {
            // With an existing connection the method returns early, and the using block that would
            // open and dispose a connection is skipped.
            if (_existingConnection != null)
            {
                ExecuteInsert(_existingConnection);
                UpdateChildren(_existingConnection);
                return;
            }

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

        private void ExecuteInsert(CytatorSqlConnection cn)
        {
            using (var cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_EmpresaCnae_Add";

                AddInsertParameters(cm);
                try
                {
                    cm.ExecuteNonQuery();
                    // Recorded only when the insert succeeds; after a SqlException handled by
                    // CheckDataBaseRules this line is not reached.
                    _databaseConnection = cn.ConnectionString;
                }
                catch (SqlException ex)
                {
                    CheckDataBaseRules(ex);
                }
            }
        }

        private void AddInsertParameters(CytatorSqlCommand cm)
        {
            cm.Parameters.AddWithValue("@Id", _id);
            cm.Parameters.AddWithValue("@CodigoCnae", _codigoCnae);
            cm.Parameters.AddWithValue("@UnidadeOrganizacionalId", _unidadeOrganizacionalId);
            cm.Parameters.AddWithValue("@CodigoCnaeDescricao", _codigoCnaeDescricao);
            cm.Parameters.AddWithValue("@Ativo", _ativo);
        }
        #endregion

        #region Ciclo de Vida do Objeto - Update

        protected override void DataPortal_Update()
        {
            if (_existingConnection != null)
            {
                // An unchanged object skips the Update procedure, but UpdateChildren still runs.
                if (IsDirty)
                    ExecuteUpdate(_existingConnection);

                UpdateChildren(_existingConnection);
                return;
            }

            // Uses the connection string kept from the fetch or insert, not
            // CoreDatabase.PrincipalConnections as fetch, insert and delete do.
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
            }
        }

        private void ExecuteUpdate(CytatorSqlConnection cn)
        {
            using (var cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_EmpresaCnae_Update";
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
            cm.Parameters.AddWithValue("@CodigoCnae", _codigoCnae);
            cm.Parameters.AddWithValue("@UnidadeOrganizacionalId", _unidadeOrganizacionalId);
            cm.Parameters.AddWithValue("@CodigoCnaeDescricao", _codigoCnaeDescricao);
            cm.Parameters.AddWithValue("@Ativo", _ativo);
        }

        private void UpdateChildren(CytatorSqlConnection cn)
        {
        }
        
        #endregion

        #region Ciclo de vida do Objeto - Delete
        
        protected override void DataPortal_DeleteSelf()
        {
            // Deletes by the object's own key and goes through the same path as the static Delete.
            DataPortal_Delete(new DeleteCriteria(_id));
        }

        private void DataPortal_Delete(DeleteCriteria criteria)
        {
            if (_existingConnection != null)
            {
                ExecuteDelete(_existingConnection, criteria);
                return;
            }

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

        private void ExecuteDelete(CytatorSqlConnection cn, DeleteCriteria criteria)
        {
            using (var cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_EmpresaCnae_Delete";

                cm.Parameters.AddWithValue("@Id", criteria.Id);
                try
                {
                    // ExecuteNonQuery returns the number of affected rows, which Delete hands back
                    // to its caller.
                    criteria.RowCount = cm.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    CheckDataBaseRules(ex);
                }
            }
        }

        #endregion

        #region Ciclo de vida: save

        public override EmpresaCnae Save()
        {
            return base.Save();
        }
        
        #endregion

        #region Verificações de Erros de Banco de Dados

        /// <summary>
        /// The checks run in order, and the first constraint name found in the message decides the
        /// exception. Errors with number 50000, which SQL Server gives to RAISERROR messages raised
        /// with plain text, pass their own text on as a validation message. Anything else is
        /// rethrown.
        /// </summary>
        private void CheckDataBaseRules(SqlException ex)
        {
            if (ex.Message.Contains("FK_Principal_UnidadesOrganizacionais_Financeiro_EmpresaCnae"))
                throw new Csla.DatabaseValidationException(MensagemRestricao.FK_Principal_UnidadesOrganizacionais_Financeiro_EmpresaCnae);
            if (ex.Message.Contains("FK_Financeiro_Contratos_Financeiro_EmpresaCnae"))
                throw new Csla.DatabaseValidationException(string.Format(MensagemRestricao.FK_Financeiro_Contratos_Financeiro_EmpresaCnae));
            if (ex.Message.Contains("IX_Financeiro_EmpresaCnae_CodigoCnae_CodigoCnaeDescricao_UnidadeOrganizacionalId"))
                throw new Csla.DatabaseValidationException(MensagemRestricao.IX_Financeiro_EmpresaCnae_CodigoCnae_CodigoCnaeDescricao_UnidadeOrganizacionalId);

            if (ex.Number == 50000)
                throw new Csla.DatabaseValidationException(ex.Message);
            
            throw ex;
        }
        
        #endregion

        #region Métodos Try...

        /// <summary>
        /// Errors from Get are turned into the returned message by CatchGetBlock, with
        /// businessObject left null. When verificarHasData is true and the loaded object has no
        /// data, a not-found message naming the type is returned instead.
        /// </summary>
        public static Mensagem TryGet(System.Guid id, out EmpresaCnae businessObject, bool verificarHasData)
        {
            Mensagem mensagem = new Mensagem();
            businessObject = null;

            try
            {
                businessObject = EmpresaCnae.Get(id);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
                return mensagem;
            }

            if (verificarHasData && !businessObject.HasData)
            {
                mensagem = new Mensagem(string.Format(
                    MensagemErroSF.RegistroNaoEncontrado, businessObject.GetType().Name));
                return mensagem;
            }

            return mensagem;
        }

        /// <summary>
        /// Looks up the unit's CNAE list and loads the first entry whose CodigoCnae matches. If
        /// none matches, it returns the list lookup's message and businessObject stays null.
        /// </summary>
        public static Mensagem TryGetByCodigoEUnidadeOrganizacional(System.Guid unidadeOrganizacionalId, int codigoCnae, out EmpresaCnae businessObject)
        {
            businessObject = null;

            EmpresaCnaeViewListInfo list;

            Mensagem msg = EmpresaCnaeViewListInfo.TryGetByUnOrganizacionalId(unidadeOrganizacionalId, out list);

            if (!msg.Sucesso)
                return msg;

            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].CodigoCnae == codigoCnae)
                {
                    msg = EmpresaCnae.TryGet(list[i].Id, out businessObject);
                    return msg;
                }
            }
            
            return msg;
        }

        /// <summary>
        /// This overload always asks for the HasData check.
        /// </summary>
        public static Mensagem TryGet(Guid id, out EmpresaCnae businessObject)
        {
            return EmpresaCnae.TryGet(id, out businessObject, true);
        }

        public static Mensagem TryNew(out EmpresaCnae businessObject)
        {
            Mensagem mensagem = new Mensagem();
            businessObject = null;

            try
            {
                businessObject = EmpresaCnae.New();
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchNewBlock(ex, ref mensagem);
            }

            return mensagem;
        }

        /// <summary>
        /// After CatchDeleteBlock fills the message, it is replaced by the delete-failure text,
        /// which includes that message's exception text.
        /// </summary>
        public static Mensagem TryDelete(Guid id)
        {
            Mensagem mensagem = new Mensagem();
            try
            {
                EmpresaCnae.Delete(id);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchDeleteBlock(ex, ref mensagem);
                mensagem = new Mensagem(string.Format(MensagemErro.FalhaAoExcluirEmpresaCnae, mensagem.Exception.Message));
            }

            return mensagem;
        }

        /// <summary>
        /// The reference is passed by ref because Save returns the saved instance and the caller's
        /// variable is replaced with it. A null argument returns a message carrying the stack
        /// trace, and no save is attempted.
        /// </summary>
        public static Mensagem TrySave(ref EmpresaCnae businessObject)
        {
            Mensagem mensagem = new Mensagem();
            try
            {
                if (businessObject == null)
                    throw new ArgumentNullException("businessObject");
            }
            catch (Exception ex)
            {
                mensagem =
                    new Mensagem(string.Format(MensagemDefeitoSF.ArgumentoNulo, ex.StackTrace));
                return mensagem;
            }

            try
            {
                // The broken-rules message is set here. ApplyEdit and Save still run next, and an
                // exception from them replaces this message with the save-failure text.
                if (!businessObject.IsValid)
                {
                    mensagem =
                        new Mensagem(string.Format(MensagemErroSF.ObjetoNaoValido, businessObject.BrokenRulesCollection.ToString()));
                }

                businessObject.ApplyEdit();
                businessObject = businessObject.Save();
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchSaveBlock(ex, ref mensagem);
                mensagem = new Mensagem(string.Format(MensagemErro.FalhaAoSalvarEmpresaCnae, mensagem.Exception.Message));
            }

            return mensagem;
        }

        #endregion

        #region Métodos Adicionais

        /// <summary>
        /// An empty Guid returns an empty string without a database call. A failed lookup also
        /// gives an empty string, otherwise the result is the stored description.
        /// </summary>
        public static string ObterNome(Guid cnaeId)
        {
            string retorno = string.Empty;
            if (cnaeId == System.Guid.Empty)
                return retorno;

            EmpresaCnae businessObject;
            Mensagem msg = TryGet(cnaeId, out businessObject);
            if (msg.Sucesso)
                retorno = businessObject._codigoCnaeDescricao;

            return retorno;
        }

        #endregion

        #region Critérios

        /// <summary>
        /// Criteria classes are serializable so the data portal can carry them to the data access
        /// side.
        /// </summary>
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

        #endregion
    }
}
