/*
 * Holds one user record (name, role, e-mail, CPF, phone, dates and an active/blocked state with a
 * block reason) as a CSLA editable object that reads and writes one table row through stored
 * procedures. Static factories go through DataPortal, which calls the DataPortal_* methods below.
 * Save stamps the last-change time before the base save chooses insert or update. Each data method
 * uses ExistingConnection when it is set and otherwise opens and disposes its own connection.
 * Update needs the connection string stored by an earlier fetch or insert, and SQL errors are
 * turned into validation exceptions by CheckDataBaseRules.
 */
using System;
using Csla;
using System.Data.SqlClient;
using System.Data;
using OtimizaCsla;
using Csla.Data;
using CoreLibrary;
using Csla.Validation;
using System.ComponentModel;
using OtimizaCoreSF;
using PrincipalLibrary.Historicos;
using Otimiza;

namespace PrincipalLibrary.Usuarios
{
    /// <summary>
    /// Descrição de Usuario.
    /// </summary>
    [Serializable]
    public class Usuario : HistoricoBusinessBase<Usuario>
    {
        #region Private Fields

        Guid _id = Guid.NewGuid();
        string _nome = string.Empty;
        string _funcao = string.Empty;
        string _email = string.Empty;
        string _descricao = string.Empty;
        /// <summary>
        /// Creation and birth dates start as the construction moment, so DataCriacaoString is not
        /// empty and passes its required rule on a new object.
        /// </summary>
        SmartDate _dataCriacao = new SmartDate(DateTime.Now);
        /// <summary>
        /// An empty SmartDate whose empty value counts as the minimum date; its Text is empty until
        /// a visit date is set or fetched.
        /// </summary>
        SmartDate _ultimaVisita = new SmartDate(true);
        Boolean _ativo = true;
        /// <summary>
        /// Kept in step with _ativo by the Ativo setter and by FetchObject; both start as active.
        /// </summary>
        string _ativoString = "Sim";
        string _cpf = string.Empty;
        SmartDate _dataNascimento = new SmartDate(DateTime.Now);
        string _motivoBloqueio = string.Empty;
        SmartDate _ultimaAlteracaoDataHora = new SmartDate(DateTime.Now);
        string _telefoneDDD = string.Empty;
        string _telefone = string.Empty;

        /// <summary>
        /// Connection string recorded only by ExecuteFetch and by a successful ExecuteInsert;
        /// DataPortal_Update opens its own connection with it.
        /// </summary>
        string _databaseConnection;
        /// <summary>
        /// When set, insert, update and delete run on this connection instead of opening one; this
        /// class never opens or disposes it, so the caller owns its lifetime.
        /// </summary>
        CytatorSqlConnection _existingConnection = null;

        #endregion

        #region Properties

        public CytatorSqlConnection ExistingConnection
        {
            get { return _existingConnection; }
            set { _existingConnection = value; }
        }

        [DataObjectField(true, false)]
        public Guid Id
        {
            get { return _id; }
        }

        public String Nome
        {
            get { return _nome; }
            // Like the other text setters: null becomes empty, the value is trimmed, and change
            // notification runs only when the trimmed value differs, so "  Ana " and "Ana" count
            // as the same name.
            set
            {
                if (value == null)
                    value = String.Empty;
                value = value.Trim();
                if (!_nome.Equals(value))
                {
                    _nome = value;
                    PropertyHasChanged("Nome");
                }
            }
        }

        [DisplayName("Função")]
        public String Funcao
        {
            get { return _funcao; }
            set
            {
                if (value == null)
                    value = String.Empty;
                value = value.Trim();
                if (!_funcao.Equals(value))
                {
                    _funcao = value;
                    PropertyHasChanged("Funcao");
                }
            }
        }

        public String Email
        {
            get { return _email; }
            set
            {
                if (value == null)
                    value = String.Empty;
                value = value.Trim();
                if (!_email.Equals(value))
                {
                    _email = value;
                    PropertyHasChanged("Email");
                }
            }
        }

