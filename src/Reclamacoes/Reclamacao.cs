/*
 * Reclamacao is a CSLA editable business object for one complaint record, loaded and saved through
 * the SAC_Reclamacoes_Get, _Add, _Update and _Delete stored procedures. Static New, Get and Delete
 * go through DataPortal, which calls the DataPortal_* methods; those open a connection or reuse
 * ExistingConnection, and the Execute* methods build the commands. Property setters normalize
 * their input and report changes, and the rules registered in AddCommonRules and
 * AddInstanceBusinessRules then flag bad values. The Try* wrappers run the same operations but
 * return a Mensagem instead of letting exceptions escape, and TrySave refuses to save an invalid
 * object.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using Csla;
using OtimizaCsla;
using OtimizaCsla.Validation;
using Csla.Validation;
using OtimizaCsla.Core;
using Otimiza.Csla.DAL;
using Otimiza.Common.Data;
using OtimizaCsla.Security;
using System.ComponentModel;
using Otimiza.Csla;
using OtimizaCoreSF;
using System.Data.SqlClient;
using Mensagens;
using PrincipalLibrary.Historicos;
using CoreLibrary;

namespace PrincipalLibrary.Reclamacoes
{
    /// <summary>
    /// A complaint record with change tracking, validation and data access; it is serializable so
    /// DataPortal can move it between client and server, and its string fields start as empty
    /// strings rather than null, so the Length and Equals calls below never meet null.
    /// </summary>
    [Serializable]
    public class Reclamacao : HistoricoBusinessBase<Reclamacao>
    {
        #region Business Methods

        /// <summary>
        /// Connection string captured when the record is fetched, inserted or loaded from a list
        /// reader; DataPortal_Update opens its connection from this value rather than from
        /// CoreDatabase.PrincipalConnections.
        /// </summary>
        private string _databaseConnection;
        /// <summary>
        /// When a caller sets this, insert, update and delete run on this already open connection
        /// instead of opening and disposing one of their own, so several objects can share a
        /// connection.
        /// </summary>
        private CytatorSqlConnection _existingConnection;
        private Guid _id = Guid.NewGuid();
        private Guid _contatoId = Guid.Empty;
        /// <summary>
        /// _numero and _numeroAbreviado are not sent on insert; the procedure returns them through
        /// output parameters, and ExecuteInsert copies them back here.
        /// </summary>
        private long _numero;
        private string _numeroAbreviado = string.Empty;
        private ReclamacaoTipoEnum _tipo;
        /// <summary>
        /// A new complaint defaults to the current local date and time; the two audit dates below
        /// start as empty SmartDates and are only filled by FetchObject.
        /// </summary>
        private SmartDate _reclamacaoDataHora = new SmartDate(DateTime.Now);
        private string _assunto = string.Empty;
        private string _reclamante = string.Empty;
        private string _reclamanteTelefoneDDD = string.Empty;
        private string _reclamanteTelefone = string.Empty;
        private string _reclamanteEmail = string.Empty;
        private string _apelacaoReferencia = string.Empty;
        private bool _enviarEmailReclamante;
        private string _usuarioCriacaoLogin = string.Empty;
        private string _usuarioCriacaoNome = string.Empty;
        private ReclamacaoSituacaoEnum _situacao;
        private SmartDate _incluidoDataHora = new SmartDate(true);
        private SmartDate _ultimaAlteracaoDataHora = new SmartDate(true);
        private string _reclamanteCpfCnpj = string.Empty;
        private bool _inspecao;

        [NotNotifyPropertyChange]
        public CytatorSqlConnection ExistingConnection
        {
            // Plain accessors with no change notification, since the connection is plumbing and
            // not record data.
            get { return _existingConnection; }
            set { _existingConnection = value; }
        }

        [DataObjectField(true, false)]
        [NotNotifyPropertyChange]
        public Guid Id
        {
            // Read-only: the identity is fixed at construction or by a fetch, and GetIdValue
            // returns the same field for CSLA equality.
            get { return _id; }
        }

        [NotNotifyPropertyChange]
        public Guid ContatoId
        {
            get { return _contatoId; }
            set
            {
                // Each setter only reports a change when the value really differs, so assigning
                // the same value leaves the object clean; PropertyHasChanged is the CSLA call that
                // marks the object dirty and re-runs the rules of the named property.
                if (!_contatoId.Equals(value))
                {
                    _contatoId = value;
                    PropertyHasChanged("ContatoId");
                }
            }
        }

        [NotNotifyPropertyChange]
        public long Numero
        {
            get { return _numero; }
            set
            {
                if (!_numero.Equals(value))
                {
                    _numero = value;
                    PropertyHasChanged("Numero");
                }
            }
        }

        [DisplayName("Número")]
        public string NumeroAbreviado
        {
            get { return _numeroAbreviado; }
            set
            {
                // Null becomes empty and whitespace is trimmed before the compare, so setting "
                // 12 " after "12" counts as no change; the other string setters follow the same
                // pattern.
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!_numeroAbreviado.Equals(value))
                {
                    _numeroAbreviado = value;
                    PropertyHasChanged("NumeroAbreviado");
                }
            }
        }

        [NotNotifyPropertyChange]
        public string TipoCodigo
        {
            // The property exposes the enum as its code through ReclamacaoTipoListValue, the same
            // code sent as @Tipo to the database.
            get { return ReclamacaoTipoListValue.GetCodigo(_tipo); }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();
                // The trimmed code is compared with the code of the current enum value; only a
                // different code converts back to the enum and raises change notices.
                if (!ReclamacaoTipoListValue.GetCodigo(_tipo).Equals(value))
                {
                    _tipo = ReclamacaoTipoListValue.GetEnum(value);
                    // Notices go out as "Tipo" and "TipoString", not "TipoCodigo"; the rules on
                    // TipoCodigo run through the dependency registered in AddCommonRules.
                    PropertyHasChanged("Tipo");
                    PropertyHasChanged("TipoString");
                }
            }
        }

        [NotNotifyPropertyChange]
        public ReclamacaoTipoEnum Tipo
        {
            get { return _tipo; }
            set
            {
                // Setting the enum directly raises the same two notices as TipoCodigo, so both
                // entry points keep the display text and rules in step.
                if (!_tipo.Equals(value))
                {
                    _tipo = value;
                    PropertyHasChanged("Tipo");
                    PropertyHasChanged("TipoString");
                }
            }
        }

        [DisplayName("Tipo")]
        public string TipoString
        {
            // Display text for the current type, looked up from the enum on every read.
            get { return ReclamacaoTipoListValue.GetValor(_tipo); }
        }

        [NotNotifyPropertyChange]
        public DateTime ReclamacaoDataHora
        {
            // Returns the DateTime held by the SmartDate, keeping any time part.
            get { return _reclamacaoDataHora.Date; }
            set
            {
                // A new SmartDate is built from the value, and both the date and its string form
                // are reported as changed.
                if (!_reclamacaoDataHora.Date.Equals(value))
                {
                    _reclamacaoDataHora = new SmartDate(value);
                    PropertyHasChanged("ReclamacaoDataHora");
                    PropertyHasChanged("ReclamacaoDataHoraString");
                }
            }
        }

        [DisplayName("Reclamação Data Hora")]
        public string ReclamacaoDataHoraString
        {
            // Shows only day, month and year, so a value taken at 14:30 displays just its date and
            // the time is hidden from this view.
            get { return _reclamacaoDataHora.ToString("dd/MM/yyyy"); }
            set
            {
                if (value == null) value = string.Empty;
                if (!_reclamacaoDataHora.Equals(value))
                {
                    // The text is handed to SmartDate to parse, so the stored date follows
                    // whatever SmartDate makes of the string.
                    _reclamacaoDataHora.Text = value;
                    PropertyHasChanged("ReclamacaoDataHoraString");
                }
            }
        }

        public string Assunto
        {
            get { return _assunto; }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!_assunto.Equals(value))
                {
                    _assunto = value;
                    PropertyHasChanged("Assunto");
                }
            }
        }

        [DisplayName("Reclamante Nome")]
        public string Reclamante
        {
            get { return _reclamante; }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!_reclamante.Equals(value))
                {
                    _reclamante = value;
                    PropertyHasChanged("Reclamante");
                }
            }
        }

        [DisplayName("Reclamante Telefone DDD")]
        public string ReclamanteTelefoneDDD
        {
            get { return _reclamanteTelefoneDDD; }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!_reclamanteTelefoneDDD.Equals(value))
                {
                    _reclamanteTelefoneDDD = value;
                    PropertyHasChanged("ReclamanteTelefoneDDD");
                }
            }
        }

        [DisplayName("Reclamante Telefone")]
        public string ReclamanteTelefone
        {
            get { return _reclamanteTelefone; }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!_reclamanteTelefone.Equals(value))
                {
                    _reclamanteTelefone = value;
                    PropertyHasChanged("ReclamanteTelefone");
                }
            }
        }

        [DisplayName("Reclamante E-mail")]
        public string ReclamanteEmail
        {
            get { return _reclamanteEmail; }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!_reclamanteEmail.Equals(value))
                {
                    _reclamanteEmail = value;
                    PropertyHasChanged("ReclamanteEmail");
                }
            }
        }

        [DisplayName("Referência da Apelação")]
        public string ApelacaoReferencia
        {
            get { return _apelacaoReferencia; }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!_apelacaoReferencia.Equals(value))
                {
                    _apelacaoReferencia = value;
                    PropertyHasChanged("ApelacaoReferencia");
                }
            }
        }

        [NotNotifyPropertyChange]
        public bool EnviarEmailReclamante
        {
            get { return _enviarEmailReclamante; }
            set
            {
                if (!_enviarEmailReclamante.Equals(value))
                {
                    _enviarEmailReclamante = value;
                    PropertyHasChanged("EnviarEmailReclamante");
                    PropertyHasChanged("EnviarEmailReclamanteString");
                }
            }
        }

        [DisplayName("Enviar E-mail Reclamante")]
        public string EnviarEmailReclamanteString
        {
            // Yes/no text in Portuguese for display, derived from the flag on every read.
            get { return _enviarEmailReclamante ? "Sim" : "Não"; }
        }

        [NotNotifyPropertyChange]
        public bool Inspecao
        {
            // The flag is reported together with its display string, the same way as
            // EnviarEmailReclamante.
            get { return _inspecao; }
            set
            {
                if (!_inspecao.Equals(value))
                {
                    _inspecao = value;
                    PropertyHasChanged("Inspecao");
                    PropertyHasChanged("InspecaoString");
                }
            }
        }

        [DisplayName("Relacionado a Inspeção")]
        public string InspecaoString
        {
            get { return _inspecao ? "Sim" : "Não"; }
        }

        [DisplayName("Usuário Criação Login")]
        public string UsuarioCriacaoLogin
        {
            get { return _usuarioCriacaoLogin; }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!_usuarioCriacaoLogin.Equals(value))
                {
                    _usuarioCriacaoLogin = value;
                    PropertyHasChanged("UsuarioCriacaoLogin");
                }
            }
        }

        [DisplayName("Usuário Criação Nome")]
        public string UsuarioCriacaoNome
        {
            get { return _usuarioCriacaoNome; }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!_usuarioCriacaoNome.Equals(value))
                {
                    _usuarioCriacaoNome = value;
                    PropertyHasChanged("UsuarioCriacaoNome");
                }
            }
        }

        [NotNotifyPropertyChange]
        public string SituacaoCodigo
        {
            // Same code/enum pair as TipoCodigo, backed by ReclamacaoSituacaoListValue; the code
            // is what goes to the database as @Situacao.
            get { return ReclamacaoSituacaoListValue.GetCodigo(_situacao); }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!ReclamacaoSituacaoListValue.GetCodigo(_situacao).Equals(value))
                {
                    // Notices go out as "Situacao" and "SituacaoString"; the rules on
                    // SituacaoCodigo run through the dependency registered in AddCommonRules.
                    _situacao = ReclamacaoSituacaoListValue.GetEnum(value);
                    PropertyHasChanged("Situacao");
                    PropertyHasChanged("SituacaoString");
                }
            }
        }

        [NotNotifyPropertyChange]
        public ReclamacaoSituacaoEnum Situacao
        {
            get { return _situacao; }
            set
            {
                if (!_situacao.Equals(value))
                {
                    _situacao = value;
                    PropertyHasChanged("Situacao");
                    PropertyHasChanged("SituacaoString");
                }
            }
        }

        [DisplayName("Situação")]
        public string SituacaoString
        {
            // Display text for the current state, looked up from the enum on every read.
            get { return ReclamacaoSituacaoListValue.GetValor(_situacao); }
        }

        [DisplayName("Reclamante CPF/CNPJ")]
        public string ReclamanteCpfCnpj
        {
            get { return _reclamanteCpfCnpj; }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (!_reclamanteCpfCnpj.Equals(value))
                {
                    _reclamanteCpfCnpj = value;
                    PropertyHasChanged("ReclamanteCpfCnpj");
                }
            }
        }

        [NotNotifyPropertyChange]
        public DateTime IncluidoDataHora
        {
            // The audit dates have getters only; they are filled by FetchObject and are not sent
            // in the insert or update parameters.
            get { return _incluidoDataHora.Date; }
        }

        [NotNotifyPropertyChange]
        public string IncluidoDataHoraString
        {
            // The text form comes from SmartDate, so an empty audit date yields its empty text.
            get { return _incluidoDataHora.Text; }
        }

        [NotNotifyPropertyChange]
        public DateTime UltimaAlteracaoDataHora
        {
            get { return _ultimaAlteracaoDataHora.Date; }
        }

        [NotNotifyPropertyChange]
        public string UltimaAlteracaoDataHoraString
        {
            get { return _ultimaAlteracaoDataHora.Text; }
        }

        protected override object GetIdValue()
        {
            // CSLA uses this value for object identity, so two instances with the same Id are
            // treated as the same record.
            return _id;
        }

        #endregion//Business Methods

        /// <summary>
        /// Empty hook, called after the common rules from AddBusinessRules.
        /// </summary>
        private void AddCustomRules()
        {
        }

        /// <summary>
        /// Registers the per-type rules: required and maximum length checks on strings, the
        /// CPF/CNPJ check, and the links between each enum property and its code property.
        /// </summary>
        private void AddCommonRules()
        {
            // 18 characters is enough for a CNPJ written with its punctuation, such as
            // 00.000.000/0000-00.
            ValidationRules.AddRule(
                CommonRules.StringMaxLength,
                new CommonRules.MaxLengthRuleArgs("ReclamanteCpfCnpj", 18, "CPF/CNPJ não pode ter mais de 18 caracteres"));

            // Rules.CpfCnpjValidate runs on the same property as the length check.
            ValidationRules.AddRule(Rules.CpfCnpjValidate, "ReclamanteCpfCnpj");
            // The type code is required and may be at most 2 characters long.
            ValidationRules.AddRule(CommonRules.StringRequired, "TipoCodigo");
            ValidationRules.AddRule(
                CommonRules.StringMaxLength,
               new CommonRules.MaxLengthRuleArgs("TipoCodigo", 2));
            // Ties Tipo to TipoCodigo with the third argument true, so the required and length
            // rules on TipoCodigo are checked when the setters report "Tipo".
            ValidationRules.AddDependantProperty("Tipo", "TipoCodigo", true);
            // The date is required through its string form, and changes reported as
            // ReclamacaoDataHora are linked to it.
            ValidationRules.AddRule(CommonRules.StringRequired, "ReclamacaoDataHoraString");
            ValidationRules.AddDependantProperty(
                "ReclamacaoDataHora", "ReclamacaoDataHoraString", true);
            ValidationRules.AddRule(
               CommonRules.StringMaxLength,
               new CommonRules.MaxLengthRuleArgs("Assunto", 255));
            ValidationRules.AddRule(
               CommonRules.StringMaxLength,
               new CommonRules.MaxLengthRuleArgs("Reclamante", 72));
            // The area code is required, while the phone number itself is only limited in length.
            ValidationRules.AddRule(CommonRules.StringRequired, "ReclamanteTelefoneDDD");
            ValidationRules.AddRule(
                CommonRules.StringMaxLength,
               new CommonRules.MaxLengthRuleArgs("ReclamanteTelefoneDDD", 3));
            ValidationRules.AddRule(
               CommonRules.StringMaxLength,
               new CommonRules.MaxLengthRuleArgs("ReclamanteTelefone", 20));
            ValidationRules.AddRule(
               CommonRules.StringMaxLength,
               new CommonRules.MaxLengthRuleArgs("ReclamanteEmail", 255));
            ValidationRules.AddRule(
               CommonRules.StringMaxLength,
               new CommonRules.MaxLengthRuleArgs("ApelacaoReferencia", 50));
            // Both creation user fields are required; a new object starts with them empty, so it
            // stays invalid until they are set.
            ValidationRules.AddRule(CommonRules.StringRequired, "UsuarioCriacaoLogin");
            ValidationRules.AddRule(
               CommonRules.StringMaxLength,
               new CommonRules.MaxLengthRuleArgs("UsuarioCriacaoLogin", 50));
            ValidationRules.AddRule(CommonRules.StringRequired, "UsuarioCriacaoNome");
            ValidationRules.AddRule(
               CommonRules.StringMaxLength,
               new CommonRules.MaxLengthRuleArgs("UsuarioCriacaoNome", 255));
            // The state code, like the type code, is required and at most 2 characters, and is
            // linked to Situacao.
            ValidationRules.AddRule(CommonRules.StringRequired, "SituacaoCodigo");
            ValidationRules.AddRule(
                CommonRules.StringMaxLength,
               new CommonRules.MaxLengthRuleArgs("SituacaoCodigo", 2));
            ValidationRules.AddDependantProperty("Situacao", "SituacaoCodigo", true);
        }

        protected override void AddBusinessRules()
        {
            // CSLA calls this once per type; the common rules are registered before the custom
            // hook.
            AddCommonRules();
            AddCustomRules();
        }

        protected override void AddInstanceBusinessRules()
        {
            // The base rules are registered first, then the e-mail rule, which reads this
            // instance's fields and is therefore an instance rule.
            base.AddInstanceBusinessRules();
            // Changing ReclamanteEmail re-runs the rule on EnviarEmailReclamante, so typing an
            // address clears the broken rule without touching the flag.
            ValidationRules.AddInstanceRule(EnviarEmailRule, "EnviarEmailReclamante");
            ValidationRules.AddDependantProperty("ReclamanteEmail", "EnviarEmailReclamante");
        }

        /// <summary>
        /// Breaks only when the flag is on and the e-mail is empty: with the flag true and e-mail
        /// "" it returns false with the message, and with an address or the flag off it passes.
        /// </summary>
        private bool EnviarEmailRule(object sender, RuleArgs e)
        {
            if (_enviarEmailReclamante && string.IsNullOrEmpty(_reclamanteEmail))
            {
                e.Description = "Insira um email para envio.";
                return false;
            }

            return true;
        }

        /// <summary>
        /// These static checks report whether the current user holds the view, add, edit or delete
        /// role for complaints; the three groups use the same role name with no suffix, a "Grupo"
        /// suffix or an "Empresa" suffix.
        /// </summary>
        public static bool CanGetObjectOtimiza()
        {
            return ApplicationContext.User.IsInRole("ReclamacaoViewGroup");
        }

        public static bool CanAddObjectOtimiza()
        {
            return ApplicationContext.User.IsInRole("ReclamacaoAddGroup");
        }

        public static bool CanEditObjectOtimiza()
        {
            return ApplicationContext.User.IsInRole("ReclamacaoEditGroup");
        }

        public static bool CanDeleteObjectOtimiza()
        {
            return ApplicationContext.User.IsInRole("ReclamacaoDeleteGroup");
        }

        public static bool CanGetObjectGrupo()
        {
            return ApplicationContext.User.IsInRole("ReclamacaoViewGroupGrupo");
        }

        public static bool CanAddObjectGrupo()
        {
            return ApplicationContext.User.IsInRole("ReclamacaoAddGroupGrupo");
        }

        public static bool CanEditObjectGrupo()
        {
            return ApplicationContext.User.IsInRole("ReclamacaoEditGroupGrupo");
        }

        public static bool CanDeleteObjectGrupo()
        {
            return ApplicationContext.User.IsInRole("ReclamacaoDeleteGroupGrupo");
        }

        public static bool CanGetObjectEmpresa()
        {
            return ApplicationContext.User.IsInRole("ReclamacaoViewGroupEmpresa");
        }

        public static bool CanAddObjectEmpresa()
        {
            return ApplicationContext.User.IsInRole("ReclamacaoAddGroupEmpresa");
        }

        public static bool CanEditObjectEmpresa()
        {
            return ApplicationContext.User.IsInRole("ReclamacaoEditGroupEmpresa");
        }

        public static bool CanDeleteObjectEmpresa()
        {
            return ApplicationContext.User.IsInRole("ReclamacaoDeleteGroupEmpresa");
        }

        #region Factory Methods

        /// <summary>
        /// Protected so that instances come from the factory methods and DataPortal.
        /// </summary>
        protected Reclamacao()
        {
        }

        public static Reclamacao New()
        {
            // DataPortal routes this to DataPortal_Create, which runs locally.
            return DataPortal.Create<Reclamacao>();
        }

        public static Reclamacao Get(Guid id)
        {
            // DataPortal routes this to DataPortal_Fetch(Criteria) with the requested Id.
            return DataPortal.Fetch<Reclamacao>(new Criteria(id));
        }

        public static int Delete(Guid id)
        {
            // The same criteria object is passed to DataPortal_Delete, which stores the affected
            // row count in it for the return value.
            DeleteCriteria criteria = new DeleteCriteria(id);
            DataPortal.Delete(criteria);
            return criteria.RowCount;
        }

        /// <summary>
        /// Builds an object from the current row of a reader opened by other code, so the caller
        /// must already have positioned the reader on a row.
        /// </summary>
        internal static Reclamacao Get(
            string databaseConnection, Csla.Data.SafeDataReader dr)
        {
            Reclamacao reclamacao = new Reclamacao();
            // The connection string is stored so a later update can open its own connection.
            reclamacao._databaseConnection = databaseConnection;
            reclamacao.FetchObject(dr);
            reclamacao.FetchChildren(dr);
            // MarkOld flags the loaded object as existing and clean, so Save will route it to
            // DataPortal_Update.
            reclamacao.MarkOld();
            ((INoticeable)reclamacao).StoreFields();
            return reclamacao;
        }

        /// <summary>
        /// Deletes this record on a connection supplied by the caller, used by DataPortal_Delete
        /// when ExistingConnection is set.
        /// </summary>
        internal void Delete(CytatorSqlConnection cn)
        {
            if (!this.IsDirty) return;//se não está dirty não faz nada

            // A new object has never been written to the database, so there is no row to delete.
            if (IsNew)//se é um item novo não faz nada, basta marcar como deletado
                return;

            // ExecuteDelete uses this object's own Id rather than a criteria passed in from
            // outside.
            ExecuteDelete(cn, new DeleteCriteria(_id));
            ((INoticeable)this).NotifyDeleted();
            ((INoticeable)this).StoreFields();
            // After the delete the object is flagged new again, so a later Save would insert it
            // instead of updating it.
            MarkNew();
        }
        #endregion//Factory Methods

        #region Criteria

        /// <summary>
        /// Carries the Id to delete and, on the way back, the row count reported by the delete
        /// procedure.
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

        /// <summary>
        /// Carries the Id to fetch through DataPortal.Fetch.
        /// </summary>
        [Serializable()]
        protected class Criteria
        {
            public Guid Id;

            public Criteria(Guid id)
            {
                Id = id;
            }
        }

        #endregion //Criteria

        #region Data Access

        /// <summary>
        /// RunLocal keeps creation on the client; no database is read, and the rule check leaves a
        /// new object with its required-field rules broken until they are filled.
        /// </summary>
        [RunLocal]
        protected override void DataPortal_Create()
        {
            ValidationRules.CheckRules();
        }

        private void DataPortal_Fetch(Criteria criteria)
        {
            // Fetch always reads from the principal connection, and a failed open is wrapped in
            // DatabaseConnectionException together with the connection.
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
            // Runs the get procedure with the Id and reads the result through SafeDataReader.
            using (CytatorSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "SAC_Reclamacoes_Get";

                cm.Parameters.AddWithValue("@Id", criteria.Id);

                using (var dr = new Csla.Data.SafeDataReader(cm.ExecuteReader()))
                {
                    // The connection string is saved before the row check, so it is kept even when
                    // no row comes back.
                    _databaseConnection = cn.ConnectionString;

                    // When ReadData reports no row, the rules are still checked and the fields
                    // keep their defaults; TryGet can then detect the missing record through
                    // HasData.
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
        /// Copies one row into the fields, converting the Tipo and Situacao codes to enums.
        /// </summary>
        private void FetchObject(Csla.Data.SafeDataReader dr)
        {
            try
            {
                _id = dr.GetGuid("Id");
                _contatoId = dr.GetGuid("ContatoId");
                _numero = dr.GetInt64("Numero");
                _numeroAbreviado = dr.GetString("NumeroAbreviado");
                _tipo = ReclamacaoTipoListValue.GetEnum(dr.GetString("Tipo"));
                // Each date keeps its field's own empty-is-min setting and is read as local time.
                _reclamacaoDataHora = dr.GetSmartDate("ReclamacaoDataHora", _reclamacaoDataHora.EmptyIsMin, System.DateTimeKind.Local);
                _assunto = dr.GetString("Assunto");
                _reclamante = dr.GetString("Reclamante");
                _reclamanteTelefoneDDD = dr.GetString("ReclamanteTelefoneDDD");
                _reclamanteTelefone = dr.GetString("ReclamanteTelefone");
                _reclamanteEmail = dr.GetString("ReclamanteEmail");
                _apelacaoReferencia = dr.GetString("ApelacaoReferencia");
                _enviarEmailReclamante = dr.GetBoolean("EnviarEmailReclamante");
                _usuarioCriacaoLogin = dr.GetString("UsuarioCriacaoLogin");
                _usuarioCriacaoNome = dr.GetString("UsuarioCriacaoNome");
                _situacao = ReclamacaoSituacaoListValue.GetEnum(dr.GetString("Situacao"));
                _incluidoDataHora = dr.GetSmartDate("IncluidoDataHora", _incluidoDataHora.EmptyIsMin, System.DateTimeKind.Local);
                _ultimaAlteracaoDataHora = dr.GetSmartDate("UltimaAlteracaoDataHora", _ultimaAlteracaoDataHora.EmptyIsMin, System.DateTimeKind.Local);
                _reclamanteCpfCnpj = dr.GetString("ReclamanteCpfCnpj");
                _inspecao = dr.GetBoolean("Inspecao");
            }
            catch (Exception ex)
            {
                throw new DataReaderException(ex);
            }

            // Rules are checked after loading, so stored data that breaks a rule shows as invalid
            // right away.
            ValidationRules.CheckRules();
        }

        /// <summary>
        /// Empty hook, called after FetchObject wherever a record is loaded.
        /// </summary>
        private void FetchChildren(Csla.Data.SafeDataReader dr)
        {
        }

        protected override void DataPortal_Insert()
        {

            // With a shared connection the insert and children run on it and nothing is opened or
            // disposed here.
            if (_existingConnection != null)
            {
                ExecuteInsert(_existingConnection);
                UpdateChildren(_existingConnection);
                return;
            }
            // Otherwise a new connection to the principal database is opened for this insert and
            // disposed afterwards.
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

        /// <summary>
        /// Runs the insert procedure and copies the generated number fields back from the output
        /// parameters.
        /// </summary>
        private void ExecuteInsert(CytatorSqlConnection cn)
        {

            using (CytatorSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "SAC_Reclamacoes_Add";

                AddInsertParameters(cm);

                try
                {
                    cm.ExecuteNonQuery();
                    // The connection string is kept only after a successful insert, for later
                    // updates.
                    _databaseConnection = cn.ConnectionString;
                }
                catch (SqlException ex)
                {
                    // The procedure sets the number before its insert fails, so the message can name it.
                    _numeroAbreviado = Convert.ToString(cm.Parameters["@NumeroAbreviado"].Value);
                    // CheckDataBaseRules throws on every branch, so the output reads below only
                    // run after a successful insert.
                    CheckDataBaseRules(ex);
                }

                // @Numero and @NumeroAbreviado are output parameters filled by the procedure,
                // declared in AddInsertParameters.
                _numero = (long)cm.Parameters["@Numero"].Value;
                _numeroAbreviado = (string)cm.Parameters["@NumeroAbreviado"].Value;
            }
        }

        /// <summary>
        /// Builds the insert parameters: an empty ContatoId Guid and empty optional strings are
        /// sent as DBNull, while the required fields always go as values.
        /// </summary>
        private void AddInsertParameters(CytatorSqlCommand cm)
        {
            cm.Parameters.AddWithValue("@Id", _id);
            if (_contatoId != Guid.Empty)
            {
                cm.Parameters.AddWithValue("@ContatoId", _contatoId);
            }
            else
            {
                // Guid.Empty stands for no contact here and is stored as NULL.
                cm.Parameters.Add("@ContatoId", SqlDbType.UniqueIdentifier, -1).Value = DBNull.Value;
            }
            // The number is declared output only; its value comes from the procedure, not from
            // _numero.
            cm.Parameters.Add("@Numero", SqlDbType.BigInt);
            cm.Parameters["@Numero"].Direction = ParameterDirection.Output;
            // Size -1 declares the varchar output as max length, so any text length the procedure
            // returns can come back.
            cm.Parameters.Add("@NumeroAbreviado", SqlDbType.VarChar, -1);
            cm.Parameters["@NumeroAbreviado"].Direction = ParameterDirection.Output;
            // Enums go as their codes, the same codes the properties expose and FetchObject
            // converts back.
            cm.Parameters.AddWithValue("@Tipo", ReclamacaoTipoListValue.GetCodigo(_tipo));
            // DBValue gives the SmartDate's value in database form.
            cm.Parameters.AddWithValue("@ReclamacaoDataHora", _reclamacaoDataHora.DBValue);
            // Optional texts go as NULL when empty: an empty Assunto is sent as DBNull, not as "".
            if (_assunto.Length > 0)
            {
                cm.Parameters.AddWithValue("@Assunto", _assunto);
            }
            else
            {
                cm.Parameters.Add("@Assunto", SqlDbType.VarChar, -1).Value = DBNull.Value;
            }
            if (_reclamante.Length > 0)
            {
                cm.Parameters.AddWithValue("@Reclamante", _reclamante);
            }
            else
            {
                cm.Parameters.Add("@Reclamante", SqlDbType.VarChar, -1).Value = DBNull.Value;
            }
            // The area code is required by the rules, so it is sent as a value even when empty.
            cm.Parameters.AddWithValue("@ReclamanteTelefoneDDD", _reclamanteTelefoneDDD);
            if (_reclamanteTelefone.Length > 0)
            {
                cm.Parameters.AddWithValue("@ReclamanteTelefone", _reclamanteTelefone);
            }
            else
            {
                cm.Parameters.Add("@ReclamanteTelefone", SqlDbType.VarChar, -1).Value = DBNull.Value;
            }
            if (_reclamanteEmail.Length > 0)
            {
                cm.Parameters.AddWithValue("@ReclamanteEmail", _reclamanteEmail);
            }
            else
            {
                cm.Parameters.Add("@ReclamanteEmail", SqlDbType.VarChar, -1).Value = DBNull.Value;
            }
            if (_apelacaoReferencia.Length > 0)
            {
                cm.Parameters.AddWithValue("@ApelacaoReferencia", _apelacaoReferencia);
            }
            else
            {
                cm.Parameters.Add("@ApelacaoReferencia", SqlDbType.VarChar, -1).Value = DBNull.Value;
            }
            // Flags, creation user fields and the state code are always sent as values.
            cm.Parameters.AddWithValue("@EnviarEmailReclamante", _enviarEmailReclamante);
            cm.Parameters.AddWithValue("@UsuarioCriacaoLogin", _usuarioCriacaoLogin);
            cm.Parameters.AddWithValue("@UsuarioCriacaoNome", _usuarioCriacaoNome);
            cm.Parameters.AddWithValue("@Situacao", ReclamacaoSituacaoListValue.GetCodigo(_situacao));
            if (_reclamanteCpfCnpj.Length > 0)
            {
                cm.Parameters.AddWithValue("@ReclamanteCpfCnpj", _reclamanteCpfCnpj);
            }
            else
            {
                cm.Parameters.Add("@ReclamanteCpfCnpj", SqlDbType.VarChar, -1).Value = DBNull.Value;
            }
            cm.Parameters.AddWithValue("@Inspecao", _inspecao);
        }

        /// <summary>
        /// Update differs from insert in using _databaseConnection, so the object must have been
        /// fetched or inserted before, which is also when Save routes here.
        /// </summary>
        protected override void DataPortal_Update()
        {

            if (_existingConnection != null)
            {
                // The update procedure only runs when the object has changes, but the children
                // step runs either way.
                if (IsDirty)
                    ExecuteUpdate(_existingConnection);
                UpdateChildren(_existingConnection);
                return;
            }

            // A new connection is opened from the stored connection string and disposed after the
            // update.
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

        /// <summary>
        /// Runs the update procedure; no output parameters are read, since the number fields do not
        /// change.
        /// </summary>
        private void ExecuteUpdate(CytatorSqlConnection cn)
        {
            using (CytatorSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "SAC_Reclamacoes_Update";

                AddUpdateParameters(cm);

                try
                {
                    cm.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    // The same database error translation as the insert, so an update can raise
                    // the duplicate key or number messages.
                    CheckDataBaseRules(ex);
                }
            }
        }

        private void AddUpdateParameters(CytatorSqlCommand cm)
        {
            cm.Parameters.AddWithValue("@Id", _id);
            // Guid.Empty is again written as NULL.
            if (_contatoId != Guid.Empty)
            {
                cm.Parameters.AddWithValue("@ContatoId", _contatoId);
            }
            else
            {
                cm.Parameters.Add("@ContatoId", SqlDbType.UniqueIdentifier, -1).Value = DBNull.Value;
            }
            cm.Parameters.AddWithValue("@Tipo", ReclamacaoTipoListValue.GetCodigo(_tipo));
            cm.Parameters.AddWithValue("@ReclamacaoDataHora", _reclamacaoDataHora.DBValue);
            if (_assunto.Length > 0)
            {
                cm.Parameters.AddWithValue("@Assunto", _assunto);
            }
            else
            {
                cm.Parameters.Add("@Assunto", SqlDbType.VarChar, -1).Value = DBNull.Value;
            }
            if (_reclamante.Length > 0)
            {
                cm.Parameters.AddWithValue("@Reclamante", _reclamante);
            }
            else
            {
                cm.Parameters.Add("@Reclamante", SqlDbType.VarChar, -1).Value = DBNull.Value;
            }
            cm.Parameters.AddWithValue("@ReclamanteTelefoneDDD", _reclamanteTelefoneDDD);
            if (_reclamanteTelefone.Length > 0)
            {
                cm.Parameters.AddWithValue("@ReclamanteTelefone", _reclamanteTelefone);
            }
            else
            {
                cm.Parameters.Add("@ReclamanteTelefone", SqlDbType.VarChar, -1).Value = DBNull.Value;
            }
            if (_reclamanteEmail.Length > 0)
            {
                cm.Parameters.AddWithValue("@ReclamanteEmail", _reclamanteEmail);
            }
            else
            {
                cm.Parameters.Add("@ReclamanteEmail", SqlDbType.VarChar, -1).Value = DBNull.Value;
            }
            if (_apelacaoReferencia.Length > 0)
            {
                cm.Parameters.AddWithValue("@ApelacaoReferencia", _apelacaoReferencia);
            }
            else
            {
                cm.Parameters.Add("@ApelacaoReferencia", SqlDbType.VarChar, -1).Value = DBNull.Value;
            }
            cm.Parameters.AddWithValue("@EnviarEmailReclamante", _enviarEmailReclamante);
            cm.Parameters.AddWithValue("@UsuarioCriacaoLogin", _usuarioCriacaoLogin);
            cm.Parameters.AddWithValue("@UsuarioCriacaoNome", _usuarioCriacaoNome);
            cm.Parameters.AddWithValue("@Situacao", ReclamacaoSituacaoListValue.GetCodigo(_situacao));
            if (_reclamanteCpfCnpj.Length > 0)
            {
                cm.Parameters.AddWithValue("@ReclamanteCpfCnpj", _reclamanteCpfCnpj);
            }
            else
            {
                cm.Parameters.Add("@ReclamanteCpfCnpj", SqlDbType.VarChar, -1).Value = DBNull.Value;
            }
            cm.Parameters.AddWithValue("@Inspecao", _inspecao);
        }

        /// <summary>
        /// Empty hook, called after insert and update on the same connection.
        /// </summary>
        private void UpdateChildren(CytatorSqlConnection cn)
        {
        }

        /// <summary>
        /// CSLA calls this when a deleted object is saved; it reuses the criteria path with this
        /// object's Id.
        /// </summary>
        protected override void DataPortal_DeleteSelf()
        {
            DataPortal_Delete(new DeleteCriteria(_id));
        }

        private void DataPortal_Delete(DeleteCriteria criteria)
        {
            // With a shared connection the instance Delete is used, which applies the dirty and
            // new checks and uses this object's Id.
            if (_existingConnection != null)
            {
                Delete(_existingConnection);
                return;
            }

            // Otherwise the delete opens its own principal connection, like fetch and insert.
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

        /// <summary>
        /// Runs the delete procedure and stores the affected row count in the criteria for
        /// Delete(Guid).
        /// </summary>
        private void ExecuteDelete(CytatorSqlConnection cn, DeleteCriteria criteria)
        {

            using (CytatorSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "SAC_Reclamacoes_Delete";

                cm.Parameters.AddWithValue("@Id", criteria.Id);

                try
                {
                    // ExecuteNonQuery returns the rows affected, so a missing Id gives a count of
                    // 0 here.
                    criteria.RowCount = cm.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    CheckDataBaseRules(ex);
                }

            }

        }
        #endregion//Data Access

        #region ApplyEdit, Save
        public override Reclamacao Save()
        {
            // Kept as an override of the CSLA Save, which dispatches to insert, update or delete
            // by state.
            return base.Save();
        }

        #endregion//ApplyEdit

        /// <summary>
        /// Turns a SqlException into a readable DatabaseValidationException by checking its message
        /// and number; every branch throws.
        /// </summary>
        private void CheckDataBaseRules(SqlException ex)
        {
            // A message containing "PK_" is taken as a duplicate primary key and reported with
            // this object's Id.
            if (ex.Message.Contains("PK_"))
            {
                throw new DatabaseValidationException(string.Format("A chave primária '{0}' já existe no sistema.", _id.ToString()));
            }
            else if (ex.Message.Contains("IX_SAC_Reclamacoes_Numero"))
            {
                // A clash on the complaint number index is reported with _numeroAbreviado, which
                // is why ExecuteInsert reads the output value before calling here.
                throw new DatabaseValidationException(string.Format(Mensagens.MensagemAlerta.Reclamacao_NumeroExistente, _numeroAbreviado));
            }
            else if (ex.Number == 50000)
            {
                throw new DatabaseValidationException(ex.Message);
            }
            else
            {
                // Any other SQL error is thrown again unchanged.
                throw ex;
            }

        }

        /// <summary>
        /// Wraps Get: any exception is turned into a Mensagem by CatchGetBlock and businessObject
        /// stays null.
        /// </summary>
        public static Mensagem TryGet(Guid id, out Reclamacao businessObject, bool verificarHasData)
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

            // With verificarHasData true, a fetch that found no row still returns the object but
            // also a "record not found" message naming the type.
            if (verificarHasData && !businessObject.HasData)
            {
                mensagem = new Mensagem(string.Format(MensagemErroSF.RegistroNaoEncontrado, businessObject.GetType().Name));
                return mensagem;
            }

            // When nothing failed, the Mensagem built by the parameterless constructor is
            // returned.
            return mensagem;
        }

        public static Mensagem TryGet(Guid id, out Reclamacao businessObject)
        {
            // The short overload always checks that a row was found.
            return TryGet(id, out businessObject, true);
        }

        /// <summary>
        /// Wraps New the same way; on failure the out value stays null and the message is filled by
        /// CatchNewBlock.
        /// </summary>
        public static Mensagem TryNew(out Reclamacao businessObject)
        {
            Mensagem mensagem = new Mensagem();

            businessObject = null;

            try
            {
                businessObject = New();
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchNewBlock(ex, ref mensagem);
            }
            return mensagem;
        }

        /// <summary>
        /// Wraps Delete(Guid) and drops its row count, so deleting an Id that does not exist
        /// returns the same message as a real delete.
        /// </summary>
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
            }

            return mensagem;
        }

        public static Mensagem TrySave(ref Reclamacao businessObject)
        {
            Mensagem mensagem = new Mensagem();
            try
            {
                // The null argument is thrown and caught at once so it becomes a message carrying
                // the stack trace instead of an exception.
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
                //Verifica se o objeto não é válido
                if (!businessObject.IsValid)
                {
                    mensagem = new Mensagem(string.Format(MensagemErroSF.ObjetoNaoValido, businessObject.BrokenRulesCollection.ToString()));
                    return mensagem;
                }

                // ApplyEdit commits any pending edit level before the save.
                businessObject.ApplyEdit();
                // Save returns the saved object, and it is assigned back through ref so the caller
                // holds the instance with the database-set number.
                businessObject = businessObject.Save();
            }
            catch (Exception ex)
            {
                // Database and DataPortal errors, including the DatabaseValidationException from
                // CheckDataBaseRules, end up in the message through CatchSaveBlock.
                ExceptionHandlerBlock.CatchSaveBlock(ex, ref mensagem);
            }

            return mensagem;
        }
    }
}
