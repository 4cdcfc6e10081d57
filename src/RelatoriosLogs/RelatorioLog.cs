/*
 * Keeps one log record of a report request served through the web services, as a CSLA editable
 * object that loads, inserts, updates and deletes its row through stored procedures. The static
 * factories go through the DataPortal, which calls the DataPortal_ methods. Those methods open a
 * connection, or reuse ExistingConnection when a caller supplies one, and hand it to the Execute
 * methods. The connection string of the last fetch or insert is kept and reused by later updates.
 * The Try methods wrap the factories and Save and turn exceptions into a Mensagem, while GeraLog
 * builds, times and saves a complete record in one call.
 */
using System;
using System.ComponentModel;
using System.Data;
using CoreLibrary;
using Csla;
using Csla.Data;
using Csla.Validation;
using System.IO;
using System.Text;
using OtimizaCsla;
using OtimizaCoreSF;

namespace PrincipalLibrary.RelatoriosLogs {
    /// <summary>
    /// Tabela que armazena os relatórios que foram gerados e chamados através dos serviços Web.
    /// </summary>
    [Serializable]
    public class RelatorioLog : BusinessBase<RelatorioLog> {
        #region Atributos
        /// <summary>
        /// A new object gets a fresh key when it is constructed. FetchObject replaces it with the
        /// stored key, and GetIdValue reports it as the object's identity.
        /// </summary>
        private Guid _id = Guid.NewGuid();
        private String _servico = string.Empty;
        /// <summary>
        /// This field and _resposta both start at the moment the object is built. Their text forms
        /// are therefore never empty on a new record, and the required-date rules pass until other
        /// values are set.
        /// </summary>
        private SmartDate _solicitacao = new SmartDate(DateTime.Now);
        private String _usuarioLogin = string.Empty;
        private SmartDate _resposta = new SmartDate(DateTime.Now);
        /// <summary>
        /// Seconds between request and response. GeraLog fills it from ConverterToFloat, rounded to
        /// three decimals.
        /// </summary>
        private Double _tempoProcessamento;
        private String _descricao = string.Empty;
        private String _tipoServico = string.Empty;
        private String _parametros = string.Empty;
        /// <summary>
        /// Empty means no address. The insert and update parameter builders send an empty value as
        /// database NULL.
        /// </summary>
        private String _ipSolicitante = string.Empty;

        /// <summary>
        /// Connection string recorded by ExecuteFetch and ExecuteInsert. DataPortal_Update opens
        /// its own connection on it, so an object saved on its own must have been fetched or
        /// inserted first.
        /// </summary>
        private string _databaseConnection;

        /// <summary>
        /// When set, insert, update and delete run on this connection instead of opening one, and
        /// they never open or dispose it themselves.
        /// </summary>
        private CytatorSqlConnection _existingConnection;
        #endregion

        #region Propriedades de Negócio
        /// <summary>
        /// The setter calls no PropertyHasChanged, so assigning a connection does not mark the
        /// object dirty or rerun the rules.
        /// </summary>
        [NotNotifyPropertyChange()]
        public CytatorSqlConnection ExistingConnection {
            get { return _existingConnection; }
            set { _existingConnection = value; }
        }

        /// <summary>
        /// Campo de chave primária na tabela 'RelatorioLog'.
        /// </summary>
        [DataObjectField(true, false)]
        public Guid Id {
            get { return _id; }
        }

        /// <summary>
        /// Campo da tabela 'RelatorioLog'.
        /// </summary>
        public String Servico {
            get {
                return _servico;
            }
            // Every string setter in this class follows this pattern: null becomes empty, the
            // value is trimmed, and PropertyHasChanged runs only when the trimmed value differs.
            // Assigning "  x " over "x" therefore leaves the object clean.
            set {
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!_servico.Equals(value)) {
                    _servico = value;
                    PropertyHasChanged("Servico");
                }
            }
        }

        /// <summary>
        /// Campo da tabela 'RelatorioLog'.
        /// </summary>
        public DateTime Solicitacao {
            get {
                return this._solicitacao.Date;
            }
            set {
                // The DateTime is compared first so that assigning the same instant again does not
                // mark the object dirty. A new SmartDate is built rather than editing the old one.
                if (!_solicitacao.Date.Equals(value)) {
                    this._solicitacao = new SmartDate(value);
                    PropertyHasChanged("Solicitacao");
                }
            }
        }

