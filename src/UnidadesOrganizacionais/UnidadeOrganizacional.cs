/*
 * Loads, validates, edits and saves one organizational unit record through CSLA: company names,
 * CPF/CNPJ, address, three phones, SMTP settings, logo and flags, stored with the
 * Principal_UnidadesOrganizacionais stored procedures. The static factories and the Try* wrappers
 * call Csla.DataPortal, which runs the matching DataPortal_* override. Those overrides open a
 * connection, or reuse ExistingConnection, and pass it to ExecuteFetch, ExecuteInsert,
 * ExecuteUpdate or ExecuteDelete. Property setters normalize input, keep derived fields in step
 * (group name, phone type names, PessoaJuridica) and call PropertyHasChanged, so CSLA reruns the
 * per-type and per-instance rules for that property. The connection string captured at fetch or
 * insert and the row version returned by each write stay on the instance and feed the next update.
 * SQL errors from writes go through CheckDataBaseRules, which turns known constraint names into
 * DatabaseValidationException messages.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using CoreLibrary;
using Csla;
using Csla.Core;
using Csla.Data;
using Csla.Validation;
using Otimiza;
using Otimiza.Ciphering;
using OtimizaCsla;
using OtimizaCsla.Validation;
using OtimizaCoreSF;
using Mensagens;

using PrincipalLibrary.GruposGerenciais;
using PrincipalLibrary.Historicos;
using PrincipalLibrary.TiposTelefones;
using PrincipalLibrary.UnidadesOrganizacionais.PadraoNfse;

namespace PrincipalLibrary.UnidadesOrganizacionais
{
    /// <summary>
    /// Representa uma Unidade Organizacional
    /// </summary>
    [Serializable]
    public class UnidadeOrganizacional : HistoricoBusinessBase<UnidadeOrganizacional>
    {  
        #region Variáveis locais
        /// <summary>
        /// Connection string set by ExecuteFetch, and by ExecuteInsert after a successful insert.
        /// When ExistingConnection is not set, DataPortal_Update opens its connection from this
        /// value rather than from CoreDatabase.PrincipalConnections, so the object reconnects to
        /// the database it was read from or written to.
        /// </summary>
        private string _databaseConnection;
        /// <summary>
        /// When set, DataPortal_Insert, DataPortal_Update and DataPortal_Delete run their commands
        /// on this connection and neither open nor dispose it, so the caller owns its state and
        /// lifetime. DataPortal_Fetch ignores it and always opens its own connection.
        /// </summary>
        private CytatorSqlConnection _existingConnection;
        /// <summary>
        /// NotUndoable keeps the id out of CSLA's undo snapshots, so CancelEdit does not revert it.
        /// A new object gets a fresh Guid when it is constructed, and FetchObject overwrites it
        /// with the stored id.
        /// </summary>
        [NotUndoable]
        private Guid _id = Guid.NewGuid();
        /// <summary>
        /// Excluded from undo together with the cached group name below, so a CancelEdit cannot
        /// leave the id and its display name out of step.
        /// </summary>
        [NotUndoable]
        private Guid _grupoGerencialId = Guid.Empty;
        [NotUndoable]
        private string _grupoGerencial = string.Empty;
        private string _nomeFantasia = string.Empty;
        private string _nomeRazaoSocial = string.Empty;
        private string _cpfCnpj = string.Empty;
        /// <summary>
        /// Derived, not set by callers: only the CpfCnpj setter and FetchChildren write it, both
        /// from Validations.CnpjValid on the stored document.
        /// </summary>
        private bool _pessoaJuridica;
        private string _inscricaoEstadual = string.Empty;
        private string _inscricaoMunicipal = string.Empty;
        private string _cep = string.Empty;
        private string _logradouro = string.Empty;
        private string _numero = string.Empty;
        private string _complemento = string.Empty;
        private string _bairro = string.Empty;
        private string _municipio = string.Empty;
        private string _uf = string.Empty;
        private string _telefone1 = string.Empty;
        private string _telefone1DDD = string.Empty;
        /// <summary>
        /// Phone type ids. Guid.Empty means no type; the parameter builders write it as a typed
        /// NULL, and SafeDataReader reads a NULL back as Guid.Empty.
        /// </summary>
        private Guid _telefone1Tipo = Guid.Empty;
        /// <summary>
        /// Display-name cache filled by the Telefone1Tipo setter and by FetchChildren. It is not
        /// sent to the database; the same holds for the other two phones.
        /// </summary>
        private string _telefone1TipoNome = string.Empty;
        private string _telefone2 = string.Empty;
        private string _telefone2DDD = string.Empty;
        private Guid _telefone2Tipo = Guid.Empty;
        private string _telefone2TipoNome = string.Empty;
        private string _telefone3 = string.Empty;
        private string _telefone3DDD = string.Empty;
        private Guid _telefone3Tipo = Guid.Empty;
        private string _telefone3TipoNome = string.Empty;
        private string _email = string.Empty;
        private string _site = string.Empty;
        /// <summary>
        /// New objects start active; FetchObject replaces this with the stored flag.
        /// </summary>
        private bool _ativo = true;
        private string _nomeEnvio = string.Empty;
        private string _enderecoEmail = string.Empty;
        private string _usuario = string.Empty;
        /// <summary>
        /// Holds the ciphertext produced by the Senha setter, or an empty string. The parameter
        /// builders send this raw field, so the database receives the encrypted text.
        /// </summary>
        private string _senha = string.Empty;
        private string _servidorSMTP = string.Empty;
        private string _portaSMTP = string.Empty;
        private string _observacoes = string.Empty;
        private byte[] _registroVersao;
        private string _contatoCargo = string.Empty;
        private string _contatoNome = string.Empty;
        /// <summary>
        /// Registration date defaults to the local time at which the object was constructed.
        /// FetchObject replaces it with the stored value, so only new objects keep this default.
        /// </summary>
        private SmartDate _dataCadastro = new SmartDate(DateTime.Now);
        private string _nomeIdentificacaoRapida = string.Empty;
        private string _loginEmpresarial = string.Empty;
        private string _senhaEmpresarial = string.Empty;
        /// <summary>
        /// Instance field initialized on every construction, so new and fetched objects share the
        /// same key for the Senha setter and getter. Changing it leaves previously stored passwords
        /// under the old key.
        /// </summary>
        private string _senhaCriptografia = "CHAVE_CRIPTOGRAFIA_PLACEHOLDER";
        private byte[] _logomarca;
        /// <summary>
        /// Set to true by the Logomarca setter whenever it accepts a new array; FetchObject does
        /// not touch it, so a freshly fetched object reports false.
        /// </summary>
        private bool _logomarcaAlterada;
        private bool _emailSSL;
        private bool _empresaPadraoLogin;
        #endregion

        #region Constantes
        /// <summary>
        /// Role names checked by the Can* methods. The overloads that take an id append an
        /// underscore and the Guid to the same name, giving a separate role for each unit.
        /// </summary>
        public const string STR_UnidadeOrganizacionalGet = "Financeiro_UnidadeOrganizacionalGet";
        public const string STR_UnidadeOrganizacionalAdd = "Financeiro_UnidadeOrganizacionalAdd";
        public const string STR_UnidadeOrganizacionalUpdate = "Financeiro_UnidadeOrganizacionalUpdate";
        public const string STR_UnidadeOrganizacionalDelete = "Financeiro_UnidadeOrganizacionalDelete";
        #endregion

        #region Métodos construtores

        /// <summary>
        /// Protected, so callers go through New, Get and the Try* wrappers, which create or load
        /// the object through the data portal.
        /// </summary>
        protected UnidadeOrganizacional()
        { /* Vazio */ }

        /// <summary>
        /// Cria um novo objeto do tipo <see cref="UnidadeOrganizacional">UnidadeOrganizacional</see>.
        /// </summary>
        public static UnidadeOrganizacional New()
        {
            // Ends in the parameterless DataPortal_Create, which only runs the rules. The new
            // object therefore has Guid.Empty as its group and fails GrupoGerencialDataRule until
            // a group id is assigned.
            return Csla.DataPortal.Create<UnidadeOrganizacional>();
        }

        /// <summary>
        /// Cria um novo objeto do tipo <see cref="UnidadeOrganizacional">UnidadeOrganizacional</see>.
        /// </summary>
        /// <param name="grupoGerencialId">Id do Grupo Gerencial.</param>
        public static UnidadeOrganizacional New(Guid grupoGerencialId)
        { 
            // The CreateCriteria argument makes the data portal pick the
            // DataPortal_Create(CreateCriteria) overload, which stores the group id before the
            // rules run.
            return Csla.DataPortal.Create<UnidadeOrganizacional>(new CreateCriteria(grupoGerencialId));
        }

        /// <summary>
        /// Recupera um objeto do tipo <see cref="UnidadeOrganizacional">UnidadeOrganizacional</see>.
        /// </summary>
        /// <param name="id">Id da unidade organizacional.</param>
        public static UnidadeOrganizacional Get(Guid id)
        {
            // Ends in DataPortal_Fetch. An id with no row raises RowNotFoundException from
            // FetchObject rather than returning null.
            return Csla.DataPortal.Fetch<UnidadeOrganizacional>(new Criteria(id));
        }

        /// <summary>
        /// Exclui um objeto do tipo <see cref="UnidadeOrganizacional">UnidadeOrganizacional</see>.
        /// </summary>
        /// <param name="id">Id da unidade organizacional.</param>
        /// <returns>Quantidade de registros excluídos.</returns>
        public static int Delete(Guid id)
        {
            // The criteria carries the id down and the row count back: ExecuteDelete writes
            // ExecuteNonQuery's result into RowCount, and that count is returned after the portal
            // call. SQL errors arrive as exceptions shaped by CheckDataBaseRules rather than as a
            // zero count.
            DeleteCriteria criteria = new DeleteCriteria(id);
            Csla.DataPortal.Delete(criteria);
            return criteria.RowCount;
        }
        #endregion

        #region Propriedades

        /// <summary>
        /// Obtém ou define a conexão existente do banco de dados.
        /// </summary>
        [NotNotifyPropertyChange()]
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

        /// <summary>
        /// Recupera ou define o Id atribuido a unidade organizacional.
        /// </summary>
        [NotNotifyPropertyChange()]
        [System.ComponentModel.DataObjectField(true, true)]
        public Guid Id
        { 
            get
            {
                // Read-only. DataObjectField(true, true) flags it as primary key and identity for
                // data-binding tools, and GetIdValue exposes the same field to CSLA.
                return _id;
            }
        }

        [NotNotifyPropertyChange()]
        public Guid GrupoGerencialId
        {
            get
            {
                return _grupoGerencialId;
            }
            // Setting the same id does nothing, not even a lookup. A different id is stored, its
            // name is looked up through GrupoGerencial.ObterNome so GrupoGerencial matches, and
            // PropertyHasChanged then reruns GrupoGerencialDataRule.
            set 
            {
                if (!_grupoGerencialId.Equals(value))
                {
                    _grupoGerencialId = value;
                    _grupoGerencial = PrincipalLibrary.GruposGerenciais.GrupoGerencial.ObterNome(_grupoGerencialId);
                    PropertyHasChanged("GrupoGerencialId");
                }
            }
        }

        /// <summary>
        /// Nome do Grupo Gerencial.
        /// </summary>
        [System.ComponentModel.DisplayName("Grupo Gerencial")]
        public string GrupoGerencial
        {
            // Read-only name cache. The GrupoGerencialId setter and FetchChildren fill it;
            // DataPortal_Create(CreateCriteria) sets only the id, so this stays empty after that
            // path.
            get
            {
                return _grupoGerencial;
            }
        }
        
        /// <summary>
        /// Recupera ou define o Nome Fantasia atribuido a unidade organizacional.
        /// </summary>
        [System.ComponentModel.DisplayName("Nome Fantasia")]
        public string NomeFantasia
        { 
            get 
            {
                return _nomeFantasia;
            }
            // Pattern shared by most text setters: null becomes empty, the value is trimmed, and
            // PropertyHasChanged fires only if the trimmed text differs. For example, setting "
            // Loja " over "Loja" leaves the object unchanged and clean.
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();

                if (!_nomeFantasia.Equals(value))
                {
                    _nomeFantasia = value;
                    PropertyHasChanged("NomeFantasia");
                }
            }
        }

        /// <summary>
        /// Recupera ou define o Nome Razão Social atribuido a unidade organizacional.
        /// </summary>
        [System.ComponentModel.DisplayName("Nome Razão Social")]
        public string NomeRazaoSocial
        { 
            get 
            {
                return _nomeRazaoSocial;
            }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();

                if (!_nomeRazaoSocial.Equals(value))
                {
                    _nomeRazaoSocial = value;
                    PropertyHasChanged("NomeRazaoSocial");
                }
            }
        }

        /// <summary>
        /// Recupera ou define o Nome Fantasia ou Razão Social atribuído a unidade organizacional.
        /// </summary>
        [NotNotifyPropertyChange()]
        public string NomeFantasiaOuRazaoSocial
        {
            // Falls back to NomeRazaoSocial when NomeFantasia is empty. Because the setter trims,
            // a fantasia of only spaces is stored as empty and also falls back. ObterNome returns
            // this value.
            get
            {
                if (!string.IsNullOrEmpty(NomeFantasia))
                    return NomeFantasia;

                return NomeRazaoSocial;
            }
        }

        /// <summary>
        /// Recupera ou define o CPF/CNPJ atribuido a unidade organizacional.
        /// </summary>
        [System.ComponentModel.DisplayName("CPF/CNPJ")]
        public string CpfCnpj
        { 
            get 
            {
                return _cpfCnpj;
            }
            // Order matters. _pessoaJuridica is recomputed from the new value before
            // AtualizarDadosConformeCpfCnpj reads PessoaJuridica, so the inscrições are cleared
            // according to the new document, not the old one. PropertyHasChanged comes last, after
            // those direct field changes.
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();

                if (!_cpfCnpj.Equals(value))
                {
                    _cpfCnpj = value;
                    _pessoaJuridica = Validations.CnpjValid(_cpfCnpj);
                    AtualizarDadosConformeCpfCnpj();
                    PropertyHasChanged("CpfCnpj");
                }
            }
        }

        /// <summary>
        /// Recupera ou define se é Juridica
        /// </summary>
        [System.ComponentModel.DisplayName("Pessoa Jurídica")]
        public bool PessoaJuridica
        {
            // Read-only; it changes only through the CpfCnpj setter or a fetch.
            get
            {
                return _pessoaJuridica;
            }
        }

        /// <summary>
        /// Recupera ou define a Inscrição Estadual atribuida a unidade organizacional.
        /// </summary>
        [System.ComponentModel.DisplayName("Inscrição Estadual")]
        public string InscricaoEstadual
        { 
            get 
            {
                return _inscricaoEstadual;
            }
            // Besides this setter, AtualizarDadosConformeCpfCnpj empties the field directly, with
            // no PropertyHasChanged, whenever CpfCnpj changes to a value for which CnpjValid is
            // false.
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();

                if (!_inscricaoEstadual.Equals(value))
                {
                    _inscricaoEstadual = value;
                    PropertyHasChanged("InscricaoEstadual");
                }
            }
        }

        /// <summary>
        /// Recupera ou define a Inscrição Municipal atribuida a unidade organizacional.
        /// </summary>
        [System.ComponentModel.DisplayName("Inscrição Municipal")]
        public string InscricaoMunicipal
        { 
            get 
            {
                return _inscricaoMunicipal;
            }
            // Cleared together with InscricaoEstadual on the same CPF/CNPJ condition.
            // InscricaoDataRule rejects the special characters it lists, and the common rules cap
            // the length at 15.
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();

                if (!_inscricaoMunicipal.Equals(value))
                {
                    _inscricaoMunicipal = value;
                    PropertyHasChanged("InscricaoMunicipal");
                }
            }
        }

        /// <summary>
        /// Recupera ou define o CEP atribuido a unidade organizacional.
        /// </summary>
        [System.ComponentModel.DisplayName("CEP")]
        public string Cep
        { 
            get 
            {
                return _cep;
            }
            // Stored with whatever mask the caller typed. CepObrigatorioRule strips '-', '_' and
            // spaces only when counting digits, and the 9-character limit applies to the stored,
            // masked text.
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();

                if (!_cep.Equals(value))
                {
                    _cep = value;
                    PropertyHasChanged("Cep");
                }
            }
        }

        /// <summary>
        /// Recupera ou define o Logradouro atribuido a unidade organizacional.
        /// </summary>
        public string Logradouro
        { 
            get 
            {
                return _logradouro;
            }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();

                if (!_logradouro.Equals(value))
                {
                    _logradouro = value;
                    PropertyHasChanged("Logradouro");
                }
            }
        }

        /// <summary>
        /// Recupera ou define o Número atribuido a unidade organizacional.
        /// </summary>
        [System.ComponentModel.DisplayName("Número")]
        public string Numero
        { 
            get 
            {
                return _numero;
            }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();

                if (!_numero.Equals(value))
                {
                    _numero = value;
                    PropertyHasChanged("Numero");
                }
            }
        }

        /// <summary>
        /// Recupera ou define o Complemento atribuido a unidade organizacional.
        /// </summary>
        public string Complemento
        { 
            get 
            {
                return _complemento;
            }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();

                if (!_complemento.Equals(value))
                {
                    _complemento = value;
                    PropertyHasChanged("Complemento");
                }
            }
        }

        /// <summary>
        /// Recupera ou define o Bairro atribuido a unidade organizacional.
        /// </summary>
        public string Bairro
        { 
            get 
            {
                return _bairro;
            }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();

                if (!_bairro.Equals(value))
                {
                    _bairro = value;
                    PropertyHasChanged("Bairro");
                }
            }
        }

        /// <summary>
        /// Recupera ou define o Município atribuido a unidade organizacional.
        /// </summary>
        [System.ComponentModel.DisplayName("Município")]
        public string Municipio
        { 
            get 
            {
                return _municipio;
            }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();

                if (!_municipio.Equals(value))
                {
                    _municipio = value;
                    PropertyHasChanged("Municipio");
                }
            }
        }

        /// <summary>
        /// Recupera ou define o UF atribuido a unidade organizacional.
        /// </summary>
        [System.ComponentModel.DisplayName("UF")]
        public string Uf
        { 
            get 
            {
                return _uf;
            }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();

                if (!_uf.Equals(value))
                {
                    _uf = value;
                    PropertyHasChanged("Uf");
                }
            }
        }

        /// <summary>
        /// Recupera ou define o Telefone 1 atribuido a unidade organizacional.
        /// </summary>
        [System.ComponentModel.DisplayName("Telefone 1")]
        public string Telefone1
        { 
            get 
            {
                return _telefone1;
            }
            // The trimmed input is unmasked and re-rendered with MaskedString.RenderMask using the
            // two patterns given. The comparison uses the rendered result, so two inputs that
            // render alike count as no change. The rendered text is what gets stored, checked
            // against the 20-character limit and saved.
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();

                var valorSemMascara = MaskedString.RemoveMask(value);
                var valorComMascara = MaskedString.RenderMask(valorSemMascara, "####-####", "#####-####");

                if (!_telefone1.Equals(valorComMascara))
                {
                    _telefone1 = valorComMascara;
                    PropertyHasChanged("Telefone1");
                }
            }
        }

        /// <summary>
        /// Recupera ou define o Telefone1 DDD atribuido a unidade organizacional.
        /// </summary>
        [System.ComponentModel.DisplayName("Telefone DDD 1")]
        public string Telefone1DDD
        { 
            get 
            {
                return _telefone1DDD;
            }
            // Stored as typed after trimming, with no mask handling; the common rules allow at
            // most 3 characters.
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();

                if (!_telefone1DDD.Equals(value))
                {
                    _telefone1DDD = value;
                    PropertyHasChanged("Telefone1DDD");
                }
            }
        }

        /// <summary>
        /// Recupera ou define o Telefone1 Tipo atribuido a unidade organizacional.
        /// </summary>
        [System.ComponentModel.DisplayName("Telefone Tipo 1")]
        [NotNotifyPropertyChange()]
        public Guid Telefone1Tipo
        { 
            get 
            {
                return _telefone1Tipo;
            }
            // A different type id refreshes Telefone1TipoNome through TipoTelefone.ObterNome
            // before notifying. Guid.Empty is accepted and later written as NULL.
            set
            {
                if (!_telefone1Tipo.Equals(value))
                {
                    _telefone1Tipo = value;
                    _telefone1TipoNome = TipoTelefone.ObterNome(_telefone1Tipo);
                    PropertyHasChanged("Telefone1Tipo");
                }
            }
        }

        /// <summary>
        /// Nome do Tipo do Telefone 1.
        /// </summary>
        [System.ComponentModel.DisplayName("Telefone Tipo 1")]
        public string Telefone1TipoNome
        {
            get
            {
                return _telefone1TipoNome;
            }
        }

        /// <summary>
        /// Recupera ou define o Telefone 2 atribuido a unidade organizacional.
        /// </summary>
        [System.ComponentModel.DisplayName("Telefone 2")]
        public string Telefone2
        { 
            get 
            {
                return _telefone2;
            }
            // Same unmask-and-render flow as Telefone1, with the same two patterns and the same
            // comparison on the rendered text.
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();

                var valorSemMascara = MaskedString.RemoveMask(value);
                var valorComMascara = MaskedString.RenderMask(valorSemMascara, "####-####", "#####-####");

                if (!_telefone2.Equals(valorComMascara))
                {
                    _telefone2 = valorComMascara;
                    PropertyHasChanged("Telefone2");
                }
            }
        }

        /// <summary>
        /// Recupera ou define o Telefone 2 DDD atribuido a unidade organizacional.
        /// </summary>
        [System.ComponentModel.DisplayName("Telefone DDD 2")]
        public string Telefone2DDD
        { 
            get 
            {
                return _telefone2DDD;
            }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();

                if (!_telefone2DDD.Equals(value))
                {
                    _telefone2DDD = value;
                    PropertyHasChanged("Telefone2DDD");
                }
            }
        }

        /// <summary>
        /// Recupera ou define o Telefone 2 Tipo atribuido a unidade organizacional.
        /// </summary>
        [System.ComponentModel.DisplayName("Telefone Tipo 2")]
        [NotNotifyPropertyChange()]
        public Guid Telefone2Tipo
        { 
            get 
            {
                return _telefone2Tipo;
            }
            // Same as Telefone1Tipo: the cached name is refreshed before notifying.
            set
            {
                if (!_telefone2Tipo.Equals(value))
                {
                    _telefone2Tipo = value;
                    _telefone2TipoNome = TipoTelefone.ObterNome(_telefone2Tipo);
                    PropertyHasChanged("Telefone2Tipo");
                }
            }
        }

        /// <summary>
        /// Nome do Tipo do Telefone 2.
        /// </summary>
        [System.ComponentModel.DisplayName("Telefone Tipo 2")]
        public string Telefone2TipoNome
        {
            get
            {
                return _telefone2TipoNome;
            }
        }

        /// <summary>
        /// Recupera ou define o Telefone 3 atribuido a unidade organizacional.
        /// </summary>
        [System.ComponentModel.DisplayName("Telefone 3")]
        public string Telefone3
        { 
            get 
            {
                return _telefone3;
            }
            // Same unmask-and-render flow as Telefone1.
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();

                var valorSemMascara = MaskedString.RemoveMask(value);
                var valorComMascara = MaskedString.RenderMask(valorSemMascara, "####-####", "#####-####");

                if (!_telefone3.Equals(valorComMascara))
                {
                    _telefone3 = valorComMascara;
                    PropertyHasChanged("Telefone3");
                }
            }
        }

        /// <summary>
        /// Recupera ou define o Telefone3 DDD atribuido a unidade organizacional.
        /// </summary>
        [System.ComponentModel.DisplayName("Telefone DDD 3")]
        public string Telefone3DDD
        { 
            get 
            {
                return _telefone3DDD;
            }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();

                if (!_telefone3DDD.Equals(value))
                {
                    _telefone3DDD = value;
                    PropertyHasChanged("Telefone3DDD");
                }
            }
        }

        /// <summary>
        /// Recupera ou define o Telefone3 Tipo atribuido a unidade organizacional.
        /// </summary>
        [System.ComponentModel.DisplayName("Telefone Tipo 3")]
        [NotNotifyPropertyChange()]
        public Guid Telefone3Tipo
        { 
            get 
            {
                return _telefone3Tipo;
            }
            // Same as Telefone1Tipo: the cached name is refreshed before notifying.
            set
            {
                if (!_telefone3Tipo.Equals(value))
                {
                    _telefone3Tipo = value;
                    _telefone3TipoNome = TipoTelefone.ObterNome(_telefone3Tipo);
                    PropertyHasChanged("Telefone3Tipo");
                }
            }
        }

        /// <summary>
        /// Nome do Tipo do Telefone 3.
        /// </summary>
        [System.ComponentModel.DisplayName("Telefone Tipo 3")]
        public string Telefone3TipoNome
        {
            get
            {
                return _telefone3TipoNome;
            }
        }

        /// <summary>
        /// Recupera ou define o Email atribuido a unidade organizacional.
        /// </summary>
        public string Email
        { 
            get 
            {
                return _email;
            }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();

                if (!_email.Equals(value))
                {
                    _email = value;
                    PropertyHasChanged("Email");
                }
            }
        }

        /// <summary>
        /// Recupera ou define o Site atribuido a unidade organizacional.
        /// </summary>
        public string Site
        { 
            get 
            {
                return _site;
            }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();

                if (!_site.Equals(value))
                {
                    _site = value;
                    PropertyHasChanged("Site");
                }
            }
        }

        /// <summary>
        /// Recupera ou define se unidade organizacional está ativa.
        /// </summary>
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

        /// <summary>
        /// Recupera ou define o Nome - Envio Email atribuido a unidade organizacional.
        /// </summary>
        [System.ComponentModel.DisplayName("Nome Envio Email")]
        public string NomeEnvio
        { 
            get 
            {
                return _nomeEnvio;
            }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();

                if (!_nomeEnvio.Equals(value))
                {
                    _nomeEnvio = value;
                    PropertyHasChanged("NomeEnvio");
                }
            }
        }

        /// <summary>
        /// Recupera ou define o Endereço Email atribuido a unidade organizacional.
        /// </summary>
        [System.ComponentModel.DisplayName("Endereço Email")]
        public string EnderecoEmail
        { 
            get 
            {
                return _enderecoEmail;
            }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();

                if (!_enderecoEmail.Equals(value))
                {
                    _enderecoEmail = value;
                    PropertyHasChanged("EnderecoEmail");
                }
            }
        }

        /// <summary>
        /// Recupera ou define o Usuário atribuido a unidade organizacional.
        /// </summary>
        [System.ComponentModel.DisplayName("Usuário")]
        public string Usuario
        { 
            get 
            {
                return _usuario;
            }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();

                if (!_usuario.Equals(value))
                {
                    _usuario = value;
                    PropertyHasChanged("Usuario");
                }
            }
        }

        /// <summary>
        /// Recupera ou define a Senha atribuida a unidade organizacional.
        /// </summary>
        [NotNotifyPropertyChange()]
        public string Senha
        { 
            get 
            {
                // Empty returns before any decryption, so a cleared password reads back as an
                // empty string without calling AES.
                if (string.IsNullOrEmpty(_senha))
                    return _senha;

                string nonencripted = string.Empty;

                try
                {
                    // The setter keeps ciphertext, and FetchObject loads the "Senha" column
                    // unchanged. So the getter decrypts on every read with the same key and AES
                    // level that the setter used.
                    nonencripted = AES.Decrypt(_senha, _senhaCriptografia, AES.AESCryptographyLevel.AES128Bits);
                }
                catch (CryptographicException) 
                {
                    // A stored value that does not decrypt (plain text, or another key) is
                    // returned as it is stored.
                    nonencripted = _senha;
                }
                
                return nonencripted;
            }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();

                // An empty value is stored as an empty string, not as ciphertext.
                // PropertyHasChanged runs even when the password was already empty, so this
                // assignment always marks the object changed.
                if (string.IsNullOrEmpty(value))
                {
                    _senha = "";
                    PropertyHasChanged("Senha");
                    return;
                }

                if (!_senha.Equals(value))
                {
                    // Only non-empty values are encrypted; the ciphertext replaces _senha and is
                    // what both parameter builders send as @Senha.
                    _senha = AES.Encrypt(value, _senhaCriptografia, AES.AESCryptographyLevel.AES128Bits);
                    PropertyHasChanged("Senha");
                }
            }
        }

        /// <summary>
        /// Recupera ou define o ServidorSMTP atribuido a unidade organizacional.
        /// </summary>
        [System.ComponentModel.DisplayName("Servidor SMTP")]
        public string ServidorSMTP
        { 
            get 
            {
                return _servidorSMTP;
            }
            set
            {
                
                if (value == null) value = string.Empty;
                value = value.Trim();

                if (!_servidorSMTP.Equals(value))
                {
                    _servidorSMTP = value;
                    PropertyHasChanged("ServidorSMTP");
                }
            }
        }

        /// <summary>
        /// Recupera ou define o PortaSMTP atribuido a unidade organizacional.
        /// </summary>
        [System.ComponentModel.DisplayName("Porta SMTP")]
        public string PortaSMTP
        { 
            get 
            {
                return _portaSMTP;
            }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();

                if (!_portaSMTP.Equals(value))
                {
                    _portaSMTP = value;
                    PropertyHasChanged("PortaSMTP");
                }
            }
        }

        /// <summary>
        /// Recupera ou define o Observações atribuido a unidade organizacional.
        /// </summary>
        [System.ComponentModel.DisplayName("Observações")]
        public string Observacoes
        { 
            get 
            {
                return _observacoes;
            }
            // Unlike the other text setters this one does not trim, so leading and trailing spaces
            // and line breaks are kept. Null still becomes empty.
            set
            {
                if (value == null) value = string.Empty;

                if (!_observacoes.Equals(value))
                {
                    _observacoes = value;
                    PropertyHasChanged("Observacoes");
                }
            }
        }

        /// <summary>
        /// Registro de versão.
        /// </summary>
        [NotNotifyPropertyChange()]
        public byte[] RegistroVersao
        {
            // Exposes the version left by the last fetch, insert or update. The setter-less design
            // means only the data access methods change it.
            get
            {
                return _registroVersao;
            }
        }

        /// <summary>
        /// Recupera ou define o Contato Cargo atribuido a unidade organizacional.
        /// </summary>
        [System.ComponentModel.DisplayName("Contato Cargo")]
        public string ContatoCargo
        { 
            get 
            {
                return _contatoCargo;
            }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();

                if (!_contatoCargo.Equals(value))
                {
                    _contatoCargo = value;
                    PropertyHasChanged("ContatoCargo");
                }
            }
        }

        /// <summary>
        /// Recupera ou define o Contato Nome atribuido a unidade organizacional.
        /// </summary>
        [System.ComponentModel.DisplayName("Contato Nome")]
        public string ContatoNome
        { 
            get 
            {
                return _contatoNome;
            }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();

                if (!_contatoNome.Equals(value))
                {
                    _contatoNome = value;
                    PropertyHasChanged("ContatoNome");
                }
            }
        }

        /// <summary>
        /// Recupera ou define a Data de Cadastro atribuida a unidade organizacional.
        /// </summary>
        [NotNotifyPropertyChange]
        public DateTime DataCadastro
        {
            // Returns the SmartDate's DateTime. The two range rules in AddCommonRules keep it
            // within 1753-01-01 and 9999-12-31 23:59:59.
            get
            {
                return _dataCadastro.Date;
            }
            // Replaces the whole SmartDate. The bidirectional dependency registered in
            // AddCommonRules makes this also recheck the DataCadastroString rules.
            set
            {
                if (!_dataCadastro.Date.Equals(value))
                {
                    _dataCadastro = new SmartDate(value);
                    PropertyHasChanged("DataCadastro");
                }
            }
        }

        /// <summary>
        /// Recupera ou define a Data de Cadastro atribuida a unidade organizacional.
        /// </summary>
        [System.ComponentModel.DisplayName("Data Cadastro")]
        public string DataCadastroString
        {
            // Text view of the same SmartDate as DataCadastro. The required-field rule is attached
            // here, so an empty date shows up as a broken rule on this property.
            get
            {
                return _dataCadastro.Text;
            }
            set
            {
                // Null becomes empty text, which SmartDate.Text treats as an empty date, so the
                // required rule then fails.
                if (value == null)
                    value = string.Empty;

                if (!_dataCadastro.Equals(value))
                {
                    // Assigns through SmartDate.Text, which parses the string into the field
                    // itself. DataCadastro therefore reads the parsed date, and the dependency
                    // rechecks its range rules.
                    _dataCadastro.Text = value;
                    PropertyHasChanged("DataCadastroString");
                }
            }
        }

        /// <summary>
        /// Recupera ou define o Nome Indentificação Rápida atribuido a unidade organizacional.
        /// </summary>
        [System.ComponentModel.DisplayName("Nome Indentificação Rápida")]
        public string NomeIdentificacaoRapida
        {
            get
            {
                return _nomeIdentificacaoRapida;
            }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();

                if (!_nomeIdentificacaoRapida.Equals(value))
                {
                    _nomeIdentificacaoRapida = value;
                    PropertyHasChanged("NomeIdentificacaoRapida");
                }
            }
        }

        /// <summary>
        /// Recupera ou define o login.
        /// </summary>
        [System.ComponentModel.DisplayName("Login Empresarial")]
        public string LoginEmpresarial
        {
            get
            {
                return _loginEmpresarial;
            }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();

                if (!_loginEmpresarial.Equals(value))
                {
                    _loginEmpresarial = value;
                    PropertyHasChanged("LoginEmpresarial");
                }
            }
        }

        /// <summary>
        /// Recupera ou define a senha.
        /// </summary>
        [NotNotifyPropertyChange()]
        public string SenhaEmpresarial
        {
            get
            {
                return _senhaEmpresarial;
            }
            set
            {
                if (value == null) value = string.Empty;
                value = value.Trim();

                if (!_senhaEmpresarial.Equals(value))
                {
                    _senhaEmpresarial = value;
                    PropertyHasChanged("SenhaEmpresarial");
                }
            }
        }

        /// <summary>
        /// Recupera ou define o Logomarca atribuido a unidade organizacional.
        /// </summary>
        [NotNotifyPropertyChange()]
        public byte[] Logomarca
        {
            get { return _logomarca; }
            set
            {
                // Arrays compare by reference here, so assigning a different array with the same
                // bytes still counts as a change. Null over an existing logo counts too, and null
                // over null does not.
                if ((_logomarca == null && value != null) || (_logomarca != null && !_logomarca.Equals(value)))
                {
                    _logomarca = value;
                    _logomarcaAlterada = true;
                    // Both Logomarca and LogomarcaAlterada are notified, so bindings on the flag
                    // refresh in the same step as the image.
                    PropertyHasChanged("Logomarca");
                    PropertyHasChanged("LogomarcaAlterada");
                }
            }
        }

        /// <summary>
        /// Recupera se o logomarca foi alterado.
        /// </summary>
        public bool LogomarcaAlterada
        {
            // True once the setter has accepted a change on this instance; a fetched object starts
            // at false.
            get { return _logomarcaAlterada; }
        }

        public string MunicipioFormatadoConfigNfse
        {
            get
            {
                // Builds a new PadraoNfseMunicipio from the raw municipality on every read and
                // returns its Municipio; nothing is cached, so each read repeats that work.
                PadraoNfseMunicipio infoMunicipio = new PadraoNfseMunicipio(this._municipio);
                return infoMunicipio.Municipio;
            }
        }

        public string InscricaoMunicipalSemMascara
        {
            get
            {
                // Computed on each read from the stored, masked value; the stored field itself
                // keeps its mask.
                return MaskedString.RemoveMask(_inscricaoMunicipal);
            }
        }

        [NotNotifyPropertyChange()]
        public string CpfCnpjSemMascara
        {
            get
            {
                // Same idea for the document: the stored CpfCnpj keeps the mask the caller typed,
                // and this view strips it on each read.
                return MaskedString.RemoveMask(_cpfCnpj);
            }
        }

        /// <summary>
        /// Recupera ou define o Email SSL atribuido a unidade organizacional.
        /// </summary>
        [System.ComponentModel.DisplayName("Email SSL")]
        public bool EmailSSL
        {
            get
            {
                return _emailSSL;
            }
            set
            {
                if (!_emailSSL.Equals(value))
                {
                    _emailSSL = value;
                    PropertyHasChanged("EmailSSL");
                }
            }
        }
        /// <summary>
        /// Recupera ou define se a unidade organizacional é a empresa padrão do login.
        /// </summary>
        [System.ComponentModel.DisplayName("Empresa Padrão Login")]
        public bool EmpresaPadraoLogin
        {
            get
            {
                return _empresaPadraoLogin;
            }
            set
            {
                if (!_empresaPadraoLogin.Equals(value))
                {
                    _empresaPadraoLogin = value;
                    PropertyHasChanged("EmpresaPadraoLogin");
                }
            }
        }
        #endregion

        #region Regras

        /// <summary>
        /// Atribui o Id da Unidade Organizacional.        
        /// </summary>
        protected override object GetIdValue()
        {
            // CSLA uses this value as the object's identity, so two instances loaded from the same
            // row share it.
            return _id;
        }

        /// <summary>
        /// Per-type rules: required fields and maximum lengths. They read the public properties, so
        /// Senha's 128 limit applies to the decrypted text its getter returns, not to the stored
        /// ciphertext.
        /// </summary>
        private void AddCommonRules()
        {
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("NomeFantasia", 100));

            ValidationRules.AddRule(CommonRules.StringRequired, "NomeRazaoSocial" );
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("NomeRazaoSocial", 100));

            // Three rules on the document: required with its own message, at most 18 characters (a
            // masked CNPJ such as 12.345.678/0001-90 is exactly 18), and the library check
            // CpfCnpjValidate.
            ValidationRules.AddRule(CommonRules.StringRequired, "CpfCnpj", "CNPJ/CPF é requerido!");
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("CpfCnpj", 18, "CPF/CNPJ não pode ter mais de 18 caracteres"));
            ValidationRules.AddRule(OtimizaCsla.Validation.Rules.CpfCnpjValidate, new RuleArgs("CpfCnpj"));

            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("InscricaoEstadual", 15));

            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("InscricaoMunicipal", 15));

            // Nine characters fit a CEP with its hyphen, such as 12345-678; the digit count itself
            // is enforced by CepObrigatorioRule.
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Cep", 9));

            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Logradouro", 72));

            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Numero", 10));

            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Complemento", 60));

            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Bairro", 60));

            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Municipio", 72));

            // Limits UF to two characters; whether the code names a real state is not checked
            // here.
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Uf", 2));

            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Telefone1", 20));

            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Telefone1DDD", 3));

            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Telefone2", 20));

            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Telefone2DDD", 3));

            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Telefone3", 20));

            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Telefone3DDD", 3));

            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Email", 255));

            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Site", 255));

            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("NomeEnvio", 72));

            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("EnderecoEmail", 72));

            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Usuario", 72));

            // Measured on the getter's plain text, as noted for this method, not on the longer
            // ciphertext stored in _senha.
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Senha", 128));

            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("ServidorSMTP", 72));

            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("PortaSMTP", 8));
            
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("ContatoCargo", 50));

            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("ContatoNome", 72));

            // Presence is checked on the text form. The bidirectional dependency makes a change to
            // either DataCadastro or DataCadastroString recheck the rules of the other.
            ValidationRules.AddRule(CommonRules.StringRequired, "DataCadastroString");
            ValidationRules.AddDependantProperty("DataCadastro", "DataCadastroString", true);

            // The quick identification name is required, unlike NomeFantasia, which only has a
            // length limit.
            ValidationRules.AddRule(CommonRules.StringRequired, "NomeIdentificacaoRapida");

            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("NomeIdentificacaoRapida", 100));

            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("LoginEmpresarial", 255));

            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("SenhaEmpresarial", 255));

            // The two bounds match SQL Server's datetime range, 1753-01-01 through 9999-12-31
            // 23:59:59, so an out-of-range date is caught as a broken rule before reaching the
            // database.
            ValidationRules.AddRule(
                    CommonRules.MinValue<DateTime>,
                    new CommonRules.MinValueRuleArgs<DateTime>(
                        "DataCadastro", new DateTime(1753, 1, 1, 0, 0, 0),
                        "A data de cadastro deve ser maior que 01/01/1753"));
            ValidationRules.AddRule(
                    CommonRules.MaxValue<DateTime>,
                    new CommonRules.MaxValueRuleArgs<DateTime>(
                        "DataCadastro", new DateTime(9999, 12, 31, 23, 59, 59),
                        "A data de cadastro deve ser menor que 31/12/9999"));
        }

        /// <summary>
        /// CSLA registers these once per type and shares them across instances. The common set is
        /// added before the custom one.
        /// </summary>
        protected override void AddBusinessRules()
        {
            AddCommonRules();
            AddCustomRules();
        }

        private void AddCustomRules()
        {
            
        }

        /// <summary>
        /// These rules read this instance's private fields rather than their target argument, so
        /// they are registered per instance. Each is attached to the property whose change should
        /// rerun it.
        /// </summary>
        protected override void AddInstanceBusinessRules()
        {
            ValidationRules.AddInstanceRule(GrupoGerencialDataRule, "GrupoGerencialId");
            ValidationRules.AddInstanceRule(CepObrigatorioRule, "Cep");
            ValidationRules.AddInstanceRule(LogradouroObrigatorioRule, "Logradouro");
            ValidationRules.AddInstanceRule(NumeroObrigatorioRule, "Numero");
            ValidationRules.AddInstanceRule(BairroObrigatorioRule, "Bairro");
            ValidationRules.AddInstanceRule(MunicipioObrigatorioRule, "Municipio");
            ValidationRules.AddInstanceRule(UfObrigatorioRule, "Uf");
            ValidationRules.AddInstanceRule(InscricaoDataRule, "InscricaoMunicipal");
        }

        /// <summary>
        /// Scans the municipal registration one character at a time and fails on the first
        /// character found in the list; an empty value passes. For example, "123.456/7" passes
        /// because '.' and '/' are not in the list, while "12*3" fails at '*'.
        /// </summary>
        private bool InscricaoDataRule(object target, RuleArgs e)
        {
            if (_inscricaoMunicipal != string.Empty)
            {
                string caracteresEspeciais = "*+_!%(){}[]=,;:|<>ªº'¨´`^~¬¹²³£¢§°?&$@#\"";
                for (int i = 0; i < InscricaoMunicipal.Length; i++)
                {
                    if (caracteresEspeciais.Contains(_inscricaoMunicipal[i].ToString()))
                    {
                        e.Description = "Não é permitido caracteres especiais!";
                        return false;
                    }
                }
            }
            
            return true;
        }

        /// <summary>
        /// Guid.Empty means no group was chosen; this is the state after the parameterless New.
        /// </summary>
        private bool GrupoGerencialDataRule(object target, RuleArgs e)
        {
            if (_grupoGerencialId == Guid.Empty)
            {
                e.Description = "Informe o Grupo Gerencial";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Requires exactly eight characters once '-', '_' and spaces are removed. "12345-678"
        /// becomes "12345678" and passes, "1234-567" has seven and fails, and "12345-6789" has nine
        /// and fails. Letters are not rejected, so any eight remaining characters pass.
        /// </summary>
        private bool CepObrigatorioRule(object target, RuleArgs e)
        {
            if (string.IsNullOrEmpty(_cep) || _cep.Replace("-", "").Replace("_", "").Replace(" ", "").Length != 8)
            {
                e.Description = "CEP é obrigatório";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Presence rules like this one test only for empty. Because the setters trim, a value of
        /// only spaces is stored as empty and fails.
        /// </summary>
        private bool LogradouroObrigatorioRule(object target, RuleArgs e)
        {
            if (string.IsNullOrEmpty(_logradouro))
            {
                e.Description = "Logradouro é obrigatório";
                return false;
            }

            return true;
        }

        private bool NumeroObrigatorioRule(object target, RuleArgs e)
        {
            if (string.IsNullOrEmpty(_numero))
            {
                e.Description = "Número é obrigatório";
                return false;
            }

            return true;
        }

        private bool BairroObrigatorioRule(object target, RuleArgs e)
        {
            if (string.IsNullOrEmpty(_bairro))
            {
                e.Description = "Bairro é obrigatório";
                return false;
            }

            return true;
        }

        private bool MunicipioObrigatorioRule(object target, RuleArgs e)
        {
            if (string.IsNullOrEmpty(_municipio))
            {
                e.Description = "Município é obrigatório";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks only presence; the length is capped at 2 by the common rules.
        /// </summary>
        private bool UfObrigatorioRule(object target, RuleArgs e)
        {
            if (string.IsNullOrEmpty(_uf))
            {
                e.Description = "UF é obrigatório";
                return false;
            }

            return true;
        }
        #endregion

        #region Autorização

        /// <summary>
        /// Type-level permission: the current CSLA principal must hold the plain Get role name.
        /// </summary>
        public static bool CanGetObject()
        {
            return Csla.ApplicationContext.User.IsInRole(STR_UnidadeOrganizacionalGet);
        }

        /// <summary>
        /// Per-unit permission: the role name is the Get constant, an underscore and the id in
        /// Guid's default hyphenated form, as in
        /// Financeiro_UnidadeOrganizacionalGet_xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx. It does not
        /// fall back to the type-level role.
        /// </summary>
        public static bool CanGetObject(Guid id)
        {
            return Csla.ApplicationContext.User.IsInRole(string.Format("{0}_{1}", STR_UnidadeOrganizacionalGet, id.ToString()));
        }

        /// <summary>
        /// Same pattern as CanGetObject, with the Add role name.
        /// </summary>
        public static bool CanAddObject()
        {
            return Csla.ApplicationContext.User.IsInRole(STR_UnidadeOrganizacionalAdd);
        }

        /// <summary>
        /// Per-unit form of the Add check, built the same way as the per-unit Get role.
        /// </summary>
        public static bool CanAddObject(Guid id)
        {
            return Csla.ApplicationContext.User.IsInRole(string.Format("{0}_{1}", STR_UnidadeOrganizacionalAdd, id.ToString()));
        }

        /// <summary>
        /// Same pattern as CanGetObject, with the Update role name.
        /// </summary>
        public static bool CanUpdateObject()
        {
            return Csla.ApplicationContext.User.IsInRole(STR_UnidadeOrganizacionalUpdate);
        }

        /// <summary>
        /// Per-unit form of the Update check.
        /// </summary>
        public static bool CanUpdateObject(Guid id)
        {
            return Csla.ApplicationContext.User.IsInRole(string.Format("{0}_{1}", STR_UnidadeOrganizacionalUpdate, id.ToString()));
        }

        /// <summary>
        /// Same pattern as CanGetObject, with the Delete role name.
        /// </summary>
        public static bool CanDeleteObject()
        {
            return Csla.ApplicationContext.User.IsInRole(STR_UnidadeOrganizacionalDelete);
        }

        /// <summary>
        /// Per-unit form of the Delete check.
        /// </summary>
        public static bool CanDeleteObject(Guid id)
        {
            return Csla.ApplicationContext.User.IsInRole(string.Format("{0}_{1}", STR_UnidadeOrganizacionalDelete, id.ToString()));
        }
        #endregion

        #region Métodos estáticos

        /// <summary>
        /// Incializa a CPF/CNPJ com base na descrição.
        /// </summary>
        private void AtualizarDadosConformeCpfCnpj()
        {
            // It only clears: when the document is a legal entity nothing is touched, and a later
            // switch back does not restore the old inscrições. The fields are written directly, so
            // no PropertyHasChanged fires for them.
            if (!PessoaJuridica)
            {
                _inscricaoEstadual = string.Empty;
                _inscricaoMunicipal = string.Empty;
            }

            //Atualiza a validação do Csla.
            this.AttributesHaveChanged();
        }

        public static string ObterNome(Guid unidadeOrganizacionalId)
        {
            // An empty id returns an empty string without touching the database. A real id fetches
            // the whole object through TryGet, and any failure also returns an empty string, so
            // callers cannot tell a missing unit from a blank name.
            string nome = string.Empty;

            if (unidadeOrganizacionalId == Guid.Empty)
            {
                return nome;
            }

            UnidadeOrganizacional info;

            if (TryGet(unidadeOrganizacionalId, out info).Sucesso)
            {
                nome = info.NomeFantasiaOuRazaoSocial;
            }

            return nome;
        }

        public static string ObterNomeFantasia(Guid unidadeOrganizacionalId)
        {
            // Same flow as ObterNome, but returns NomeFantasia with no fallback to the razão
            // social, so a unit with only a razão social yields an empty string.
            string nomeFantasia = string.Empty;

            if (unidadeOrganizacionalId == Guid.Empty)
            {
                return nomeFantasia;
            }

            UnidadeOrganizacional info;

            if (TryGet(unidadeOrganizacionalId, out info).Sucesso)
            {
                nomeFantasia = info.NomeFantasia;
            }

            return nomeFantasia;
        }

        public static bool ObterPorCpfCnpj(string cpfCnpj, out UnidadeOrganizacional unidade)
        {
            unidade = null;

            // Builds the filter as text with single quotes doubled, so a value such as A'B is
            // written as A''B inside the quotes. Null searches for an empty document. The value is
            // compared to CpfCnpj as given, mask included.
            Guid unidadeId = UnidadeOrganizacionalViewListInfo.GetId(string.Format("CpfCnpj='{0}'", (cpfCnpj ?? string.Empty).Replace("'", "''")));

            // Guid.Empty from GetId means no match: the method returns false and unidade stays
            // null.
            if (unidadeId == Guid.Empty)
            {
                return false;
            }

            // A full Get follows, which throws RowNotFoundException if the row disappeared after
            // the lookup.
            unidade = UnidadeOrganizacional.Get(unidadeId);

            return true;
        }

        #endregion

        #region Serializados

        /// <summary>
        /// Serializado para realizar o `Delete`.
        /// </summary>
        [Serializable]
        protected class DeleteCriteria
        {
            /// <summary>
            /// The id goes in; RowCount is filled by ExecuteDelete and read back by Delete.
            /// </summary>
            public Guid Id;
            public int RowCount;

            public DeleteCriteria(Guid id)
            {
                this.Id = id;
            }
        }

        /// <summary>
        /// Serializado para realizar o `Get`.
        /// </summary>
        [Serializable]
        protected class Criteria
        {
            public Guid Id;

            public Criteria(Guid id)
            {
                this.Id = id;
            }
        }

        /// <summary>
        /// Serializado para realizar o `Create`.
        /// </summary>
        [Serializable]
        protected class CreateCriteria
        {
            public Guid GrupoGerencialId;

            public CreateCriteria(Guid grupoGerencialId)
            {
                this.GrupoGerencialId = grupoGerencialId;
            }
        }
        #endregion

        #region Sobreposições dos DataPortal

        /// <summary>
        /// Criar um novo objeto do tipo <see cref="UnidadeOrganizacional">UnidadeOrganizacional</see>.
        /// </summary>
        [RunLocal()]
        protected override void DataPortal_Create()
        {
            // RunLocal keeps creation on the client, since nothing here touches the database.
            // CheckRules fills the broken rules, so a blank object reports its required fields at
            // once.
            ValidationRules.CheckRules();
        }

        /// <summary>
        /// Criar um novo objeto do tipo <see cref="UnidadeOrganizacional">UnidadeOrganizacional</see>.
        /// </summary>
        /// <param name="createCriteria">Critério.</param>
        [RunLocal()]
        protected void DataPortal_Create(CreateCriteria createCriteria)
        { 
            // Set directly, bypassing the setter, so the group name is not looked up and
            // GrupoGerencial stays empty until the id is set again or the object is fetched.
            _grupoGerencialId = createCriteria.GrupoGerencialId;
            
            ValidationRules.CheckRules();
        }

        /// <summary>
        /// Recupera o objeto do tipo <see cref="UnidadeOrganizacional">UnidadeOrganizacional</see>.
        /// </summary>
        /// <param name="criteria">Critério.</param>
        private void DataPortal_Fetch(Criteria criteria)
        {
            // Always opens a new connection from CoreDatabase.PrincipalConnections. An open
            // failure is wrapped, together with the SqlConnection, in DatabaseConnectionException,
            // and the using block closes the connection after ExecuteFetch.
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

        /// <summary>
        /// Serialização dos dados do objeto do tipo <see cref="UnidadeOrganizacional">UnidadeOrganizacional</see>.
        /// </summary>
        /// <param name="cn">Conexão do banco de dados.</param>
        /// <param name="criteria">Parâmetro de serialização.</param>
        private void ExecuteFetch(CytatorSqlConnection cn, Criteria criteria)
        {
            using (var cm = cn.CreateCommand())
            {
                // Recorded before the query runs, so DataPortal_Update later reconnects with the
                // same connection string.
                _databaseConnection = cn.ConnectionString;
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Principal_UnidadesOrganizacionais_Get";
                cm.Parameters.AddWithValue("@Id", criteria.Id);
                using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    // Fields are loaded without their setters, so no rules have run yet.
                    // CheckRules follows, and FetchChildren then fills the derived names and
                    // PessoaJuridica while the reader is still open.
                    FetchObject(dr);
                    this.ValidationRules.CheckRules();

                    FetchChildren(dr);
                }
            }
        }

        /// <summary>
        /// Atribui os dados as variáveis locais.
        /// </summary>
        private void FetchObject(SafeDataReader dr)
        {
            // Reads only the first row. SafeDataReader turns NULL strings into empty strings and
            // NULL Guids into Guid.Empty, the same values the parameter builders write as NULL.
            // Any read or cast error becomes DataReaderException; no row at all gives
            // RowNotFoundException.
            if (dr.Read())
            {
                try
                {
                    _id = dr.GetGuid("Id");
                    _nomeFantasia = dr.GetString("NomeFantasia");
                    _nomeRazaoSocial = dr.GetString("NomeRazaoSocial");
                    _cpfCnpj = dr.GetString("CpfCnpj");
                    _inscricaoEstadual = dr.GetString("InscricaoEstadual");
                    _inscricaoMunicipal = dr.GetString("InscricaoMunicipal");
                    _cep = dr.GetString("CEP");
                    _logradouro = dr.GetString("Logradouro");
                    _numero = dr.GetString("Numero");
                    _complemento = dr.GetString("Complemento");
                    _bairro = dr.GetString("Bairro");
                    _municipio = dr.GetString("Municipio");
                    _uf = dr.GetString("UF");
                    _telefone1 = dr.GetString("Telefone1");
                    _telefone1DDD = dr.GetString("Telefone1DDD");
                    _telefone1Tipo = dr.GetGuid("Telefone1Tipo");
                    _telefone2 = dr.GetString("Telefone2");
                    _telefone2DDD = dr.GetString("Telefone2DDD");
                    _telefone2Tipo = dr.GetGuid("Telefone2Tipo");
                    _telefone3 = dr.GetString("Telefone3");
                    _telefone3DDD = dr.GetString("Telefone3DDD");
                    _telefone3Tipo = dr.GetGuid("Telefone3Tipo");
                    _email = dr.GetString("Email");
                    _site = dr.GetString("Site");
                    _ativo = dr.GetBoolean("Ativo");
                    _nomeEnvio = dr.GetString("NomeEnvio");
                    _enderecoEmail = dr.GetString("EnderecoEmail");
                    _usuario = dr.GetString("Usuario");
                    _senha = dr.GetString("Senha");
                    _servidorSMTP = dr.GetString("ServidorSMTP");
                    _portaSMTP = dr.GetString("PortaSMTP");
                    _observacoes = dr.GetString("Observacoes");
                    // A direct cast, so the column must hold binary data; a DBNull would fail the
                    // cast and surface as DataReaderException.
                    _registroVersao = (byte[])dr["RegistroVersao"];
                    _grupoGerencialId = dr.GetGuid("GrupoGerencialId");
                    _contatoCargo = dr.GetString("ContatoCargo");
                    _contatoNome = dr.GetString("ContatoNome");
                    // EmptyIsMin is taken from the current SmartDate, so a NULL date follows the
                    // same empty convention as the default field. The value is read as local time.
                    _dataCadastro = dr.GetSmartDate("DataCadastro", _dataCadastro.EmptyIsMin, DateTimeKind.Local);
                    _nomeIdentificacaoRapida = dr.GetString("NomeIdentificacaoRapida");
                    _loginEmpresarial = dr.GetString("LoginEmpresarial");
                    _senhaEmpresarial = dr.GetString("SenhaEmpresarial");
                    _logomarca = (byte[])dr["Logomarca"];
                    _emailSSL = dr.GetBoolean("EmailSSL");
                    _empresaPadraoLogin = dr.GetBoolean("EmpresaPadraoLogin");
                }
                catch (Exception ex)
                {
                    throw new DataReaderException(ex);
                }
            }
            else
            {
                throw new RowNotFoundException();
            }
        }

        /// <summary>
        /// Atribui os dados as variáveis locais do objeto.
        /// </summary>
        private void FetchChildren(SafeDataReader dr)
        {
            // Recomputes every derived value from the loaded ids and document: the group name,
            // PessoaJuridica and the three phone type names, one lookup call each.
            _grupoGerencial = PrincipalLibrary.GruposGerenciais.GrupoGerencial.ObterNome(_grupoGerencialId);
            _pessoaJuridica = Validations.CnpjValid(_cpfCnpj);
            _telefone1TipoNome = TipoTelefone.ObterNome(_telefone1Tipo);
            _telefone2TipoNome = TipoTelefone.ObterNome(_telefone2Tipo);
            _telefone3TipoNome = TipoTelefone.ObterNome(_telefone3Tipo);
        }

        /// <summary>
        /// "Esconde" o DataPortal `Insert` do objeto porque deve ser utilizado a sobreposição `Save`.
        /// </summary>
        protected override void DataPortal_Insert()
        {
            // Unlike DataPortal_Update there is no IsDirty check: a new object is always inserted.
            // With ExistingConnection the insert runs on the caller's connection; otherwise a
            // fresh connection from CoreDatabase.PrincipalConnections is opened, used and closed.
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

        /// <summary>
        /// Grava os dados do objeto do tipo <see cref="UnidadeOrganizacional">UnidadeOrganizacional</see>.
        /// </summary>
        /// <param name="cn">Conexão do banco de dados.</param>
        private void ExecuteInsert(CytatorSqlConnection cn)
        {
            using (var cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Principal_UnidadesOrganizacionais_Add";
                AddInsertParameters(cm);
                try
                {
                    cm.ExecuteNonQuery();
                    // Recorded only after the insert succeeds, so the next update on this instance
                    // reconnects to the same database.
                    _databaseConnection = cn.ConnectionString;
                }
                catch (SqlException ex)
                {
                    // CheckDataBaseRules throws on every path, so after a SqlException control
                    // never reaches the version read below.
                    CheckDataBaseRules(ex);
                }

                // The output parameter holds the row version the database assigned. Keeping it
                // lets the next update send the current version.
                _registroVersao = (byte[])cm.Parameters["@NewRegistroVersao"].Value;
            }
        }

        /// <summary>
        /// Cria os parâmetros que serão utilizados pela stored-procedure.
        /// </summary>
        /// <param name="cm">Comando da conexão do banco de dados.</param>
        private void AddInsertParameters(CytatorSqlCommand cm)
        {
            // The command is a stored procedure, so parameters bind by name and their order here
            // does not matter. Optional values become typed NULLs: empty phone type Guids, empty
            // login and password strings, and a null logo.
            cm.Parameters.AddWithValue("@Id", _id);
            cm.Parameters.AddWithValue("@NomeFantasia", _nomeFantasia);
            cm.Parameters.AddWithValue("@NomeRazaoSocial", _nomeRazaoSocial);
            cm.Parameters.AddWithValue("@CpfCnpj", _cpfCnpj);
            cm.Parameters.AddWithValue("@InscricaoEstadual", _inscricaoEstadual);
            cm.Parameters.AddWithValue("@InscricaoMunicipal", _inscricaoMunicipal);
            cm.Parameters.AddWithValue("@CEP", _cep);
            cm.Parameters.AddWithValue("@Logradouro", _logradouro);
            cm.Parameters.AddWithValue("@Numero", _numero);
            cm.Parameters.AddWithValue("@Complemento", _complemento);
            cm.Parameters.AddWithValue("@Bairro", _bairro);
            cm.Parameters.AddWithValue("@Municipio", _municipio);
            cm.Parameters.AddWithValue("@UF", _uf);
            cm.Parameters.AddWithValue("@Telefone1", _telefone1);
            cm.Parameters.AddWithValue("@Telefone1DDD", _telefone1DDD);
            if (_telefone1Tipo != Guid.Empty)
                cm.Parameters.AddWithValue("@Telefone1Tipo", _telefone1Tipo);
            else cm.Parameters.Add("@Telefone1Tipo", SqlDbType.UniqueIdentifier).Value = DBNull.Value;
            cm.Parameters.AddWithValue("@Telefone2", _telefone2);
            cm.Parameters.AddWithValue("@Telefone2DDD", _telefone2DDD);
            if (_telefone2Tipo != Guid.Empty)
                cm.Parameters.AddWithValue("@Telefone2Tipo", _telefone2Tipo);
            else cm.Parameters.Add("@Telefone2Tipo", SqlDbType.UniqueIdentifier).Value = DBNull.Value;
            cm.Parameters.AddWithValue("@Telefone3", _telefone3);
            cm.Parameters.AddWithValue("@Telefone3DDD", _telefone3DDD);
            if (_telefone3Tipo != Guid.Empty)
                cm.Parameters.AddWithValue("@Telefone3Tipo", _telefone3Tipo);
            else cm.Parameters.Add("@Telefone3Tipo", SqlDbType.UniqueIdentifier).Value = DBNull.Value;
            cm.Parameters.AddWithValue("@Email", _email);
            cm.Parameters.AddWithValue("@Site", _site);
            cm.Parameters.AddWithValue("@Ativo", _ativo);
            cm.Parameters.AddWithValue("@NomeEnvio", _nomeEnvio);
            cm.Parameters.AddWithValue("@EnderecoEmail", _enderecoEmail);
            cm.Parameters.AddWithValue("@Usuario", _usuario);
            // _senha is the ciphertext from the Senha setter, or an empty string when no password
            // is set.
            cm.Parameters.AddWithValue("@Senha", _senha);
            cm.Parameters.AddWithValue("@ServidorSMTP", _servidorSMTP);
            cm.Parameters.AddWithValue("@PortaSMTP", _portaSMTP);
            cm.Parameters.AddWithValue("@Observacoes", _observacoes);
            cm.Parameters.AddWithValue("@GrupoGerencialId", _grupoGerencialId);
            cm.Parameters.AddWithValue("@ContatoCargo", _contatoCargo);
            cm.Parameters.AddWithValue("@ContatoNome", _contatoNome);
            // SmartDate.DBValue gives DBNull for an empty date and the DateTime otherwise.
            cm.Parameters.AddWithValue("@DataCadastro", _dataCadastro.DBValue);
            cm.Parameters.AddWithValue("@NomeIdentificacaoRapida", _nomeIdentificacaoRapida);
            if (_loginEmpresarial.Length > 0)
                cm.Parameters.AddWithValue("@LoginEmpresarial", _loginEmpresarial);
            else cm.Parameters.Add("@LoginEmpresarial", SqlDbType.VarChar).Value = DBNull.Value;
            if (_senhaEmpresarial.Length > 0)
                cm.Parameters.AddWithValue("@SenhaEmpresarial", _senhaEmpresarial);
            else cm.Parameters.Add("@SenhaEmpresarial", SqlDbType.VarChar).Value = DBNull.Value;
            if (_logomarca != null)
                cm.Parameters.AddWithValue("@Logomarca", _logomarca);
            else cm.Parameters.Add("@Logomarca", SqlDbType.Image).Value = DBNull.Value;
            cm.Parameters.AddWithValue("@EmailSSL", _emailSSL);
            // Output timestamp that ExecuteInsert reads after the procedure runs; it must be
            // declared as Output, or no value would come back.
            cm.Parameters.Add("@NewRegistroVersao", SqlDbType.Timestamp);
            cm.Parameters["@NewRegistroVersao"].Direction = ParameterDirection.Output;
            cm.Parameters.AddWithValue("@EmpresaPadraoLogin", _empresaPadraoLogin);
        }

        /// <summary>
        /// "Esconde" o DataPortal `Update` do objeto porque deve ser utilizado a sobreposição `Save`.
        /// </summary>
        protected override void DataPortal_Update()
        {
            // Skips the UPDATE when nothing changed but still calls UpdateChildren. Without
            // ExistingConnection it reconnects with _databaseConnection, the string captured at
            // fetch or insert, not with CoreDatabase.PrincipalConnections.
            if (_existingConnection != null)
            {
                if (this.IsDirty)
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

                    if (this.IsDirty)
                        ExecuteUpdate(cn);
                    UpdateChildren(cn);
                }
            }
        }

        /// <summary>
        /// Grava os dados do objeto do tipo <see cref="UnidadeOrganizacional">UnidadeOrganizacional</see>.
        /// </summary>
        /// <param name="cn">Conexão do banco de dados.</param>
        private void ExecuteUpdate(CytatorSqlConnection cn)
        {
            using (var cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Principal_UnidadesOrganizacionais_Update";
                AddUpdateParameters(cm);
                try
                {
                    cm.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    // As in ExecuteInsert, this call always throws, so the version below is read
                    // only after a successful update.
                    CheckDataBaseRules(ex);
                }

                // atualiza as propriedades no objeto que rodou por último
                _registroVersao = (byte[])cm.Parameters["@NewRegistroVersao"].Value;
            }
        }

        /// <summary>
        /// Cria os parâmetros que serão utilizados pela stored-procedure.
        /// </summary>
        /// <param name="cm">Comando da conexão do banco de dados.</param>
        private void AddUpdateParameters(CytatorSqlCommand cm)
        {
            // Same parameters as AddInsertParameters, plus @RegistroVersao: the version this
            // instance last read or wrote, which tells the procedure which version the edit was
            // based on.
            cm.Parameters.AddWithValue("@Id", _id);
            cm.Parameters.AddWithValue("@NomeFantasia", _nomeFantasia);
            cm.Parameters.AddWithValue("@NomeRazaoSocial", _nomeRazaoSocial);
            cm.Parameters.AddWithValue("@CpfCnpj", _cpfCnpj);
            cm.Parameters.AddWithValue("@InscricaoEstadual", _inscricaoEstadual);
            cm.Parameters.AddWithValue("@InscricaoMunicipal", _inscricaoMunicipal);
            cm.Parameters.AddWithValue("@CEP", _cep);
            cm.Parameters.AddWithValue("@Logradouro", _logradouro);
            cm.Parameters.AddWithValue("@Numero", _numero);
            cm.Parameters.AddWithValue("@Complemento", _complemento);
            cm.Parameters.AddWithValue("@Bairro", _bairro);
            cm.Parameters.AddWithValue("@Municipio", _municipio);
            cm.Parameters.AddWithValue("@UF", _uf);
            cm.Parameters.AddWithValue("@Telefone1", _telefone1);
            cm.Parameters.AddWithValue("@Telefone1DDD", _telefone1DDD);
            if (_telefone1Tipo != Guid.Empty)
                cm.Parameters.AddWithValue("@Telefone1Tipo", _telefone1Tipo);
            else cm.Parameters.Add("@Telefone1Tipo", SqlDbType.UniqueIdentifier).Value = DBNull.Value;
            cm.Parameters.AddWithValue("@Telefone2", _telefone2);
            cm.Parameters.AddWithValue("@Telefone2DDD", _telefone2DDD);
            if (_telefone2Tipo != Guid.Empty)
                cm.Parameters.AddWithValue("@Telefone2Tipo", _telefone2Tipo);
            else cm.Parameters.Add("@Telefone2Tipo", SqlDbType.UniqueIdentifier).Value = DBNull.Value;
            cm.Parameters.AddWithValue("@Telefone3", _telefone3);
            cm.Parameters.AddWithValue("@Telefone3DDD", _telefone3DDD);
            if (_telefone3Tipo != Guid.Empty)
                cm.Parameters.AddWithValue("@Telefone3Tipo", _telefone3Tipo);
            else cm.Parameters.Add("@Telefone3Tipo", SqlDbType.UniqueIdentifier).Value = DBNull.Value;
            cm.Parameters.AddWithValue("@Email", _email);
            cm.Parameters.AddWithValue("@Site", _site);
            cm.Parameters.AddWithValue("@Ativo", _ativo);
            cm.Parameters.AddWithValue("@NomeEnvio", _nomeEnvio);
            cm.Parameters.AddWithValue("@EnderecoEmail", _enderecoEmail);
            cm.Parameters.AddWithValue("@Usuario", _usuario);
            cm.Parameters.AddWithValue("@Senha", _senha);
            cm.Parameters.AddWithValue("@ServidorSMTP", _servidorSMTP);
            cm.Parameters.AddWithValue("@PortaSMTP", _portaSMTP);
            cm.Parameters.AddWithValue("@Observacoes", _observacoes);
            cm.Parameters.AddWithValue("@GrupoGerencialId", _grupoGerencialId);
            cm.Parameters.AddWithValue("@ContatoCargo", _contatoCargo);
            cm.Parameters.AddWithValue("@ContatoNome", _contatoNome);
            cm.Parameters.AddWithValue("@DataCadastro", _dataCadastro.DBValue);
            cm.Parameters.AddWithValue("@NomeIdentificacaoRapida", _nomeIdentificacaoRapida);
            if (_loginEmpresarial.Length > 0)
                cm.Parameters.AddWithValue("@LoginEmpresarial", _loginEmpresarial);
            else cm.Parameters.Add("@LoginEmpresarial", SqlDbType.VarChar).Value = DBNull.Value;
            if (_senhaEmpresarial.Length > 0)
                cm.Parameters.AddWithValue("@SenhaEmpresarial", _senhaEmpresarial);
            else cm.Parameters.Add("@SenhaEmpresarial", SqlDbType.VarChar).Value = DBNull.Value;
            if (_logomarca != null)
                cm.Parameters.AddWithValue("@Logomarca", _logomarca);
            else cm.Parameters.Add("@Logomarca", SqlDbType.Image).Value = DBNull.Value;
            // Sends the current version, while @NewRegistroVersao below receives its replacement;
            // the two must stay separate parameters.
            cm.Parameters.AddWithValue("@RegistroVersao", _registroVersao);
            cm.Parameters.Add("@NewRegistroVersao", SqlDbType.Timestamp);
            cm.Parameters["@NewRegistroVersao"].Direction = ParameterDirection.Output;
            cm.Parameters.AddWithValue("@EmailSSL", _emailSSL);
            cm.Parameters.AddWithValue("@EmpresaPadraoLogin", _empresaPadraoLogin);
        }

        /// <summary>
        /// Grava os dados dos filhos no objeto do tipo <see cref="UnidadeOrganizacional">UnidadeOrganizacional</see>.
        /// </summary>
        /// <param name="cn">Conexão do banco de dados.</param>
        private void UpdateChildren(CytatorSqlConnection cn)
        {

        }

        /// <summary>
        /// "Esconde" o DataPortal `DeleteSelf` do objeto porque deve ser utilizado o `Delete`.
        /// 
        /// Obs.: No Csla(.NET) a desserialização dos parâmetros "friendly", caso eles sejam valores padrões, não chegam no método 
        /// de destino, porém no Csla(Silverlight) são chamados os métodos correspondente mesmo quando os valores são os 
        /// padrões, portanto para não perder compatibilidade entre os dois Csla(s) devemos usar parâmetros internos.
        /// </summary>
        protected override void DataPortal_DeleteSelf()
        {
            // Reuses the criteria path with this object's own id; the row count it collects is not
            // returned anywhere from here.
            DataPortal_Delete(new DeleteCriteria(_id));
        }

        /// <summary>
        /// "Esconde" o DataPortal `Delete` do objeto porque deve ser utilizado a sobreposição `Delete`.
        /// </summary>
        /// <param name="criteria">Critério da serialização.</param>
        private void DataPortal_Delete(DeleteCriteria criteria)
        {
            // Same connection choice as DataPortal_Insert: the caller's ExistingConnection, or a
            // new connection from CoreDatabase.PrincipalConnections that the using block closes.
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
        /// Exclui os dados do objeto do tipo <see cref="UnidadeOrganizacional">UnidadeOrganizacional</see>.
        /// </summary>
        /// <param name="cn">Conexão do banco de dados.</param>
        /// <param name="criteria">Critério da serialização.</param>
        private void ExecuteDelete(CytatorSqlConnection cn, DeleteCriteria criteria)
        {
            using (var cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Principal_UnidadesOrganizacionais_Delete";
                cm.Parameters.AddWithValue("@Id", criteria.Id);

                try
                {
                    // ExecuteNonQuery's count is stored in the criteria, and that count is what
                    // Delete returns. A SqlException goes to CheckDataBaseRules, which turns known
                    // constraint names into readable messages.
                    criteria.RowCount = cm.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    CheckDataBaseRules(ex);
                }
            }
        }

        /// <summary>
        /// Sobrepõe o método `Save`.
        /// </summary>
        public override UnidadeOrganizacional Save()
        {
            // Returns the instance the data portal produced. Callers must keep the returned
            // reference, as TrySave does through its ref parameter.
            return base.Save();
        }

        #endregion

        #region Checagens de banco de dados
        /// <summary>
        /// Checa as regras de banco de dados.
        /// </summary>
        /// <param name="ex">SqlException</param>
        private void CheckDataBaseRules(SqlException ex)
        {
            // Matches constraint names as substrings of the SQL Server message, in order, and
            // throws on the first match. Each match becomes a DatabaseValidationException with
            // text from MensagemRestricao; for the CpfCnpj unique index the current document is
            // formatted into the message.
            if (ex.Message.Contains("IX_Principal_UnidadesOrganizacionais_CpfCnpj"))
            {
                throw new DatabaseValidationException(string.Format(MensagemRestricao.IX_Principal_UnidadesOrganizacionais_CpfCnpj, _cpfCnpj));
            }
            // Most of the checks that follow map foreign key names to their own messages, one per
            // constraint name, all built the same way as this one.
            if (ex.Message.Contains("FK_Financeiro_Contas_Principal_UnidadesOrganizacionais"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_Contas_Principal_UnidadesOrganizacionais);
            }
            if (ex.Message.Contains("FK_Financeiro_Contratos_Principal_UnidadesOrganizacionais"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_Contratos_Principal_UnidadesOrganizacionais);
            }
            if (ex.Message.Contains("FK_Financeiro_Transferencias_Principal_UnidadesOrganizacionais_UnidadeOrganizacional"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_Transferencias_Principal_UnidadesOrganizacionais_UnidadeOrganizacional);
            }
            if (ex.Message.Contains("FK_Nfse_NfseConfig_Principal_UnidadesOrganizacionais"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_Nfse_NfseConfig_Principal_UnidadesOrganizacionais);
            }
            if (ex.Message.Contains("FK_Principal_Indicacoes_Principal_UnidadesOrganizacionais"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_Principal_Indicacoes_Principal_UnidadesOrganizacionais);
            }
            if (ex.Message.Contains("FK_Principal_OrdensServicos_Principal_UnidadesOrganizacionais"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_Principal_OrdensServicos_Principal_UnidadesOrganizacionais);
            }
            if (ex.Message.Contains("FK_Principal_ParametrosGlobais_Principal_UnidadesOrganizacionais"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_Principal_ParametrosGlobais_Principal_UnidadesOrganizacionais);
            }
            if (ex.Message.Contains("FK_Principal_ResponsaveisInspecao_Principal_UnidadesOrganizacionais"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_Principal_ResponsaveisInspecao_Principal_UnidadesOrganizacionais);
            }
            if (ex.Message.Contains("FK_Principal_TiposIndicacao_Principal_UnidadesOrganizacionais"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_Principal_TiposIndicacao_Principal_UnidadesOrganizacionais);
            }
            if (ex.Message.Contains("FK_SIVPP_Areas_Principal_UnidadesOrganizacionais"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_SIVPP_Areas_Principal_UnidadesOrganizacionais);
            }
            if (ex.Message.Contains("FK_SIVPP_CheckList_Principal_UnidadesOrganizacionais"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_SIVPP_CheckList_Principal_UnidadesOrganizacionais);
            }
            if (ex.Message.Contains("FK_SIVPP_CIPPSegundasVias_Principal_UnidadesOrganizacionais"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_SIVPP_CIPPSegundasVias_Principal_UnidadesOrganizacionais);
            }
            if (ex.Message.Contains("FK_SIVPP_CIVSegundasVias_Principal_UnidadesOrganizacionais"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_SIVPP_CIVSegundasVias_Principal_UnidadesOrganizacionais);
            }
            if (ex.Message.Contains("FK_SIVPP_ControlesCIPP_Principal_UnidadesOrganizacionais"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_SIVPP_ControlesCIPP_Principal_UnidadesOrganizacionais);
            }
            if (ex.Message.Contains("FK_SIVPP_ControlesCIV_Principal_UnidadesOrganizacionais"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_SIVPP_ControlesCIV_Principal_UnidadesOrganizacionais);
            }
            if (ex.Message.Contains("FK_SIVPP_ControlesFilme_Principal_UnidadesOrganizacionais"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_SIVPP_ControlesFilme_Principal_UnidadesOrganizacionais);
            }
            if (ex.Message.Contains("FK_SIVPP_ControlesLacre_Principal_UnidadesOrganizacionais"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_SIVPP_ControlesLacre_Principal_UnidadesOrganizacionais);
            }
            if (ex.Message.Contains("FK_SIVPP_ControlesNumerosEquipamento_Principal_UnidadesOrganizacionais"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_SIVPP_ControlesNumerosEquipamento_Principal_UnidadesOrganizacionais);
            }
            if (ex.Message.Contains("FK_SIVPP_DadosRNCCIPP_Principal_UnidadesOrganizacionais"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_SIVPP_DadosRNCCIPP_Principal_UnidadesOrganizacionais);
            }
            if (ex.Message.Contains("FK_SIVPP_DadosRNCCIV_Principal_UnidadesOrganizacionais"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_SIVPP_DadosRNCCIV_Principal_UnidadesOrganizacionais);
            }
            if (ex.Message.Contains("FK_SIVPP_DocumentosAnexos_Principal_UnidadesOrganizacionais"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_SIVPP_DocumentosAnexos_Principal_UnidadesOrganizacionais);
            }
            if (ex.Message.Contains("FK_SIVPP_DocumentosPendenteEnvio_Principal_UnidadesOrganizacionais"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_SIVPP_DocumentosPendenteEnvio_Principal_UnidadesOrganizacionais);
            }
            if (ex.Message.Contains("FK_SIVPP_EmpresasDadosInmetro_Principal_UnidadesOrganizacionais"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_SIVPP_EmpresasDadosInmetro_Principal_UnidadesOrganizacionais);
            }
            if (ex.Message.Contains("FK_SIVPP_Equipamentos_Principal_UnidadesOrganizacionais"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_SIVPP_Equipamentos_Principal_UnidadesOrganizacionais);
            }
            if (ex.Message.Contains("FK_SIVPP_FotosManual_Principal_UnidadesOrganizacionais"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_SIVPP_FotosManual_Principal_UnidadesOrganizacionais);
            }
            if (ex.Message.Contains("FK_SIVPP_Indicacoes_Principal_UnidadesOrganizacionais"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_SIVPP_Indicacoes_Principal_UnidadesOrganizacionais);
            }
            if (ex.Message.Contains("FK_SIVPP_ModelosNotasFiscais_Principal_UnidadesOrganizacionais"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_SIVPP_ModelosNotasFiscais_Principal_UnidadesOrganizacionais);
            }
            if (ex.Message.Contains("FK_SIVPP_Parametros_AlterData_Principal_UnidadesOrganizacionais"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_SIVPP_Parametros_AlterData_Principal_UnidadesOrganizacionais);
            }
            if (ex.Message.Contains("FK_SIVPP_ParametrosFotos_Principal_UnidadesOrganizacionais"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_SIVPP_ParametrosFotos_Principal_UnidadesOrganizacionais);
            }
            if (ex.Message.Contains("FK_SIVPP_ParamNotaFiscal_Principal_UnidadesOrganizacionais"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_SIVPP_ParamNotaFiscal_Principal_UnidadesOrganizacionais);
            }
            if (ex.Message.Contains("FK_SIVPP_Relatorios_Principal_UnidadesOrganizacionais"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_SIVPP_Relatorios_Principal_UnidadesOrganizacionais);
            }
            if (ex.Message.Contains("FK_SIVPP_TiposIndicacao_Principal_UnidadesOrganizacionais"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_SIVPP_TiposIndicacao_Principal_UnidadesOrganizacionais);
            }
            if (ex.Message.Contains("FK_SIVPP_UnidadesOrganizacionais_DadosAdicionais_Principal_UnidadesOrganizacionais"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_SIVPP_UnidadesOrganizacionais_DadosAdicionais_Principal_UnidadesOrganizacionais);
            }
            if (ex.Message.Contains("FK_SIVPP_Usuarios_Principal_UnidadesOrganizacionais"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_SIVPP_Usuarios_Principal_UnidadesOrganizacionais);
            }
            if (ex.Message.Contains("FK_SIVPP_Veiculos_Principal_UnidadesOrganizacionais"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_SIVPP_Veiculos_Principal_UnidadesOrganizacionais);
            }
            if (ex.Message.Contains("FK_SivWin_UnidadesOrganizacionais_DadosAdicionais_Principal_UnidadesOrganizacionais"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_SivWin_UnidadesOrganizacionais_DadosAdicionais_Principal_UnidadesOrganizacionais);
            }
            if (ex.Message.Contains("FK_Principal_UnidadesOrganizacionais_Financeiro_EmpresaCnae"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_EmpresaCnae_Principal_UnidadesOrganizacionais);
            }
            if (ex.Message.Contains("FK_Principal_UnidadesOrganizacionais_Principal_GruposGerenciais"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_Principal_Principal_GruposGerenciais_UnidadesOrganizacionais);
            }
            // 50000 is the error number SQL Server gives to messages raised with RAISERROR and a
            // plain text message. Such messages from the procedures are passed on as validation
            // text unchanged.
            if (ex.Number == 50000)
            {
                throw new DatabaseValidationException(ex.Message);
            }

            // Any SqlException not matched above is rethrown as is.
            throw ex;
        }
        #endregion

        #region Métodos utilitários

        /// <summary>
        /// Tenta recuperar uma <see cref="UnidadeOrganizacional">UnidadeOrganizacional</see>, caso exista a exceção é tratada. 
        /// </summary>
        /// <param name="id">Id da <see cref="UnidadeOrganizacional">UnidadeOrganizacional</see>.</param>
        /// <param name="businessObject">out - <see cref="UnidadeOrganizacional" />.</param>
        /// <param name="verificarHasData">Define se deve verificar se tem dados.</param>
        /// <returns>Retorna deleção realizado com sucesso ou n-ésima mensagem na pilha de exceções.</returns>        
        public static Mensagem TryGet(Guid id, out UnidadeOrganizacional businessObject, bool verificarHasData)
        {
            // Exceptions from Get are caught and passed to CatchGetBlock, which fills the message;
            // businessObject then stays null.
            Mensagem mensagem = new Mensagem();            
            businessObject = null;

            try
            {                
                businessObject = UnidadeOrganizacional.Get(id);
            }
            catch (Exception e)
            {
                ExceptionHandlerBlock.CatchGetBlock(e, ref mensagem);                
                return mensagem;
            }

            // With verificarHasData set, an object whose HasData is false turns into a
            // RegistroNaoEncontrado message carrying the type name, UnidadeOrganizacional. The
            // loaded object is still returned through businessObject.
            if (verificarHasData && !businessObject.HasData)
            {
                mensagem = new Mensagem(string.Format(MensagemErroSF.RegistroNaoEncontrado, businessObject.GetType().Name));
                return mensagem;
            }

            return mensagem;  
        }

        /// <summary>
        /// Tenta recuperar uma <see cref="UnidadeOrganizacional">UnidadeOrganizacional</see>, caso exista a exceção é tratada.
        /// </summary>
        /// <param name="id">Id da <see cref="UnidadeOrganizacional">UnidadeOrganizacional</see>.</param>
        /// <param name="businessObject">out - <see cref="UnidadeOrganizacional" />.</param>
        /// <returns>Retorna deleção realizado com sucesso ou n-ésima mensagem na pilha de exceções.</returns>        
        public static Mensagem TryGet(Guid id, out UnidadeOrganizacional businessObject)
        {
            // The two-argument form always checks HasData; ObterNome and ObterNomeFantasia rely on
            // this form.
            return TryGet(id, out businessObject, true);
        }

        /// <summary>
        /// Tenta criar uma <see cref="UnidadeOrganizacional">UnidadeOrganizacional</see>, caso exista a exceção é tratada. 
        /// </summary>
        /// <param name="businessObject">out - <see cref="UnidadeOrganizacional" />.</param>
        /// <returns>Retorna criação realizado com sucesso ou n-ésima mensagem na pilha de exceções.</returns>        
        public static Mensagem TryNew(out UnidadeOrganizacional businessObject)
        {
            Mensagem mensagem = new Mensagem();
            businessObject = null;

            try
            {
                // Uses the parameterless New, so the object starts without a group and with the
                // group rule broken. On failure businessObject stays null and CatchNewBlock fills
                // the message.
                businessObject = UnidadeOrganizacional.New();
            }
            catch (Exception e)
            {
                ExceptionHandlerBlock.CatchNewBlock(e, ref mensagem);
            }

            return mensagem;
        }

        /// <summary>
        /// Tenta excluir uma <see cref="UnidadeOrganizacional">UnidadeOrganizacional</see>, caso exista a exceção é tratada.
        /// </summary>
        /// <param name="id">Id da <see cref="UnidadeOrganizacional">UnidadeOrganizacional</see>.</param>
        /// <returns>Retorna deleção realizado com sucesso ou n-ésima mensagem na pilha de exceções.</returns>        
        public static Mensagem TryDelete(Guid id)
        {
            Mensagem mensagem = new Mensagem();

            try
            {
                // The row count from Delete is discarded, so deleting an id with no row returns
                // the same message as a real delete, unless the procedure raises an error.
                UnidadeOrganizacional.Delete(id);
            }
            catch (Exception e)
            {
                ExceptionHandlerBlock.CatchDeleteBlock(e, ref mensagem);
                // Replaces the handler's message with FalhaAoExcluir wrapping its exception's
                // text. For a constraint hit, that text is the one CheckDataBaseRules produced.
                mensagem = new Mensagem(string.Format(MensagemErro.FalhaAoExcluir, mensagem.Exception.Message));
            }

            return mensagem;
        }

        /// <summary>
        /// Tenta salvar uma <see cref="UnidadeOrganizacional">UnidadeOrganizacional</see>, caso exista a exceção é tratada.
        /// </summary>
        /// <param name="businessObject">out - <see cref="UnidadeOrganizacional" />.</param>
        /// <returns>Retorna deleção realizado com sucesso ou n-ésima mensagem na pilha de exceções.</returns>        
        public static Mensagem TrySave(ref UnidadeOrganizacional businessObject)
        {
            Mensagem mensagem = new Mensagem();

            try
            {
                // The null case is thrown and caught at once, so the ArgumentoNulo message can
                // carry a stack trace.
                if (businessObject == null)
                {
                    throw new ArgumentNullException("businessObject");
                }
            }
            catch (Exception e)
            {
                mensagem = new Mensagem(string.Format(MensagemDefeitoSF.ArgumentoNulo, e.StackTrace));
                return mensagem;
            }

            try
            {
                // An invalid object is not sent at all; the message lists its broken rules from
                // BrokenRulesCollection.
                if (!businessObject.IsValid)
                {
                    mensagem = new Mensagem(string.Format(MensagemErroSF.ObjetoNaoValido, businessObject.BrokenRulesCollection.ToString()));
                    return mensagem;
                }

                // ApplyEdit commits one pending edit level before Save. CSLA refuses to save a
                // root object that is still being edited, so this call must come first.
                businessObject.ApplyEdit();
                // Save returns a new instance. Assigning it through ref gives the caller the saved
                // copy with its new RegistroVersao; on failure the reference is left unchanged.
                businessObject = businessObject.Save();
            }
            catch (Exception e)
            {
                ExceptionHandlerBlock.CatchSaveBlock(e, ref mensagem);
                // Replaces the handler's message with FalhaAoSalvar wrapping the caught
                // exception's text, so database validation messages reach the caller inside that
                // wording.
                mensagem = new Mensagem(string.Format(MensagemErro.FalhaAoSalvar, mensagem.Exception.Message));
            }

            return mensagem;
        }

        #endregion
    }
}
