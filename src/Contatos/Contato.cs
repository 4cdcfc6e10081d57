/*
 * Holds one contact record as a CSLA editable business object: fiscal identity (CPF/CNPJ,
 * registrations, documents), a main and a billing address, three phones for each address, flags
 * and audit stamps. Property setters normalise input and call PropertyHasChanged, which marks the
 * object dirty and lets the validation rules registered in AddCommonRules and
 * AddInstanceBusinessRules react. The static factories and Try* wrappers go through the CSLA
 * DataPortal, which calls the DataPortal_* methods; these run the Principal_Contatos_Get, _Add,
 * _Update and _Delete stored procedures. Save stamps the audit fields before handing off to the
 * base save, and CheckDataBaseRules turns SQL errors into DatabaseValidationException. An optional
 * ExistingConnection lets a caller run inserts, updates and deletes on a connection it already
 * holds.
 */
using System;
using System.Linq;
using Csla;
using Csla.Data;
using System.ComponentModel;
using Csla.Validation;
using System.Security.Principal;
using OtimizaCsla;
using Mensagens;
using OtimizaCoreSF;
using Otimiza;
using CoreLibrary;
using PrincipalLibrary.Historicos;
using System.Data.SqlClient;
using System.Data;

namespace PrincipalLibrary.Contatos
{
    /// <summary>
    /// Marked serializable, as CSLA requires for objects that pass through the DataPortal; the
    /// nested criteria classes carry the same attribute for the same reason.
    /// </summary>
    [Serializable()]
    public class Contato : HistoricoBusinessBase<Contato>
    {
        private Guid _id = Guid.NewGuid();
        /// <summary>
        /// Owning management group. It is seeded by the CreateCriteria overload of
        /// DataPortal_Create, changed through the property, and read from the
        /// Principal_GrupoGerencialId column on fetch.
        /// </summary>
        private Guid _principal_GrupoGerencialId = Guid.Empty;
        /// <summary>
        /// Display name of the group, filled only by FetchObject. There is no setter, so on a new
        /// object it stays empty, and changing Principal_GrupoGerencialId does not refresh it.
        /// </summary>
        private string _grupoGerencialNome = string.Empty;
        /// <summary>
        /// Kept as entered, except that null becomes empty; the setter does not trim.
        /// PessoaJuridica and ContatoTipoCadastro are both derived from this field on every read.
        /// </summary>
        private string _cpfCnpj = string.Empty;
        private string _nomeRazaoSocial = string.Empty;
        private string _nomeFantasia = string.Empty;
        private string _situacao = string.Empty;
        /// <summary>
        /// The type id and its description are kept as a pair. DefinirContaTipo sets both at once,
        /// while the ContatoTipo setter changes only the id and ContatoTipoString has no setter.
        /// </summary>
        private Guid _contatoTipo = Guid.Empty;
        private string _contatoTipoDescricao = string.Empty;
        private string _documentoTipo = string.Empty;
        private string _documentoNumero = string.Empty;
        private string _inscricaoEstadual = string.Empty;
        private string _inscricaoMunicipal = string.Empty;
        private string _cep = string.Empty;
        private string _logradouro = string.Empty;
        private string _numero = string.Empty;
        private string _complemento = string.Empty;
        private string _bairro = string.Empty;
        private string _municipio = string.Empty;
        private string _uf = string.Empty;
        private string _contatoNome = string.Empty;
        private string _cargoContato = string.Empty;
        /// <summary>
        /// Phone type ids default to Guid.Empty, and the parameter builders send NULL for them
        /// while they stay empty.
        /// </summary>
        private Guid _telefone1Tipo = Guid.Empty;
        private string _telefone1DDD = string.Empty;
        private string _telefone1 = string.Empty;
        private Guid _telefone2Tipo = Guid.Empty;
        private string _telefone2DDD = string.Empty;
        private string _telefone2 = string.Empty;
        private Guid _telefone3Tipo = Guid.Empty;
        private string _telefone3DDD = string.Empty;
        private string _telefone3 = string.Empty;
        private string _radio = string.Empty;
        private string _email = string.Empty;
        private string _site = string.Empty;
        private string _cepcobranca = string.Empty;
        private string _logradouroCobranca = string.Empty;
        private string _numeroCobranca = string.Empty;
        private string _complementoCobranca = string.Empty;
        private string _bairroCobranca = string.Empty;
        private string _municipioCobranca = string.Empty;
        private string _ufcobranca = string.Empty;
        private string _contatoCobranca = string.Empty;
        private string _cargoContatoCobranca = string.Empty;
        private Guid _telefone1CobrancaTipo = Guid.Empty;
        private string _telefone1CobrancaDDD = string.Empty;
        private string _telefone1Cobranca = string.Empty;
        private Guid _telefone2CobrancaTipo = Guid.Empty;
        private string _telefone2CobrancaDDD = string.Empty;
        private string _telefone2Cobranca = string.Empty;
        private Guid _telefone3CobrancaTipo = Guid.Empty;
        private string _telefone3CobrancaDDD = string.Empty;
        private string _telefone3Cobranca = string.Empty;
        private string _radioCobranca = string.Empty;
        private string _emailCobranca = string.Empty;
        /// <summary>
        /// New contacts start active. FetchObject replaces this value with the stored Ativo column.
        /// </summary>
        private bool _ativo = true;
        private string _observacoes = string.Empty;
        /// <summary>
        /// Save forces this to false whenever PessoaJuridica is false, whatever the caller set
        /// beforehand.
        /// </summary>
        private bool _matrizFilial;
        private byte[] _registroVersao;
        private string _nomeReferencia = string.Empty;
        /// <summary>
        /// SmartDate(true) treats an empty date as DateTime.MinValue. This convention lets
        /// DataNascimento_Edit map MinValue to null, and lets DBValue send DBNull for a date that
        /// was never set.
        /// </summary>
        private SmartDate _ultimaAlteracaoDataHora = new SmartDate(true);
        private string _ultimaAlteracaoUsuario = string.Empty;
        private SmartDate _entradaDataHora = new SmartDate(true);
        private string _entradaUsuario = string.Empty;
        private string _nomeIdentificacaoRapida = string.Empty;
        private string _documentoOrgaoExpedidor = string.Empty;
        private string _documentoOrgaoUF = string.Empty;
        private bool _leasing = false;
        /// <summary>
        /// The birth date follows the same empty-is-minimum convention. NascimentoDataRule skips it
        /// while its Text is empty.
        /// </summary>
        private SmartDate _dataNascimento = new SmartDate(true);

        /// <summary>
        /// Connection string recorded by ExecuteFetch, by ExecuteInsert after a successful insert,
        /// or by the child Get overload. DataPortal_Update builds its own connection from it, so
        /// the value must be set before an existing object is updated without ExistingConnection.
        /// </summary>
        private String _databaseConnection;

        /// <summary>
        /// Connection supplied by the caller. When it is not null, DataPortal_Insert,
        /// DataPortal_Update and DataPortal_Delete run on it without opening or disposing it, so
        /// the caller owns its lifetime and any transaction around it. DataPortal_Fetch never uses
        /// it.
        /// </summary>
        private CytatorSqlConnection _existingConnection = null;

        [NotNotifyPropertyChange]
        public CytatorSqlConnection ExistingConnection
        {
            get { return _existingConnection; }
            set { _existingConnection = value; }
        }

        /// <summary>
        /// Read-only from outside the class. DataObjectField(true, true) flags it as primary key
        /// and identity for data-binding tools, and GetIdValue returns the same field.
        /// </summary>
        [DataObjectField(true, true)]
        [NotNotifyPropertyChange]
        public Guid Id
        {
            get
            {
                return _id;
            }
        }

        /// <summary>
        /// Assigning the value it already holds does nothing, so a no-op assignment from a bound
        /// control does not mark the object dirty.
        /// </summary>
        [NotNotifyPropertyChange]
        public Guid Principal_GrupoGerencialId
        {
            get
            {
                return _principal_GrupoGerencialId;
            }
            set
            {
                if (!_principal_GrupoGerencialId.Equals(value))
                {
                    _principal_GrupoGerencialId = value;
                    PropertyHasChanged("Principal_GrupoGerencialId");
                }
            }
        }

        [DisplayName("Grupo Gerencial Nome")]
        public string GrupoGerencialNome
        {
            get
            {
                return _grupoGerencialNome;
            }
        }

        /// <summary>
        /// Unlike most string setters, this one does not trim. Leading or trailing spaces therefore
        /// count toward the 18-character limit and reach the CpfCnpjValidate rule registered in
        /// AddCommonRules.
        /// </summary>
        [DisplayName("CPF/CNPJ")]
        public string CpfCnpj
        {
            get
            {
                return _cpfCnpj;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!_cpfCnpj.Equals(value))
                {
                    _cpfCnpj = value;
                    PropertyHasChanged("CpfCnpj");
                }
            }
        }

        /// <summary>
        /// Evaluated on every read from the stored text, so it follows CpfCnpj without a separate
        /// field. It is true only when Validations.CnpjValid accepts that text, and Save uses it to
        /// decide whether MatrizFilial may stay true.
        /// </summary>
        public bool PessoaJuridica
        {
            get
            {
                return Validations.CnpjValid(_cpfCnpj);
            }
        }

