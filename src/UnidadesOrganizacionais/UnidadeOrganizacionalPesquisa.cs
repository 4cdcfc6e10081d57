/*
 * Holds a set of search criteria for organizational units and turns them into a DataView
 * row-filter expression. Each criterion lives in a private field behind a property. The text
 * setters turn null into an empty string, and every setter reports a change to the CSLA base only
 * when the value really differs. GetFilter reads those fields and appends one condition for each
 * non-empty criterion, joined by AND. When GenericFilter is set it also adds a parenthesised OR
 * group over most text columns. It then trims the dangling connector and caches the result for the
 * Filter property. Instances come only from New(), and Filter stays empty until GetFilter has run.
 */
namespace PrincipalLibrary.UnidadesOrganizacionais
{
    using System;
    using System.Data;
    using System.Text;
    using System.ComponentModel;
    using System.Data.SqlClient;
    using System.Globalization;
    using Csla;
    using OtimizaCsla;
    
    /// <summary>
    /// Classe de Pesquisa para a tabela de dados <see cref="UnidadeOrganizacionalInfo" />.
    /// </summary>
    [Serializable()]
    public class UnidadeOrganizacionalPesquisa : Csla.Core.BusinessBase, ISearchBase
    {

        #region Variáveis do Formulário da classe "BusinessBase"

        /// <summary>Valor do filtro formatado conforme a especificação do DataView.</summary>
        private string _filter = string.Empty;

        /// <summary>Id</summary>
        private System.Guid _id = System.Guid.Empty;

        /// <summary>NomeFantasia</summary>
        private string _nomeFantasia = string.Empty;

        /// <summary>NomeRazaoSocial</summary>
        private string _nomeRazaoSocial = string.Empty;

        /// <summary>CpfCnpj</summary>
        private string _cpfCnpj = string.Empty;

        /// <summary>InscricaoEstadual</summary>
        private string _inscricaoEstadual = string.Empty;

        /// <summary>InscricaoMunicipal</summary>
        private string _inscricaoMunicipal = string.Empty;

        /// <summary>CEP</summary>
        private string _cEP = string.Empty;

        /// <summary>Logradouro</summary>
        private string _logradouro = string.Empty;

        /// <summary>Numero</summary>
        private string _numero = string.Empty;

        /// <summary>Complemento</summary>
        private string _complemento = string.Empty;

        /// <summary>Bairro</summary>
        private string _bairro = string.Empty;

        /// <summary>Municipio</summary>
        private string _municipio = string.Empty;

        /// <summary>UF</summary>
        private string _uF = string.Empty;

        /// <summary>Email</summary>
        private string _email = string.Empty;

        /// <summary>Site</summary>
        private string _site = string.Empty;

        /// <summary>Ativo</summary>
        private string _ativo = string.Empty;

        /// <summary>NomeEnvio</summary>
        private string _nomeEnvio = string.Empty;

        /// <summary>EnderecoEmail</summary>
        private string _enderecoEmail = string.Empty;

        /// <summary>Usuario</summary>
        private string _usuario = string.Empty;

        /// <summary>Senha</summary>
        private string _senha = string.Empty;

        /// <summary>ServidorSMTP</summary>
        private string _servidorSMTP = string.Empty;

        /// <summary>PortaSMTP</summary>
        private string _portaSMTP = string.Empty;

        /// <summary>Observacoes</summary>
        private string _observacoes = string.Empty;

        /// <summary>GrupoGerencialId</summary>
        private System.Guid _grupoGerencialId = System.Guid.Empty;

        /// <summary>GrupoGerencialNome</summary>
        private string _grupoGerencialNome = string.Empty;

        /// <summary>NomeIdentificacaoRapida</summary>
        private string _nomeIdentificacaoRapida = string.Empty;

        /// <summary>DataCadastroDe</summary>
        private string _dataCadastroDe = string.Empty;

        /// <summary>DataCadastroAte</summary>
        private string _dataCadastroAte = string.Empty;

        /// <summary>ContatoNome</summary>
        private string _contatoNome = string.Empty;

        /// <summary>ContatoCargo</summary>
        private string _contatoCargo = string.Empty;

        /// <summary>Telefone1</summary>
        private string _telefone1 = string.Empty;

        /// <summary>Telefone3Tipo</summary>
        private string _telefone3Tipo = string.Empty;

        /// <summary>Telefone3DDD</summary>
        private string _telefone3DDD = string.Empty;

        /// <summary>Telefone3</summary>
        private string _telefone3 = string.Empty;

        /// <summary>Telefone2Tipo</summary>
        private string _telefone2Tipo = string.Empty;

        /// <summary>Telefone2DDD</summary>
        private string _telefone2DDD = string.Empty;

        /// <summary>Telefone2</summary>
        private string _telefone2 = string.Empty;

        /// <summary>Telefone1Tipo</summary>
        private string _telefone1Tipo = string.Empty;

        /// <summary>Telefone1DDD</summary>
        private string _telefone1DDD = string.Empty;