        [DisplayName("Descrição")]
        public String Descricao
        {
            get { return _descricao; }
            set
            {
                if (value == null)
                    value = String.Empty;
                value = value.Trim();
                if (!_descricao.Equals(value))
                {
                    _descricao = value;
                    PropertyHasChanged("Descricao");
                }
            }
        }

        [DisplayName("Data da criação")]
        public DateTime DataCriacao
        {
            get { return _dataCriacao.Date; }
            // Replaces the whole SmartDate, so an empty date set earlier through DataCriacaoString
            // becomes a real date again.
            set
            {
                if (!_dataCriacao.Date.Equals(value))
                {
                    _dataCriacao = new SmartDate(value);
                    PropertyHasChanged("DataCriacao");
                }
            }
        }

        [NotNotifyPropertyChange]
        public string DataCriacaoString
        {
            get { return _dataCriacao.Text; }
            // Writes the text straight into the SmartDate, so the parsing rules of SmartDate
            // decide what text is accepted.
            set
            {
                if (value == null)
                    value = string.Empty;
                if (!_dataCriacao.Equals(value))
                {
                    _dataCriacao.Text = value;
                    PropertyHasChanged("DataCriacaoString");
                }
            }
        }

        [DisplayName("Última visita")]
        public DateTime UltimaVisita
        {
            get { return _ultimaVisita.Date; }
            set
            {
                if (!_ultimaVisita.Date.Equals(value))
                {
                    _ultimaVisita = new SmartDate(value);
                    PropertyHasChanged("UltimaVisita");
                }
            }
        }

        [NotNotifyPropertyChange]
        public string UltimaVisitaString
        {
            get { return _ultimaVisita.Text; }
            set
            {
                if (value == null)
                    value = string.Empty;
                if (!_ultimaVisita.Equals(value))
                {
                    _ultimaVisita.Text = value;
                    PropertyHasChanged("UltimaVisitaString");
                }
            }
        }

        [NotNotifyPropertyChange]
        public Boolean Ativo
        {
            get { return _ativo; }
            // _ativoString is refreshed before the notification so bindings that reread
            // AtivoString see the new "Sim"/"Não" value; the notification also rechecks
            // MotivoBloqueio through the dependency added in AddCommonRules.
            set
            {
                if (!_ativo.Equals(value))
                {
                    _ativo = value;

                    _ativoString = _ativo ? "Sim" : "Não";

                    PropertyHasChanged("Ativo");
                }
            }
        }

        [DisplayName("Ativo")]
        public String AtivoString
        {
            // Read-only; it changes only through the Ativo setter or FetchObject.
            get { return _ativoString; }
        }

        [NotNotifyPropertyChange]
        public String Cpf
        {
            get { return _cpf; }
            set
            {
                if (value == null)
                    value = String.Empty;
                value = value.Trim();
                if (!_cpf.Equals(value))
                {
                    _cpf = value;
                    PropertyHasChanged("Cpf");
                }
            }
        }

        [DisplayName("Cpf")]
        public String CpfFormatado
        {
            // Computed on every read from the stored _cpf, so there is no second field to keep in
            // step.
            get { return MaskedString.RenderMask(this._cpf, "###.###.###-##"); }
        }

        [NotNotifyPropertyChange]
        public DateTime DataNascimento
        {
            get { return _dataNascimento.Date; }
            set
            {
                if (!_dataNascimento.Date.Equals(value))
                {
                    _dataNascimento = new SmartDate(value);
                    PropertyHasChanged("DataNascimento");
                }
            }
        }

        [DisplayName("Data de nascimento")]
        public string DataNascimentoString
        {
            // Formats with a three-letter year pattern, which still prints all four digits of a
            // year such as 1990; e.g. 5 March 1990 gives "05/03/1990".
            get { return _dataNascimento.ToString("dd/MM/yyy"); }
            set
            {
                if (value == null)
                    value = string.Empty;
                if (!_dataNascimento.Equals(value))
                {
                    _dataNascimento.Text = value;
                    PropertyHasChanged("DataNascimentoString");
                }
            }
        }

