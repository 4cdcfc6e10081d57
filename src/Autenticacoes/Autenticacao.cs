using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using CoreLibrary;
using Csla;
using Csla.Data;
using Csla.Security;
using Csla.Serialization;
using Csla.Validation;
using Mensagens;
using Otimiza;
using OtimizaCoreSF;
using OtimizaCsla;
using PrincipalLibrary.Contatos;
using PrincipalLibrary.Historicos;
using PrincipalLibrary.Usuarios;

namespace PrincipalLibrary.Autenticacoes
{
    /// <summary>
    /// Classe responsável pelos dados de autenticação (login e senha)
    /// </summary>
    [Serializable()]
    public class Autenticacao : HistoricoBusinessBase<Autenticacao>
    {
        /// <summary>
        /// Connection string captured on fetch or insert. When no ExistingConnection is set,
        /// DataPortal_Update opens against this string, so it stays unset for an instance that this
        /// class neither fetched nor inserted.
        /// </summary>
        private string _databaseConnection;
        private CytatorSqlConnection _existingConnection;

        /// <summary>
        /// When set, insert, update and delete run on this connection instead of opening their own.
        /// They neither open nor dispose it, so the caller owns its state.
        /// </summary>
        public CytatorSqlConnection ExistingConnection
        {
            get
            {
                return _existingConnection;
            }
            set
            {
                _existingConnection = value;
            }
        }

        #region Business Methods

        [NotNotifyPropertyChange]
        public override Guid HistoryLogId
        {
            get
            {
                // Records without a user are logged under the company id instead.
                return _usuarioId == Guid.Empty ? _empresaId : _usuarioId;
            }
        }

        #region Properties

        /// <summary>
        /// Each instance starts with a fresh id, and FetchObject overwrites it with the stored one.
        /// The password key is derived from this id, so AlterarSenha must run only after the id is
        /// final.
        /// </summary>
        private Guid _id = Guid.NewGuid();
        [DataObjectField(true, false)]
        public Guid Id
        {
            get
            {
                return _id;
            }
        }

        private Guid _empresaId = Guid.Empty;
        [NotNotifyPropertyChange]
        public Guid EmpresaId
        {
            get
            {
                return _empresaId;
            }
            set
            {
                if (!_empresaId.Equals(value))
                {
                    // The field changes before the lookup so ObterDadosEmpresa reads the new id.
                    // The lookup runs before the change notice, so EmpresaNomeRazaoSocial is
                    // already current when listeners react.
                    _empresaId = value;
                    ObterDadosEmpresa();
                    PropertyHasChanged("EmpresaId");
                }
            }
        }

        private string _empresaNomeRazaoSocial = string.Empty;
        [DisplayName("Empresa")]
        public string EmpresaNomeRazaoSocial
        {
            get
            {
                return _empresaNomeRazaoSocial;
            }
        }

        private Guid _usuarioId = Guid.Empty;
        [NotNotifyPropertyChange]
        public Guid UsuarioId
        {
            get
            {
                return _usuarioId;
            }
            set
            {
                if (!_usuarioId.Equals(value))
                {
                    // Same order as EmpresaId: UsuarioCpf is refreshed before the change is
                    // announced.
                    _usuarioId = value;
                    ObterDadosUsuario();
                    PropertyHasChanged("UsuarioId");
                }
            }
        }

        private string _usuarioCpf = string.Empty;
        [DisplayName("Usuário Cpf")]
        public string UsuarioCpf
        {
            get
            {
                return _usuarioCpf;
            }
        }

        private Guid _perfilId = Guid.Empty;
        [NotNotifyPropertyChange]
        public Guid PerfilId
        {
            get
            {
                return _perfilId;
            }
            set
            {
                if (!_perfilId.Equals(value))
                {
                    // ObterDadosPerfil is empty, so PerfilNome stays empty whatever the id.
                    _perfilId = value;
                    ObterDadosPerfil();
                    PropertyHasChanged("PerfilId");
                }
            }
        }

        private string _perfilNome = string.Empty;
        [DisplayName("Perfil")]
        public string PerfilNome
        {
            get
            {
                return _perfilNome;
            }
        }

        private string _login = string.Empty;
        public string Login
        {
            get
            {
                return _login;
            }
            set
            {
                // Null becomes empty and surrounding spaces are dropped. The comparison uses the
                // trimmed value, so assigning " abc " over "abc" changes nothing and marks nothing
                // dirty.
                if (value == null) value = string.Empty;
                value = value.Trim();

                if (!_login.Equals(value))
                {
                    _login = value;
                    PropertyHasChanged("Login");
                }
            }
        }