        /// <summary>GenericFilter</summary>
        private string _genericFilter = string.Empty;

        #endregion

        #region Propriedades

        /// <summary>Filtro formatado conforme a especificação do DataView.</summary>
        public string Filter
        {
            // Returns the text cached by the last GetFilter call and does not rebuild it. After
            // changing any criterion, callers must call GetFilter again or they read a stale
            // expression. On a new instance the value is the empty string.
            get { return _filter; }
        }

        /// <summary>Id</summary>
        [System.ComponentModel.DataObjectField(true, false)]
        public System.Guid Id
        {
            // The DataObjectField(true, false) attribute above marks Id as the primary key and not
            // an identity column for design-time data binding. A value of Guid.Empty means "no Id
            // criterion": GetFilter skips the Id clause, so setting Empty clears that part of the
            // filter.
            get { return _id; }
            set
            {
                // Guid is a value type, so no null normalisation is needed here, unlike the string
                // setters. An equal value returns without raising any change notification.
                if (!_id.Equals(value))
                {
                    _id = value;
                    // PropertyHasChanged is the CSLA base-class hook that records the edit and
                    // notifies listeners. It runs only when the stored value actually changed.
                    PropertyHasChanged("Id");
                }
            }
        }

        /// <summary>NomeFantasia</summary>
        public string NomeFantasia
        {
            get { return _nomeFantasia; }
            set
            {
                // Null is folded into string.Empty so the field is never null. The Equals call
                // below and the IsNullOrEmpty tests in GetFilter depend on that, and a null value
                // clears the criterion exactly like an empty one.
                if (value == null) value = string.Empty;
                // String.Equals here is ordinal and case-sensitive. Changing only the letter case
                // therefore counts as a change and fires the notification. In GetFilter this value
                // becomes a contains match, wrapped in % on both sides.
                if (!_nomeFantasia.Equals(value))
                {
                    _nomeFantasia = value;
                    // The literal name passed here must match the property name, or bound controls
                    // listening for PropertyChanged will not refresh the right field.
                    PropertyHasChanged("NomeFantasia");
                }
            }
        }

        /// <summary>NomeRazaoSocial</summary>
        public string NomeRazaoSocial
        {
            get { return _nomeRazaoSocial; }
            set
            {
                if (value == null) value = string.Empty;
                // GetFilter turns a non-empty NomeRazaoSocial into a contains condition. Any row
                // whose column includes the text anywhere passes.
                if (!_nomeRazaoSocial.Equals(value))
                {
                    _nomeRazaoSocial = value;
                    PropertyHasChanged("NomeRazaoSocial");
                }
            }
        }

        /// <summary>CpfCnpj</summary>
        public string CpfCnpj
        {
            get { return _cpfCnpj; }
            set
            {
                if (value == null) value = string.Empty;
                // CpfCnpj is compared as text with surrounding wildcards, so a partial document
                // number also matches. Whatever separators the user types must appear the same way
                // in the stored column.
                if (!_cpfCnpj.Equals(value))
                {
                    _cpfCnpj = value;
                    PropertyHasChanged("CpfCnpj");
                }
            }
        }

        /// <summary>InscricaoEstadual</summary>
        public string InscricaoEstadual
        {
            get { return _inscricaoEstadual; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_inscricaoEstadual.Equals(value))
                {
                    _inscricaoEstadual = value;
                    PropertyHasChanged("InscricaoEstadual");
                }
            }
        }