        [DisplayName("Motivo do bloqueio")]
        public String MotivoBloqueio
        {
            get { return _motivoBloqueio; }
            set
            {
                if (value == null)
                    value = String.Empty;
                value = value.Trim();
                if (!_motivoBloqueio.Equals(value))
                {
                    _motivoBloqueio = value;
                    PropertyHasChanged("MotivoBloqueio");
                }
            }
        }

        [DisplayName("Última alteração data/hora")]
        public DateTime UltimaAlteracaoDataHora
        {
            get { return _ultimaAlteracaoDataHora.Date; }
            set
            {
                if (!_ultimaAlteracaoDataHora.Date.Equals(value))
                {
                    _ultimaAlteracaoDataHora = new SmartDate(value);
                    PropertyHasChanged("UltimaAlteracaoDataHora");
                }
            }
        }

        [NotNotifyPropertyChange]
        public String UltimaAlteracaoDataHoraString
        {
            get { return _ultimaAlteracaoDataHora.Text; }
            set
            {
                if (value == null)
                    value = string.Empty;
                if (!_ultimaAlteracaoDataHora.Equals(value))
                {
                    _ultimaAlteracaoDataHora.Text = value;
                    PropertyHasChanged("UltimaAlteracaoDataHoraString");
                }
            }
        }

        [NotNotifyPropertyChange]
        public Boolean Bloqueado
        {
            get { return !_ativo; }
            // Stored only as the inverse of _ativo. Setting Bloqueado = true on an active user:
            // !value is false, differs from _ativo, so Ativo = false runs and sets _ativoString to
            // "Não" and rechecks the block reason.
            set
            {
                if (!_ativo.Equals(!value))
                {
                    Ativo = !value;
                }
            }
        }

        public String TelefoneDDD
        {
            get { return _telefoneDDD; }
            set
            {
                if (value == null)
                    value = String.Empty;
                value = value.Trim();
                if (!_telefoneDDD.Equals(value))
                {
                    _telefoneDDD = value;
                    PropertyHasChanged("TelefoneDDD");
                }
            }
        }