        private string _senha = string.Empty;
        [NotNotifyPropertyChange]
        public string Senha
        {
            get
            {
                return _senha;
            }
            // Private setter: only AlterarSenha writes here, so Senha holds the CryptUtil output
            // and never the typed text.
            private set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();

                if (!_senha.Equals(value))
                {
                    _senha = value;
                    // Nothing in this class clears this text after the first change.
                    _senhaAlteradaString = "A senha foi alterada";
                    PropertyHasChanged("Senha");
                }
            }
        }

        private string _senhaAlteradaString = string.Empty;
        [DisplayName("Senha Alterada")]
        public string SenhaAlteradaString
        {
            get
            {
                return _senhaAlteradaString;
            }
        }

        private string _confirmacaoSenha = string.Empty;
        [NotNotifyPropertyChange]
        public string ConfirmacaoSenha
        {
            get
            {
                return _confirmacaoSenha;
            }
            // Private setter like Senha: only AlterarConfirmarSenha fills it, always with the
            // encrypted form.
            private set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();

                if (!_confirmacaoSenha.Equals(value))
                {
                    _confirmacaoSenha = value;
                    PropertyHasChanged("ConfirmacaoSenha");
                }
            }
        }

        #endregion

        #region Overrides

        protected override object GetIdValue()
        {
            return _id;
        }

        #endregion

        #region Validation Rules

        private void AddCustomRules()
        {

        }

        /// <summary>
        /// Método para adicionar regras de comuns
        /// </summary>
        private void AddCommonRules()
        {
            //rules
            ValidationRules.AddRule(CommonRules.StringRequired, "Login");
            // The limit applies to the trimmed login.
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Login", 50));

            ValidationRules.AddRule(CommonRules.StringRequired, "Senha");
            // The 50-character limit applies to the encrypted text stored in Senha, not to the
            // password as typed.
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Senha", 50));
            // Editing Senha re-runs the ConfirmacaoSenha rule, and the true flag makes it work
            // both ways. A mismatch therefore appears or clears as soon as either side changes.
            ValidationRules.AddDependantProperty("Senha", "ConfirmacaoSenha", true);
        }

        /// <summary>
        /// Método para adicionar regras de instância
        /// </summary>
        protected override void AddInstanceBusinessRules()
        {
            // adicionando regras
            ValidationRules.AddInstanceRule(ConfirmacaoSenhaRule, "ConfirmacaoSenha");
        }

        private bool ConfirmacaoSenhaRule(object target, RuleArgs e)
        {
            // With no password, the confirmation is not checked. Both sides are compared as
            // ciphertext, and they only match because both were encrypted with the same id-derived
            // key.
            if (!string.IsNullOrEmpty(_senha) &&
                !_senha.Equals(_confirmacaoSenha))
            {
                e.Description = string.Format("A confirmação da senha não está igual a senha");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Método para sobrescrever a colocação de regras de negócio
        /// </summary>
        protected override void AddBusinessRules()
        {
            // AddCustomRules is empty, so all rules come from AddCommonRules plus the instance
            // rule.
            AddCommonRules();
            AddCustomRules();
        }
        #endregion

        #endregion

        #region Factory Methods

        protected Autenticacao()
        {
        }

        /// <summary>
        /// Factory Method para instância vazia da classe
        /// </summary>
        /// <returns></returns>
        public static Autenticacao New()
        {
            // DataPortal_Create runs locally and checks rules at once, so a blank object starts
            // invalid on Login and Senha.
            return DataPortal.Create<Autenticacao>();
        }

        /// <summary>
        /// Factory Method para resgate dos dados da classe
        /// </summary>
        /// <param name="id">Id</param>
        /// <returns></returns>
        public static Autenticacao Get(Guid id)
        {
            return DataPortal.Fetch<Autenticacao>(new Criteria(id));
        }

        /// <summary>
        /// Factory Method para deleção da classe
        /// </summary>
        /// <param name="id">Id</param>
        /// <returns></returns>
        public static int Delete(Guid id)
        {
            DeleteCriteria criteria = new DeleteCriteria(id);
            DataPortal.Delete(criteria);
            return criteria.RowCount;
        }

        #endregion

        #region DataPortal

        /// <summary>
        /// DataPortal_Create override to properly initialize object.
        /// </summary>
        [RunLocal()]
        protected override void DataPortal_Create()
        {
            #region regras

            //adicionando as regras de negocio        
            ValidationRules.CheckRules();
            #endregion
        }

        /// <summary>
        /// Método para resgate dos dados das propriedades
        /// do objeto.
        /// </summary>
        /// <param name="criteria">Objeto Criteria definido na business class.</param>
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
                    // Only open failures are wrapped here. Errors raised by the query inside
                    // ExecuteFetch pass through unchanged.
                    throw new DatabaseConnectionException(cn.SqlConnection, ex);
                }
                ExecuteFetch(cn, criteria);
            }
        }

        /// <summary>
        /// Executa o command
        /// </summary>
        private void ExecuteFetch(CytatorSqlConnection cn, Criteria criteria)
        {
            using (CytatorSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Principal_Autenticacoes_Get";
                cm.Parameters.AddWithValue("@Id", criteria.Id);

                using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    //guarda a conexão
                    _databaseConnection = cn.ConnectionString;

                    // When ReadData returns false, the fields keep their defaults, including the
                    // random Id, and only the rules are checked.
                    if (ReadData(dr))
                    {
                        FetchObject(dr);
                        // Display names are looked up only after the ids are loaded. Each lookup
                        // is a separate call through Contato or Usuario.
                        FetchChildren(dr);
                    }
                    else
                        ValidationRules.CheckRules();
                }
            }
        }

        /// <summary>
        /// Método para carregar as propriedades do objeto.
        /// </summary>
        /// <param name="dr">DataReader com os dados no banco da classe.</param>
        private void FetchObject(SafeDataReader dr)
        {
            try
            {
                // Fields are written directly, bypassing the setters, so no lookups, trimming or
                // change notices happen during the load.
                _id = dr.GetGuid("Id");
                _empresaId = dr.GetGuid("EmpresaId");
                _usuarioId = dr.GetGuid("UsuarioId");
                _perfilId = dr.GetGuid("PerfilId");
                _login = dr.GetString("Login");
                _senha = dr.GetString("Senha");
                // The stored ciphertext is copied so ConfirmacaoSenhaRule passes on a loaded
                // record.
                _confirmacaoSenha = _senha;
            }
            catch (Exception ex)
            {
                // Any read error, such as a missing column, is wrapped in DataReaderException.
                throw new DataReaderException(ex);
            }

            #region regras

            //adicionando as regras de negocio        
            ValidationRules.CheckRules();
            #endregion
        }

        /// <summary>
        /// Método para resgate de dados do objeto de mapeamento.
        /// </summary>
        /// <param name="dr">Dados do objeto de mapeamento.</param>
        private void FetchChildren(SafeDataReader dr)
        {
            //resgatando os dados da empresa
            ObterDadosEmpresa();

            //resgatando os dados do usuario
            ObterDadosUsuario();

            //resgatando os dados do perfil
            ObterDadosPerfil();
        }

        /// <summary>
        /// DataPortal_Insert override para forçar a inserção de um novo 
        /// registro no banco de dados.
        /// </summary>
        protected override void DataPortal_Insert()
        {
            //caso a conexão do banco de dados existir
            if (_existingConnection != null)
            {
                // The shared connection is used as the caller left it, without opening or
                // disposing it.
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

        /// <summary>
        /// Método para incluir um registro na tabela
        /// </summary>
        private void ExecuteInsert(CytatorSqlConnection cn)
        {
            using (CytatorSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Principal_Autenticacoes_Add";
                AddInsertParameters(cm);
                try
                {
                    cm.ExecuteNonQuery();
                    //guarda a conexão
                    _databaseConnection = cn.ConnectionString;
                }
                catch (SqlException ex)
                {
                    // CheckDataBaseRules always throws. A failed insert therefore never stores
                    // _databaseConnection and never reaches UpdateChildren.
                    CheckDataBaseRules(ex);
                }
            }
        }

        private void AddInsertParameters(CytatorSqlCommand cm)
        {
            cm.Parameters.AddWithValue("@Id", _id);
            cm.Parameters.AddWithValue("@EmpresaId", _empresaId);
            // Guid.Empty means "no user" and is sent as SQL NULL. EmpresaId has no such mapping
            // and is sent as it is.
            if (_usuarioId != Guid.Empty)
            {
                cm.Parameters.AddWithValue("@UsuarioId", _usuarioId);
            }
            else
            {
                // The type is given explicitly because DBNull.Value carries none.
                cm.Parameters.Add("@UsuarioId", SqlDbType.UniqueIdentifier, -1).Value = DBNull.Value;
            }
            if (_perfilId != Guid.Empty)
            {
                cm.Parameters.AddWithValue("@PerfilId", _perfilId);
            }
            else
            {
                cm.Parameters.Add("@PerfilId", SqlDbType.UniqueIdentifier, -1).Value = DBNull.Value;
            }
            cm.Parameters.AddWithValue("@Login", _login);
            cm.Parameters.AddWithValue("@Senha", _senha);
        }

        /// <summary>
        /// DataPortal_Update override para modificar o banco de dados
        /// registro no banco de dados.
        /// </summary>
        protected override void DataPortal_Update()
        {
            //caso a conexão já estiver pré-definida
            if (_existingConnection != null)
            {
                // An unchanged object skips only the row write; UpdateChildren still runs.
                if (this.IsDirty)
                {
                    ExecuteUpdate(_existingConnection);
                }
                UpdateChildren(_existingConnection);
            }
            else
            {
                //caso essa conexão estiver ligada a uma unidade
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
                    if (this.IsDirty)
                    {
                        ExecuteUpdate(cn);
                    }
                    UpdateChildren(cn);
                }
            }
        }

        /// <summary>
        /// Método para alterar um registro na tabela
        /// </summary>
        private void ExecuteUpdate(CytatorSqlConnection cn)
        {
            using (CytatorSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Principal_Autenticacoes_Update";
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
            cm.Parameters.AddWithValue("@EmpresaId", _empresaId);
            // Same NULL mapping as the insert parameters; keep both lists in step.
            if (_usuarioId != Guid.Empty)
            {
                cm.Parameters.AddWithValue("@UsuarioId", _usuarioId);
            }
            else
            {
                cm.Parameters.Add("@UsuarioId", SqlDbType.UniqueIdentifier, -1).Value = DBNull.Value;
            }
            if (_perfilId != Guid.Empty)
            {
                cm.Parameters.AddWithValue("@PerfilId", _perfilId);
            }
            else
            {
                cm.Parameters.Add("@PerfilId", SqlDbType.UniqueIdentifier, -1).Value = DBNull.Value;
            }
            cm.Parameters.AddWithValue("@Login", _login);
            cm.Parameters.AddWithValue("@Senha", _senha);
        }

        /// <summary>
        /// Update filhos
        /// </summary>
        /// <param name="cn"></param>
        private void UpdateChildren(CytatorSqlConnection cn)
        {
        }

        /// <summary>
        /// DataPortal_DeleteSelf override para deletar o registro
        /// físico da tabela. Essa opção dessa forma não cuida do 
        /// inter-relacionamento de objetos, para esse tipo de tratamento
        /// deve-se mudar o método dataPortal_Delete para contemplar os
        /// objetos ligados.
        /// </summary>
        protected override void DataPortal_DeleteSelf()
        {
            // Deletes by the current _id through the same path as the static Delete.
            DataPortal_Delete(new DeleteCriteria(_id));
        }

        /// <summary>
        /// DataPortal_Delete override para deletar o registro
        /// físico da tabela. Todas as validações necessárias de
        /// deleção devem ser definidas no DBManager.
        /// </summary>
        /// <param name="criteria">Objeto Criteria definido na business class.</param>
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

        /// <summary>
        /// Método para deletar um registro na tabela
        /// </summary>
        private void ExecuteDelete(CytatorSqlConnection cn, DeleteCriteria criteria)
        {
            using (CytatorSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Principal_Autenticacoes_Delete";
                cm.Parameters.AddWithValue("@Id", criteria.Id);
                try
                {
                    // The count is written into the criteria that Delete returns from. It is 0
                    // when no row had this id.
                    criteria.RowCount = cm.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    CheckDataBaseRules(ex);
                }
            }
        }
        #endregion

        #region ChildDataPortal

        internal static Autenticacao GetChild(SafeDataReader dr)
        {
            Autenticacao businessObject = new Autenticacao();
            // Only FetchObject runs here, so EmpresaNomeRazaoSocial and UsuarioCpf stay empty on
            // child instances.
            businessObject.FetchObject(dr);
            // Marks the row as existing, so a later save updates it instead of inserting.
            businessObject.MarkOld();
            return businessObject;
        }

        /// <summary>
        /// Child delete
        /// </summary>
        internal void DeleteChild(CytatorSqlConnection cn)
        {
            // Only a dirty child that already exists in the database is deleted. A new one was
            // never written.
            if (!IsDirty)
                return;
            if (IsNew)
                return;
            ExecuteDelete(cn, new DeleteCriteria(_id));
            // Afterwards the object counts as new, so saving it again inserts a row with the same
            // Id.
            MarkNew();
        }

        #endregion

        public override Autenticacao Save()
        {
            return base.Save();
        }

        private void CheckDataBaseRules(SqlException ex)
        {
            // Errors are matched on message text and the first match wins. Index names and the
            // tokens raised by the stored procedures each map to a localized message.
            if (ex.Message.Contains("IX_Principal_Autenticacoes_EmpresaId_UsuarioId"))
            {
                throw new DatabaseValidationException(MensagemRestricao.AutenticacaoUsuarioJaCadastrada);
            }
            if (ex.Message.Contains("IX_Principal_Autenticacoes_Login"))
            {
                throw new DatabaseValidationException(MensagemRestricao.AutenticacaoLoginJaCadastrado);
            }
            if (ex.Message.Contains("LoginNaoInformado"))
            {
                throw new DatabaseValidationException(MensagemRestricao.AutenticacaoLoginNaoInformado);
            }
            if (ex.Message.Contains("SenhaNaoInformada"))
            {
                throw new DatabaseValidationException(MensagemRestricao.AutenticacaoSenhaNaoInformada);
            }
            if (ex.Message.Contains("LoginJaUtilizado"))
            {
                throw new DatabaseValidationException(MensagemRestricao.AutenticacaoLoginJaCadastrado);
            }
            if (ex.Message.Contains("AutenticacaoUsuarioJaCadastrada"))
            {
                throw new DatabaseValidationException(MensagemRestricao.AutenticacaoUsuarioJaCadastrada);
            }

            // SQL Server gives number 50000 to RAISERROR with a text message, so that text becomes
            // the validation message.
            if (ex.Number == 50000)
            {
                throw new DatabaseValidationException(ex.Message);
            }
            // Any other error propagates, so this method never returns normally.
            throw ex;
        }

        #region [Methods] Try

        /// <summary>
        /// Método para colocar a chamada em uma rotina try catch e sinalizar caso algum erro tenha acontecido
        /// </summary>
        /// <param name="id">Id do registro</param>
        /// <param name="businessObject">referência que possui a informação do objeto</param>
        /// <param name="verificarHasData">Indica se é para verificar se já existe dados</param>
        /// <returns>Retorna se ocorreu algum problema na chamada</returns>
        public static Mensagem TryGet(Guid id, out Autenticacao businessObject, bool verificarHasData)
        {
            Mensagem mensagemRetorno = new Mensagem();
            // On any failure the out value stays null, so callers must check the Mensagem before
            // using the object.
            businessObject = null;
            try
            {
                businessObject = Get(id);
            }
            catch (Exception ex)
            {
                // Realizando o tratamento da exceção
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagemRetorno);

                return mensagemRetorno;
            }
            // verificação se já existem dados e caso existir é montada uma mensagem informando essa informação
            if (verificarHasData && !businessObject.HasData)
            {
                // Reached only when Get succeeded but found no data. The empty object is still
                // handed back through the out parameter.
                mensagemRetorno = new Mensagem(string.Format(MensagemErroSF.RegistroNaoEncontrado, businessObject.GetType().Name));
                return mensagemRetorno;
            }

            return mensagemRetorno;
        }

        /// <summary>
        /// Método para colocar a chamada em uma rotina try catch e sinalizar caso algum erro tenha acontecido
        /// </summary>
        /// <param name="id">Id do registro</param>
        /// <param name="businessObject">referência que possui a informação do objeto</param>
        /// <returns>Retorna se ocorreu algum problema na chamada</returns>
        public static Mensagem TryGet(Guid id, out Autenticacao businessObject)
        {
            // This overload treats a missing record as an error.
            return TryGet(id, out businessObject, true);
        }

        /// <summary>
        /// Método para colocar a chamada em uma rotina try catch e sinalizar caso algum erro tenha acontecido
        /// ao tentar realizar a operação
        /// </summary>
        /// <param name="businessObject">referência que possui a informação do objeto</param>
        /// <returns>Retorna se ocorreu algum problema na chamada</returns>
        public static Mensagem TryNew(out Autenticacao businessObject)
        {
            Mensagem mensagemRetorno = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = New();
            }
            catch (Exception ex)
            {
                // Realizando o tratamento da exceção
                ExceptionHandlerBlock.CatchNewBlock(ex, ref mensagemRetorno);
            }
            return mensagemRetorno;
        }

        /// <summary>
        /// Método para colocar a chamada em uma rotina try catch e sinalizar caso algum erro tenha acontecido
        /// ao tentar realizar a operação
        /// </summary>
        /// <param name="id">Id do registro</param>
        /// <returns>Retorna se ocorreu algum problema na chamada </returns>
        public static Mensagem TryDelete(Guid id)
        {
            Mensagem mensagemRetorno = new Mensagem();
            try
            {
                Delete(id);
            }
            catch (Exception ex)
            {
                // Realizando o tratamento da exceção
                ExceptionHandlerBlock.CatchDeleteBlock(ex, ref mensagemRetorno);
            }

            return mensagemRetorno;
        }

        /// <summary>
        /// Método para colocar a chamada em uma rotina try catch e sinalizar caso algum erro tenha acontecido
        /// ao tentar realizar a operação
        /// </summary>
        /// <param name="businessObject">referência que possui a informação do objeto</param>
        /// <returns>Retorna se ocorreu algum problema na chamada</returns>
        public static Mensagem TrySave(ref Autenticacao businessObject)
        {
            Mensagem mensagemRetorno = new Mensagem();
            try
            {
                // A null argument is reported as a Mensagem carrying the stack trace instead of
                // escaping as an exception.
                if (businessObject == null)
                {
                    throw new ArgumentNullException("businessObject");
                }
            }
            catch (Exception ex)
            {
                mensagemRetorno = new Mensagem(string.Format(MensagemDefeitoSF.ArgumentoNulo, ex.StackTrace));
                return mensagemRetorno;
            }

            try
            {
                // Invalid objects are reported with their broken rules and never reach Save.
                if (!businessObject.IsValid)
                {
                    mensagemRetorno = new Mensagem(string.Format(MensagemErroSF.ObjetoNaoValido, businessObject.BrokenRulesCollection.ToString()));
                    return mensagemRetorno;
                }
                businessObject.ApplyEdit();
                // Save returns a new instance, so the ref is replaced. If saving throws, the
                // caller keeps the old reference.
                businessObject = businessObject.Save();
            }
            catch (Exception ex)
            {
                // Realizando o tratamento da exceção
                ExceptionHandlerBlock.CatchSaveBlock(ex, ref mensagemRetorno);
            }
            return mensagemRetorno;
        }

        #endregion

        #region Regras de Negócio

        public void AlterarSenha(string senha)
        {
            // The key comes from this record's Id, so the stored value is tied to it.
            // AutenticacaoViewChildInfo decrypts with the Id read from the same row.
            string base64Criptografado = CryptUtil.Criptografar(ShortGuid.New(this._id).ToString(), senha);
            Senha = base64Criptografado;
        }

        public void AlterarConfirmarSenha(string confirmacaoSenha)
        {
            // Encrypted exactly like Senha so ConfirmacaoSenhaRule can compare the two
            // ciphertexts.
            string base64Criptografado = CryptUtil.Criptografar(ShortGuid.New(this._id).ToString(), confirmacaoSenha);
            ConfirmacaoSenha = base64Criptografado;
        }
        #endregion

        // recupera o nome da empresa
        private void ObterDadosEmpresa()
        {
            // Cleared first so a failed lookup leaves an empty name rather than the previous
            // company's.
            _empresaNomeRazaoSocial = string.Empty;
            Contato contato;
            if (!Contato.TryGet(_empresaId, out contato).Sucesso)
                return;

            _empresaNomeRazaoSocial = contato.NomeRazaoSocial;
        }

        // Resgata os dados do usuario
        private void ObterDadosUsuario()
        {
            // Cleared first so a failed lookup leaves no stale CPF.
            _usuarioCpf = string.Empty;
            Usuario usuario;
            if (!Usuario.TryGet(_usuarioId, out usuario).Sucesso)
                return;

            _usuarioCpf = usuario.CpfFormatado;
        }

        private void ObterDadosPerfil()
        {

        }

        #region Criteria

        /// <summary>
        /// Classe de Criteria para consultas de remoção
        /// </summary>
        [Serializable()]
        protected class DeleteCriteria
        {
            public Guid Id;
            /// <summary>
            /// Stays 0 unless ExecuteDelete reports removed rows.
            /// </summary>
            public int RowCount = 0;
            public DeleteCriteria(Guid id)
            {
                Id = id;
            }
        }

        /// <summary>
        /// Classe de Criteria para consultas de resgate de dados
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
        #endregion
    }
}
