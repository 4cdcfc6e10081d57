/*
 * Persists one additional-description record through stored procedures over a
 * CytatorSqlConnection: a condition and a description text, an order, an active flag and an
 * optional organizational-unit Guid. Static factories and the Try* facades go through the CSLA
 * DataPortal, which calls the DataPortal_* methods. Those methods either open a connection or
 * reuse ExistingConnection, and then hand it to the Execute* helpers. A successful fetch or insert
 * records the connection string in _databaseConnection, and a later update without
 * ExistingConnection reconnects with it. SQL errors pass through CheckDataBaseRules, and the Try*
 * methods turn exceptions into a returned Mensagem instead of throwing.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using Csla;
using Csla.Data;
using Csla.Security;
using Csla.Validation;
using CoreLibrary;
using OtimizaCsla;
using OtimizaCoreSF;
using PrincipalLibrary.Historicos;

namespace PrincipalLibrary.UnidadesOrganizacionais.DescricoesAdicionais
{
    /// <summary>
    /// Serializable so the DataPortal can move the object between client and server; its identity
    /// is the _id Guid returned by GetIdValue.
    /// </summary>
    [Serializable]
    public class DescricoesAdicionais : HistoricoBusinessBase<DescricoesAdicionais>
    {
        #region declaração dos atributos

        private Guid _id = Guid.NewGuid();
        private int _ordem;
        private string _condicao = string.Empty;
        private string _descricao = string.Empty;
        /// <summary>
        /// Guid.Empty means no organizational unit; the insert and update parameter builders send
        /// it to the database as NULL.
        /// </summary>
        private Guid _financeiro_UnidadesOrganizacionaisId = Guid.Empty;
        /// <summary>
        /// New objects start active.
        /// </summary>
        private bool _ativo = true;
        /// <summary>
        /// Connection string captured during a fetch or after a successful insert;
        /// DataPortal_Update opens its own connection with it when ExistingConnection is not set.
        /// </summary>
        private string _databaseConnection;
        /// <summary>
        /// When set, insert, update and delete run on this caller-supplied connection instead of
        /// opening one, and this class never disposes it.
        /// </summary>
        private CytatorSqlConnection _existingConnection;

        #endregion

        /// <summary>
        /// Lets a caller share one open connection across several saves; the setter does not call
        /// PropertyHasChanged, so assigning it leaves IsDirty unchanged.
        /// </summary>
        [NotNotifyPropertyChange]
        public CoreLibrary.CytatorSqlConnection ExistingConnection
        {
            get { return _existingConnection; }
            set { _existingConnection = value; }
        }

        #region propriedades comportamentais

        #region propriedade ID

        /// <summary>
        /// Read-only key; DataObjectField marks it as the primary key for data-bound controls.
        /// </summary>
        [DataObjectField(true, false)]
        public Guid ID
        {
            get { return _id; }
        }

        #endregion

        #region propriedade ordem

        public int Ordem
        {
            get { return this._ordem; }
            set
            {
                // Notifies and marks the object dirty only on a real change, so reassigning the
                // same order leaves IsDirty untouched.
                if (!this._ordem.Equals(value))
                {
                    this._ordem = value;
                    this.PropertyHasChanged("Ordem");
                }
            }
        }

        #endregion

        #region propriedade condicao

        [DisplayName("Condição")]
        public string Condicao
        {
            get { return _condicao; }
            set
            {
                // Null becomes empty and the text is trimmed before the comparison, so "  ABC "
                // stored over "ABC" triggers no change, and an all-blank value becomes empty and
                // fails StringRequired.
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!_condicao.Equals(value))
                {
                    _condicao = value;
                    PropertyHasChanged("Condicao");
                }
            }
        }

        #endregion

        #region propriedade descricao

        /// <summary>
        /// Get and sets the Description value
        /// </summary>
        [DisplayName("Descrição")]
        public string Descricao
        {
            get { return _descricao; }
            set
            {
                // Same normalisation as Condicao: null becomes empty and surrounding spaces are
                // dropped before the change check.
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!_descricao.Equals(value))
                {
                    _descricao = value;
                    PropertyHasChanged("Descricao");
                }
            }
        }

        #endregion

        #region propriedade Financeiro_UnidadesOrganizacionaisId

        public Guid Financeiro_UnidadesOrganizacionaisId
        {
            get { return _financeiro_UnidadesOrganizacionaisId; }
            set
            {
                // No validation rule covers this field, so Guid.Empty is accepted and saved as
                // NULL.
                if (!_financeiro_UnidadesOrganizacionaisId.Equals(value))
                {
                    _financeiro_UnidadesOrganizacionaisId = value;
                    PropertyHasChanged("Financeiro_UnidadesOrganizacionaisId");
                }
            }
        }


        #endregion

        #region propriedade Ativo

        public bool Ativo
        {
            get { return this._ativo; }
            set
            {
                if (!this._ativo.Equals(value))
                {
                    this._ativo = value;
                    this.PropertyHasChanged("Ativo");
                }
            }
        }

        #endregion

        #endregion

        #region métodos comuns

        /// <summary>
        /// Supplies the key CSLA uses to compare business objects for equality.
        /// </summary>
        protected override object GetIdValue()
        {
            return _id;
        }

        #endregion

        #region regra de negócio

        private void AddCustomRules()
        {
        }

        /// <summary>
        /// Condicao must be non-empty and at most 255 characters, and Descricao must be non-empty
        /// with no length rule here. A freshly created object therefore starts with two broken
        /// rules, because both strings default to empty.
        /// </summary>
        private void AddCommonRules()
        {
            ValidationRules.AddRule(CommonRules.StringRequired, "Condicao");
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Condicao", 255));
            ValidationRules.AddRule(CommonRules.StringRequired, "Descricao");
        }

        /// <summary>
        /// Common rules are registered before custom ones; AddCustomRules registers nothing.
        /// </summary>
        protected override void AddBusinessRules()
        {
            AddCommonRules();
            AddCustomRules();
        }

        #endregion

        #region regra de autorização

        /// <summary>
        /// Each Can* method only checks one role of the current CSLA principal; the methods do not
        /// block Get, New, Delete or Save by themselves.
        /// </summary>
        public static bool CanGetObject()
        {
            return Csla.ApplicationContext.User.IsInRole("Financeiro_DescricoesAdicionaisGet");
        }

        public static bool CanAddObject()
        {
            return Csla.ApplicationContext.User.IsInRole("Financeiro_DescricoesAdicionaisAdd");
        }

        public static bool CanUpdateObject()
        {
            return Csla.ApplicationContext.User.IsInRole("Financeiro_DescricoesAdicionaisUpdate");
        }

        public static bool CanDeleteObject()
        {
            return Csla.ApplicationContext.User.IsInRole("Financeiro_DescricoesAdicionaisDelete");
        }
        #endregion

        #region padrão de objetos de negócios

        /// <summary>
        /// Construtor protegido
        /// </summary>
        protected DescricoesAdicionais() { }

        /// <summary>
        /// RunLocal on DataPortal_Create keeps creation on the client with no database call; the
        /// result is new and carries broken rules for the empty strings.
        /// </summary>
        public static DescricoesAdicionais New()
        {
            return DataPortal.Create<DescricoesAdicionais>();
        }

        /// <summary>
        /// Fetches by key through DataPortal_Fetch; if ReadData returns false, the returned object
        /// keeps its constructor defaults instead of stored values, which is why TryGet checks
        /// HasData.
        /// </summary>
        public static DescricoesAdicionais Get(Guid id)
        {
            return DataPortal.Fetch<DescricoesAdicionais>(new Criteria(id));
        }

        /// <summary>
        /// Deletes by key without fetching first and returns the RowCount that ExecuteDelete copied
        /// from ExecuteNonQuery onto the criteria.
        /// </summary>
        public static int Delete(Guid id)
        {
            DeleteCriteria criteria = new DeleteCriteria(id);
            DataPortal.Delete(criteria);
            return criteria.RowCount;
        }

        #region transações no DataBase

        [RunLocal]
        protected override void DataPortal_Create()
        {
            // Only runs validation, so the broken rules of the new object are populated at once;
            // no row exists until an insert.
            ValidationRules.CheckRules();
        }

        private void DataPortal_Fetch(Criteria criteria)
        {
            // Fetch always opens a fresh connection from CoreDatabase.PrincipalConnections and
            // does not use ExistingConnection.
            using (var cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
            {
                try
                {
                    cn.Open();
                }
                catch (Exception ex)
                {
                    // A failure to open is rethrown as DatabaseConnectionException carrying the
                    // connection, which keeps it distinct from errors raised by the procedure.
                    throw new DatabaseConnectionException(cn.SqlConnection, ex);
                }
                
                ExecuteFetch(cn, criteria);
            }
        }

        private void ExecuteFetch(CytatorSqlConnection cn,Criteria criteria)
        {
            
            using (var cmd = cn.CreateCommand())
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "Fiscal_NfseDescricoesAdicionais_Get";

                cmd.Parameters.AddWithValue("@ID",criteria.ID);

                using (var dr = new SafeDataReader(cmd.ExecuteReader()))
                {
                    // Recorded before any row is read, so a later update without
                    // ExistingConnection reconnects to the same database even when no row was
                    // found.
                    _databaseConnection = cn.ConnectionString;

                    // When ReadData reports no row, FetchObject is skipped but validation still
                    // runs, so the defaults show as broken rules.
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
        /// <summary>
        /// Método que busca os atributos simples do objeto
        /// </summary>
        /// <param name="dr"></param>
        private void FetchObject(SafeDataReader dr)
        {
            try
            {
                // Fields are assigned directly and bypass the setters, so no change notification
                // fires and the stored Condicao and Descricao are not trimmed.
                _id = dr.GetGuid("ID");
                _ordem = dr.GetInt32("Ordem");
                _condicao = dr.GetString("Condicao");
                _descricao = dr.GetString("Descricao");
                // The column name differs from the property name, so renaming either side requires
                // keeping this mapping in step.
                _financeiro_UnidadesOrganizacionaisId = dr.GetGuid("Principal_UnidadesOrganizacionaisId");
                _ativo = dr.GetBoolean("Ativo");
            }
            catch (Exception ex)
            {
                // Any read failure, such as a missing column, is rethrown as DataReaderException
                // and the rule check below is skipped.
                throw new DataReaderException(ex);
            }
            // Runs after loading, so the broken rules reflect the stored data; for example, a row
            // whose Condicao is longer than 255 characters loads but is invalid.
            ValidationRules.CheckRules();
        }
        /// <summary>
        /// Método que busca os objetos-filho
        /// </summary>
        /// <param name="dr"></param>
        private void FetchChildren(SafeDataReader dr)
        {
            
        }

        /// <summary>
        /// Runs the insert on ExistingConnection when one is set, otherwise on a new connection
        /// from PrincipalConnections; UpdateChildren follows the row insert and has an empty body.
        /// </summary>
        protected override void DataPortal_Insert()
        {
            if (_existingConnection != null)
            {
                ExecuteInsert(_existingConnection);
                UpdateChildren(_existingConnection);
            }
            else
            {
                using (var cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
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
            
            using (var cmd = cn.CreateCommand())
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "Fiscal_NfseDescricoesAdicionais_Add";
                
                // @ID is the Guid generated at construction, so the key is known before the row
                // exists.
                AddInsertParameters(cmd);
                
                try
                {
                    cmd.ExecuteNonQuery();
                    // Recorded only after the procedure succeeds; a failed insert leaves the
                    // previous value.
                    _databaseConnection = cn.ConnectionString;
                }
                catch (SqlException ex)
                {
                    // CheckDataBaseRules throws in both of its branches, so a failed insert never
                    // reaches the connection-string assignment.
                    CheckDataBaseRules(ex);
                }
            }

        }

        private void AddInsertParameters(CytatorSqlCommand cm)
        {
            cm.Parameters.AddWithValue("@ID", _id);
            cm.Parameters.AddWithValue("@Ordem", _ordem);
            cm.Parameters.AddWithValue("@Condicao", _condicao);
            cm.Parameters.AddWithValue("@Descricao", _descricao);

            // An empty Guid is sent as a parameter typed UniqueIdentifier with a DBNull value, so
            // the procedure receives NULL instead of an all-zero Guid.
            if (_financeiro_UnidadesOrganizacionaisId != Guid.Empty)
                cm.Parameters.AddWithValue("@Principal_UnidadesOrganizacionaisId", _financeiro_UnidadesOrganizacionaisId);
            else
                cm.Parameters.Add("@Principal_UnidadesOrganizacionaisId", SqlDbType.UniqueIdentifier, -1).Value = DBNull.Value;

            cm.Parameters.AddWithValue("@Ativo", _ativo);
        }

        /// <summary>
        /// Skips the update procedure when IsDirty is false but still calls UpdateChildren. Without
        /// ExistingConnection it reconnects with _databaseConnection, which is set only by a fetch
        /// or an insert of this instance.
        /// </summary>
        protected override void DataPortal_Update()
        {
            if (_existingConnection != null)
            {
                if (IsDirty)
                    ExecuteUpdate(_existingConnection);

                UpdateChildren(_existingConnection);
            }
            else
            {
                using (var cn = new CytatorSqlConnection(_databaseConnection))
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
        }

        /// <summary>
        /// Errors from the update procedure take the same CheckDataBaseRules path as insert and
        /// delete.
        /// </summary>
        private void ExecuteUpdate(CytatorSqlConnection cn)
        {
            
            using (var cmd = cn.CreateCommand())
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "Fiscal_NfseDescricoesAdicionais_Update";

                AddUpdateParameters(cmd);

                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    CheckDataBaseRules(ex);
                }
            }

        }

        /// <summary>
        /// Sends the same parameter set as AddInsertParameters, so a column added to one builder
        /// must also be added to the other.
        /// </summary>
        private void AddUpdateParameters(CytatorSqlCommand cm)
        {

            cm.Parameters.AddWithValue("@ID", _id);
            cm.Parameters.AddWithValue("@Ordem", _ordem);
            cm.Parameters.AddWithValue("@Condicao", _condicao);
            cm.Parameters.AddWithValue("@Descricao", _descricao);

            if (_financeiro_UnidadesOrganizacionaisId != Guid.Empty)
                cm.Parameters.AddWithValue("@Principal_UnidadesOrganizacionaisId", _financeiro_UnidadesOrganizacionaisId);
            else
                cm.Parameters.Add("@Principal_UnidadesOrganizacionaisId", SqlDbType.UniqueIdentifier, -1).Value = DBNull.Value;

            cm.Parameters.AddWithValue("@Ativo", _ativo);
        }

        private void UpdateChildren(CytatorSqlConnection cn)
        {
        }

        /// <summary>
        /// Self-delete routes to the criteria-based delete with this object's own _id, so both
        /// paths share the same connection handling.
        /// </summary>
        protected override void DataPortal_DeleteSelf()
        {
            DataPortal_Delete(new DeleteCriteria(_id));
        }

        /// <summary>
        /// Unlike fetch, delete uses ExistingConnection when one is set.
        /// </summary>
        private void DataPortal_Delete(DeleteCriteria criteria)
        {
            if (_existingConnection != null)
                ExecuteDelete(_existingConnection, criteria);
            else
            {
                using (var cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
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
           
            using (var cmd = cn.CreateCommand())
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "Fiscal_NfseDescricoesAdicionais_Delete";

                cmd.Parameters.AddWithValue("@ID", criteria.Id);

                try
                {
                    // Stores the number of affected rows on the criteria so the static Delete can
                    // return it.
                    criteria.RowCount = cmd.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    CheckDataBaseRules(ex);
                }
            }
        }

        #endregion

        #region include de objetos-filhos

        /// <summary>
        /// Builds an object from the reader's current row for a parent collection, and FetchObject
        /// also validates it. MarkOld flags it as already stored, so a later save updates it
        /// instead of inserting it.
        /// </summary>
        internal static DescricoesAdicionais GetChild(SafeDataReader dr)
        {
            DescricoesAdicionais child = new DescricoesAdicionais();
            child.FetchObject(dr);
            child.MarkOld();
            return child;
        }

        /// <summary>
        /// Deletes the row only when the child is dirty and already stored; a clean or new child is
        /// left alone. Afterwards MarkNew flags it as not in the database, so saving it again would
        /// insert it.
        /// </summary>
        internal void DeleteChild(CytatorSqlConnection cn)
        {
            if (!this.IsDirty)
                return;

            if (this.IsNew)
                return;

            ExecuteDelete(cn, new DeleteCriteria(_id));
            
            MarkNew();
        }

        #endregion

        #region Data Portal method overloads

        /// <summary>
        /// Delegates to the base save; callers must keep the returned instance, which TrySave
        /// assigns back through its ref parameter.
        /// </summary>
        public override DescricoesAdicionais Save()
        {
            return base.Save();
        }

        #endregion

        #region classe Criteria

        /// <summary>
        /// Serializable so the key can travel through the DataPortal to DataPortal_Fetch.
        /// </summary>
        [Serializable]
        protected class Criteria
        {
            public Guid ID;

            public Criteria(Guid id)
            {
                ID = id;
            }
        }
        #endregion

        #region classe DeleteCriteria

        /// <summary>
        /// Carries the key in and the affected row count back out; ExecuteDelete sets RowCount.
        /// </summary>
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

        #endregion

        #region validação de regras no banco

        /// <summary>
        /// SQL Server assigns number 50000 to RAISERROR messages given as text, so those errors are
        /// rethrown as DatabaseValidationException with the procedure's message; every other SQL
        /// error is rethrown as the same exception object.
        /// </summary>
        private void CheckDataBaseRules(SqlException ex)
        {
            if (ex.Number == 50000)
                throw new DatabaseValidationException(ex.Message);
            else
                throw ex;
        }

        #endregion
        #endregion

        #region Facades

        /// <summary>
        /// Fetch errors are not thrown: CatchGetBlock turns them into the returned Mensagem and
        /// businessObject stays null. With verificarHasData set, an object without data gives a
        /// not-found message naming the type, while businessObject stays assigned.
        /// </summary>
        public static Mensagem TryGet(Guid id, out DescricoesAdicionais businessObject, bool verificarHasData)
        {
            Mensagem mensagem = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = Get(id);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
                return mensagem;
            }
            if (verificarHasData)
                if (!businessObject.HasData)
                {
                    mensagem = new Mensagem(string.Format(MensagemErroSF.RegistroNaoEncontrado, businessObject.GetType().Name));
                    return mensagem;
                }
            return mensagem;
        }

        /// <summary>
        /// Shorthand that always checks HasData.
        /// </summary>
        public static Mensagem TryGet(Guid id, out DescricoesAdicionais businessObject)
        {
            return TryGet(id, out businessObject, true);
        }

        /// <summary>
        /// Finds the unit's entries through the view list and loads one of them. An empty list
        /// returns the lookup's message with businessObject null, so callers must check both the
        /// message and the object.
        /// </summary>
        public static Mensagem TryGetPorUnOrganizacional(Guid unOrganizacionalId, out DescricoesAdicionais businessObject)
        {
            Mensagem mensagem = new Mensagem();
            businessObject = null;

            DescricoesAdicionaisViewListInfo viewListInfo;
            mensagem = DescricoesAdicionaisViewListInfo.TryGetByUnidadeOrganizacionalId(unOrganizacionalId, out viewListInfo);

            if (!mensagem.Sucesso) return mensagem;

            if (viewListInfo.Count == 0) return mensagem;

            try
            {
                // Only viewListInfo[0] is loaded, even when the unit has several entries; the
                // order of the list decides which one.
                businessObject = Get(viewListInfo[0].ID);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
            }

            return mensagem;
        }

        public static Mensagem TryNew(out DescricoesAdicionais businessObject)
        {
            Mensagem mensagem = new Mensagem();
            businessObject = null;
            try
            {
                // A failure in DataPortal_Create becomes a message, and businessObject stays null.
                businessObject = New();
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchNewBlock(ex, ref mensagem);
            }
            return mensagem;
        }

        public static Mensagem TryDelete(Guid id)
        {
            Mensagem mensagem = new Mensagem();
            try
            {
                Delete(id);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchDeleteBlock(ex, ref mensagem);
                // The handler's message is replaced by the FalhaAoExcluir text, built from the
                // exception that the handler captured in mensagem.
                mensagem = new Mensagem(string.Format(Mensagens.MensagemErro.FalhaAoExcluir, mensagem.Exception.Message));
            }
            return mensagem;
        }

        public static Mensagem TrySave(ref DescricoesAdicionais businessObject)
        {
            Mensagem mensagem = new Mensagem();
            try
            {
                // A null argument is thrown and caught at once only to build a message containing
                // the stack trace; nothing reaches the DataPortal.
                if (businessObject == null)
                    throw new ArgumentNullException("businessObject");
            }
            catch (Exception ex)
            {
                mensagem = new Mensagem(string.Format(MensagemDefeitoSF.ArgumentoNulo, ex.StackTrace));
                return mensagem;
            }
            try
            {
                // Invalid objects are not sent; the message lists BrokenRulesCollection, which for
                // a fresh object holds the two required-field rules.
                if (!businessObject.IsValid)
                {
                    mensagem = new Mensagem(string.Format(MensagemErroSF.ObjetoNaoValido, businessObject.BrokenRulesCollection.ToString()));
                    return mensagem;
                }
                // ApplyEdit commits any pending edit level before the save, and the saved instance
                // then replaces the caller's reference.
                businessObject.ApplyEdit();
                businessObject = businessObject.Save();
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchSaveBlock(ex, ref mensagem);
                // As in TryDelete, the handler's message is replaced by FalhaAoSalvar built from
                // the captured exception.
                mensagem = new Mensagem(string.Format(Mensagens.MensagemErro.FalhaAoSalvar, mensagem.Exception.Message));
            }
            return mensagem;
        }

        #endregion
    }
}