        public String Telefone
        {
            get { return _telefone; }
            set
            {
                if (value == null)
                    value = String.Empty;
                value = value.Trim();
                if (!_telefone.Equals(value))
                {
                    _telefone = value;
                    PropertyHasChanged("Telefone");
                }
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// CSLA uses this value for object identity and equality, so two instances with the same Id
        /// compare as equal.
        /// </summary>
        protected override object GetIdValue()
        {
            return _id;
        }

        #endregion

        #region Business & Validation Rules

        private void AddCustomRules()
        {

        }

        private void AddCommonRules()
        {
            // Nome, Funcao and Cpf are required, so DataPortal_Create leaves a new user invalid
            // until they are filled in.
            ValidationRules.AddRule(CommonRules.StringRequired, "Nome");
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Nome", 255));

            ValidationRules.AddRule(CommonRules.StringRequired, "Funcao");
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Funcao", 50));

            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Email", 64));

            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Descricao", 255));

            // The string form carries the required check; the dependency makes a change to
            // DataCriacao rerun it as well.
            ValidationRules.AddRule(CommonRules.StringRequired, "DataCriacaoString");
            ValidationRules.AddDependantProperty("DataCriacao", "DataCriacaoString", true);

            ValidationRules.AddRule(CommonRules.StringRequired, "Cpf");
            // The limit of 14 is the length of the "###.###.###-##" mask, so either masked or bare
            // digits fit.
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Cpf", 14));

            ValidationRules.AddDependantProperty("DataNascimento", "DataNascimentoString", true);

            // Changing Ativo (directly or through Bloqueado) reruns the MotivoBloqueio rules,
            // including MotivoBloqueioRule, so blocking a user without a reason is flagged at
            // once.
            ValidationRules.AddDependantProperty("Ativo", "MotivoBloqueio", true);
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("MotivoBloqueio", 50));

            ValidationRules.AddDependantProperty("UltimaAlteracaoDataHora", "UltimaAlteracaoDataHoraString", true);
        }

        /// <summary>
        /// The common rules are added before the custom ones; both are shared rules for every
        /// Usuario.
        /// </summary>
        protected override void AddBusinessRules()
        {
            AddCommonRules();
            AddCustomRules();
        }

        /// <summary>
        /// Registered per instance because MotivoBloqueioRule reads this object's own fields
        /// instead of the target argument.
        /// </summary>
        protected override void AddInstanceBusinessRules()
        {
            ValidationRules.AddInstanceRule(MotivoBloqueioRule, "MotivoBloqueio");
        }

        /// <summary>
        /// Fails only when the user is inactive and the reason is empty. Since the setter trims, a
        /// reason of "   " becomes empty and also fails; an active user passes whatever the reason
        /// holds.
        /// </summary>
        private bool MotivoBloqueioRule(object target, RuleArgs e)
        {
            if (!_ativo && _motivoBloqueio == string.Empty)
            {
                e.Description = "Para bloquear o usuário o motivo de bloqueio deve ser informado.";
                return false;
            }

            return true;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Protected so objects come from New, Get, GetChild or the portal; GetChild uses it
        /// directly.
        /// </summary>
        protected Usuario()
        { /* Require use of factory methods */ }

        #endregion

        #region Factory Methods

        public static Usuario New()
        {
            return DataPortal.Create<Usuario>();
        }

        public static Usuario Get(Guid id)
        {
            return DataPortal.Fetch<Usuario>(new Criteria(id));
        }

        /// <summary>
        /// After the portal call, reads RowCount from the criteria; ExecuteDelete stores there the
        /// number of rows the procedure reported as affected.
        /// </summary>
        public static int Delete(Guid id)
        {
            DeleteCriteria criteria = new DeleteCriteria(id);
            DataPortal.Delete(criteria);
            return criteria.RowCount;
        }

        #endregion

        #region Data Access

        /// <summary>
        /// RunLocal keeps creation on the client; only the rules are checked, so a new object
        /// starts with its broken rules already listed.
        /// </summary>
        [RunLocal]
        protected override void DataPortal_Create()
        {
            ValidationRules.CheckRules();
        }

        /// <summary>
        /// Carries the Id through DataPortal to DataPortal_Fetch; it is serializable so the portal
        /// can move it.
        /// </summary>
        [Serializable]
        protected class Criteria
        {
            public Guid Id;

            public Criteria(Guid id)
            { Id = id; }
        }

        /// <summary>
        /// A failure to open is wrapped in DatabaseConnectionException with the connection details;
        /// the using block disposes the connection after the read.
        /// </summary>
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
                cm.CommandText = "Principal_Usuarios_Get";
                cm.Parameters.AddWithValue("@Id", criteria.Id);

                using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    // Recorded before reading so DataPortal_Update later reconnects to the same
                    // database.
                    _databaseConnection = cn.ConnectionString;

                    // When ReadData reports no row, the fields keep their defaults and only the
                    // rules are checked, so the caller gets an object built from defaults rather
                    // than an exception.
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
        /// Assigns fields directly, bypassing the setters, so no change notification fires; any
        /// read or cast error becomes DataReaderException.
        /// </summary>
        private void FetchObject(SafeDataReader dr)
        {
            try
            {
                _id = dr.GetGuid("Id");
                _nome = dr.GetString("Nome");
                _funcao = dr.GetString("Funcao");
                _email = dr.GetString("Email");
                _descricao = dr.GetString("Descricao");
                // Each date keeps the EmptyIsMin setting of its current field and is read as local
                // time.
                _dataCriacao = dr.GetSmartDate("DataCriacao", _dataCriacao.EmptyIsMin, DateTimeKind.Local);
                _ultimaVisita = dr.GetSmartDate("UltimaVisita", _ultimaVisita.EmptyIsMin, DateTimeKind.Local);
                _ativo = dr.GetBoolean("Ativo");
                // Set here because the Ativo setter, which normally keeps the text in step, is not
                // used while loading.
                _ativoString = _ativo ? "Sim" : "Não";
                _cpf = dr.GetString("Cpf");
                _dataNascimento = dr.GetSmartDate("DataNascimento", _dataNascimento.EmptyIsMin, DateTimeKind.Local);
                _motivoBloqueio = dr.GetString("MotivoBloqueio");
                _ultimaAlteracaoDataHora = dr.GetSmartDate("UltimaAlteracaoDataHora", _ultimaAlteracaoDataHora.EmptyIsMin, DateTimeKind.Local);
                _telefoneDDD = dr.GetString("TelefoneDDD");
                _telefone = dr.GetString("Telefone");
            }
            catch (Exception ex)
            {
                throw new DataReaderException(ex);
            }

            // Checked after loading so stored data that breaks a rule, such as an inactive user
            // with no reason, shows as invalid.
            ValidationRules.CheckRules();
        }

        /// <summary>
        /// Called after FetchObject with the same reader; it reads nothing.
        /// </summary>
        private void FetchChildren(SafeDataReader dr)
        {
        }

        /// <summary>
        /// The shared-connection branch lets the insert join work already running on that
        /// connection; the other branch opens a connection from CoreDatabase.PrincipalConnections.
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
                cm.CommandText = "Principal_Usuarios_Add";

                AddInsertParameters(cm);

                try
                {
                    cm.ExecuteNonQuery();
                    // Only reached when the procedure succeeds, so a failed insert leaves no
                    // connection string for a later update.
                    _databaseConnection = cn.ConnectionString;
                }
                catch (SqlException e)
                {
                    // CheckDataBaseRules always throws, so a SQL error never passes silently out
                    // of this method.
                    CheckDataBaseRules(e);
                }
            }
        }