        /// <summary>InscricaoMunicipal</summary>
        public string InscricaoMunicipal
        {
            get { return _inscricaoMunicipal; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_inscricaoMunicipal.Equals(value))
                {
                    _inscricaoMunicipal = value;
                    PropertyHasChanged("InscricaoMunicipal");
                }
            }
        }

        /// <summary>CEP</summary>
        public string CEP
        {
            get { return _cEP; }
            set
            {
                if (value == null) value = string.Empty;
                // CEP is a substring match: a value of "123" keeps every row whose CEP contains
                // "123" anywhere, not only those starting with it.
                if (!_cEP.Equals(value))
                {
                    _cEP = value;
                    PropertyHasChanged("CEP");
                }
            }
        }

        /// <summary>Logradouro</summary>
        public string Logradouro
        {
            get { return _logradouro; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_logradouro.Equals(value))
                {
                    _logradouro = value;
                    PropertyHasChanged("Logradouro");
                }
            }
        }

        /// <summary>Numero</summary>
        public string Numero
        {
            get { return _numero; }
            set
            {
                if (value == null) value = string.Empty;
                // Numero is held as a string, so GetFilter does a text contains match rather than
                // a numeric comparison. A value of "1" matches "1", "10" and "21".
                if (!_numero.Equals(value))
                {
                    _numero = value;
                    PropertyHasChanged("Numero");
                }
            }
        }

        /// <summary>Complemento</summary>
        public string Complemento
        {
            get { return _complemento; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_complemento.Equals(value))
                {
                    _complemento = value;
                    PropertyHasChanged("Complemento");
                }
            }
        }

        /// <summary>Bairro</summary>
        public string Bairro
        {
            get { return _bairro; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_bairro.Equals(value))
                {
                    _bairro = value;
                    PropertyHasChanged("Bairro");
                }
            }
        }

        /// <summary>Municipio</summary>
        public string Municipio
        {
            get { return _municipio; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_municipio.Equals(value))
                {
                    _municipio = value;
                    PropertyHasChanged("Municipio");
                }
            }
        }

        /// <summary>UF</summary>
        public string UF
        {
            get { return _uF; }
            set
            {
                if (value == null) value = string.Empty;
                // Unlike most text criteria, GetFilter quotes UF without % wildcards, so it
                // compares the whole column value rather than looking for a substring.
                if (!_uF.Equals(value))
                {
                    _uF = value;
                    PropertyHasChanged("UF");
                }
            }
        }

        /// <summary>Email</summary>
        public string Email
        {
            get { return _email; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_email.Equals(value))
                {
                    _email = value;
                    PropertyHasChanged("Email");
                }
            }
        }

        /// <summary>Site</summary>
        public string Site
        {
            get { return _site; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_site.Equals(value))
                {
                    _site = value;
                    PropertyHasChanged("Site");
                }
            }
        }

        /// <summary>Ativo</summary>
        public string Ativo
        {
            get { return _ativo; }
            set
            {
                if (value == null) value = string.Empty;
                // Ativo is kept as free text, not a boolean. GetFilter compares it against the
                // whole column without wildcards, so the text must match the stored representation
                // exactly.
                if (!_ativo.Equals(value))
                {
                    _ativo = value;
                    PropertyHasChanged("Ativo");
                }
            }
        }

        /// <summary>NomeEnvio</summary>
        public string NomeEnvio
        {
            get { return _nomeEnvio; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_nomeEnvio.Equals(value))
                {
                    _nomeEnvio = value;
                    PropertyHasChanged("NomeEnvio");
                }
            }
        }

        /// <summary>EnderecoEmail</summary>
        public string EnderecoEmail
        {
            get { return _enderecoEmail; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_enderecoEmail.Equals(value))
                {
                    _enderecoEmail = value;
                    PropertyHasChanged("EnderecoEmail");
                }
            }
        }

        /// <summary>Usuario</summary>
        public string Usuario
        {
            get { return _usuario; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_usuario.Equals(value))
                {
                    _usuario = value;
                    PropertyHasChanged("Usuario");
                }
            }
        }

        /// <summary>Senha</summary>
        public string Senha
        {
            get { return _senha; }
            set
            {
                if (value == null) value = string.Empty;
                // Senha gets the same contains match as other text criteria. It is also one of the
                // columns searched by the GenericFilter OR group.
                if (!_senha.Equals(value))
                {
                    _senha = value;
                    PropertyHasChanged("Senha");
                }
            }
        }

        /// <summary>ServidorSMTP</summary>
        public string ServidorSMTP
        {
            get { return _servidorSMTP; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_servidorSMTP.Equals(value))
                {
                    _servidorSMTP = value;
                    PropertyHasChanged("ServidorSMTP");
                }
            }
        }

        /// <summary>PortaSMTP</summary>
        public string PortaSMTP
        {
            get { return _portaSMTP; }
            set
            {
                if (value == null) value = string.Empty;
                // PortaSMTP is a string, and GetFilter wraps it in % wildcards. A value of "25"
                // therefore also matches a stored "2525" or "587"-style values containing "25".
                if (!_portaSMTP.Equals(value))
                {
                    _portaSMTP = value;
                    PropertyHasChanged("PortaSMTP");
                }
            }
        }

        /// <summary>Observacoes</summary>
        public string Observacoes
        {
            get { return _observacoes; }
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

        /// <summary>GrupoGerencialId</summary>
        public System.Guid GrupoGerencialId
        {
            get { return _grupoGerencialId; }
            set
            {
                // As with Id, Guid.Empty means no criterion. Any other value makes GetFilter add
                // an exact equality on GrupoGerencialId.
                if (!_grupoGerencialId.Equals(value))
                {
                    _grupoGerencialId = value;
                    PropertyHasChanged("GrupoGerencialId");
                }
            }
        }

        /// <summary>GrupoGerencialNome</summary>
        public string GrupoGerencialNome
        {
            get { return _grupoGerencialNome; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_grupoGerencialNome.Equals(value))
                {
                    _grupoGerencialNome = value;
                    PropertyHasChanged("GrupoGerencialNome");
                }
            }
        }

        /// <summary>NomeIdentificacaoRapida</summary>
        public string NomeIdentificacaoRapida
        {
            get { return _nomeIdentificacaoRapida; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_nomeIdentificacaoRapida.Equals(value))
                {
                    _nomeIdentificacaoRapida = value;
                    PropertyHasChanged("NomeIdentificacaoRapida");
                }
            }
        }

        /// <summary>DataCadastroDe</summary>
        public string DataCadastroDe
        {
            get { return _dataCadastroDe; }
            set
            {
                if (value == null) value = string.Empty;
                // DataCadastroDe stays raw text here and is parsed only inside GetFilter, using
                // the current culture. Text that cannot be parsed is accepted by this setter and
                // then silently ignored when the filter is built.
                if (!_dataCadastroDe.Equals(value))
                {
                    _dataCadastroDe = value;
                    PropertyHasChanged("DataCadastroDe");
                }
            }
        }

        /// <summary>DataCadastroAte</summary>
        public string DataCadastroAte
        {
            get { return _dataCadastroAte; }
            set
            {
                if (value == null) value = string.Empty;
                // DataCadastroAte is also raw text. GetFilter parses it, moves it one day forward
                // and uses it as an exclusive upper bound, so the day given is included in the
                // results.
                if (!_dataCadastroAte.Equals(value))
                {
                    _dataCadastroAte = value;
                    PropertyHasChanged("DataCadastroAte");
                }
            }
        }

        /// <summary>ContatoNome</summary>
        public string ContatoNome
        {
            get { return _contatoNome; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_contatoNome.Equals(value))
                {
                    _contatoNome = value;
                    PropertyHasChanged("ContatoNome");
                }
            }
        }

        /// <summary>ContatoCargo</summary>
        public string ContatoCargo
        {
            get { return _contatoCargo; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_contatoCargo.Equals(value))
                {
                    _contatoCargo = value;
                    PropertyHasChanged("ContatoCargo");
                }
            }
        }

        /// <summary>Telefone1</summary>
        public string Telefone1
        {
            get { return _telefone1; }
            set
            {
                if (value == null) value = string.Empty;
                // Telefone1 becomes a contains match on its own column in GetFilter, separate from
                // the DDD field. Searching a full number with area code needs both fields, or
                // GenericFilter.
                if (!_telefone1.Equals(value))
                {
                    _telefone1 = value;
                    PropertyHasChanged("Telefone1");
                }
            }
        }

        /// <summary>Telefone3Tipo</summary>
        public string Telefone3Tipo
        {
            get { return _telefone3Tipo; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_telefone3Tipo.Equals(value))
                {
                    _telefone3Tipo = value;
                    PropertyHasChanged("Telefone3Tipo");
                }
            }
        }

        /// <summary>Telefone3DDD</summary>
        public string Telefone3DDD
        {
            get { return _telefone3DDD; }
            set
            {
                if (value == null) value = string.Empty;
                // Each phone's DDD is filtered independently of its number and of the other
                // phones' DDDs. Setting Telefone3DDD does not match a DDD stored in Telefone1DDD.
                if (!_telefone3DDD.Equals(value))
                {
                    _telefone3DDD = value;
                    PropertyHasChanged("Telefone3DDD");
                }
            }
        }

        /// <summary>Telefone3</summary>
        public string Telefone3
        {
            get { return _telefone3; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_telefone3.Equals(value))
                {
                    _telefone3 = value;
                    PropertyHasChanged("Telefone3");
                }
            }
        }

        /// <summary>Telefone2Tipo</summary>
        public string Telefone2Tipo
        {
            get { return _telefone2Tipo; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_telefone2Tipo.Equals(value))
                {
                    _telefone2Tipo = value;
                    PropertyHasChanged("Telefone2Tipo");
                }
            }
        }

        /// <summary>Telefone2DDD</summary>
        public string Telefone2DDD
        {
            get { return _telefone2DDD; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_telefone2DDD.Equals(value))
                {
                    _telefone2DDD = value;
                    PropertyHasChanged("Telefone2DDD");
                }
            }
        }

        /// <summary>Telefone2</summary>
        public string Telefone2
        {
            get { return _telefone2; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_telefone2.Equals(value))
                {
                    _telefone2 = value;
                    PropertyHasChanged("Telefone2");
                }
            }
        }

        /// <summary>Telefone1Tipo</summary>
        public string Telefone1Tipo
        {
            get { return _telefone1Tipo; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_telefone1Tipo.Equals(value))
                {
                    _telefone1Tipo = value;
                    PropertyHasChanged("Telefone1Tipo");
                }
            }
        }

        /// <summary>Telefone1DDD</summary>
        public string Telefone1DDD
        {
            get { return _telefone1DDD; }
            set
            {
                if (value == null) value = string.Empty;
                if (!_telefone1DDD.Equals(value))
                {
                    _telefone1DDD = value;
                    PropertyHasChanged("Telefone1DDD");
                }
            }
        }

        /// <summary>GenericFilter</summary>
        public string GenericFilter
        {
            get { return _genericFilter; }
            set
            {
                if (value == null) value = string.Empty;
                // Any non-empty value makes GetFilter add one parenthesised group that ORs this
                // text across most columns. That group is ANDed with the specific criteria.
                if (!_genericFilter.Equals(value))
                {
                    _genericFilter = value;
                    PropertyHasChanged("GenericFilter");
                }
            }
        }

        #endregion

        #region Construtores

        /// <summary>
        /// Construtor
        /// </summary>
        private UnidadeOrganizacionalPesquisa()
        { /* require use of factory methods */ }

        #endregion

        #region Factory Methods

        /// <summary>
        /// Cria um objeto <see cref="UnidadeOrganizacionalPesquisa" /> 
        /// que representa a tabela de Pesquisa.
        /// </summary>
        /// <returns>
        /// A new object containing the default current values for the
        /// underlying table data.
        /// </returns>
        public static UnidadeOrganizacionalPesquisa New()
        {
            // This is the only way to obtain an instance, because the constructor is private.
            // Every criterion starts empty and every Guid starts as Empty, so GetFilter on a fresh
            // object returns the empty string.
            return new UnidadeOrganizacionalPesquisa();
        }

        #endregion

        #region Methods: Business

        /// <summary>
        /// Retorna o filtro pronto para ser utilizada em um DataView  .
        /// </summary>
        /// <returns>String contendo os parametros.</returns>
        public string GetFilter()
        {
            //
            // Obter identificacao da Cultura
            //
            CultureInfo ci = new System.Globalization.CultureInfo("en-US");

            //
            // Definir string builder
            //
            StringBuilder selectClause = new System.Text.StringBuilder();

            //
            // Construir filtros
            //

            #region Construção dos Filtros

            //
            // Id
            //
            if (_id != System.Guid.Empty)
            {
                // The Guid goes straight into string.Format, which uses its default hyphenated
                // text form, inside quotes. Unlike the text values, it does not pass through
                // FilterParser.Parse.
                selectClause.Append(string.Format("Id = '{0}' AND ", _id));
            }

            //
            // NomeFantasia
            //
            if (!string.IsNullOrEmpty(_nomeFantasia))
            {
                // Every specific clause ends with " AND " so the next one can follow directly; the
                // final one is cut off after the loop. For example, NomeFantasia "abc" produces
                // "NomeFantasia LIKE '%abc%' AND ". The text passes through FilterParser.Parse
                // before it is placed between the quotes.
                selectClause.Append(string.Format("NomeFantasia LIKE '%{0}%' AND ", FilterParser.Parse(_nomeFantasia)));
            }

            //
            // NomeRazaoSocial
            //
            if (!string.IsNullOrEmpty(_nomeRazaoSocial))
            {
                selectClause.Append(string.Format("NomeRazaoSocial LIKE '%{0}%' AND ", FilterParser.Parse(_nomeRazaoSocial)));
            }

            //
            // CpfCnpj
            //
            if (!string.IsNullOrEmpty(_cpfCnpj))
            {
                // Wildcards on both sides make this a contains test. Leading or trailing spaces in
                // CpfCnpj are kept and must also appear in the stored value.
                selectClause.Append(string.Format("CpfCnpj LIKE '%{0}%' AND ", FilterParser.Parse(_cpfCnpj)));
            }

            //
            // InscricaoEstadual
            //
            if (!string.IsNullOrEmpty(_inscricaoEstadual))
            {
                selectClause.Append(string.Format("InscricaoEstadual LIKE '%{0}%' AND ", FilterParser.Parse(_inscricaoEstadual)));
            }

            //
            // InscricaoMunicipal
            //
            if (!string.IsNullOrEmpty(_inscricaoMunicipal))
            {
                selectClause.Append(string.Format("InscricaoMunicipal LIKE '%{0}%' AND ", FilterParser.Parse(_inscricaoMunicipal)));
            }

            //
            // CEP
            //
            if (!string.IsNullOrEmpty(_cEP))
            {
                // The same contains pattern applies to CEP. Clause order follows this code, not
                // the order in which properties were set.
                selectClause.Append(string.Format("CEP LIKE '%{0}%' AND ", FilterParser.Parse(_cEP)));
            }

            //
            // Logradouro
            //
            if (!string.IsNullOrEmpty(_logradouro))
            {
                selectClause.Append(string.Format("Logradouro LIKE '%{0}%' AND ", FilterParser.Parse(_logradouro)));
            }

            //
            // Numero
            //
            if (!string.IsNullOrEmpty(_numero))
            {
                // Numero is compared with LIKE as text, so numeric formatting such as leading
                // zeros must match what is stored.
                selectClause.Append(string.Format("Numero LIKE '%{0}%' AND ", FilterParser.Parse(_numero)));
            }

            //
            // Complemento
            //
            if (!string.IsNullOrEmpty(_complemento))
            {
                selectClause.Append(string.Format("Complemento LIKE '%{0}%' AND ", FilterParser.Parse(_complemento)));
            }

            //
            // Bairro
            //
            if (!string.IsNullOrEmpty(_bairro))
            {
                selectClause.Append(string.Format("Bairro LIKE '%{0}%' AND ", FilterParser.Parse(_bairro)));
            }

            //
            // Municipio
            //
            if (!string.IsNullOrEmpty(_municipio))
            {
                selectClause.Append(string.Format("Municipio LIKE '%{0}%' AND ", FilterParser.Parse(_municipio)));
            }

            //
            // UF
            //
            if (!string.IsNullOrEmpty(_uF))
            {
                // No % wildcards are used here, so UF must equal the whole column value (after
                // FilterParser.Parse). "S" does not match a stored "SP".
                selectClause.Append(string.Format("UF LIKE '{0}' AND ", FilterParser.Parse(_uF)));
            }

            //
            // Email
            //
            if (!string.IsNullOrEmpty(_email))
            {
                selectClause.Append(string.Format("Email LIKE '%{0}%' AND ", FilterParser.Parse(_email)));
            }

            //
            // Site
            //
            if (!string.IsNullOrEmpty(_site))
            {
                selectClause.Append(string.Format("Site LIKE '%{0}%' AND ", FilterParser.Parse(_site)));
            }

            //
            // Ativo
            //
            if (!string.IsNullOrEmpty(_ativo))
            {
                // Ativo uses the same whole-value comparison as UF, with no wildcards around the
                // value.
                selectClause.Append(string.Format("Ativo LIKE '{0}' AND ", FilterParser.Parse(_ativo)));
            }

            //
            // NomeEnvio
            //
            if (!string.IsNullOrEmpty(_nomeEnvio))
            {
                selectClause.Append(string.Format("NomeEnvio LIKE '%{0}%' AND ", FilterParser.Parse(_nomeEnvio)));
            }

            //
            // EnderecoEmail
            //
            if (!string.IsNullOrEmpty(_enderecoEmail))
            {
                selectClause.Append(string.Format("EnderecoEmail LIKE '%{0}%' AND ", FilterParser.Parse(_enderecoEmail)));
            }

            //
            // Usuario
            //
            if (!string.IsNullOrEmpty(_usuario))
            {
                selectClause.Append(string.Format("Usuario LIKE '%{0}%' AND ", FilterParser.Parse(_usuario)));
            }

            //
            // Senha
            //
            if (!string.IsNullOrEmpty(_senha))
            {
                // This follows the same contains pattern as the other free-text columns.
                selectClause.Append(string.Format("Senha LIKE '%{0}%' AND ", FilterParser.Parse(_senha)));
            }

            //
            // ServidorSMTP
            //
            if (!string.IsNullOrEmpty(_servidorSMTP))
            {
                selectClause.Append(string.Format("ServidorSMTP LIKE '%{0}%' AND ", FilterParser.Parse(_servidorSMTP)));
            }

            //
            // PortaSMTP
            //
            if (!string.IsNullOrEmpty(_portaSMTP))
            {
                // PortaSMTP is matched as text with wildcards, which is why a short value can hit
                // several ports.
                selectClause.Append(string.Format("PortaSMTP LIKE '%{0}%' AND ", FilterParser.Parse(_portaSMTP)));
            }

            //
            // Observacoes
            //
            if (!string.IsNullOrEmpty(_observacoes))
            {
                selectClause.Append(string.Format("Observacoes LIKE '%{0}%' AND ", FilterParser.Parse(_observacoes)));
            }

            //
            // GrupoGerencialId
            //
            if (_grupoGerencialId != System.Guid.Empty)
            {
                // This mirrors the Id clause: an exact quoted Guid comparison, added only when the
                // Guid is not Empty.
                selectClause.Append(string.Format("GrupoGerencialId = '{0}' AND ", _grupoGerencialId));
            }

            //
            // GrupoGerencialNome
            //
            if (!string.IsNullOrEmpty(_grupoGerencialNome))
            {
                // The group name is searched by substring, independently of GrupoGerencialId.
                // Setting both ANDs the two conditions together.
                selectClause.Append(string.Format("GrupoGerencialNome LIKE '%{0}%' AND ", FilterParser.Parse(_grupoGerencialNome)));
            }

            //
            // NomeIdentificacaoRapida
            //
            if (!string.IsNullOrEmpty(_nomeIdentificacaoRapida))
            {
                // Contains match on the quick-identification name.
                selectClause.Append(string.Format("NomeIdentificacaoRapida LIKE '%{0}%' AND ", FilterParser.Parse(_nomeIdentificacaoRapida)));
            }

            //
            // DataCadastroDe
            //
            if (!string.IsNullOrEmpty(_dataCadastroDe))
            {
                // MinValue serves as the "no usable date" sentinel for the check below.
                DateTime dataCadastroDe = DateTime.MinValue;

                // The Boolean result is ignored. On failure TryParse sets the out value to
                // default(DateTime), which is MinValue, so the next test also detects a failed
                // parse. Parsing uses the current thread culture, so the same text can parse
                // differently on machines with different culture settings.
                DateTime.TryParse(_dataCadastroDe, out dataCadastroDe);

                // This skips failed parses. Text that parses to exactly MinValue is skipped as
                // well. The "s" format writes a sortable, culture-independent timestamp. A date
                // entered without a time gives midnight, so the whole start day is included; a
                // date entered with a time keeps that time.
                if (dataCadastroDe != DateTime.MinValue)
                {
                    // Ajustar hora para 00:00:00
                    selectClause.Append(string.Format("DataCadastro >= '{0}' AND ", dataCadastroDe.ToString("s")));
                }
            }

            //
            // DataCadastroAte
            //
            if (!string.IsNullOrEmpty(_dataCadastroAte))
            {
                // MinValue again marks "no bound". It stays MinValue only if parsing fails.
                DateTime dataCadastroAte = DateTime.MinValue;

                // AddDays runs only after a successful parse, so an unparsable value never reaches
                // it.
                if (DateTime.TryParse(_dataCadastroAte, out dataCadastroAte))
                {
                    // This turns an inclusive end day into an exclusive bound. A day D at midnight
                    // becomes midnight of D+1, and the "<" below keeps every time on D, up to
                    // 23:59:59. A value on the last representable day makes AddDays throw
                    // ArgumentOutOfRangeException.
                    dataCadastroAte = dataCadastroAte.AddDays(1);
                }

                // Because the day is added before this test, a parse that yields MinValue itself
                // becomes MinValue plus one day and still produces a clause. Only a failed parse
                // is excluded.
                if (dataCadastroAte != DateTime.MinValue)
                {
                    // Ajustar hora para 00:00:00 do dia posterior
                    selectClause.Append(string.Format("DataCadastro < '{0}' AND ", dataCadastroAte.ToString("s")));
                }
            }

            //
            // ContatoNome
            //
            if (!string.IsNullOrEmpty(_contatoNome))
            {
                // Contains match on the contact name, joined with AND like the other specific
                // clauses.
                selectClause.Append(string.Format("ContatoNome LIKE '%{0}%' AND ", FilterParser.Parse(_contatoNome)));
            }

            //
            // ContatoCargo
            //
            if (!string.IsNullOrEmpty(_contatoCargo))
            {
                selectClause.Append(string.Format("ContatoCargo LIKE '%{0}%' AND ", FilterParser.Parse(_contatoCargo)));
            }

            //
            // Telefone1
            //
            if (!string.IsNullOrEmpty(_telefone1))
            {
                // Only the number column is matched here; its DDD has its own clause below.
                selectClause.Append(string.Format("Telefone1 LIKE '%{0}%' AND ", FilterParser.Parse(_telefone1)));
            }

            //
            // Telefone3DDD
            //
            if (!string.IsNullOrEmpty(_telefone3DDD))
            {
                // Telefone3DDD is matched by substring, so a one-digit value matches any DDD
                // containing that digit.
                selectClause.Append(string.Format("Telefone3DDD LIKE '%{0}%' AND ", FilterParser.Parse(_telefone3DDD)));
            }

            //
            // Telefone3
            //
            if (!string.IsNullOrEmpty(_telefone3))
            {
                selectClause.Append(string.Format("Telefone3 LIKE '%{0}%' AND ", FilterParser.Parse(_telefone3)));
            }

            //
            // Telefone2DDD
            //
            if (!string.IsNullOrEmpty(_telefone2DDD))
            {
                selectClause.Append(string.Format("Telefone2DDD LIKE '%{0}%' AND ", FilterParser.Parse(_telefone2DDD)));
            }

            //
            // Telefone2
            //
            if (!string.IsNullOrEmpty(_telefone2))
            {
                selectClause.Append(string.Format("Telefone2 LIKE '%{0}%' AND ", FilterParser.Parse(_telefone2)));
            }

            //
            // Telefone1DDD
            //
            if (!string.IsNullOrEmpty(_telefone1DDD))
            {
                // This is the last specific clause. Anything appended after it belongs to the
                // GenericFilter group.
                selectClause.Append(string.Format("Telefone1DDD LIKE '%{0}%' AND ", FilterParser.Parse(_telefone1DDD)));
            }

            //
            // Filtro Geral
            //
            if (_genericFilter != string.Empty)
            {
                // A null check is not needed because the setter never stores null. The text is
                // parsed once and reused for every column in the group.
                string filter = FilterParser.Parse(_genericFilter);

                // The parenthesis keeps the whole OR chain as one operand of the preceding AND.
                // Without it, "A AND B OR C" would bind as "(A AND B) OR C" and drop the specific
                // criteria for rows matching C. The " AND " left by the last specific clause sits
                // directly before this "(".
                selectClause.Append("(");

                // Filtros específicos
                selectClause.Append(string.Format("NomeFantasia LIKE '%{0}%' OR ", filter));
                // Each alternative ends with " OR " so the next can follow. The final " OR " is
                // removed after the string is built, leaving the closing parenthesis.
                selectClause.Append(string.Format("NomeRazaoSocial LIKE '%{0}%' OR ", filter));
                selectClause.Append(string.Format("CpfCnpj LIKE '%{0}%' OR ", filter));
                selectClause.Append(string.Format("InscricaoEstadual LIKE '%{0}%' OR ", filter));
                selectClause.Append(string.Format("InscricaoMunicipal LIKE '%{0}%' OR ", filter));
                selectClause.Append(string.Format("CEP LIKE '%{0}%' OR ", filter));
                selectClause.Append(string.Format("Logradouro LIKE '%{0}%' OR ", filter));
                selectClause.Append(string.Format("Numero LIKE '%{0}%' OR ", filter));
                selectClause.Append(string.Format("Complemento LIKE '%{0}%' OR ", filter));
                selectClause.Append(string.Format("Bairro LIKE '%{0}%' OR ", filter));
                selectClause.Append(string.Format("Municipio LIKE '%{0}%' OR ", filter));
                // Inside the group, UF, Ativo and the three phone Tipo columns are compared as
                // whole values without wildcards, matching how the specific UF and Ativo clauses
                // work. All other columns use contains.
                selectClause.Append(string.Format("UF LIKE '{0}' OR ", filter));
                selectClause.Append(string.Format("Email LIKE '%{0}%' OR ", filter));
                selectClause.Append(string.Format("Site LIKE '%{0}%' OR ", filter));
                selectClause.Append(string.Format("Ativo LIKE '{0}' OR ", filter));
                selectClause.Append(string.Format("NomeEnvio LIKE '%{0}%' OR ", filter));
                selectClause.Append(string.Format("EnderecoEmail LIKE '%{0}%' OR ", filter));
                selectClause.Append(string.Format("Usuario LIKE '%{0}%' OR ", filter));
                selectClause.Append(string.Format("Senha LIKE '%{0}%' OR ", filter));
                selectClause.Append(string.Format("ServidorSMTP LIKE '%{0}%' OR ", filter));
                selectClause.Append(string.Format("PortaSMTP LIKE '%{0}%' OR ", filter));
                selectClause.Append(string.Format("Observacoes LIKE '%{0}%' OR ", filter));
                // Only the group name is searched here. The Guid columns and the date column are
                // not part of the generic search.
                selectClause.Append(string.Format("GrupoGerencialNome LIKE '%{0}%' OR ", filter));
                selectClause.Append(string.Format("NomeIdentificacaoRapida LIKE '%{0}%' OR ", filter));
                selectClause.Append(string.Format("ContatoNome LIKE '%{0}%' OR ", filter));
                selectClause.Append(string.Format("ContatoCargo LIKE '%{0}%' OR ", filter));
                selectClause.Append(string.Format("Telefone1 LIKE '%{0}%' OR ", filter));
                selectClause.Append(string.Format("Telefone3Tipo LIKE '{0}' OR ", filter));
                selectClause.Append(string.Format("Telefone3DDD LIKE '%{0}%' OR ", filter));
                selectClause.Append(string.Format("Telefone3 LIKE '%{0}%' OR ", filter));
                selectClause.Append(string.Format("Telefone2Tipo LIKE '{0}' OR ", filter));
                selectClause.Append(string.Format("Telefone2DDD LIKE '%{0}%' OR ", filter));
                selectClause.Append(string.Format("Telefone2 LIKE '%{0}%' OR ", filter));
                selectClause.Append(string.Format("Telefone1Tipo LIKE '{0}' OR ", filter));
                selectClause.Append(string.Format("Telefone1DDD LIKE '%{0}%' OR ", filter));

                // The ")" comes right after the last " OR ", so the string ends in " OR )". The
                // trimming step below looks for that exact tail.
                selectClause.Append(")");
            }

            #endregion

            // At this point the string either is empty, ends with " AND " (no generic filter), or
            // ends with " OR )" (generic filter present). Only one of the two trims below can
            // apply.
            string sql = selectClause.ToString();

            // Eliminar o Ultimo "AND " caso ele tenha sido anexado
            if (sql != string.Empty &&
                sql.Substring((sql.Length - 5), 5) == " AND ")
            {
                // This cuts the five characters " AND ". For example, "UF LIKE 'SP' AND " (17
                // characters) loses its last 5 and becomes "UF LIKE 'SP'". Any non-empty result is
                // longer than five characters, so the Substring test cannot go out of range.
                sql = sql.Remove((sql.Length - 5), 5);
            }

            // Eliminar o Ultimo "OR " caso ele tenha sido anexado
            if (sql != string.Empty &&
                sql.Substring((sql.Length - 5), 5) == " OR )")
            {
                // This removes four characters starting five from the end, which takes out " OR "
                // and keeps ")". For example, "...Telefone1DDD LIKE '%x%' OR )" becomes
                // "...Telefone1DDD LIKE '%x%')".
                sql = sql.Remove((sql.Length - 5), 4);
            }

            // The result is cached so the Filter property returns it without rebuilding.
            _filter = sql;

            // When no criterion is set, this returns the empty string. A DataView given an empty
            // RowFilter shows all rows.
            return _filter;
        }

        #endregion
    }
}