        /// <summary>
        /// Null becomes empty and the value is trimmed before the comparison. Assigning "  Loja  "
        /// over "Loja" therefore raises no change, and the trimmed text is what the StringRequired
        /// rule and the 255-character limit check.
        /// </summary>
        [DisplayName("Nome Razão Social")]
        public string NomeRazaoSocial
        {
            get
            {
                return _nomeRazaoSocial;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_nomeRazaoSocial.Equals(value))
                {
                    _nomeRazaoSocial = value;
                    PropertyHasChanged("NomeRazaoSocial");
                }
            }
        }

        /// <summary>
        /// Trimmed and limited to 255 characters. When it is non-empty, it takes the place of the
        /// razão social in CpfCnpjNomeRazaoSocial.
        /// </summary>
        [DisplayName("Nome Fantasia")]
        public string NomeFantasia
        {
            get
            {
                return _nomeFantasia;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_nomeFantasia.Equals(value))
                {
                    _nomeFantasia = value;
                    PropertyHasChanged("NomeFantasia");
                }
            }
        }

        /// <summary>
        /// Trimmed like the other text fields. No validation rule in this class limits its length
        /// or content.
        /// </summary>
        [DisplayName("Situação")]
        public string Situacao
        {
            get
            {
                return _situacao;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_situacao.Equals(value))
                {
                    _situacao = value;
                    PropertyHasChanged("Situacao");
                }
            }
        }

        /// <summary>
        /// Changes only the id; the description read by ContatoTipoString is not refreshed here.
        /// Callers that need both values in step use DefinirContaTipo, and an empty id is written
        /// to the database as NULL.
        /// </summary>
        [NotNotifyPropertyChange]
        public Guid ContatoTipo
        {
            get
            {
                return _contatoTipo;
            }
            set
            {
                if (!_contatoTipo.Equals(value))
                {
                    _contatoTipo = value;
                    PropertyHasChanged("ContatoTipo");
                }
            }
        }

        /// <summary>
        /// Text loaded from the ContatoTipoDescricao column or set by DefinirContaTipo. It has no
        /// setter of its own.
        /// </summary>
        [DisplayName("Contato Tipo")]
        public string ContatoTipoString
        {
            get
            {
                return _contatoTipoDescricao;
            }
        }

        /// <summary>
        /// Trimmed. AddCommonRules caps it at 50 characters.
        /// </summary>
        [DisplayName("Documento Tipo")]
        public string DocumentoTipo
        {
            get
            {
                return _documentoTipo;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_documentoTipo.Equals(value))
                {
                    _documentoTipo = value;
                    PropertyHasChanged("DocumentoTipo");
                }
            }
        }

        /// <summary>
        /// Trimmed. AddCommonRules caps it at 50 characters.
        /// </summary>
        [DisplayName("Documento Número")]
        public string DocumentoNumero
        {
            get
            {
                return _documentoNumero;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_documentoNumero.Equals(value))
                {
                    _documentoNumero = value;
                    PropertyHasChanged("DocumentoNumero");
                }
            }
        }

        /// <summary>
        /// Trimmed and limited to 50 characters. No character check applies to it, unlike
        /// InscricaoMunicipal.
        /// </summary>
        [DisplayName("Inscrição Estadual")]
        public string InscricaoEstadual
        {
            get
            {
                return _inscricaoEstadual;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_inscricaoEstadual.Equals(value))
                {
                    _inscricaoEstadual = value;
                    PropertyHasChanged("InscricaoEstadual");
                }
            }
        }

        /// <summary>
        /// Besides the 50-character limit, InscricaoDataRule rejects any character from its list.
        /// Because the rule is keyed to this property, PropertyHasChanged re-runs it on every real
        /// change.
        /// </summary>
        [DisplayName("Inscrição Municipal")]
        public string InscricaoMunicipal
        {
            get
            {
                return _inscricaoMunicipal;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_inscricaoMunicipal.Equals(value))
                {
                    _inscricaoMunicipal = value;
                    PropertyHasChanged("InscricaoMunicipal");
                }
            }
        }

        /// <summary>
        /// Stored trimmed but otherwise as typed. A masked value such as 12345-678 is exactly 9
        /// characters, which is the limit set in AddCommonRules.
        /// </summary>
        [DisplayName("CEP")]
        public string Cep
        {
            get
            {
                return _cep;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_cep.Equals(value))
                {
                    _cep = value;
                    PropertyHasChanged("Cep");
                }
            }
        }

        /// <summary>
        /// Returns the first non-empty value of three sources in a fixed order: formatted phone 1,
        /// formatted phone 3 (FaxCompleto), then the e-mail. For example, with phone 1 empty and
        /// phone 3 filled, the result is FaxCompleto's text even when an e-mail exists. Only when
        /// all three are empty is the result empty.
        /// </summary>
        public string TelefoneFaxEmail
        {
            get
            {
                string telefoneOuFax = string.Empty;
                telefoneOuFax = this.TelefoneCompleto1.Trim();
                if (telefoneOuFax != string.Empty)
                    return telefoneOuFax;

                telefoneOuFax = this.FaxCompleto.Trim();
                if (telefoneOuFax != string.Empty)
                    return telefoneOuFax;

                telefoneOuFax = this.Email.Trim();
                if (telefoneOuFax != string.Empty)
                    return this.Email.Trim();

                return string.Empty;
            }
        }

        /// <summary>
        /// Trimmed and limited to 72 characters. It starts both Endereco and EnderecoCompleto.
        /// </summary>
        public string Logradouro
        {
            get
            {
                return _logradouro;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_logradouro.Equals(value))
                {
                    _logradouro = value;
                    PropertyHasChanged("Logradouro");
                }
            }
        }

        /// <summary>
        /// Trimmed and limited to 10 characters, while NumeroCobranca allows 50. When it is empty,
        /// the comma-and-number part is left out of Endereco and EnderecoCompleto.
        /// </summary>
        [DisplayName("Número")]
        public string Numero
        {
            get
            {
                return _numero;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_numero.Equals(value))
                {
                    _numero = value;
                    PropertyHasChanged("Numero");
                }
            }
        }

        /// <summary>
        /// Trimmed and limited to 72 characters. EnderecoCompleto appends it after a comma only
        /// when it is non-empty.
        /// </summary>
        public string Complemento
        {
            get
            {
                return _complemento;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_complemento.Equals(value))
                {
                    _complemento = value;
                    PropertyHasChanged("Complemento");
                }
            }
        }

        /// <summary>
        /// Trimmed and limited to 72 characters. EnderecoCompleto appends it after the literal "
        /// BAIRRO " only when it is non-empty.
        /// </summary>
        public string Bairro
        {
            get
            {
                return _bairro;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_bairro.Equals(value))
                {
                    _bairro = value;
                    PropertyHasChanged("Bairro");
                }
            }
        }

        /// <summary>
        /// Trimmed and limited to 72 characters. Its rules are linked to UF in AddCommonRules, so a
        /// change here also re-checks UF.
        /// </summary>
        [DisplayName("Município")]
        public string Municipio
        {
            get
            {
                return _municipio;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_municipio.Equals(value))
                {
                    _municipio = value;
                    PropertyHasChanged("Municipio");
                }
            }
        }

        /// <summary>
        /// Trimmed and limited to 2 characters. Because of the trim, a value made only of spaces is
        /// stored as empty and UfInformada then reports false.
        /// </summary>
        [DisplayName("UF")]
        public string UF
        {
            get
            {
                return _uf;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_uf.Equals(value))
                {
                    _uf = value;
                    PropertyHasChanged("UF");
                }
            }
        }

        /// <summary>
        /// Trimmed and limited to 72 characters.
        /// </summary>
        [DisplayName("Contato")]
        public string ContatoNome
        {
            get
            {
                return _contatoNome;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_contatoNome.Equals(value))
                {
                    _contatoNome = value;
                    PropertyHasChanged("ContatoNome");
                }
            }
        }

        /// <summary>
        /// Trimmed and limited to 50 characters.
        /// </summary>
        [DisplayName("Cargo Contato")]
        public string CargoContato
        {
            get
            {
                return _cargoContato;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_cargoContato.Equals(value))
                {
                    _cargoContato = value;
                    PropertyHasChanged("CargoContato");
                }
            }
        }

        /// <summary>
        /// Type id for phone 1. While it is empty, both parameter builders send NULL in its place.
        /// </summary>
        [DisplayName("Telefone Tipo 1")]
        [NotNotifyPropertyChange]
        public Guid Telefone1Tipo
        {
            get
            {
                return _telefone1Tipo;
            }
            set
            {
                if (!_telefone1Tipo.Equals(value))
                {
                    _telefone1Tipo = value;
                    PropertyHasChanged("Telefone1Tipo");
                }
            }
        }

        /// <summary>
        /// Mask characters are removed before trimming, so the stored area code holds only what
        /// MaskedString.RemoveMask keeps. The 3-character limit applies to that stripped value, and
        /// FormatarTelefone adds the parentheses only when the number is displayed.
        /// </summary>
        [DisplayName("Telefone DDD 1")]
        public string Telefone1DDD
        {
            get
            {
                return _telefone1DDD;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = MaskedString.RemoveMask(value);
                value = value.Trim();

                if (!_telefone1DDD.Equals(value))
                {
                    _telefone1DDD = value;
                    PropertyHasChanged("Telefone1DDD");
                }
            }
        }

        /// <summary>
        /// The input is trimmed, unmasked and then re-rendered by MaskedString.RenderMask with the
        /// two patterns given, which differ only in the count of leading digits. The comparison and
        /// the 20-character rule both use the re-rendered text, not the raw input.
        /// </summary>
        [DisplayName("Telefone 1")]
        public string Telefone1
        {
            get
            {
                return _telefone1;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                string strAux = MaskedString.RemoveMask(value);

                strAux = MaskedString.RenderMask(strAux, "####-####", "#####-####");

                if (!_telefone1.Equals(strAux))
                {
                    _telefone1 = strAux;
                    PropertyHasChanged("Telefone1");
                }
            }
        }

        /// <summary>
        /// Type id for phone 2, the number shown by CelularCompleto. While it is empty, it is sent
        /// to the database as NULL.
        /// </summary>
        [DisplayName("Telefone Tipo 2")]
        [NotNotifyPropertyChange]
        public Guid Telefone2Tipo
        {
            get
            {
                return _telefone2Tipo;
            }
            set
            {
                if (!_telefone2Tipo.Equals(value))
                {
                    _telefone2Tipo = value;
                    PropertyHasChanged("Telefone2Tipo");
                }
            }
        }

        /// <summary>
        /// Area code for phone 2, unmasked and trimmed the same way as Telefone1DDD.
        /// </summary>
        [DisplayName("Telefone DDD 2")]
        public string Telefone2DDD
        {
            get
            {
                return _telefone2DDD;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = MaskedString.RemoveMask(value);
                value = value.Trim();

                if (!_telefone2DDD.Equals(value))
                {
                    _telefone2DDD = value;
                    PropertyHasChanged("Telefone2DDD");
                }
            }
        }

        /// <summary>
        /// Phone 2 is normalised by the same unmask-and-render steps as Telefone1. CelularCompleto
        /// and TelefoneCompleto2 both read this field.
        /// </summary>
        [DisplayName("Telefone 2")]
        public string Telefone2
        {
            get
            {
                return _telefone2;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                string strAux = MaskedString.RemoveMask(value);

                strAux = MaskedString.RenderMask(strAux, "####-####", "#####-####");

                if (!_telefone2.Equals(strAux))
                {
                    _telefone2 = strAux;
                    PropertyHasChanged("Telefone2");
                }
            }
        }

        /// <summary>
        /// Type id for phone 3, the number shown by FaxCompleto. While it is empty, it is sent to
        /// the database as NULL.
        /// </summary>
        [DisplayName("Telefone Tipo 3")]
        [NotNotifyPropertyChange]
        public Guid Telefone3Tipo
        {
            get
            {
                return _telefone3Tipo;
            }
            set
            {
                if (!_telefone3Tipo.Equals(value))
                {
                    _telefone3Tipo = value;
                    PropertyHasChanged("Telefone3Tipo");
                }
            }
        }

        /// <summary>
        /// Area code for phone 3, unmasked and trimmed before it is stored.
        /// </summary>
        [DisplayName("Telefone DDD 3")]
        public string Telefone3DDD
        {
            get
            {
                return _telefone3DDD;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = MaskedString.RemoveMask(value);
                value = value.Trim();

                if (!_telefone3DDD.Equals(value))
                {
                    _telefone3DDD = value;
                    PropertyHasChanged("Telefone3DDD");
                }
            }
        }

        /// <summary>
        /// Phone 3 is normalised like Telefone1. FaxCompleto reads it, so TelefoneFaxEmail falls
        /// back to it when phone 1 is empty.
        /// </summary>
        [DisplayName("Telefone 3")]
        public string Telefone3
        {
            get
            {
                return _telefone3;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                string strAux = MaskedString.RemoveMask(value);

                strAux = MaskedString.RenderMask(strAux, "####-####", "#####-####");

                if (!_telefone3.Equals(strAux))
                {
                    _telefone3 = strAux;
                    PropertyHasChanged("Telefone3");
                }
            }
        }

        /// <summary>
        /// Trimmed and limited to 50 characters. It gets no mask handling, unlike the phone fields.
        /// </summary>
        [DisplayName("Rádio")]
        public string Radio
        {
            get
            {
                return _radio;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_radio.Equals(value))
                {
                    _radio = value;
                    PropertyHasChanged("Radio");
                }
            }
        }

        /// <summary>
        /// Stored trimmed as a single string and limited to 255 characters. It may hold several
        /// addresses separated by ';', and EmailParaNfse keeps only the first of them.
        /// </summary>
        public string Email
        {
            get
            {
                return _email;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_email.Equals(value))
                {
                    _email = value;
                    PropertyHasChanged("Email");
                }
            }
        }

        /// <summary>
        /// Trimmed and limited to 255 characters.
        /// </summary>
        public string Site
        {
            get
            {
                return _site;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_site.Equals(value))
                {
                    _site = value;
                    PropertyHasChanged("Site");
                }
            }
        }

        /// <summary>
        /// Billing postal code. It is handled like Cep: trimmed and limited to 9 characters.
        /// </summary>
        [DisplayName("CEP Cobrança")]
        public string CEPCobranca
        {
            get
            {
                return _cepcobranca;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_cepcobranca.Equals(value))
                {
                    _cepcobranca = value;
                    PropertyHasChanged("CEPCobranca");
                }
            }
        }

        /// <summary>
        /// Billing street, trimmed and limited to 72 characters. The composed address properties
        /// use only the main address, never this one.
        /// </summary>
        [DisplayName("Logradouro Cobrança")]
        public string LogradouroCobranca
        {
            get
            {
                return _logradouroCobranca;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_logradouroCobranca.Equals(value))
                {
                    _logradouroCobranca = value;
                    PropertyHasChanged("LogradouroCobranca");
                }
            }
        }

        /// <summary>
        /// Trimmed and limited to 50 characters, a larger limit than the 10 allowed for the main
        /// Numero.
        /// </summary>
        [DisplayName("Número Cobrança")]
        public string NumeroCobranca
        {
            get
            {
                return _numeroCobranca;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_numeroCobranca.Equals(value))
                {
                    _numeroCobranca = value;
                    PropertyHasChanged("NumeroCobranca");
                }
            }
        }

        /// <summary>
        /// Trimmed and limited to 72 characters.
        /// </summary>
        [DisplayName("Complemento Cobrança")]
        public string ComplementoCobranca
        {
            get
            {
                return _complementoCobranca;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_complementoCobranca.Equals(value))
                {
                    _complementoCobranca = value;
                    PropertyHasChanged("ComplementoCobranca");
                }
            }
        }

        /// <summary>
        /// Trimmed and limited to 72 characters.
        /// </summary>
        [DisplayName("Bairro Cobrança")]
        public string BairroCobranca
        {
            get
            {
                return _bairroCobranca;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_bairroCobranca.Equals(value))
                {
                    _bairroCobranca = value;
                    PropertyHasChanged("BairroCobranca");
                }
            }
        }

        /// <summary>
        /// Trimmed and limited to 72 characters. Unlike Municipio, no dependency links it to
        /// UFCobranca.
        /// </summary>
        [DisplayName("Município Cobrança")]
        public string MunicipioCobranca
        {
            get
            {
                return _municipioCobranca;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_municipioCobranca.Equals(value))
                {
                    _municipioCobranca = value;
                    PropertyHasChanged("MunicipioCobranca");
                }
            }
        }

        /// <summary>
        /// Trimmed and limited to 2 characters.
        /// </summary>
        [DisplayName("UF Cobrança")]
        public string UFCobranca
        {
            get
            {
                return _ufcobranca;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_ufcobranca.Equals(value))
                {
                    _ufcobranca = value;
                    PropertyHasChanged("UFCobranca");
                }
            }
        }

        /// <summary>
        /// Billing contact name, trimmed and limited to 72 characters.
        /// </summary>
        [DisplayName("Contato Cobrança")]
        public string ContatoCobranca
        {
            get
            {
                return _contatoCobranca;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_contatoCobranca.Equals(value))
                {
                    _contatoCobranca = value;
                    PropertyHasChanged("ContatoCobranca");
                }
            }
        }

        /// <summary>
        /// Trimmed and limited to 50 characters.
        /// </summary>
        [DisplayName("Cargo Contato Cobrança")]
        public string CargoContatoCobranca
        {
            get
            {
                return _cargoContatoCobranca;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_cargoContatoCobranca.Equals(value))
                {
                    _cargoContatoCobranca = value;
                    PropertyHasChanged("CargoContatoCobranca");
                }
            }
        }

        /// <summary>
        /// Type id for billing phone 1. While it is empty, it is sent as NULL.
        /// </summary>
        [DisplayName("Telefone Cobrança Tipo 1")]
        [NotNotifyPropertyChange]
        public Guid Telefone1CobrancaTipo
        {
            get
            {
                return _telefone1CobrancaTipo;
            }
            set
            {
                if (!_telefone1CobrancaTipo.Equals(value))
                {
                    _telefone1CobrancaTipo = value;
                    PropertyHasChanged("Telefone1CobrancaTipo");
                }
            }
        }

        /// <summary>
        /// Billing area code, unmasked and then trimmed, with a limit of 3 characters.
        /// </summary>
        [DisplayName("Telefone Cobrança DDD 1")]
        public string Telefone1CobrancaDDD
        {
            get
            {
                return _telefone1CobrancaDDD;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = MaskedString.RemoveMask(value);
                value = value.Trim();

                if (!_telefone1CobrancaDDD.Equals(value))
                {
                    _telefone1CobrancaDDD = value;
                    PropertyHasChanged("Telefone1CobrancaDDD");
                }
            }
        }

        /// <summary>
        /// Billing phone 1 goes through the same unmask-and-render steps as Telefone1, and the
        /// 20-character limit applies to the rendered text.
        /// </summary>
        [DisplayName("Telefone Cobrança 1")]
        public string Telefone1Cobranca
        {
            get
            {
                return _telefone1Cobranca;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                string strAux = MaskedString.RemoveMask(value);

                strAux = MaskedString.RenderMask(strAux, "####-####", "#####-####");

                if (!_telefone1Cobranca.Equals(strAux))
                {
                    _telefone1Cobranca = strAux;
                    PropertyHasChanged("Telefone1Cobranca");
                }
            }
        }

        /// <summary>
        /// Type id for billing phone 2. While it is empty, it is sent as NULL.
        /// </summary>
        [DisplayName("Telefone Cobrança Tipo 2")]
        [NotNotifyPropertyChange]
        public Guid Telefone2CobrancaTipo
        {
            get
            {
                return _telefone2CobrancaTipo;
            }
            set
            {
                if (!_telefone2CobrancaTipo.Equals(value))
                {
                    _telefone2CobrancaTipo = value;
                    PropertyHasChanged("Telefone2CobrancaTipo");
                }
            }
        }

        /// <summary>
        /// Billing area code 2, unmasked and then trimmed.
        /// </summary>
        [DisplayName("Telefone Cobrança DDD 2")]
        public string Telefone2CobrancaDDD
        {
            get
            {
                return _telefone2CobrancaDDD;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = MaskedString.RemoveMask(value);
                value = value.Trim();

                if (!_telefone2CobrancaDDD.Equals(value))
                {
                    _telefone2CobrancaDDD = value;
                    PropertyHasChanged("Telefone2CobrancaDDD");
                }
            }
        }

        /// <summary>
        /// Billing phone 2, normalised like Telefone1.
        /// </summary>
        [DisplayName("Telefone Cobrança 2")]
        public string Telefone2Cobranca
        {
            get
            {
                return _telefone2Cobranca;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                string strAux = MaskedString.RemoveMask(value);

                strAux = MaskedString.RenderMask(strAux, "####-####", "#####-####");

                if (!_telefone2Cobranca.Equals(strAux))
                {
                    _telefone2Cobranca = strAux;
                    PropertyHasChanged("Telefone2Cobranca");
                }
            }
        }

        /// <summary>
        /// Type id for billing phone 3. While it is empty, it is sent as NULL.
        /// </summary>
        [DisplayName("Telefone Cobrança Tipo 3")]
        [NotNotifyPropertyChange]
        public Guid Telefone3CobrancaTipo
        {
            get
            {
                return _telefone3CobrancaTipo;
            }
            set
            {
                if (!_telefone3CobrancaTipo.Equals(value))
                {
                    _telefone3CobrancaTipo = value;
                    PropertyHasChanged("Telefone3CobrancaTipo");
                }
            }
        }

        /// <summary>
        /// Billing area code 3, unmasked and then trimmed.
        /// </summary>
        [DisplayName("Telefone Cobrança DDD 3")]
        public string Telefone3CobrancaDDD
        {
            get
            {
                return _telefone3CobrancaDDD;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = MaskedString.RemoveMask(value);
                value = value.Trim();

                if (!_telefone3CobrancaDDD.Equals(value))
                {
                    _telefone3CobrancaDDD = value;
                    PropertyHasChanged("Telefone3CobrancaDDD");
                }
            }
        }

        /// <summary>
        /// Billing phone 3, normalised like Telefone1.
        /// </summary>
        [DisplayName("Telefone Cobrança 3")]
        public string Telefone3Cobranca
        {
            get
            {
                return _telefone3Cobranca;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                string strAux = MaskedString.RemoveMask(value);

                strAux = MaskedString.RenderMask(strAux, "####-####", "#####-####");

                if (!_telefone3Cobranca.Equals(strAux))
                {
                    _telefone3Cobranca = strAux;
                    PropertyHasChanged("Telefone3Cobranca");
                }
            }
        }

        /// <summary>
        /// Trimmed and limited to 50 characters.
        /// </summary>
        [DisplayName("Rádio Cobrança")]
        public string RadioCobranca
        {
            get
            {
                return _radioCobranca;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_radioCobranca.Equals(value))
                {
                    _radioCobranca = value;
                    PropertyHasChanged("RadioCobranca");
                }
            }
        }

        /// <summary>
        /// Trimmed and limited to 255 characters. EmailParaNfse uses it only when the main Email is
        /// empty.
        /// </summary>
        [DisplayName("Email Cobrança")]
        public string EmailCobranca
        {
            get
            {
                return _emailCobranca;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_emailCobranca.Equals(value))
                {
                    _emailCobranca = value;
                    PropertyHasChanged("EmailCobranca");
                }
            }
        }

        /// <summary>
        /// Compared before assignment, so setting the current value leaves the object clean.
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
        /// Any true value set here is overwritten with false by Save when PessoaJuridica is false,
        /// so it survives a save only for contacts whose CPF/CNPJ passes the CNPJ check.
        /// </summary>
        [DisplayName("Matriz Filial")]
        public bool MatrizFilial
        {
            get { return _matrizFilial; }
            set
            {
                if (!_matrizFilial.Equals(value))
                {
                    _matrizFilial = value;
                    PropertyHasChanged("MatrizFilial");
                }
            }
        }

        /// <summary>
        /// Null becomes empty, but the text is not trimmed, so leading and trailing whitespace and
        /// line breaks are kept. No length rule is registered for it.
        /// </summary>
        [DisplayName("Observações")]
        public string Observacoes
        {
            get
            {
                return _observacoes;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!_observacoes.Equals(value))
                {
                    _observacoes = value;
                    PropertyHasChanged("Observacoes");
                }
            }
        }

        /// <summary>
        /// A flag with a change check only; no rule depends on it.
        /// </summary>
        public bool Leasing
        {
            get { return _leasing; }
            set
            {
                if (!_leasing.Equals(value))
                {
                    _leasing = value;
                    PropertyHasChanged("Leasing");
                }
            }
        }


        /// <summary>
        /// Trimmed and limited to 255 characters.
        /// </summary>
        [DisplayName("Nome Referência")]
        public string NomeReferencia
        {
            get
            {
                return _nomeReferencia;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_nomeReferencia.Equals(value))
                {
                    _nomeReferencia = value;
                    PropertyHasChanged("NomeReferencia");
                }
            }
        }

        /// <summary>
        /// Counts the characters left after MaskedString.RemoveMask on the stored CPF/CNPJ. For
        /// example, a value whose unmasked form has 11 characters yields CPF, one with 14 yields
        /// CNPJ, and any other length, including an empty value, yields Nenhum. No check-digit
        /// validation happens here.
        /// </summary>
        [DisplayName("Contato Tipo Cadastro")]
        public TiposCadastro ContatoTipoCadastro
        {
            get
            {
                int tamanhoCpfCnpj = MaskedString.RemoveMask(this._cpfCnpj).Length;

                switch (tamanhoCpfCnpj)
                {
                    case 11:
                        {
                            return TiposCadastro.CPF;
                        }
                    case 14:
                        {
                            return TiposCadastro.CNPJ;
                        }
                    default:
                        return TiposCadastro.Nenhum;

                }
            }
        }

        /// <summary>
        /// True as soon as the stored UF is non-empty. The setter trims, so whitespace alone never
        /// counts as informed.
        /// </summary>
        public bool UfInformada
        {
            get
            {
                return _uf != string.Empty;
            }
        }

        /// <summary>
        /// Exposes the CSLA IsNew flag. It stays true until an insert completes or a child load
        /// calls MarkOld.
        /// </summary>
        public bool ContatoNovo
        {
            get { return this.IsNew; }
        }

        /// <summary>
        /// The setter bypasses PropertyHasChanged, so assigning a version neither marks the object
        /// dirty nor runs rules. ExecuteInsert and ExecuteUpdate replace the value after each
        /// successful write.
        /// </summary>
        [NotNotifyPropertyChange]
        public byte[] RegistroVersao
        {
            get
            {
                return _registroVersao;
            }
            set
            {
                _registroVersao = value;
            }
        }

        /// <summary>
        /// Exposes the SmartDate as a DateTime, and an unset value reads as DateTime.MinValue. Save
        /// overwrites the field with the current time, so values set here by callers do not survive
        /// a save.
        /// </summary>
        [NotNotifyPropertyChange]
        public DateTime UltimaAlteracaoDataHora
        {
            get
            {
                return _ultimaAlteracaoDataHora.Date;
            }
            set
            {
                if (!_ultimaAlteracaoDataHora.Date.Equals(value))
                {
                    _ultimaAlteracaoDataHora = new SmartDate(value);
                    PropertyHasChanged("UltimaAlteracaoDataHora");
                }
            }
        }

        /// <summary>
        /// Reads the date in the general "G" date-and-time format. The setter assigns
        /// SmartDate.Text, which parses the string into the same field that the DateTime property
        /// exposes.
        /// </summary>
        [NotNotifyPropertyChange]
        public string UltimaAlteracaoDataHoraString
        {
            get
            {
                return _ultimaAlteracaoDataHora.ToString("G");
            }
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

        /// <summary>
        /// Save replaces this with ApplicationContext.User.Identity.Name on every save. It is
        /// limited to 50 characters.
        /// </summary>
        [NotNotifyPropertyChange]
        public string UltimaAlteracaoUsuario
        {
            get
            {
                return _ultimaAlteracaoUsuario;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_ultimaAlteracaoUsuario.Equals(value))
                {
                    _ultimaAlteracaoUsuario = value;
                    PropertyHasChanged("UltimaAlteracaoUsuario");
                }
            }
        }

        /// <summary>
        /// Built on each read from the raw fields by FormatarTelefone. It is empty whenever the
        /// number is empty, even if a DDD is stored.
        /// </summary>
        public string TelefoneCompleto1
        {
            get { return FormatarTelefone(this._telefone1DDD, this._telefone1); }
        }

        /// <summary>
        /// Same formatting applied to phone 2; CelularCompleto returns the same value.
        /// </summary>
        public string TelefoneCompleto2
        {
            get { return FormatarTelefone(this._telefone2DDD, this._telefone2); }
        }

        /// <summary>
        /// Same formatting applied to phone 3; FaxCompleto returns the same value.
        /// </summary>
        public string TelefoneCompleto3
        {
            get { return FormatarTelefone(this._telefone3DDD, this._telefone3); }
        }

        /// <summary>
        /// Formatted billing phone 1, built from the billing DDD and number fields.
        /// </summary>
        public string TelefoneCobrancaCompleto1
        {
            get { return FormatarTelefone(this._telefone1CobrancaDDD, this._telefone1Cobranca); }
        }

        /// <summary>
        /// Formatted billing phone 2.
        /// </summary>
        public string TelefoneCobrancaCompleto2
        {
            get { return FormatarTelefone(this._telefone2CobrancaDDD, this._telefone2Cobranca); }
        }

        /// <summary>
        /// Formatted billing phone 3.
        /// </summary>
        public string TelefoneCobrancaCompleto3
        {
            get { return FormatarTelefone(this._telefone3CobrancaDDD, this._telefone3Cobranca); }
        }

        /// <summary>
        /// Save sets this only when the object is new, so later saves leave the original entry time
        /// untouched.
        /// </summary>
        [NotNotifyPropertyChange]
        public DateTime EntradaDataHora
        {
            get
            {
                return _entradaDataHora.Date;
            }
            set
            {
                if (!_entradaDataHora.Date.Equals(value))
                {
                    _entradaDataHora = new SmartDate(value);
                    PropertyHasChanged("EntradaDataHora");
                }
            }
        }

        /// <summary>
        /// Text view of the entry date. Writing it parses through SmartDate.Text, which is the same
        /// path UltimaAlteracaoDataHoraString uses.
        /// </summary>
        [NotNotifyPropertyChange]
        public string EntradaDataHoraString
        {
            get
            {
                return _entradaDataHora.ToString("G");
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!_entradaDataHora.Equals(value))
                {
                    _entradaDataHora.Text = value;
                    PropertyHasChanged("EntradaDataHoraString");
                }
            }
        }

        /// <summary>
        /// Set by Save from the current identity only when the object is new. It is limited to 50
        /// characters.
        /// </summary>
        [NotNotifyPropertyChange]
        public string EntradaUsuario
        {
            get
            {
                return _entradaUsuario;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_entradaUsuario.Equals(value))
                {
                    _entradaUsuario = value;
                    PropertyHasChanged("EntradaUsuario");
                }
            }
        }

        /// <summary>
        /// Trimmed and limited to 50 characters.
        /// </summary>
        [DisplayName("Nome Identificação Rápida")]
        public string NomeIdentificacaoRapida
        {
            get
            {
                return _nomeIdentificacaoRapida;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_nomeIdentificacaoRapida.Equals(value))
                {
                    _nomeIdentificacaoRapida = value;
                    PropertyHasChanged("NomeIdentificacaoRapida");
                }
            }
        }

        /// <summary>
        /// Trimmed; no length rule is registered for it.
        /// </summary>
        public string DocumentoOrgaoExpedidor
        {
            get
            {
                return _documentoOrgaoExpedidor;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_documentoOrgaoExpedidor.Equals(value))
                {
                    _documentoOrgaoExpedidor = value;
                    PropertyHasChanged("DocumentoOrgaoExpedidor");
                }
            }
        }

        /// <summary>
        /// Trimmed. Unlike UF, it has no 2-character rule.
        /// </summary>
        public string DocumentoOrgaoUF
        {
            get
            {
                return _documentoOrgaoUF;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!_documentoOrgaoUF.Equals(value))
                {
                    _documentoOrgaoUF = value;
                    PropertyHasChanged("DocumentoOrgaoUF");
                }
            }
        }

        /// <summary>
        /// Assigning DateTime.MinValue makes the date empty under the empty-is-minimum convention,
        /// and that is how DataNascimento_Edit clears it. Each real change goes through
        /// PropertyHasChanged("DataNascimento").
        /// </summary>
        public DateTime DataNascimento
        {
            get
            {
                return _dataNascimento.Date;
            }
            set
            {
                if (!_dataNascimento.Date.Equals(value))
                {
                    _dataNascimento = new SmartDate(value);
                    PropertyHasChanged("DataNascimento");
                }
            }
        }

        /// <summary>
        /// Nullable view for editors. MinValue reads as null, and a null written back becomes
        /// MinValue through the DataNascimento property, so its change notification runs. The
        /// two-way dependency in AddCommonRules then re-checks NascimentoDataRule, which is keyed
        /// to this property.
        /// </summary>
        public DateTime? DataNascimento_Edit
        {
            get
            {
                if (this._dataNascimento.Date == DateTime.MinValue)
                    return null;
                else
                    return this._dataNascimento.Date;
            }
            set
            {
                if (value == null)
                    this.DataNascimento = DateTime.MinValue;
                else
                    this.DataNascimento = (DateTime)value;
            }
        }

        /// <summary>
        /// CSLA uses this value as the object's identity, for example when comparing business
        /// objects.
        /// </summary>
        protected override object GetIdValue()
        {
            return _id;
        }

        /// <summary>
        /// Called from AddBusinessRules right after AddCommonRules.
        /// </summary>
        private void AddCustomRules()
        {
            // Caso alguma regra não consiga ser associada a nenhum método da classe ValidationRules,
            // isso deverá ser feito aqui.
        }

        /// <summary>
        /// Registers the type's rules. CPF/CNPJ is required, limited to 18 characters and checked
        /// by CpfCnpjValidate; razão social is required; most other text properties get a maximum
        /// length. The limits are checked on the value the setter stored, so trimming and phone
        /// re-rendering happen before the length is counted.
        /// </summary>
        private void AddCommonRules()
        {

            ValidationRules.AddRule(CommonRules.StringRequired, "CpfCnpj");
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("CpfCnpj", 18, "CPF/CNPJ não pode ter mais de 18 caracteres"));
            ValidationRules.AddRule(OtimizaCsla.Validation.Rules.CpfCnpjValidate, new RuleArgs("CpfCnpj"));
            ValidationRules.AddRule(CommonRules.StringRequired, "NomeRazaoSocial");
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("NomeRazaoSocial", 255));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("NomeFantasia", 255));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("DocumentoTipo", 50));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("DocumentoNumero", 50));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("InscricaoEstadual", 50));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("InscricaoMunicipal", 50));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Cep", 9));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Logradouro", 72));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Numero", 10));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Complemento", 72));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Bairro", 72));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Municipio", 72));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("UF", 2));
            // The true flag makes the dependency work both ways, so changing UF re-checks
            // Municipio's rules and changing Municipio re-checks UF's.
            ValidationRules.AddDependantProperty("UF", "Municipio", true);
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("ContatoNome", 72));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("CargoContato", 50));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Telefone1DDD", 3));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Telefone1", 20));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Telefone2DDD", 3));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Telefone2", 20));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Telefone3DDD", 3));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Telefone3", 20));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Radio", 50));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Email", 255));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Site", 255));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("CEPCobranca", 9));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("LogradouroCobranca", 72));
            // NumeroCobranca allows 50 characters while Numero allows only 10.
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("NumeroCobranca", 50));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("ComplementoCobranca", 72));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("BairroCobranca", 72));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("MunicipioCobranca", 72));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("UFCobranca", 2));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("ContatoCobranca", 72));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("CargoContatoCobranca", 50));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Telefone1CobrancaDDD", 3));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Telefone1Cobranca", 20));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Telefone2CobrancaDDD", 3));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Telefone2Cobranca", 20));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Telefone3CobrancaDDD", 3));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Telefone3Cobranca", 20));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("RadioCobranca", 50));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("EmailCobranca", 255));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("NomeReferencia", 255));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("UltimaAlteracaoUsuario", 50));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("EntradaUsuario", 50));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("NomeIdentificacaoRapida", 50));

            // Two-way link, so when DataNascimento changes, the rules keyed to DataNascimento_Edit
            // (NascimentoDataRule) run again.
            ValidationRules.AddDependantProperty("DataNascimento_Edit", "DataNascimento", true);
        }

        /// <summary>
        /// Instance rules are delegates bound to this object, so InscricaoDataRule and
        /// NascimentoDataRule read the private fields directly and ignore the target argument. They
        /// are keyed to InscricaoMunicipal and DataNascimento_Edit, and they run whenever those
        /// properties report a change.
        /// </summary>
        protected override void AddInstanceBusinessRules()
        {
            base.ValidationRules.AddInstanceRule(InscricaoDataRule, "InscricaoMunicipal");
            base.ValidationRules.AddInstanceRule(NascimentoDataRule, "DataNascimento_Edit");
        }

        /// <summary>
        /// An empty registration passes. Otherwise each character is looked up in the charset
        /// string, and the first match fails the rule with its message.
        /// </summary>
        private bool InscricaoDataRule(object target, RuleArgs e)
        {
            if (_inscricaoMunicipal != string.Empty)
            {
                // The list holds punctuation, brackets, symbols, superscripts and currency signs,
                // but not '.', '-' or '/'. So 12.345/678-9 passes, while 12#345 fails at the '#'.
                string charset = "*+_!%(){}[]=,;:|<>ªº'¨´`^~¬¹²³£¢§°?&$@#\"";

                for (int i = 0; i < _inscricaoMunicipal.Length; i++)
                {
                    if (charset.Contains(_inscricaoMunicipal[i].ToString()))
                    {
                        e.Description = "Não é permitido caracteres especiais!";
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Empty dates pass because their Text is empty. Otherwise the date is compared with
        /// DateTime.Today, midnight of the current day, so tomorrow fails and today's date at
        /// midnight passes; a value that carries a time later than midnight today also compares as
        /// greater.
        /// </summary>
        private bool NascimentoDataRule(object target, RuleArgs e)
        {
            if (this._dataNascimento.Text != string.Empty)
                if (this._dataNascimento.Date > DateTime.Today)
                {
                    e.Description = "A data de nascimento não pode ser superior a data do dia atual.";
                    return false;
                }

            return true;
        }

        /// <summary>
        /// CSLA calls this to register the type's rules. Instance rules are added separately in
        /// AddInstanceBusinessRules.
        /// </summary>
        protected override void AddBusinessRules()
        {
            // Adicionando regras de objeto compartilhado
            AddCommonRules();

            // Adicionando regras de objeto customizada
            AddCustomRules();
        }

        #region Authorization Rules

        /// <summary>
        /// Checks the current CSLA principal for a single role name. None of these four checks is
        /// called by the factories or data methods in this class, so enforcement depends on
        /// callers.
        /// </summary>
        public static bool CanGetObject()
        {
            IPrincipal principal = Csla.ApplicationContext.User;
            return principal.IsInRole("Financeiro_ContatoGet");
        }

        /// <summary>
        /// Role check for creating contacts.
        /// </summary>
        public static bool CanAddObject()
        {
            IPrincipal principal = Csla.ApplicationContext.User;
            return principal.IsInRole("Financeiro_ContatoAdd");
        }

        /// <summary>
        /// Role check for updating contacts.
        /// </summary>
        public static bool CanUpdateObject()
        {
            IPrincipal principal = Csla.ApplicationContext.User;
            return principal.IsInRole("Financeiro_ContatoUpdate");
        }

        /// <summary>
        /// Role check for deleting contacts.
        /// </summary>
        public static bool CanDeleteObject()
        {
            IPrincipal principal = Csla.ApplicationContext.User;
            return principal.IsInRole("Financeiro_ContatoDelete");
        }

        #endregion

        #region Factory Methods

        /// <summary>
        /// Result of ContatoTipoCadastro: CPF for 11 unmasked characters, CNPJ for 14, and Nenhum
        /// for any other length.
        /// </summary>
        public enum TiposCadastro
        {
            CPF,
            CNPJ,
            Nenhum
        }

        /// <summary>
        /// Protected, so instances come from the DataPortal factories or from the internal child
        /// methods.
        /// </summary>
        protected Contato()
        {
        }

        /// <summary>
        /// Cria uma instância de Contato.
        /// </summary>
        public static Contato New()
        {
            // DataPortal.Create calls the parameterless DataPortal_Create, which only checks
            // rules. A blank contact therefore starts with broken rules, because CPF/CNPJ and
            // razão social are required.
            return DataPortal.Create<Contato>();
        }
        public static Contato New(Guid gruposGerenciaisId)
        {
            // The group id travels in CreateCriteria, so DataPortal_Create(CreateCriteria) can
            // seed the field before rules are checked.
            return DataPortal.Create<Contato>(new CreateCriteria(gruposGerenciaisId));
        }

        /// <summary>
        /// Retorna uma instância de Contato.
        /// </summary>
        /// <param name="id">Id do objeto a retornar.</param>
        public static Contato Get(Guid id)
        {
            // DataPortal.Fetch routes the Criteria to DataPortal_Fetch. If the procedure returns
            // no row, the object comes back with its constructor defaults, and TryGet then checks
            // HasData.
            return DataPortal.Fetch<Contato>(new Criteria(id));
        }

        /// <summary>
        /// Exclui a instância de Contato.
        /// </summary>
        /// <param name="id">Id do objeto a excluir.</param>
        public static int Delete(Guid id)
        {
            // DeleteCriteria also carries the result. ExecuteDelete writes into it the count
            // reported by ExecuteNonQuery, and that count is returned here.
            var criteria = new DeleteCriteria(id);
            DataPortal.Delete(criteria);
            return criteria.RowCount;
        }

        /// <summary>
        /// Cria uma instância de Contato como subordinada.
        /// </summary>
        internal static Contato NewChild()
        {
            // Built without the DataPortal for use inside another object. Rules are still checked,
            // so the required-field errors show up immediately.
            Contato item = new Contato();
            item.ValidationRules.CheckRules();
            return item;
        }

        /// <summary>
        /// Retorna uma instância de Contato como subordinado.
        /// </summary>
        /// <param name="dr">SafeDataReader para inicializar o objeto.</param>
        internal static Contato Get(String databaseConnection, SafeDataReader dr)
        {
            // Child load from a reader that the parent has already positioned. It records the
            // connection string so that a later DataPortal_Update on this object can open a
            // connection with it.
            Contato item = new Contato();
            item._databaseConnection = databaseConnection;
            item.Fetch(dr);
            return item;
        }

        /// <summary>
        /// Popula as variáveis do objeto com base no DataReader.
        /// </summary>
        /// <param name="dr">SafeDataReader para inicializar o objeto.</param>
        private void Fetch(SafeDataReader dr)
        {

            // This path bypasses the DataPortal, so MarkOld is called here to flag the object as
            // existing and clean. Without it, a later save would treat the object as new and try
            // to insert it again.
            FetchObject(dr);
            FetchChildren(dr);

            MarkOld();
        }

        #endregion

        #region Criteria

        [Serializable()]
        protected class DeleteCriteria
        {
            /// <summary>
            /// Id selects the row, and ExecuteDelete fills RowCount after the procedure runs.
            /// </summary>
            public Guid Id;
            public int RowCount;

            public DeleteCriteria(Guid id)
            {
                Id = id;
            }
        }

        [Serializable()]
        public class Criteria
        {
            /// <summary>
            /// Public so callers outside the class can build it for DataPortal.Fetch.
            /// </summary>
            public Guid Id;

            public Criteria(Guid id)
            {
                Id = id;
            }
        }

        [Serializable()]
        protected class CreateCriteria
        {
            /// <summary>
            /// Group id for the CreateCriteria overload of DataPortal_Create.
            /// </summary>
            public Guid GrupoGerencialId;

            public CreateCriteria(Guid grupoGerencialId)
            {
                GrupoGerencialId = grupoGerencialId;
            }
        }

        #endregion

        #region Data Access Portal - Chamada método da DAL

        /// <summary>
        /// Cria o objeto através do DataPortal.Create.
        /// </summary>
        [RunLocal]
        protected override void DataPortal_Create()
        {
            // RunLocal keeps creation where the caller runs. Fields already hold their defaults,
            // so only a rule check is needed.
            ValidationRules.CheckRules();
        }

        [RunLocal]
        protected void DataPortal_Create(CreateCriteria criteria)
        {
            // Writes the field directly instead of using the property, so no change notification
            // is raised. ApplyEdit is then called before the rules are checked against the seeded
            // value.
            _principal_GrupoGerencialId = criteria.GrupoGerencialId;
            this.ApplyEdit();
            ValidationRules.CheckRules();
        }

        /// <summary>
        /// Retorna o objeto através do DataPortal.Fetch.
        /// </summary>
        /// <param name="criteria">Valor do critério informado na chamada do método.</param>
        private void DataPortal_Fetch(Criteria criteria)
        {
            // Always opens its own connection from CoreDatabase.PrincipalConnections and ignores
            // ExistingConnection. An open failure is rethrown as DatabaseConnectionException with
            // the underlying SqlConnection, and the using block closes the connection after
            // ExecuteFetch.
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
        /// Executa o Fetch em uma conexão ja existente.
        /// </summary>
        /// <param name="cn">Conexão aberta.</param>
        /// <param name="criteria">Valor do critério informado na chamada do método.</param>
        private void ExecuteFetch(CytatorSqlConnection cn, Criteria criteria)
        {
            // Runs Principal_Contatos_Get with the criteria Id as its single parameter.
            using (CytatorSqlCommand command = cn.CreateCommand())
            {
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "Principal_Contatos_Get";

                command.Parameters.AddWithValue("@Id", criteria.Id);

                using (SafeDataReader dr = new SafeDataReader(command.ExecuteReader()))
                {
                    // ReadData comes from the base class. When it returns false, no column is
                    // read, rules are checked on the default values, and _databaseConnection is
                    // not recorded.
                    if (!ReadData(dr))
                    {
                        ValidationRules.CheckRules();
                        return;
                    }

                    // Recorded so a later DataPortal_Update reopens a connection with the same
                    // connection string.
                    _databaseConnection = cn.ConnectionString;

                    FetchObject(dr);
                    FetchChildren(dr);
                }
            }
        }

        /// <summary>
        /// Popula os valores das variáveis através do SafeDataReader.
        /// </summary>
        /// <param name="dr">SafeDataReader para inicializar o objeto.</param>
        private void FetchObject(SafeDataReader dr)
        {
            // The column names here must match the result set of Principal_Contatos_Get and of any
            // reader passed to the child Get overload. Any read or cast failure, such as a missing
            // column, is wrapped in DataReaderException. Fields are assigned directly, so no
            // change notification or rule check happens while loading.
            try
            {
                _id = dr.GetGuid("Id");
                _principal_GrupoGerencialId = dr.GetGuid("Principal_GrupoGerencialId");
                _grupoGerencialNome = dr.GetString("GrupoGerencialNome");
                _cpfCnpj = dr.GetString("CPF_CNPJ");
                _nomeRazaoSocial = dr.GetString("Nome_RazaoSocial");
                _nomeFantasia = dr.GetString("NomeFantasia");
                _situacao = dr.GetString("Situacao");
                // SafeDataReader returns Guid.Empty for a NULL uniqueidentifier, so a type stored
                // as NULL comes back as an empty id, matching what the parameter builders send.
                _contatoTipo = dr.GetGuid("ContatoTipo");
                _contatoTipoDescricao = dr.GetString("ContatoTipoDescricao");
                _documentoTipo = dr.GetString("DocumentoTipo");
                _documentoNumero = dr.GetString("DocumentoNumero");
                _inscricaoEstadual = dr.GetString("InscricaoEstadual");
                _inscricaoMunicipal = dr.GetString("InscricaoMunicipal");
                _cep = dr.GetString("CEP");
                _logradouro = dr.GetString("Logradouro");
                _numero = dr.GetString("Numero");
                _complemento = dr.GetString("Complemento");
                _bairro = dr.GetString("Bairro");
                _municipio = dr.GetString("Municipio");
                _uf = dr.GetString("UF");
                _contatoNome = dr.GetString("ContatoNome");
                _cargoContato = dr.GetString("CargoContato");
                _telefone1Tipo = dr.GetGuid("Telefone1Tipo");
                _telefone1DDD = dr.GetString("Telefone1DDD");
                _telefone1 = dr.GetString("Telefone1");
                _telefone2Tipo = dr.GetGuid("Telefone2Tipo");
                _telefone2DDD = dr.GetString("Telefone2DDD");
                _telefone2 = dr.GetString("Telefone2");
                _telefone3Tipo = dr.GetGuid("Telefone3Tipo");
                _telefone3DDD = dr.GetString("Telefone3DDD");
                _telefone3 = dr.GetString("Telefone3");
                _radio = dr.GetString("Radio");
                _email = dr.GetString("Email");
                _site = dr.GetString("Site");
                _cepcobranca = dr.GetString("CEPCobranca");
                _logradouroCobranca = dr.GetString("LogradouroCobranca");
                _numeroCobranca = dr.GetString("NumeroCobranca");
                _complementoCobranca = dr.GetString("ComplementoCobranca");
                _bairroCobranca = dr.GetString("BairroCobranca");
                _municipioCobranca = dr.GetString("MunicipioCobranca");
                _ufcobranca = dr.GetString("UFCobranca");
                _contatoCobranca = dr.GetString("ContatoCobranca");
                _cargoContatoCobranca = dr.GetString("CargoContatoCobranca");
                _telefone1CobrancaTipo = dr.GetGuid("Telefone1CobrancaTipo");
                _telefone1CobrancaDDD = dr.GetString("Telefone1CobrancaDDD");
                _telefone1Cobranca = dr.GetString("Telefone1Cobranca");
                _telefone2CobrancaTipo = dr.GetGuid("Telefone2CobrancaTipo");
                _telefone2CobrancaDDD = dr.GetString("Telefone2CobrancaDDD");
                _telefone2Cobranca = dr.GetString("Telefone2Cobranca");
                _telefone3CobrancaTipo = dr.GetGuid("Telefone3CobrancaTipo");
                _telefone3CobrancaDDD = dr.GetString("Telefone3CobrancaDDD");
                _telefone3Cobranca = dr.GetString("Telefone3Cobranca");
                _radioCobranca = dr.GetString("RadioCobranca");
                _emailCobranca = dr.GetString("EmailCobranca");
                _ativo = dr.GetBoolean("Ativo");
                _matrizFilial = dr.GetBoolean("MatrizFilial");
                _observacoes = dr.GetString("Observacoes");
                _leasing = dr.GetBoolean("Leasing");
                _nomeReferencia = dr.GetString("NomeReferencia");
                _registroVersao = (byte[])dr["RegistroVersao"];
                // Passing the field's own EmptyIsMin keeps the empty-is-minimum convention when
                // the column is NULL, which DataNascimento_Edit and NascimentoDataRule rely on.
                _ultimaAlteracaoDataHora = dr.GetSmartDate("UltimaAlteracaoDataHora", _ultimaAlteracaoDataHora.EmptyIsMin);
                _ultimaAlteracaoUsuario = dr.GetString("UltimaAlteracaoUsuario");
                _entradaDataHora = dr.GetSmartDate("EntradaDataHora", _entradaDataHora.EmptyIsMin);
                _entradaUsuario = dr.GetString("EntradaUsuario");
                _nomeIdentificacaoRapida = dr.GetString("NomeIdentificacaoRapida");
                _documentoOrgaoExpedidor = dr.GetString("DocumentoOrgaoExpedidor");
                _documentoOrgaoUF = dr.GetString("DocumentoOrgaoUF");
                _dataNascimento = dr.GetSmartDate("DataNascimento", _dataNascimento.EmptyIsMin);
            }
            catch (Exception ex)
            {
                throw new DataReaderException(ex);
            }
        }

        /// <summary>
        /// Popula os valores das variáveis filhos através do SafeDataReader.
        /// </summary>
        /// <param name="dr">SafeDataReader para inicializar o objeto.</param>
        private void FetchChildren(SafeDataReader dr)
        {
        }

        /// <summary>
        /// Insere o objeto no banco de dados através do DataPortal.Insert.
        /// </summary>
        protected override void DataPortal_Insert()
        {
            // With a caller-supplied connection, the insert runs on it and the method returns
            // without opening or closing anything.
            if (_existingConnection != null)
            {
                ExecuteInsert(_existingConnection);
                UpdateChildren(_existingConnection);
                return;
            }

            // Without ExistingConnection, a connection is opened from
            // CoreDatabase.PrincipalConnections; an open failure is wrapped the same way as in
            // DataPortal_Fetch.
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
        /// Efetua a inclusão do objeto banco de dados após a abertura da conexão.
        /// </summary>
        /// <param name="cn">Conexão aberta.</param>
        private void ExecuteInsert(CytatorSqlConnection cn)
        {
            // Runs Principal_Contatos_Add with every field as a parameter and an output parameter
            // for the new row version.
            using (CytatorSqlCommand command = cn.CreateCommand())
            {
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "Principal_Contatos_Add";
                AddInsertParameters(command);

                try
                {
                    command.ExecuteNonQuery();

                    // Recorded only after a successful insert, so that DataPortal_Update can later
                    // open a connection with it.
                    _databaseConnection = cn.ConnectionString;
                }
                catch (SqlException ex)
                {
                    // CheckDataBaseRules always throws, so the version read below runs only after
                    // a successful insert. Exceptions that are not SqlException bypass this catch
                    // entirely.
                    CheckDataBaseRules(ex);
                }

                // The timestamp produced by the insert becomes the token that the next update
                // sends as @RegistroVersao.
                _registroVersao = (byte[])command.Parameters["@NewRegistroVersao"].Value;
            }
        }

        /// <summary>
        /// Adiciona os parâmetros no comando.
        /// </summary>
        /// <param name="cm">CytatorSqlCommand.</param>
        private void AddInsertParameters(CytatorSqlCommand cm)
        {
            // Same parameters as AddUpdateParameters, except that no @RegistroVersao input is
            // sent. The names must match the parameters of Principal_Contatos_Add.
            cm.Parameters.AddWithValue("@Id", _id);
            cm.Parameters.AddWithValue("@Principal_GrupoGerencialId", _principal_GrupoGerencialId);
            cm.Parameters.AddWithValue("@CPF_CNPJ", _cpfCnpj);
            cm.Parameters.AddWithValue("@Nome_RazaoSocial", _nomeRazaoSocial);
            cm.Parameters.AddWithValue("@NomeFantasia", _nomeFantasia);
            cm.Parameters.AddWithValue("@Situacao", _situacao);
            // An empty type id is sent as a NULL uniqueidentifier. The type is given explicitly
            // because a DBNull value carries no type for AddWithValue to infer.
            if (_contatoTipo != Guid.Empty)
                cm.Parameters.AddWithValue("@ContatoTipo", _contatoTipo);
            else
                cm.Parameters.Add("@ContatoTipo", SqlDbType.UniqueIdentifier).Value = DBNull.Value;
            cm.Parameters.AddWithValue("@DocumentoTipo", _documentoTipo);
            cm.Parameters.AddWithValue("@DocumentoNumero", _documentoNumero);
            cm.Parameters.AddWithValue("@InscricaoEstadual", _inscricaoEstadual);
            cm.Parameters.AddWithValue("@InscricaoMunicipal", _inscricaoMunicipal);
            cm.Parameters.AddWithValue("@CEP", _cep);
            cm.Parameters.AddWithValue("@Logradouro", _logradouro);
            cm.Parameters.AddWithValue("@Numero", _numero);
            cm.Parameters.AddWithValue("@Complemento", _complemento);
            cm.Parameters.AddWithValue("@Bairro", _bairro);
            cm.Parameters.AddWithValue("@Municipio", _municipio);
            cm.Parameters.AddWithValue("@UF", _uf);
            cm.Parameters.AddWithValue("@ContatoNome", _contatoNome);
            cm.Parameters.AddWithValue("@CargoContato", _cargoContato);
            if (_telefone1Tipo != Guid.Empty)
                cm.Parameters.AddWithValue("@Telefone1Tipo", _telefone1Tipo);
            else
                cm.Parameters.Add("@Telefone1Tipo", SqlDbType.UniqueIdentifier).Value = DBNull.Value;
            cm.Parameters.AddWithValue("@Telefone1DDD", _telefone1DDD);
            cm.Parameters.AddWithValue("@Telefone1", _telefone1);
            if (_telefone2Tipo != Guid.Empty)
                cm.Parameters.AddWithValue("@Telefone2Tipo", _telefone2Tipo);
            else
                cm.Parameters.Add("@Telefone2Tipo", SqlDbType.UniqueIdentifier).Value = DBNull.Value;
            cm.Parameters.AddWithValue("@Telefone2DDD", _telefone2DDD);
            cm.Parameters.AddWithValue("@Telefone2", _telefone2);
            if (_telefone3Tipo != Guid.Empty)
                cm.Parameters.AddWithValue("@Telefone3Tipo", _telefone3Tipo);
            else
                cm.Parameters.Add("@Telefone3Tipo", SqlDbType.UniqueIdentifier).Value = DBNull.Value;

            cm.Parameters.AddWithValue("@Telefone3DDD", _telefone3DDD);
            cm.Parameters.AddWithValue("@Telefone3", _telefone3);
            cm.Parameters.AddWithValue("@Radio", _radio);
            cm.Parameters.AddWithValue("@Email", _email);
            cm.Parameters.AddWithValue("@Site", _site);
            cm.Parameters.AddWithValue("@CEPCobranca", _cepcobranca);
            cm.Parameters.AddWithValue("@LogradouroCobranca", _logradouroCobranca);
            cm.Parameters.AddWithValue("@NumeroCobranca", _numeroCobranca);
            cm.Parameters.AddWithValue("@ComplementoCobranca", _complementoCobranca);
            cm.Parameters.AddWithValue("@BairroCobranca", _bairroCobranca);
            cm.Parameters.AddWithValue("@MunicipioCobranca", _municipioCobranca);
            cm.Parameters.AddWithValue("@UFCobranca", _ufcobranca);
            cm.Parameters.AddWithValue("@ContatoCobranca", _contatoCobranca);
            cm.Parameters.AddWithValue("@CargoContatoCobranca", _cargoContatoCobranca);
            if (_telefone1CobrancaTipo != Guid.Empty)
                cm.Parameters.AddWithValue("@Telefone1CobrancaTipo", _telefone1CobrancaTipo);
            else
                cm.Parameters.Add("@Telefone1CobrancaTipo", SqlDbType.UniqueIdentifier).Value = DBNull.Value;
            cm.Parameters.AddWithValue("@Telefone1CobrancaDDD", _telefone1CobrancaDDD);
            cm.Parameters.AddWithValue("@Telefone1Cobranca", _telefone1Cobranca);
            if (_telefone2CobrancaTipo != Guid.Empty)
                cm.Parameters.AddWithValue("@Telefone2CobrancaTipo", _telefone2CobrancaTipo);
            else
                cm.Parameters.Add("@Telefone2CobrancaTipo", SqlDbType.UniqueIdentifier).Value = DBNull.Value;
            cm.Parameters.AddWithValue("@Telefone2CobrancaDDD", _telefone2CobrancaDDD);
            cm.Parameters.AddWithValue("@Telefone2Cobranca", _telefone2Cobranca);
            if (_telefone3CobrancaTipo != Guid.Empty)
                cm.Parameters.AddWithValue("@Telefone3CobrancaTipo", _telefone3CobrancaTipo);
            else
                cm.Parameters.Add("@Telefone3CobrancaTipo", SqlDbType.UniqueIdentifier).Value = DBNull.Value;
            cm.Parameters.AddWithValue("@Telefone3CobrancaDDD", _telefone3CobrancaDDD);
            cm.Parameters.AddWithValue("@Telefone3Cobranca", _telefone3Cobranca);
            cm.Parameters.AddWithValue("@RadioCobranca", _radioCobranca);
            cm.Parameters.AddWithValue("@EmailCobranca", _emailCobranca);
            cm.Parameters.AddWithValue("@Ativo", _ativo);
            cm.Parameters.AddWithValue("@MatrizFilial", _matrizFilial);
            cm.Parameters.AddWithValue("@Observacoes", _observacoes);
            cm.Parameters.AddWithValue("@Leasing", _leasing);
            cm.Parameters.AddWithValue("@NomeReferencia", _nomeReferencia);
            // SmartDate.DBValue yields DBNull for an empty date, so unset audit and birth dates
            // reach the procedure as NULL.
            cm.Parameters.AddWithValue("@UltimaAlteracaoDataHora", _ultimaAlteracaoDataHora.DBValue);
            cm.Parameters.AddWithValue("@UltimaAlteracaoUsuario", _ultimaAlteracaoUsuario);
            cm.Parameters.AddWithValue("@EntradaDataHora", _entradaDataHora.DBValue);
            cm.Parameters.AddWithValue("@EntradaUsuario", _entradaUsuario);
            cm.Parameters.AddWithValue("@NomeIdentificacaoRapida", _nomeIdentificacaoRapida);
            cm.Parameters.AddWithValue("@DocumentoOrgaoExpedidor", _documentoOrgaoExpedidor);
            cm.Parameters.AddWithValue("@DocumentoOrgaoUF", _documentoOrgaoUF);
            // Declared as Timestamp with Output direction; ExecuteInsert reads it back after the
            // call.
            cm.Parameters.Add("@NewRegistroVersao", SqlDbType.Timestamp);
            cm.Parameters["@NewRegistroVersao"].Direction = ParameterDirection.Output;
            cm.Parameters.AddWithValue("@DataNascimento", _dataNascimento.DBValue);
        }

        /// <summary>
        /// Altera o objeto na base de dados através do DataPortal.Update.
        /// </summary>
        protected override void DataPortal_Update()
        {
            // The connection object is created from _databaseConnection, but it is opened only
            // when ExistingConnection is null. In the shared-connection branch, it is disposed
            // unopened at the end of the using block.
            using (CytatorSqlConnection cn = new CytatorSqlConnection(_databaseConnection))
            {
                if (_existingConnection != null)
                {
                    // When the object itself is not dirty, the update procedure is skipped and
                    // only the (empty) child update runs.
                    if (this.IsDirty)
                    {
                        ExecuteUpdate(_existingConnection);
                    }

                    UpdateChildren(_existingConnection);
                    return;
                }

                try
                {
                    cn.Open();
                }
                catch (Exception ex)
                {
                    throw new DatabaseConnectionException(cn.SqlConnection, ex);
                }

                // Same dirty check on the connection this method opened itself.
                if (this.IsDirty)
                {
                    ExecuteUpdate(cn);
                }

                UpdateChildren(cn);
            }
        }

        /// <summary>
        /// Efetua a alteração do objeto no banco de dados após a abertura da conexão.
        /// </summary>
        /// <param name="cn">DbConnection.</param>
        private void ExecuteUpdate(CytatorSqlConnection cn)
        {
            // Runs Principal_Contatos_Update. Like ExecuteInsert, it reads the new version only
            // after a successful call, because CheckDataBaseRules always throws.
            using (CytatorSqlCommand command = cn.CreateCommand())
            {
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "Principal_Contatos_Update";

                AddUpdateParameters(command);

                try
                {
                    command.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    CheckDataBaseRules(ex);
                }

                // Replaces the version token, so a second update from this same object sends the
                // value that the database has just produced.
                _registroVersao = (byte[])command.Parameters["@NewRegistroVersao"].Value;
            }
        }

        /// <summary>
        /// Adiciona os parâmetros no comando.
        /// </summary>
        /// <param name="cm">SqlCommand.</param>
        private void AddUpdateParameters(CytatorSqlCommand cm)
        {
            // Mirrors AddInsertParameters, plus @RegistroVersao. The names must match
            // Principal_Contatos_Update.
            cm.Parameters.AddWithValue("@Id", _id);
            cm.Parameters.AddWithValue("@Principal_GrupoGerencialId", _principal_GrupoGerencialId);
            cm.Parameters.AddWithValue("@CPF_CNPJ", _cpfCnpj);
            cm.Parameters.AddWithValue("@Nome_RazaoSocial", _nomeRazaoSocial);
            cm.Parameters.AddWithValue("@NomeFantasia", _nomeFantasia);
            cm.Parameters.AddWithValue("@Situacao", _situacao);
            if (_contatoTipo != Guid.Empty)
                cm.Parameters.AddWithValue("@ContatoTipo", _contatoTipo);
            else
                cm.Parameters.Add("@ContatoTipo", SqlDbType.UniqueIdentifier).Value = DBNull.Value;
            cm.Parameters.AddWithValue("@DocumentoTipo", _documentoTipo);
            cm.Parameters.AddWithValue("@DocumentoNumero", _documentoNumero);
            cm.Parameters.AddWithValue("@InscricaoEstadual", _inscricaoEstadual);
            cm.Parameters.AddWithValue("@InscricaoMunicipal", _inscricaoMunicipal);
            cm.Parameters.AddWithValue("@CEP", _cep);
            cm.Parameters.AddWithValue("@Logradouro", _logradouro);
            cm.Parameters.AddWithValue("@Numero", _numero);
            cm.Parameters.AddWithValue("@Complemento", _complemento);
            cm.Parameters.AddWithValue("@Bairro", _bairro);
            cm.Parameters.AddWithValue("@Municipio", _municipio);
            cm.Parameters.AddWithValue("@UF", _uf);
            cm.Parameters.AddWithValue("@ContatoNome", _contatoNome);
            cm.Parameters.AddWithValue("@CargoContato", _cargoContato);
            if (_telefone1Tipo != Guid.Empty)
                cm.Parameters.AddWithValue("@Telefone1Tipo", _telefone1Tipo);
            else
                cm.Parameters.Add("@Telefone1Tipo", SqlDbType.UniqueIdentifier).Value = DBNull.Value;
            cm.Parameters.AddWithValue("@Telefone1DDD", _telefone1DDD);
            cm.Parameters.AddWithValue("@Telefone1", _telefone1);
            if (_telefone2Tipo != Guid.Empty)
                cm.Parameters.AddWithValue("@Telefone2Tipo", _telefone2Tipo);
            else
                cm.Parameters.Add("@Telefone2Tipo", SqlDbType.UniqueIdentifier).Value = DBNull.Value;
            cm.Parameters.AddWithValue("@Telefone2DDD", _telefone2DDD);
            cm.Parameters.AddWithValue("@Telefone2", _telefone2);
            if (_telefone3Tipo != Guid.Empty)
                cm.Parameters.AddWithValue("@Telefone3Tipo", _telefone3Tipo);
            else
                cm.Parameters.Add("@Telefone3Tipo", SqlDbType.UniqueIdentifier).Value = DBNull.Value;

            cm.Parameters.AddWithValue("@Telefone3DDD", _telefone3DDD);
            cm.Parameters.AddWithValue("@Telefone3", _telefone3);
            cm.Parameters.AddWithValue("@Radio", _radio);
            cm.Parameters.AddWithValue("@Email", _email);
            cm.Parameters.AddWithValue("@Site", _site);
            cm.Parameters.AddWithValue("@CEPCobranca", _cepcobranca);
            cm.Parameters.AddWithValue("@LogradouroCobranca", _logradouroCobranca);
            cm.Parameters.AddWithValue("@NumeroCobranca", _numeroCobranca);
            cm.Parameters.AddWithValue("@ComplementoCobranca", _complementoCobranca);
            cm.Parameters.AddWithValue("@BairroCobranca", _bairroCobranca);
            cm.Parameters.AddWithValue("@MunicipioCobranca", _municipioCobranca);
            cm.Parameters.AddWithValue("@UFCobranca", _ufcobranca);
            cm.Parameters.AddWithValue("@ContatoCobranca", _contatoCobranca);
            cm.Parameters.AddWithValue("@CargoContatoCobranca", _cargoContatoCobranca);
            if (_telefone1CobrancaTipo != Guid.Empty)
                cm.Parameters.AddWithValue("@Telefone1CobrancaTipo", _telefone1CobrancaTipo);
            else
                cm.Parameters.Add("@Telefone1CobrancaTipo", SqlDbType.UniqueIdentifier).Value = DBNull.Value;
            cm.Parameters.AddWithValue("@Telefone1CobrancaDDD", _telefone1CobrancaDDD);
            cm.Parameters.AddWithValue("@Telefone1Cobranca", _telefone1Cobranca);
            if (_telefone2CobrancaTipo != Guid.Empty)
                cm.Parameters.AddWithValue("@Telefone2CobrancaTipo", _telefone2CobrancaTipo);
            else
                cm.Parameters.Add("@Telefone2CobrancaTipo", SqlDbType.UniqueIdentifier).Value = DBNull.Value;
            cm.Parameters.AddWithValue("@Telefone2CobrancaDDD", _telefone2CobrancaDDD);
            cm.Parameters.AddWithValue("@Telefone2Cobranca", _telefone2Cobranca);
            if (_telefone3CobrancaTipo != Guid.Empty)
                cm.Parameters.AddWithValue("@Telefone3CobrancaTipo", _telefone3CobrancaTipo);
            else
                cm.Parameters.Add("@Telefone3CobrancaTipo", SqlDbType.UniqueIdentifier).Value = DBNull.Value;
            cm.Parameters.AddWithValue("@Telefone3CobrancaDDD", _telefone3CobrancaDDD);
            cm.Parameters.AddWithValue("@Telefone3Cobranca", _telefone3Cobranca);
            cm.Parameters.AddWithValue("@RadioCobranca", _radioCobranca);
            cm.Parameters.AddWithValue("@EmailCobranca", _emailCobranca);
            cm.Parameters.AddWithValue("@Ativo", _ativo);
            cm.Parameters.AddWithValue("@MatrizFilial", _matrizFilial);
            cm.Parameters.AddWithValue("@Observacoes", _observacoes);
            cm.Parameters.AddWithValue("@Leasing", _leasing);
            // The version loaded by fetch or by the previous write is passed in, and afterwards
            // the @NewRegistroVersao output replaces it.
            cm.Parameters.AddWithValue("@RegistroVersao", _registroVersao);
            cm.Parameters.AddWithValue("@NomeReferencia", _nomeReferencia);
            cm.Parameters.AddWithValue("@UltimaAlteracaoDataHora", _ultimaAlteracaoDataHora.DBValue);
            cm.Parameters.AddWithValue("@UltimaAlteracaoUsuario", _ultimaAlteracaoUsuario);
            cm.Parameters.AddWithValue("@EntradaDataHora", _entradaDataHora.DBValue);
            cm.Parameters.AddWithValue("@EntradaUsuario", _entradaUsuario);
            cm.Parameters.AddWithValue("@NomeIdentificacaoRapida", _nomeIdentificacaoRapida);
            cm.Parameters.AddWithValue("@DocumentoOrgaoExpedidor", _documentoOrgaoExpedidor);
            cm.Parameters.AddWithValue("@DocumentoOrgaoUF", _documentoOrgaoUF);
            cm.Parameters.Add("@NewRegistroVersao", SqlDbType.Timestamp);
            cm.Parameters["@NewRegistroVersao"].Direction = ParameterDirection.Output;
            cm.Parameters.AddWithValue("@DataNascimento", _dataNascimento.DBValue);
        }

        /// <summary>
        /// Atualiza os filhos.
        /// </summary>
        /// <param name="cn">DbConnection.</param>
        private void UpdateChildren(CytatorSqlConnection cn)
        {
        }

        /// <summary>
        /// Exclui o objeto no banco de dados através do DataPortal.DeleteSelf.
        /// </summary>
        protected override void DataPortal_DeleteSelf()
        {
            // Reuses the criteria path with the object's own Id, so deletion through Save and
            // through the static Delete share one implementation.
            DataPortal_Delete(new DeleteCriteria(_id));
        }

        /// <summary>
        /// Exclui o objeto no banco de dados através do DataPortal.Delete.
        /// </summary>
        /// <param name="criteria">Critério com valores de chave para a exclusão.</param>
        protected override void DataPortal_Delete(object criteria)
        {
            // The override takes object, but the value is cast to DeleteCriteria, which is what
            // both the static Delete and DataPortal_DeleteSelf pass. With ExistingConnection set,
            // the delete runs on that connection and returns.
            if (_existingConnection != null)
            {
                ExecuteDelete(_existingConnection, (DeleteCriteria)criteria);
                return;
            }

            // Otherwise the delete opens its own connection from
            // CoreDatabase.PrincipalConnections, not from _databaseConnection.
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
                ExecuteDelete(cn, (DeleteCriteria)criteria);
            }
        }

        /// <summary>
        /// Efetua a exclusão do objeto no banco de dados após a abertura da conexão.
        /// </summary>
        /// <param name="cn">DbConnection.</param>
        /// <param name="criteria">Critério com valores de chave para a exclusão.</param>
        private void ExecuteDelete(CytatorSqlConnection cn, DeleteCriteria criteria)
        {
            // Runs Principal_Contatos_Delete for the criteria Id.
            using (CytatorSqlCommand command = cn.CreateCommand())
            {
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "Principal_Contatos_Delete";
                command.Parameters.AddWithValue("@Id", criteria.Id);

                try
                {
                    // The count reported by the procedure is stored in the criteria, so the static
                    // Delete can return it.
                    criteria.RowCount = command.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    CheckDataBaseRules(ex);
                }
            }
        }

        /// <summary>
        /// Salva o objeto no banco de dados.
        /// </summary>
        public override Contato Save()
        {
            // Applied before any audit stamping. For example, a contact whose CPF/CNPJ does not
            // pass the CNPJ check always saves with MatrizFilial false, and PropertyHasChanged
            // runs if the value actually changes.
            if (!this.PessoaJuridica)
                this.MatrizFilial = false;

            // Audit fields are written to the fields directly, so they neither mark the object
            // dirty nor run rules. They are stamped before base.Save so the insert or update
            // parameters carry them.
            if (this.IsNew)
            {
                // A new contact gets both entry and last-change stamps. DateTime.Now is read
                // separately for each, so the two times can differ slightly.
                _entradaUsuario = ApplicationContext.User.Identity.Name;
                _entradaDataHora = new SmartDate(DateTime.Now);

                _ultimaAlteracaoUsuario = ApplicationContext.User.Identity.Name;
                _ultimaAlteracaoDataHora = new SmartDate(DateTime.Now);
            }
            else
            {
                // An existing contact keeps its entry stamps and gets only a new last-change user
                // and time.
                _ultimaAlteracaoUsuario = ApplicationContext.User.Identity.Name;
                _ultimaAlteracaoDataHora = new SmartDate(DateTime.Now);
            }

            // base.Save sends the object through the DataPortal, which calls DataPortal_Insert,
            // DataPortal_Update or DataPortal_DeleteSelf according to IsNew and IsDeleted, and
            // returns the saved instance.
            return base.Save();
        }

        #endregion

        #region Métodos Privados

        /// <summary>
        /// Método responsável por checar quais foram as regras de integridade do banco de dados que foram quebradas.
        /// </summary>
        /// <param name="ex">SqlException.</param>
        private void CheckDataBaseRules(SqlException ex)
        {
            // Looks for known constraint names in the SQL message text and maps each to a user
            // message. The branches are tested in order, so the first match wins, and several
            // order-of-service and service constraints share one message. The method never returns
            // normally.
            if (ex.Message.Contains("FK_Principal_Contatos_Principal_GruposGerenciais"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_Principal_GruposGerenciai_Principal_Contatos);
            }
            else if (ex.Message.Contains("FK_Financeiro_Boletos_Principal_Contatos"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_Boletos_Principal_Contatos);
            }
            else if (ex.Message.Contains("FK_Financeiro_Contratos_Principal_Contatos"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_Contratos_Principal_Contatos);
            }
            else if (ex.Message.Contains("FK_Financeiro_PagamentosPeriodicos_Principal_Contatos"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_PagamentosPeriodicos_Principal_Contatos);
            }
            else if (ex.Message.Contains("FK_Financeiro_RecebimentosPeriodicos_Principal_Contatos"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_Financeiro_RecebimentosPeriodicos_Principal_Contatos);
            }
            else if (ex.Message.Contains("FK_Servicos_Contatos"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_Servicos_Contatos);
            }
            else if (ex.Message.Contains("FK_Principal_Contatos_Principal_GruposGerenciais"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_Principal_GruposGerenciais_Principal_Contatos);
            }
            else if (ex.Message.Contains("FK_SIVPP_OrdensServicoCondutor_Principal_Contatos"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_SIVPP_OrdensServicoContato_Principal_Contatos);
            }
            else if (ex.Message.Contains("FK_SIVPP_OrdensServicoContratante_Principal_Contatos"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_SIVPP_OrdensServicoContato_Principal_Contatos);
            }
            else if (ex.Message.Contains("FK_SIVPP_OrdensServicoProprietario_Principal_Contatos"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_SIVPP_OrdensServicoContato_Principal_Contatos);
            }
            else if (ex.Message.Contains("FK_VistoSoft_Servicos_Principal_Contatos_ProprietarioId"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_SIVPP_OrdensServicoContato_Principal_Contatos);
            }
            else if (ex.Message.Contains("FK_VistoSoft_Servicos_Principal_Contatos_ClienteId"))
            {
                throw new DatabaseValidationException(MensagemRestricao.FK_SIVPP_OrdensServicoContato_Principal_Contatos);
            }
            else if (ex.Number == 50000)
            {
                // SQL Server gives error number 50000 to errors raised with a message text and no
                // message id, so the procedure's own text becomes the validation message.
                throw new DatabaseValidationException(ex.Message);
            }

            // Anything not matched above is rethrown as the original SqlException.
            throw ex;
        }

        #endregion

        #region TryMethods

        /// <summary>
        /// Shortcut that always checks HasData, so a missing row is reported as not found instead
        /// of returning an empty object.
        /// </summary>
        public static Mensagem TryGet(Guid id, out Contato businessObject)
        {
            return TryGet(id, out businessObject, true);
        }

        /// <summary>
        /// Exceptions never escape: they are turned into the returned Mensagem, and businessObject
        /// stays null on failure. With verificarHasData false, an Id with no row still returns an
        /// object built from defaults.
        /// </summary>
        public static Mensagem TryGet(Guid id, out Contato businessObject, bool verificarHasData)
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

            if (verificarHasData && !businessObject.HasData)
            {
                // The message names the runtime type of the object, so a subclass would report its
                // own name.
                mensagem = new Mensagem(String.Format(MensagemErroSF.RegistroNaoEncontrado, businessObject.GetType().Name));
                return mensagem;
            }

            return mensagem;
        }

        /// <summary>
        /// Wraps New(); on failure the out parameter is null and the Mensagem carries the error set
        /// by CatchNewBlock.
        /// </summary>
        public static Mensagem TryNew(out Contato businessObject)
        {
            Mensagem mensagem = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = Contato.New();
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchNewBlock(ex, ref mensagem);
            }
            return mensagem;
        }

        /// <summary>
        /// Same as TryNew, but seeds the management group through New(Guid).
        /// </summary>
        public static Mensagem TryNew(Guid grupoGerencialId, out Contato businessObject)
        {
            Mensagem mensagem = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = Contato.New(grupoGerencialId);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchNewBlock(ex, ref mensagem);
            }
            return mensagem;
        }

        /// <summary>
        /// Wraps the static Delete. The returned Mensagem says nothing about the row count.
        /// </summary>
        public static Mensagem TryDelete(Guid id)
        {
            Mensagem mensagem = new Mensagem();

            try
            {
                Contato.Delete(id);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchDeleteBlock(ex, ref mensagem);
                
                // Replaces the message filled by CatchDeleteBlock with the FalhaAoExcluir text,
                // taking the exception stored in it by that block.
                mensagem = new Mensagem(String.Format(MensagemErro.FalhaAoExcluir, mensagem.Exception.Message));
            }

            return mensagem;
        }

        /// <summary>
        /// The reference is passed by ref because Save returns the saved instance, which replaces
        /// the caller's reference. On any failure, the caller keeps its pre-save object.
        /// </summary>
        public static Mensagem TrySave(ref Contato businessObject)
        {
            Mensagem mensagem = new Mensagem();

            try
            {
                // The null check throws and catches at once so that the stack trace can be placed
                // in the ArgumentoNulo message.
                if (businessObject == null)
                {
                    throw new ArgumentNullException("businessObject");
                }
            }
            catch (Exception ex)
            {
                mensagem = new Mensagem(String.Format(MensagemDefeitoSF.ArgumentoNulo, ex.StackTrace));
                return mensagem;
            }

            try
            {
                // An invalid object is not sent to the database; the broken rules text is returned
                // in the message instead.
                if (!businessObject.IsValid)
                {
                    mensagem = new Mensagem(String.Format(MensagemErroSF.ObjetoNaoValido, businessObject.BrokenRulesCollection.ToString()));
                    return mensagem;
                }

                // Toda vez que um objeto foi alterado, chamar o método ApplyEdit;
                // Sendo assim todos os status, como por exemplo o IsNew, serão atualizados para o objeto e filhos.                

                businessObject.ApplyEdit();
                // The returned instance replaces the caller's reference only when Save completes
                // without an exception.
                businessObject = businessObject.Save();
            }
            catch (Exception ex)
            {
                // CatchSaveBlock fills the message first; its stored exception text is then
                // wrapped in FalhaAoSalvar, so errors from CheckDataBaseRules reach the caller as
                // text.
                ExceptionHandlerBlock.CatchSaveBlock(ex, ref mensagem);
                mensagem = new Mensagem(String.Format(MensagemErro.FalhaAoSalvar, mensagem.Exception.Message));
            }
            
            return mensagem;
        }

        #endregion

        #region Propriedades Calculadas

        /// <summary>
        /// Street plus number. For example, logradouro "Rua A" and número "10" give "Rua A, 10",
        /// and with an empty número the result is just "Rua A".
        /// </summary>
        public string Endereco
        {
            get
            {
                string endereco = _logradouro;
                if (this.Numero != string.Empty)
                    endereco += ", " + _numero;

                return endereco;
            }
        }

        /// <summary>
        /// Adds complemento and bairro when present. For example, "Rua A", "10", "apto 2" and
        /// "Centro" give "Rua A, 10, apto 2 BAIRRO Centro". An empty logradouro still leaves the
        /// other parts in place, starting with ", ".
        /// </summary>
        public string EnderecoCompleto
        {
            get
            {
                string endereco = _logradouro;
                if (_numero != string.Empty)
                    endereco += ", " + _numero;

                if (_complemento != string.Empty)
                    endereco += ", " + _complemento;

                if (_bairro != string.Empty)
                    endereco += " BAIRRO " + _bairro;

                return endereco;
            }
        }

        /// <summary>
        /// Same value as TelefoneCompleto2; the display label is tied to phone 2.
        /// </summary>
        public string CelularCompleto
        {
            get 
            {
                return FormatarTelefone(_telefone2DDD, _telefone2);
            }
        }

        /// <summary>
        /// Same value as TelefoneCompleto3, and the second fallback in TelefoneFaxEmail.
        /// </summary>
        public string FaxCompleto
        {
            get 
            {
                return FormatarTelefone(_telefone3DDD, _telefone3);
            }
        }

        /// <summary>
        /// An empty number returns empty at once, even if a DDD exists. Otherwise both parts are
        /// unmasked, the DDD is wrapped as "(ddd) " only when it is non-empty, and the number is
        /// re-rendered with the same two patterns the setters use. For example, DDD "11" puts "(11)
        /// " in front of the rendered number.
        /// </summary>
        private static string FormatarTelefone(string ddd, string telefone)
        {
            if (telefone == string.Empty)
                return string.Empty;

            ddd = MaskedString.RemoveMask(ddd);
            telefone = MaskedString.RemoveMask(telefone);

            if (ddd != string.Empty)
                ddd = String.Format("({0}) ", ddd);

            return ddd + MaskedString.RenderMask(telefone, "####-####", "#####-####");
        }
        #endregion

        /// <summary>
        /// The lookup is an exact text match on the CPF_CNPJ column, so the masked or unmasked form
        /// passed in must match how the value was stored. It returns false with a null contact when
        /// no Id is found; otherwise it loads the full record through Get.
        /// </summary>
        public static bool ObterPorCpfCnpj(String cpfCnpj, out Contato contato)
        {            
            contato = null;
            // Null becomes empty, and each apostrophe is doubled so the value stays inside the
            // quoted literal. For example, ab'c produces the filter CPF_CNPJ='ab''c'.
            var id = ContatoViewListInfo.GetId(String.Format("CPF_CNPJ='{0}'", (cpfCnpj ?? string.Empty).Replace("'", "''")));

            if (id == Guid.Empty)
            {
                return false;
            }

            contato = Contato.Get(id);
            return true;
        }

        /// <summary>
        /// Same lookup as ObterPorCpfCnpj, but it returns null instead of a flag, and it reads no
        /// state of the instance it is called on.
        /// </summary>
        public virtual Contato BuscarPorCpfCnpj(String cpfCnpj)
        {
            var id = ContatoViewListInfo.GetId(String.Format("CPF_CNPJ='{0}'", (cpfCnpj ?? string.Empty).Replace("'", "''")));
            
            if (id == Guid.Empty)
            {
                return null;
            }

            return Contato.Get(id);
        }

        public string EmailParaNfse
        {
            get
            {
                String email = string.Empty;
                
                if (this._email != string.Empty)
                {
                    email = this._email;
                }
                else
                {
                    email = this._emailCobranca;
                }

                if (email.Contains(";"))
                {
                    email = email.Split(';')[0];
                }

                return email;
            }
        }

        /// <summary>
        /// Builds a display label for a contact Id. When the load succeeds, it returns "CPF/CNPJ -
        /// razão social", or the razão social alone if CPF/CNPJ is empty; when TryGet fails, it
        /// returns an empty string.
        /// </summary>
        public static string ObterNome(Guid contatoId)
        {
            string nome = string.Empty;
            if (contatoId != Guid.Empty && nome != string.Empty)
                return nome;

            // TryGet is used with its HasData check, so an Id with no row yields an empty name
            // instead of a label built from defaults.
            Contato contato;
            if (TryGet(contatoId, out contato).Sucesso)
            {
                if (string.IsNullOrEmpty(contato.CpfCnpj))
                    nome = contato.NomeRazaoSocial;
                else
                    nome = string.Format("{0} - {1}", contato.CpfCnpj, contato.NomeRazaoSocial);
            }

            return nome;
        }

        /// <summary>
        /// Sets the type id and its description together, writing the fields directly so no
        /// PropertyHasChanged runs for ContatoTipo. Outside FetchObject, this is the only place
        /// that changes the description.
        /// </summary>
        public void DefinirContaTipo(Guid contaTipo, string contaTipoDescricao)
        {
            this._contatoTipo = contaTipo;
            this._contatoTipoDescricao = contaTipoDescricao;
            this.AttributesHaveChanged();
        }

        /// <summary>
        /// Prefers the nome fantasia over the razão social. For example, CPF/CNPJ "X" with fantasia
        /// "Loja" gives "X - Loja", and with an empty fantasia the razão social is used; an empty
        /// CPF/CNPJ still leaves the leading " - ".
        /// </summary>
        [NotNotifyPropertyChange]
        public string CpfCnpjNomeRazaoSocial
        {
            get 
            {
                if (!string.IsNullOrEmpty(_nomeFantasia))
                    return String.Format("{0} - {1}", _cpfCnpj, _nomeFantasia); 
                else
                    return String.Format("{0} - {1}", _cpfCnpj, _nomeRazaoSocial);
            }
        }
    }
}