        /// <summary>
        /// The insert and update parameter lists are the same; a new column has to be added to both
        /// and to FetchObject.
        /// </summary>
        private void AddInsertParameters(CytatorSqlCommand cm)
        {
            cm.Parameters.AddWithValue("@Id", _id);
            cm.Parameters.AddWithValue("@Nome", _nome);
            cm.Parameters.AddWithValue("@Funcao", _funcao);
            cm.Parameters.AddWithValue("@Email", _email);
            cm.Parameters.AddWithValue("@Descricao", _descricao);
            // DBValue sends an empty SmartDate as a database null rather than the minimum date.
            cm.Parameters.AddWithValue("@DataCriacao", _dataCriacao.DBValue);
            cm.Parameters.AddWithValue("@UltimaVisita", _ultimaVisita.DBValue);
            cm.Parameters.AddWithValue("@Ativo", _ativo);
            cm.Parameters.AddWithValue("@Cpf", _cpf);
            cm.Parameters.AddWithValue("@DataNascimento", _dataNascimento.DBValue);
            cm.Parameters.AddWithValue("@MotivoBloqueio", _motivoBloqueio);
            cm.Parameters.AddWithValue("@UltimaAlteracaoDataHora", _ultimaAlteracaoDataHora.DBValue);
            cm.Parameters.AddWithValue("@TelefoneDDD", _telefoneDDD);
            cm.Parameters.AddWithValue("@Telefone", _telefone);
        }

        /// <summary>
        /// The update procedure runs only when IsDirty, so saving an unchanged object touches no
        /// row; UpdateChildren runs either way.
        /// </summary>
        protected override void DataPortal_Update()
        {
            if (_existingConnection != null)
            {
                if (IsDirty)
                {
                    ExecuteUpdate(_existingConnection);
                }
                UpdateChildren(_existingConnection);
            }
            else
            {
                // Uses the string stored by a fetch or insert rather than
                // CoreDatabase.PrincipalConnections.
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
                cm.CommandText = "Principal_Usuarios_Update";

                AddUpdateParameters(cm);

                try
                {
                    cm.ExecuteNonQuery();
                }
                catch (SqlException e)
                {
                    CheckDataBaseRules(e);
                }
            }
        }