        /// <summary>
        /// Text view of the same SmartDate as Solicitacao. The required rule is attached to this
        /// property because an empty date shows up as empty text.
        /// </summary>
        public string SolicitacaoString {
            get {
                return this._solicitacao.Text;
            }
            set {
                if (value == null) value = string.Empty;
                // Setting Text makes SmartDate parse the string. An empty string gives an empty
                // date, which the StringRequired rule on this property then reports.
                if (!this._solicitacao.Equals(value)) {
                    this._solicitacao.Text = value;
                    this.PropertyHasChanged("SolicitacaoString");
                }
            }
        }

        /// <summary>
        /// Campo da tabela 'RelatorioLog'.
        /// </summary>
        public String UsuarioLogin {
            get {
                return _usuarioLogin;
            }
            set {
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!_usuarioLogin.Equals(value)) {
                    _usuarioLogin = value;
                    PropertyHasChanged("UsuarioLogin");
                }
            }
        }

        /// <summary>
        /// Campo da tabela 'RelatorioLog'.
        /// </summary>
        public DateTime Resposta {
            get {
                return this._resposta.Date;
            }
            set {
                // Same pattern as Solicitacao: only a different instant raises a change.
                if (!_resposta.Date.Equals(value)) {
                    this._resposta = new SmartDate(value);
                    PropertyHasChanged("Resposta");
                }
            }
        }

        public string RespostaString {
            get {
                return this._resposta.Text;
            }
            set {
                if (value == null) value = string.Empty;
                if (!this._resposta.Equals(value)) {
                    this._resposta.Text = value;
                    this.PropertyHasChanged("RespostaString");
                }
            }
        }

        /// <summary>
        /// Campo da tabela 'RelatorioLog'.
        /// </summary>
        public Double TempoProcessamento {
            get {
                return _tempoProcessamento;
            }
            set {
                // Double.Equals treats two NaN values as equal, so assigning NaN twice raises only
                // one change.
                if (!_tempoProcessamento.Equals(value)) {
                    _tempoProcessamento = value;
                    PropertyHasChanged("TempoProcessamento");
                }
            }
        }

        /// <summary>
        /// Campo da tabela 'RelatorioLog'.
        /// </summary>
        public String Descricao {
            get {
                return _descricao;
            }
            set {
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!_descricao.Equals(value)) {
                    _descricao = value;
                    PropertyHasChanged("Descricao");
                }
            }
        }

        /// <summary>
        /// Campo da tabela 'RelatorioLog'.
        /// </summary>
        public String TipoServico {
            get { return this._tipoServico; }
            set {
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!_tipoServico.Equals(value)) {
                    _tipoServico = value;
                    PropertyHasChanged("TipoServico");
                }
            }
        }

        /// <summary>
        /// Campo da tabela 'RelatorioLog'.
        /// </summary>
        public String Parametros {
            get { return _parametros; }
            set {
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!_parametros.Equals(value)) {
                    _parametros = value;
                    PropertyHasChanged("Parametros");
                }
            }
        }

        /// <summary>
        /// Campo da tabela 'RelatorioLog'.
        /// </summary>
        public String IpSolicitante {
            get {
                return _ipSolicitante;
            }
            set {
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!_ipSolicitante.Equals(value)) {
                    _ipSolicitante = value;
                    PropertyHasChanged("IpSolicitante");
                }
            }
        }
        #endregion

        #region Chave Primária
        /// <summary>
        /// Returns the primary key, which CSLA uses as the object's identity value.
        /// </summary>
        protected override object GetIdValue() {
            return _id;
        }
        #endregion

        #region AddBusinessRules
        /// <summary>
        /// Empty hook for rules beyond the common ones. AddBusinessRules calls it after
        /// AddCommonRules.
        /// </summary>
        private void AddCustomRules() {
        }

        private void AddCommonRules() {
            // Required rules fail on an empty string. Because the setters turn null into an empty
            // trimmed string, a value made only of spaces also fails.
            this.ValidationRules.AddRule(CommonRules.StringRequired, "Servico");
            // Length limits are 50 characters for Servico and 30 each for UsuarioLogin and
            // TipoServico. Descricao and Parametros are required but have no length limit here.
            this.ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Servico", 50));
            this.ValidationRules.AddRule(CommonRules.StringRequired, "SolicitacaoString");
            // Links the DateTime property to its text twin in both directions, so setting
            // Solicitacao reruns the required rule on SolicitacaoString and the reverse.
            this.ValidationRules.AddDependantProperty("Solicitacao", "SolicitacaoString", true);
            this.ValidationRules.AddRule(CommonRules.StringRequired, "UsuarioLogin");
            this.ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("UsuarioLogin", 30));
            this.ValidationRules.AddRule(CommonRules.StringRequired, "RespostaString");
            this.ValidationRules.AddDependantProperty("Resposta", "RespostaString", true);
            this.ValidationRules.AddRule(CommonRules.StringRequired, "Descricao");
            this.ValidationRules.AddRule(CommonRules.StringRequired, "TipoServico");
            this.ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("TipoServico", 30));
            this.ValidationRules.AddRule(CommonRules.StringRequired, "Parametros");
            // The IP has a length limit only and is optional; 45 characters fits any IPv6 address,
            // an IPv4-mapped one included.
            this.ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("IpSolicitante", 45));
        }

        protected override void AddBusinessRules() {
            this.AddCommonRules();
            this.AddCustomRules();
        }
        #endregion

        #region Autorização
        /// <summary>
        /// Each of these four checks returns whether the current CSLA user holds the role named for
        /// its operation.
        /// </summary>
        public static bool CanGetObject() {
            return Csla.ApplicationContext.User.IsInRole("RelatoriosLogsGet");
        }

        public static bool CanAddObject() {
            return Csla.ApplicationContext.User.IsInRole("RelatoriosLogsAdd");
        }

        public static bool CanUpdateObject() {
            return Csla.ApplicationContext.User.IsInRole("RelatoriosLogsUpdate");
        }

        public static bool CanDeleteObject() {
            return Csla.ApplicationContext.User.IsInRole("RelatoriosLogsDelete");
        }
        #endregion

        #region Construtores e Factory

        /// <summary>
        /// Cria o objeto '<see cref="RelatorioLog"/>'.
        /// </summary>
        protected RelatorioLog() {
        }

        /// <summary>
        /// Cria um novo objeto '<see cref="RelatorioLog"/>'.
        /// </summary>
        /// <returns>Retorna uma instância de '<see cref="RelatorioLog"/>'.</returns>
        public static RelatorioLog New() {
            // The DataPortal calls DataPortal_Create, which runs locally and checks rules. The new
            // object therefore starts with broken rules for its empty required strings.
            return DataPortal.Create<RelatorioLog>();
        }

        /// <summary>
        /// Carrega um objeto '<see cref="RelatorioLog"/>'.
        /// </summary>
        /// <param name="id">Id do Objeto.</param>
        public static RelatorioLog Get(Guid id) {
            // Goes through the DataPortal to DataPortal_Fetch with the key wrapped in a Criteria.
            return DataPortal.Fetch<RelatorioLog>(new Criteria(id));
        }

        /// <summary>
        /// Exclui o objeto  '<see cref="RelatorioLog"/>'.
        /// </summary>
        /// <param name="id">Id do Objeto.</param>
        public static int Delete(Guid id) {
            // The criteria object carries the key in, and ExecuteDelete writes the affected row
            // count into it, which is returned. A value of 0 means the procedure reported no rows
            // affected.
            DeleteCriteria criteria = new DeleteCriteria(id);
            DataPortal.Delete(criteria);
            return criteria.RowCount;
        }
        #endregion

        #region Create

        [RunLocal]
        protected override void DataPortal_Create() {
            // Only validates, since creating a record needs no database access. That is why the
            // method runs locally.
            this.ValidationRules.CheckRules();
        }
        #endregion

        #region Fetch

        /// <summary>
        /// Carrega a instância o objeto '<see cref="RelatorioLog"/>'.
        /// </summary>
        private void DataPortal_Fetch(Criteria criteria) {
            // Opening is wrapped so that a failure surfaces as DatabaseConnectionException
            // carrying the connection, kept apart from query errors.
            using (CytatorSqlConnection cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections)) {
				try {
					cn.Open();
				} catch (Exception ex) {
					throw new DatabaseConnectionException(cn.SqlConnection, ex);
				}
                ExecuteFetch(cn, criteria);
            }
        }

        private void ExecuteFetch(CytatorSqlConnection cn, Criteria criteria) {
            using (CytatorSqlCommand cm = cn.CreateCommand()) {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Principal_RelatorioLog_Get";
                cm.Parameters.AddWithValue("@Id", criteria.Id);
                using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader())) {
                    // Recorded before reading, so later updates reuse this database even when no
                    // row was found.
                    _databaseConnection = cn.ConnectionString;
                    // When ReadData returns false, the object keeps its default values, gets its
                    // rules checked and is returned as it is. TryGet then tests HasData to tell
                    // this case apart.
                    if (!ReadData(dr)) {
                        this.ValidationRules.CheckRules();
						return;
					}
                    FetchObject(dr);
                    FetchChildren(dr);
                }
            }
        }

        /// <summary>
        /// Reads one row by column name. SafeDataReader returns empty strings for NULL text
        /// columns, so a NULL IpSolicitante comes back empty, matching how the parameter builders
        /// send empty as NULL. Any reading error is rethrown as DataReaderException.
        /// </summary>
        private void FetchObject(SafeDataReader dr) {
            try {
                // RelatorioLog
                this._id = dr.GetGuid("Id");
                this._servico = dr.GetString("Servico");
                // Each date keeps the current EmptyIsMin setting of its field and is read as local
                // time.
                this._solicitacao = dr.GetSmartDate("Solicitacao", this._solicitacao.EmptyIsMin, DateTimeKind.Local);
                this._usuarioLogin = dr.GetString("UsuarioLogin");
                this._resposta = dr.GetSmartDate("Resposta", this._resposta.EmptyIsMin, DateTimeKind.Local);
                this._tempoProcessamento = dr.GetDouble("TempoProcessamento");
                this._descricao = dr.GetString("Descricao");
                this._tipoServico = dr.GetString("TipoServico");
                this._parametros = dr.GetString("Parametros");
                this._ipSolicitante = dr.GetString("IpSolicitante");
            } catch (Exception ex) {
                throw new DataReaderException(ex);
            }
            // Rules are checked after loading, so a stored row that breaks them shows as invalid.
            this.ValidationRules.CheckRules();
        }

        private void FetchChildren(SafeDataReader dr) {
        }
        #endregion

        #region Insert

        protected override void DataPortal_Insert() {
            // Chamado quando é uma sub-classe
            if (_existingConnection != null) {
                ExecuteInsert(_existingConnection);
                UpdateChildren(_existingConnection);
                return;
            }

            // Without a shared connection, a new one is opened on the main database and disposed
            // when the insert ends.
            using (CytatorSqlConnection cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections)) {
				try {
					cn.Open();
				} catch (Exception ex) {
					throw new DatabaseConnectionException(cn.SqlConnection, ex);
				}
                ExecuteInsert(cn);
                UpdateChildren(cn);
            }
        }

        private void ExecuteInsert(CytatorSqlConnection cn) {
            using (CytatorSqlCommand cm = cn.CreateCommand()) {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Principal_RelatorioLog_Add";
                AddInsertParameters(cm);
                try {
                    cm.ExecuteNonQuery();
                    // Set only after the insert succeeds, so a failed insert records no connection
                    // for later updates.
                    _databaseConnection = cn.ConnectionString;
                } catch (System.Data.SqlClient.SqlException ex) {
                    // CheckDataBaseRules always throws, so a SqlException never leaves this method
                    // silently.
                    CheckDataBaseRules(ex);
                }
            }
        }

        private void AddInsertParameters(CytatorSqlCommand cm) {
            cm.Parameters.AddWithValue("@Id", this._id); // PK
            cm.Parameters.AddWithValue("@Servico", this._servico);
            cm.Parameters.AddWithValue("@Solicitacao", this._solicitacao.DBValue);
            cm.Parameters.AddWithValue("@UsuarioLogin", this._usuarioLogin);
            cm.Parameters.AddWithValue("@Resposta", this._resposta.DBValue);
            cm.Parameters.AddWithValue("@TempoProcessamento", this._tempoProcessamento);
            cm.Parameters.AddWithValue("@Descricao", this._descricao);
            cm.Parameters.AddWithValue("@TipoServico", this._tipoServico);
            cm.Parameters.AddWithValue("@Parametros", this._parametros);
            // An empty IP is stored as NULL. The type is given explicitly because AddWithValue
            // cannot infer a SQL type from DBNull, and size -1 means varchar(max).
            if (this._ipSolicitante.Length > 0) {
                cm.Parameters.AddWithValue("@IpSolicitante", this._ipSolicitante);
            } else {
                cm.Parameters.Add("@IpSolicitante", System.Data.SqlDbType.VarChar, -1).Value = System.DBNull.Value;
            }
        }
        #endregion

        #region Update

        /// <summary>
        /// Unlike insert and delete, this opens the connection string saved by fetch or insert
        /// instead of the default one, so the row is written back to the database it came from.
        /// </summary>
        protected override void DataPortal_Update() {
            if (_existingConnection != null) {
                // The update procedure runs only when a property changed, but children are
                // processed either way.
                if (this.IsDirty) ExecuteUpdate(_existingConnection);
                UpdateChildren(_existingConnection);
                return;
            }
            using (CytatorSqlConnection cn = new CytatorSqlConnection(_databaseConnection)) {
				try {
					cn.Open();
				} catch (Exception ex) {
					throw new DatabaseConnectionException(cn.SqlConnection, ex);
				}
                if (this.IsDirty) ExecuteUpdate(cn);
                UpdateChildren(cn);
            }
        }

        private void ExecuteUpdate(CytatorSqlConnection cn) {
            using (CytatorSqlCommand cm = cn.CreateCommand()) {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Principal_RelatorioLog_Update";
                AddUpdateParameters(cm);
                try {
                    cm.ExecuteNonQuery();
                } catch (System.Data.SqlClient.SqlException ex) {
                    CheckDataBaseRules(ex);
                }
            }
        }

        private void AddUpdateParameters(CytatorSqlCommand cm) {
            cm.Parameters.AddWithValue("@Id", this._id); // PK
            cm.Parameters.AddWithValue("@Servico", this._servico);
            cm.Parameters.AddWithValue("@Solicitacao", this._solicitacao.DBValue);
            cm.Parameters.AddWithValue("@UsuarioLogin", this._usuarioLogin);
            cm.Parameters.AddWithValue("@Resposta", this._resposta.DBValue);
            cm.Parameters.AddWithValue("@TempoProcessamento", this._tempoProcessamento);
            cm.Parameters.AddWithValue("@Descricao", this._descricao);
            cm.Parameters.AddWithValue("@TipoServico", this._tipoServico);
            cm.Parameters.AddWithValue("@Parametros", this._parametros);
            if (this._ipSolicitante.Length > 0) {
                cm.Parameters.AddWithValue("@IpSolicitante", this._ipSolicitante);
            } else {
                cm.Parameters.Add("@IpSolicitante", System.Data.SqlDbType.VarChar, -1).Value = System.DBNull.Value;
            }
        }

        /// <summary>
        /// Empty for now. It is called after insert and update on the same connection.
        /// </summary>
        private void UpdateChildren(CytatorSqlConnection cn) {
        }
        #endregion

        #region Delete

        protected override void DataPortal_DeleteSelf() {
            // Sends an object deleted through Save down the same path as the static Delete, using
            // the object's own key.
            DataPortal_Delete(new DeleteCriteria(this._id));
        }

        /// <summary>
        /// Exclui o objeto  '<see cref="RelatorioLog"/>'.
        /// </summary>
        /// <param name="criteria">Critério de exclusão do objeto '<see cref="Criteria"/>'.</param>
        private void DataPortal_Delete(DeleteCriteria criteria) {
            // With a shared connection, the delete runs on it and the caller keeps ownership of
            // the connection.
            if (_existingConnection != null) {
                ExecuteDelete(_existingConnection, criteria);
                return;
            }
            using (CytatorSqlConnection cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections)) {
				try {
					cn.Open();
				} catch (Exception ex) {
					throw new DatabaseConnectionException(cn.SqlConnection, ex);
				}
                ExecuteDelete(cn, criteria);
            }
        }

        private void ExecuteDelete(CytatorSqlConnection cn, DeleteCriteria criteria) {
            using (CytatorSqlCommand cm = cn.CreateCommand()) {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Principal_RelatorioLog_Delete";
                cm.Parameters.AddWithValue("@Id", criteria.Id);
                try {
                    // ExecuteNonQuery returns the affected row count, which the static Delete
                    // hands back to its caller.
                    criteria.RowCount = cm.ExecuteNonQuery();
                } catch (System.Data.SqlClient.SqlException ex) {
                    CheckDataBaseRules(ex);
                }
            }
        }
        #endregion

        #region Child Factory

        /// <summary>
        /// Builds an instance from a row the parent is already reading, without going through the
        /// DataPortal. MarkOld flags it as stored and clean, so a later save updates instead of
        /// inserting. No connection string is recorded here, so updating such a child needs
        /// ExistingConnection.
        /// </summary>
        internal static RelatorioLog GetChild(SafeDataReader dr) {
            RelatorioLog child = new RelatorioLog();
            child.FetchObject(dr);
            child.MarkOld();
            return child;
        }

        /// <summary>
        /// Runs the delete only for an object that is both changed and already stored. Afterwards
        /// MarkNew flags it as not in the database, so a later save would insert it again.
        /// </summary>
        internal void DeleteChild(CytatorSqlConnection cn) {
            if (!this.IsDirty) return;
            if (this.IsNew) return;
            ExecuteDelete(cn, new DeleteCriteria(this._id));
            this.MarkNew();
        }
        #endregion

        #region Save
        /// <summary>
        /// Returns the object that the base Save gives back. Callers must keep it in place of the
        /// one they saved, as TrySave does through its ref parameter.
        /// </summary>
        public override RelatorioLog Save() {
            return base.Save();
        }
        #endregion

        #region Exceptions

        /// <summary>
        /// Turns a primary key clash, found by the constraint name in the message, into a readable
        /// DatabaseValidationException. Error number 50000, which SQL Server gives to errors raised
        /// with a message text, passes its message on. Any other error is rethrown.
        /// </summary>
        private void CheckDataBaseRules(System.Data.SqlClient.SqlException ex) {
            if (ex.Message.Contains("PK_Principal_RelatorioLog")) {
                throw new DatabaseValidationException(String.Format("A chave primária '{0}' já existe no sistema.", _id.ToString()));
            }
            if (ex.Number == 50000) throw new DatabaseValidationException(ex.Message);
            throw ex;
        }
        #endregion

        #region Critérios
        /// <summary>
        /// Carries the key to DataPortal_Delete and the affected row count back. It is Serializable
        /// so it can cross the DataPortal.
        /// </summary>
        [Serializable()]
        protected class DeleteCriteria {
            public Guid Id;
            public Int32 RowCount;

            public DeleteCriteria(Guid id) {
                Id = id;
            }
        }

        /// <summary>
        /// Serializable so the DataPortal can send it to wherever DataPortal_Fetch runs.
        /// </summary>
        [Serializable()]
        protected class Criteria {
            public Guid Id;
            public Criteria(Guid id) {
                Id = id;
            }
        }
        #endregion

        #region MensagemTry
        /// <summary>
        /// Returns an empty Mensagem on success. On failure the exception is turned into a message
        /// and businessObject stays null. With verificarHasData, a fetch that found no row also
        /// produces a not-found message naming the type, while businessObject still holds the empty
        /// instance.
        /// </summary>
        public static Mensagem TryGet(Guid id, out RelatorioLog businessObject, bool verificarHasData) {
            Mensagem mensagem = new Mensagem();
            businessObject = null;
            try {
                businessObject = RelatorioLog.Get(id);
            } catch (Exception ex) {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
                return mensagem;
            }
			if (verificarHasData) {
				if (!businessObject.HasData) {
					mensagem = new Mensagem(string.Format(MensagemErroSF.RegistroNaoEncontrado, businessObject.GetType().Name));
					return mensagem;
				}
            }
            return mensagem;
        }

        /// <summary>
        /// Overload that always checks HasData.
        /// </summary>
        public static Mensagem TryGet(Guid id, out RelatorioLog businessObject) {
            return TryGet(id, out businessObject, true);
        }

        /// <summary>
        /// On failure, businessObject is left null and the message describes the error.
        /// </summary>
        public static Mensagem TryNew(out RelatorioLog businessObject) {
            Mensagem mensagem = new Mensagem();
            businessObject = null;
            try {
                businessObject = New();
            } catch (Exception ex) {
                ExceptionHandlerBlock.CatchNewBlock(ex, ref mensagem);
            }
            return mensagem;
        }

        /// <summary>
        /// The row count from Delete is not used, so a key with no row still gives an empty
        /// message.
        /// </summary>
        public static Mensagem TryDelete(Guid id) {
            Mensagem mensagem = new Mensagem();
            try {
                RelatorioLog.Delete(id);
            } catch (Exception ex) {
                ExceptionHandlerBlock.CatchDeleteBlock(ex, ref mensagem);
            }
            return mensagem;
        }

        public static Mensagem TrySave(ref RelatorioLog businessObject) {
            Mensagem mensagem = new Mensagem();
            try {
                // The null check throws and catches at once so that the message can include the
                // stack trace.
                if (businessObject == null) throw new System.ArgumentNullException("businessObject");
            } catch (Exception ex) {
                mensagem = new Mensagem(string.Format(MensagemDefeitoSF.ArgumentoNulo, ex.StackTrace));
                return mensagem;
            }
            try {
                // An invalid object is not saved. Its broken rules are put into the message
                // instead of letting Save throw.
                if (!businessObject.IsValid) {
                    mensagem = new Mensagem(string.Format(MensagemErroSF.ObjetoNaoValido, businessObject.BrokenRulesCollection.ToString()));
                    return mensagem;
                }
                // ApplyEdit commits any open edit level before saving, and the saved instance
                // replaces the caller's reference.
                businessObject.ApplyEdit();
                businessObject = businessObject.Save();
            } catch (Exception ex) {
                ExceptionHandlerBlock.CatchSaveBlock(ex, ref mensagem);
            }
            return mensagem;
        }
        /// <summary>
        /// Works like GeraLog, but any exception is reported through a Mensagem by the save
        /// handler.
        /// </summary>
        public static Mensagem TryGeraLog(String parametros, String servico, DateTime solicitacao, String ipSolicitante, String tipoServico, String usuarioLogin) {
            Mensagem mensagem = new Mensagem();
            try {
                RelatorioLog.GeraLog(parametros, servico, solicitacao, ipSolicitante, tipoServico, usuarioLogin);
            } catch (Exception ex) {
                ExceptionHandlerBlock.CatchSaveBlock(ex, ref mensagem);
            }
            return mensagem;
        }

        /// <summary>
        /// Order matters here: Resposta is set to the current time before TempoProcessamento is
        /// computed from it, so the elapsed time runs from the given request time to this call.
        /// Descricao is always "Log". Save runs the rules, so a missing required value such as an
        /// empty servico makes it throw.
        /// </summary>
        public static void GeraLog(String parametros, String servico, DateTime solicitacao, String ipSolicitante, String tipoServico, String usuarioLogin) {
            var relatorioLog = RelatorioLog.New();
            relatorioLog.Descricao = "Log";
            relatorioLog.Parametros = parametros;
            relatorioLog.Resposta = DateTime.Now;
            relatorioLog.Servico = servico;
            relatorioLog.Solicitacao = solicitacao;
            relatorioLog.TempoProcessamento = ConverterToFloat(solicitacao, relatorioLog.Resposta);
            relatorioLog.TipoServico = tipoServico;
            relatorioLog.UsuarioLogin = usuarioLogin;
            relatorioLog.IpSolicitante = ipSolicitante;
            
            relatorioLog.Save();
        }

        /// <summary>
        /// Subtracts the start from the end and rounds the total seconds to three decimals with
        /// Math.Round's default banker's rounding. For example, 10:00:00.000 to 10:00:02.3456 gives
        /// a span of 2.3456 s and a result of 2.346. A start later than the end gives a negative
        /// value.
        /// </summary>
        public static float ConverterToFloat(DateTime dataInicial, DateTime dataFinal) {
            TimeSpan tempoProcessamento = dataFinal.Subtract(dataInicial);
            return (float)Math.Round(tempoProcessamento.TotalSeconds, 3);
        }
        #endregion

    }
}