        private void AddUpdateParameters(CytatorSqlCommand cm)
        {
            cm.Parameters.AddWithValue("@Id", _id);
            cm.Parameters.AddWithValue("@Nome", _nome);
            cm.Parameters.AddWithValue("@Funcao", _funcao);
            cm.Parameters.AddWithValue("@Email", _email);
            cm.Parameters.AddWithValue("@Descricao", _descricao);
            cm.Parameters.AddWithValue("@DataCriacao", _dataCriacao.DBValue);
            cm.Parameters.AddWithValue("@UltimaVisita", _ultimaVisita.DBValue);
            cm.Parameters.AddWithValue("@Ativo", _ativo);
            cm.Parameters.AddWithValue("@Cpf", _cpf);
            cm.Parameters.AddWithValue("@DataNascimento", _dataNascimento.DBValue);
            cm.Parameters.AddWithValue("@MotivoBloqueio", _motivoBloqueio);
            cm.Parameters.AddWithValue("@UltimaAlteracaoDataHora", _ultimaAlteracaoDataHora.DBValue);
            cm.Parameters.AddWithValue("@TelefoneDDD", _telefoneDDD);
            cm.Parameters.AddWithValue("@Telefone", _telefone);
        }

        private void UpdateChildren(CytatorSqlConnection cn)
        {
        }

        /// <summary>
        /// Reuses the criteria path with this object's own Id; the row count is discarded.
        /// </summary>
        protected override void DataPortal_DeleteSelf()
        {
            DataPortal_Delete(new DeleteCriteria(_id));
        }

        /// <summary>
        /// RowCount is filled by ExecuteDelete and read back by the static Delete.
        /// </summary>
        [Serializable]
        protected class DeleteCriteria
        {
            public Guid Id;
            public int RowCount;

            public DeleteCriteria(Guid id)
            { Id = id; }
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
                }
            }
        }

        private void ExecuteDelete(CytatorSqlConnection cn, DeleteCriteria criteria)
        {
            using (CytatorSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Principal_Usuarios_Delete";
                cm.Parameters.AddWithValue("@Id", criteria.Id);

                try
                {
                    // ExecuteNonQuery returns the affected row count reported by the procedure, so
                    // a missing Id gives 0 rather than an error.
                    criteria.RowCount = cm.ExecuteNonQuery();
                }
                catch (SqlException e)
                {
                    CheckDataBaseRules(e);
                }
            }
        }

        #endregion

        #region Child Methods

        /// <summary>
        /// Builds a user from a row the caller has already positioned in the reader. MarkOld makes
        /// a later save update that row instead of inserting it.
        /// </summary>
        internal static Usuario GetChild(SafeDataReader dr)
        {
            Usuario child = new Usuario();
            child.FetchObject(dr);
            child.MarkOld();

            return child;
        }

        /// <summary>
        /// Objects that are unchanged or never stored return without touching the database.
        /// </summary>
        internal void DeleteChild(CytatorSqlConnection cn)
        {
            if (!IsDirty)
                return;

            if (IsNew)
                return;

            ExecuteDelete(cn, new DeleteCriteria(_id));
            // After the row is gone the object is marked new, so saving it again would insert it.
            MarkNew();
        }

        #endregion

        #region Overrides

        /// <summary>
        /// The stamp is written into the field's SmartDate directly, so it raises no change event;
        /// an object that cannot be saved keeps its old stamp.
        /// </summary>
        public override Usuario Save()
        {
            if (IsSavable)
            {
                _ultimaAlteracaoDataHora.Date = DateTime.Now;
            }

            return base.Save();
        }

        #endregion

        #region Database Exception Tree

        private void CheckDataBaseRules(SqlException ex)
        {
            // SQL Server gives error number 50000 to RAISERROR calls made with message text, so
            // the procedure's own message is passed on as a validation error.
            if (ex.Number == 50000) //[!!!] Validado pelo Stored Procedure.
                throw new DatabaseValidationException(ex.Message);

            // Constraint names are matched inside the message text; a primary-key clash reports
            // the Id, and a clash on the CPF index reports the CPF.
            if (ex.Message.Contains("PK_Principal_Usuarios"))
                throw new DatabaseValidationException(string.Format("A chave primária '{0}' já existe no sistema.", _id.ToString()));

            if (ex.Message.Contains("IX_Principal_Usuarios_Cpf")) //[!!!] Campos unicos.
                throw new DatabaseValidationException(string.Format("O CPF '{0}' já existe no sistema.", _cpf.ToString()));

            // Any other SQL error is thrown again unchanged.
            throw ex;
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Gets the business object within a <see cref="Mensagem"/>.
        /// </summary>
        /// <param name="id">Id do businessObject a ser procurado.</param>
        /// <param name="businessObject">O businessObject procurado.</param>
        /// <param name="verificarHasData">Gerar uma mensagem se o businessObject não tiver data.</param>
        /// <returns></returns>
        public static Mensagem TryGet(Guid id, out Usuario businessObject, bool verificarHasData)
        {
            // On success a new, empty Mensagem is returned; any exception from Get is turned into
            // a message by CatchGetBlock and the out object stays null.
            Mensagem mensagem = new Mensagem();
            businessObject = null;

            try
            {
                businessObject = Get(id);
            }
            catch (Exception Ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(Ex, ref mensagem);
                return mensagem;
            }

            // With verificarHasData set, an object built from no row gives a not-found message
            // naming the type, e.g. "Usuario", while the object is still returned through the out
            // parameter.
            if (verificarHasData && !businessObject.HasData)
            {
                mensagem = new Mensagem(string.Format(MensagemErroSF.RegistroNaoEncontrado, businessObject.GetType().Name));
                return mensagem;
            }

            return mensagem;
        }

        /// <summary>
        /// Gets the business object within a <see cref="Mensagem"/>.
        /// </summary>
        /// <param name="id">Id do businessObject a ser procurado.</param>
        /// <param name="businessObject">O businessObject procurado.</param>
        /// <returns></returns>
        public static Mensagem TryGet(Guid id, out Usuario businessObject)
        {
            // Defaults to checking for data, so a missing Id yields a not-found message.
            return TryGet(id, out businessObject, true);
        }

        /// <summary>
        /// Gets a new Business Object. Saying it different, creates a new Business Object within a <see cref="Mensagem"/>.
        /// </summary>
        /// <param name="businessObject">The new busines object.</param>
        /// <returns></returns>
        public static Mensagem TryNew(out Usuario businessObject)
        {
            // On failure the out object stays null and the message comes from CatchNewBlock.
            Mensagem mensagem = new Mensagem();
            businessObject = null;

            try
            {
                businessObject = New();
            }
            catch (Exception Ex)
            {
                ExceptionHandlerBlock.CatchNewBlock(Ex, ref mensagem);
            }

            return mensagem;
        }

        /// <summary>
        /// Deletes a Business Object within a <see cref="Mensagem"/>.
        /// </summary>
        /// <param name="id">Id of the busines object.</param>
        /// <returns></returns>
        public static Mensagem TryDelete(Guid id)
        {
            // The row count from Delete is ignored, so deleting an Id with no row still returns
            // the empty message.
            Mensagem mensagem = new Mensagem();

            try
            {
                Delete(id);
            }
            catch (Exception Ex)
            {
                ExceptionHandlerBlock.CatchDeleteBlock(Ex, ref mensagem);
            }

            return mensagem;
        }

        /// <summary>
        /// Save a business object within a <see cref="Mensagem"/>.
        /// </summary>
        /// <param name="businessObject">The business object to be saved. Be warned that this object will be modified.</param>
        /// <returns></returns>
        public static Mensagem TrySave(ref Usuario businessObject)
        {
            Mensagem mensagem = new Mensagem();

            try
            {
                // The null check throws and is caught at once so the caller gets a message built
                // from the stack trace instead of an exception.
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
                // An invalid object is not saved; the message lists its broken rules and the
                // reference is left as it was.
                if (!businessObject.IsValid)
                {
                    mensagem = new Mensagem(string.Format(MensagemErroSF.ObjetoNaoValido, businessObject.BrokenRulesCollection));
                    return mensagem;
                }

                // ApplyEdit commits pending edit levels first, since CSLA refuses to save an
                // object that is still being edited.
                businessObject.ApplyEdit();

                // Save returns a new instance, so the ref parameter is replaced and callers must
                // use it afterwards; if Save throws, the reference keeps the old object and the
                // message comes from CatchSaveBlock.
                businessObject = businessObject.Save();
            }
            catch (Exception Ex)
            {
                ExceptionHandlerBlock.CatchSaveBlock(Ex, ref mensagem);
            }

            return mensagem;
        }

        #endregion
    }
}
