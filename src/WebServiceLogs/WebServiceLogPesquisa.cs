/*
 * Builds a text filter expression for searching web-service log records from a set of optional
 * criteria held on one CSLA business object. A caller creates the object with New, sets any
 * criteria properties it needs, then calls GetFilter; each non-empty or non-default criterion
 * becomes one clause, and the clauses are joined with AND. Setters keep every text field non-null
 * and raise CSLA change notification only when the value really changes. GetFilter also rewrites
 * the request date-range fields in place and caches its result in Filter, so Filter is only
 * current after GetFilter has run.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Csla;
using Csla.Data;
using System.Globalization;
using OtimizaCsla;

namespace PrincipalLibrary.WebServiceLogs
{
    /// <summary>
    /// Search-criteria object rather than a persisted record: it only holds criteria and turns them
    /// into a filter string. Each criterion is a private field with a public property, and
    /// GetFilter reads the fields directly rather than the properties.
    /// </summary>
    [Serializable()]
    public class WebServiceLogPesquisa : Csla.Core.BusinessBase, ISearchBase
    {
        #region Business Methods

        /// <summary>
        /// Last string produced by GetFilter; it stays empty until GetFilter is first called and is
        /// not refreshed when criteria change afterwards.
        /// </summary>
        private string _filter = String.Empty;
        /// <summary>
        /// Read-only view of the cached filter, so callers must call GetFilter again after changing
        /// any criterion to see the new expression.
        /// </summary>
        public string Filter
        {
            get { return _filter; }
        }
		private Guid _id = Guid.Empty;
		/// <summary>
		/// Marks Id as the primary key (and not an identity column) for data-binding designers that
		/// read DataObjectField metadata.
		/// </summary>
		[System.ComponentModel.DataObjectField(true, false)]
		public Guid Id
		{
			get { return _id; }
			// Guid criteria need no null handling because Guid is a value type; Guid.Empty means
			// "not filtered" and adds no clause in GetFilter.
			set
			{
				if (!_id.Equals(value))
				{
					_id = value;
					this.PropertyHasChanged("Id");
				}
			}
		}
		private string _servidorNome = String.Empty;
		public string ServidorNome
		{
			get { return _servidorNome; }
			set
			{
				// Null is normalised to empty so the field is never null; the Equals call below
				// depends on this, and GetFilter treats empty as "no criterion".
				if (value == null) value = String.Empty;
				// String.Equals is ordinal and case-sensitive, so assigning the same text again
				// skips PropertyHasChanged, while a change only in letter case still counts as a
				// change.
				if (!_servidorNome.Equals(value))
				{
					_servidorNome = value;
					// PropertyHasChanged is the CSLA hook that marks the object dirty and raises
					// property-change notification for bound controls.
					this.PropertyHasChanged("ServidorNome");
				}
			}
		}
		private string _servidorAplicacaoNome = String.Empty;
		public string ServidorAplicacaoNome
		{
			get { return _servidorAplicacaoNome; }
			set
			{
				if (value == null) value = String.Empty;
				if (!_servidorAplicacaoNome.Equals(value))
				{
					_servidorAplicacaoNome = value;
					this.PropertyHasChanged("ServidorAplicacaoNome");
				}
			}
		}
		private string _servidorAplicacaoVersao = String.Empty;
		public string ServidorAplicacaoVersao
		{
			get { return _servidorAplicacaoVersao; }
			set
			{
				if (value == null) value = String.Empty;
				if (!_servidorAplicacaoVersao.Equals(value))
				{
					_servidorAplicacaoVersao = value;
					this.PropertyHasChanged("ServidorAplicacaoVersao");
				}
			}
		}
		private string _clienteIp = String.Empty;
		public string ClienteIp
		{
			get { return _clienteIp; }
			set
			{
				if (value == null) value = String.Empty;
				if (!_clienteIp.Equals(value))
				{
					_clienteIp = value;
					this.PropertyHasChanged("ClienteIp");
				}
			}
		}
		/// <summary>
		/// Client identifier criterion; like Id, it produces an exact-match clause only when it is
		/// not Guid.Empty.
		/// </summary>
		private Guid _clienteId = Guid.Empty;
		public Guid ClienteId
		{
			get { return _clienteId; }
			set
			{
				if (!_clienteId.Equals(value))
				{
					_clienteId = value;
					this.PropertyHasChanged("ClienteId");
				}
			}
		}
		private Guid _autenticacaoId = Guid.Empty;
		public Guid AutenticacaoId
		{
			get { return _autenticacaoId; }
			set
			{
				if (!_autenticacaoId.Equals(value))
				{
					_autenticacaoId = value;
					this.PropertyHasChanged("AutenticacaoId");
				}
			}
		}
		private string _autenticacaoLogin = String.Empty;
		public string AutenticacaoLogin
		{
			get { return _autenticacaoLogin; }
			set
			{
				if (value == null) value = String.Empty;
				if (!_autenticacaoLogin.Equals(value))
				{
					_autenticacaoLogin = value;
					this.PropertyHasChanged("AutenticacaoLogin");
				}
			}
		}
		private string _clienteAplicacaoVersao = String.Empty;
		public string ClienteAplicacaoVersao
		{
			get { return _clienteAplicacaoVersao; }
			set
			{
				if (value == null) value = String.Empty;
				if (!_clienteAplicacaoVersao.Equals(value))
				{
					_clienteAplicacaoVersao = value;
					this.PropertyHasChanged("ClienteAplicacaoVersao");
				}
			}
		}
		private string _clienteAplicacaoNome = String.Empty;
		public string ClienteAplicacaoNome
		{
			get { return _clienteAplicacaoNome; }
			set
			{
				if (value == null) value = String.Empty;
				if (!_clienteAplicacaoNome.Equals(value))
				{
					_clienteAplicacaoNome = value;
					this.PropertyHasChanged("ClienteAplicacaoNome");
				}
			}
		}
		private string _clienteEstacaoNome = String.Empty;
		public string ClienteEstacaoNome
		{
			get { return _clienteEstacaoNome; }
			set
			{
				if (value == null) value = String.Empty;
				if (!_clienteEstacaoNome.Equals(value))
				{
					_clienteEstacaoNome = value;
					this.PropertyHasChanged("ClienteEstacaoNome");
				}
			}
		}
		private string _clienteVersaoSO = String.Empty;
		public string ClienteVersaoSO
		{
			get { return _clienteVersaoSO; }
			set
			{
				if (value == null) value = String.Empty;
				if (!_clienteVersaoSO.Equals(value))
				{
					_clienteVersaoSO = value;
					this.PropertyHasChanged("ClienteVersaoSO");
				}
			}
		}
        /// <summary>
        /// Start of the request date range, kept as text and parsed with the current culture only
        /// inside GetFilter. GetFilter overwrites this field with a rebuilt date-and-time string
        /// when HoraInicial is not "00:00:00".
        /// </summary>
        private string _solicitacaoDataHoraDe = String.Empty;
        public string SolicitacaoDataHoraDe
		{
            get { return _solicitacaoDataHoraDe; }
			set
			{
				if (value == null) value = String.Empty;
                if (!_solicitacaoDataHoraDe.Equals(value))
				{
                    _solicitacaoDataHoraDe = value;
					this.PropertyHasChanged("SolicitacaoDataHoraDe");
				}
			}
		}
        /// <summary>
        /// Parses the stored start text each time it is read. When the text is empty or unparsable,
        /// TryParse leaves DateTime.MinValue, so callers must treat MinValue as "no date".
        /// </summary>
        public DateTime DataSolicitacao
        {
            get
            {
                DateTime dataSolicitacao = DateTime.MinValue;
                DateTime.TryParse(_solicitacaoDataHoraDe, out dataSolicitacao);
                return dataSolicitacao;
            }
        }
        /// <summary>
        /// End of the request date range. GetFilter replaces this value with the start text
        /// whenever the start is non-empty, so a value set here only takes effect when
        /// SolicitacaoDataHoraDe is empty.
        /// </summary>
        private string _solicitacaoDataHoraAte = String.Empty;
        public string SolicitacaoDataHoraAte
        {
            get { return _solicitacaoDataHoraAte; }
            set
            {
                if (value == null) value = String.Empty;
                if (!_solicitacaoDataHoraAte.Equals(value))
                {
                    _solicitacaoDataHoraAte = value;
                    this.PropertyHasChanged("SolicitacaoDataHoraAte");
                }
            }
        }
        /// <summary>
        /// "00:00:00" is the sentinel for "no start time"; only a different value makes GetFilter
        /// replace the time of the start day. The setter does not normalise null.
        /// </summary>
        private string _horaInicial = "00:00:00";
        public string HoraInicial
        {
            get { return _horaInicial; }
            set
            {
                if (!_horaInicial.Equals(value))
                {
                    _horaInicial = value;
                    this.PropertyHasChanged("HoraInicial");
                }
            }
        }
        /// <summary>
        /// Same sentinel rule as HoraInicial, applied to the end of the request range; at
        /// "00:00:00" the end bound stays at the last second of the day.
        /// </summary>
        private string _horaFinal = "00:00:00";
        public string HoraFinal
        {
            get { return _horaFinal; }
            set
            {
                if (!_horaFinal.Equals(value))
                {
                    _horaFinal = value;
                    this.PropertyHasChanged("HoraFinal");
                }
            }
        }
        /// <summary>
        /// Start of the response date range, parsed in GetFilter into an inclusive lower bound with
        /// no time-of-day adjustment.
        /// </summary>
        private string _respostaDataHoraDe = String.Empty;
		public string RespostaDataHoraDe
		{
			get { return _respostaDataHoraDe; }
			set
			{
				if (value == null) value = String.Empty;
				if (!_respostaDataHoraDe.Equals(value))
				{
					_respostaDataHoraDe = value;
					this.PropertyHasChanged("RespostaDataHoraDe");
				}
			}
		}
		/// <summary>
		/// End of the response range; GetFilter adds one day to it and uses a strict less-than, so
		/// the whole parsed day is included.
		/// </summary>
		private string _respostaDataHoraAte = String.Empty;
		public string RespostaDataHoraAte
		{
			get { return _respostaDataHoraAte; }
			set
			{
				if (value == null) value = String.Empty;
				if (!_respostaDataHoraAte.Equals(value))
				{
					_respostaDataHoraAte = value;
					this.PropertyHasChanged("RespostaDataHoraAte");
				}
			}
		}
		private string _tempoProcessamento = String.Empty;
		public string TempoProcessamento
		{
			get { return _tempoProcessamento; }
			set
			{
				if (value == null) value = String.Empty;
				if (!_tempoProcessamento.Equals(value))
				{
					_tempoProcessamento = value;
					this.PropertyHasChanged("TempoProcessamento");
				}
			}
		}
		private string _retornoCodigo = String.Empty;
		public string RetornoCodigo
		{
			get { return _retornoCodigo; }
			set
			{
				if (value == null) value = String.Empty;
				if (!_retornoCodigo.Equals(value))
				{
					_retornoCodigo = value;
					this.PropertyHasChanged("RetornoCodigo");
				}
			}
		}
		private string _retornoDescricao = String.Empty;
		public string RetornoDescricao
		{
			get { return _retornoDescricao; }
			set
			{
				if (value == null) value = String.Empty;
				if (!_retornoDescricao.Equals(value))
				{
					_retornoDescricao = value;
					this.PropertyHasChanged("RetornoDescricao");
				}
			}
		}
		private string _erroCodigo = String.Empty;
		public string ErroCodigo
		{
			get { return _erroCodigo; }
			set
			{
				if (value == null) value = String.Empty;
				if (!_erroCodigo.Equals(value))
				{
					_erroCodigo = value;
					this.PropertyHasChanged("ErroCodigo");
				}
			}
		}
		private string _erroDescricao = String.Empty;
		public string ErroDescricao
		{
			get { return _erroDescricao; }
			set
			{
				if (value == null) value = String.Empty;
				if (!_erroDescricao.Equals(value))
				{
					_erroDescricao = value;
					this.PropertyHasChanged("ErroDescricao");
				}
			}
		}
		private string _erroStackTrace = String.Empty;
		public string ErroStackTrace
		{
			get { return _erroStackTrace; }
			set
			{
				if (value == null) value = String.Empty;
				if (!_erroStackTrace.Equals(value))
				{
					_erroStackTrace = value;
					this.PropertyHasChanged("ErroStackTrace");
				}
			}
		}
		private string _httpMensagemSolicitacao = String.Empty;
		public string HttpMensagemSolicitacao
		{
			get { return _httpMensagemSolicitacao; }
			set
			{
				if (value == null) value = String.Empty;
				if (!_httpMensagemSolicitacao.Equals(value))
				{
					_httpMensagemSolicitacao = value;
					this.PropertyHasChanged("HttpMensagemSolicitacao");
				}
			}
		}
		private string _httpMensagemResposta = String.Empty;
		public string HttpMensagemResposta
		{
			get { return _httpMensagemResposta; }
			set
			{
				if (value == null) value = String.Empty;
				if (!_httpMensagemResposta.Equals(value))
				{
					_httpMensagemResposta = value;
					this.PropertyHasChanged("HttpMensagemResposta");
				}
			}
		}
		private string _httpUrlSolicitacao = String.Empty;
		public string HttpUrlSolicitacao
		{
			get { return _httpUrlSolicitacao; }
			set
			{
				if (value == null) value = String.Empty;
				if (!_httpUrlSolicitacao.Equals(value))
				{
					_httpUrlSolicitacao = value;
					this.PropertyHasChanged("HttpUrlSolicitacao");
				}
			}
		}
		/// <summary>
		/// Sizes are held and matched as text with LIKE, so a numeric value such as 1024 is
		/// compared as the string produced by FilterParser.Parse, not as a number.
		/// </summary>
		private string _conteudoSolicitacaoTamanho = String.Empty;
		public string ConteudoSolicitacaoTamanho
		{
			get { return _conteudoSolicitacaoTamanho; }
			set
			{
				if (value == null) value = String.Empty;
				if (!_conteudoSolicitacaoTamanho.Equals(value))
				{
					_conteudoSolicitacaoTamanho = value;
					this.PropertyHasChanged("ConteudoSolicitacaoTamanho");
				}
			}
		}
		private string _conteudoRespostaTamanho = String.Empty;
		public string ConteudoRespostaTamanho
		{
			get { return _conteudoRespostaTamanho; }
			set
			{
				if (value == null) value = String.Empty;
				if (!_conteudoRespostaTamanho.Equals(value))
				{
					_conteudoRespostaTamanho = value;
					this.PropertyHasChanged("ConteudoRespostaTamanho");
				}
			}
		}
		private string _verboHTTP = String.Empty;
		public string VerboHTTP
		{
			get { return _verboHTTP; }
			set
			{
				if (value == null) value = String.Empty;
				if (!_verboHTTP.Equals(value))
				{
					_verboHTTP = value;
					this.PropertyHasChanged("VerboHTTP");
				}
			}
		}
		private string _metodoWeb = String.Empty;
		public string MetodoWeb
		{
			get { return _metodoWeb; }
			set
			{
				if (value == null) value = String.Empty;
				if (!_metodoWeb.Equals(value))
				{
					_metodoWeb = value;
					this.PropertyHasChanged("MetodoWeb");
				}
			}
		}
		private string _provedor = String.Empty;
		public string Provedor
		{
			get { return _provedor; }
			set
			{
				if (value == null) value = String.Empty;
				if (!_provedor.Equals(value))
				{
					_provedor = value;
					this.PropertyHasChanged("Provedor");
				}
			}
		}
		private string _provedorMetodoWeb = String.Empty;
		public string ProvedorMetodoWeb
		{
			get { return _provedorMetodoWeb; }
			set
			{
				if (value == null) value = String.Empty;
				if (!_provedorMetodoWeb.Equals(value))
				{
					_provedorMetodoWeb = value;
					this.PropertyHasChanged("ProvedorMetodoWeb");
				}
			}
		}
		private string _provedorMensagemSolicitacao = String.Empty;
		public string ProvedorMensagemSolicitacao
		{
			get { return _provedorMensagemSolicitacao; }
			set
			{
				if (value == null) value = String.Empty;
				if (!_provedorMensagemSolicitacao.Equals(value))
				{
					_provedorMensagemSolicitacao = value;
					this.PropertyHasChanged("ProvedorMensagemSolicitacao");
				}
			}
		}
		private string _provedorMensagemResposta = String.Empty;
		public string ProvedorMensagemResposta
		{
			get { return _provedorMensagemResposta; }
			set
			{
				if (value == null) value = String.Empty;
				if (!_provedorMensagemResposta.Equals(value))
				{
					_provedorMensagemResposta = value;
					this.PropertyHasChanged("ProvedorMensagemResposta");
				}
			}
		}
		private string _provedorConteudoSolicitacaoTamanho = String.Empty;
		public string ProvedorConteudoSolicitacaoTamanho
		{
			get { return _provedorConteudoSolicitacaoTamanho; }
			set
			{
				if (value == null) value = String.Empty;
				if (!_provedorConteudoSolicitacaoTamanho.Equals(value))
				{
					_provedorConteudoSolicitacaoTamanho = value;
					this.PropertyHasChanged("ProvedorConteudoSolicitacaoTamanho");
				}
			}
		}
		private string _provedorConteudoRespostaTamanho = String.Empty;
		public string ProvedorConteudoRespostaTamanho
		{
			get { return _provedorConteudoRespostaTamanho; }
			set
			{
				if (value == null) value = String.Empty;

                if (!_provedorConteudoRespostaTamanho.Equals(value))
				{
					_provedorConteudoRespostaTamanho = value;
					this.PropertyHasChanged("ProvedorConteudoRespostaTamanho");
				}
			}
		}
		private string _provedorUrlSolicitacao = String.Empty;
		public string ProvedorUrlSolicitacao
		{
			get { return _provedorUrlSolicitacao; }
			set
			{
				if (value == null) value = String.Empty;
				if (!_provedorUrlSolicitacao.Equals(value))
				{
					_provedorUrlSolicitacao = value;
					this.PropertyHasChanged("ProvedorUrlSolicitacao");
				}
			}
		}
		private string _provedorVerboHTTP = String.Empty;
		public string ProvedorVerboHTTP
		{
			get { return _provedorVerboHTTP; }
			set
			{
				if (value == null) value = String.Empty;
				if (!_provedorVerboHTTP.Equals(value))
				{
					_provedorVerboHTTP = value;
					this.PropertyHasChanged("ProvedorVerboHTTP");
				}
			}
		}
		private string _tempoProcessamentoRemoto = String.Empty;
		public string TempoProcessamentoRemoto
		{
			get { return _tempoProcessamentoRemoto; }
			set
			{
				if (value == null) value = String.Empty;
				if (!_tempoProcessamentoRemoto.Equals(value))
				{
					_tempoProcessamentoRemoto = value;
					this.PropertyHasChanged("TempoProcessamentoRemoto");
				}
			}
		}
		private string _login = String.Empty;
		public string Login
		{
			get { return _login; }
			set
			{
				if (value == null) value = String.Empty;
				if (!_login.Equals(value))
				{
					_login = value;
					this.PropertyHasChanged("Login");
				}
			}
		}
		private string _cPF_CNPJ = String.Empty;
		public string CPF_CNPJ
		{
			get { return _cPF_CNPJ; }
			set
			{
				if (value == null) value = String.Empty;
				if (!_cPF_CNPJ.Equals(value))
				{
					_cPF_CNPJ = value;
					this.PropertyHasChanged("CPF_CNPJ");
				}
			}
		}
		private string _nome_RazaoSocial = String.Empty;
		public string Nome_RazaoSocial
		{
			get { return _nome_RazaoSocial; }
			set
			{
				if (value == null) value = String.Empty;
				if (!_nome_RazaoSocial.Equals(value))
				{
					_nome_RazaoSocial = value;
					this.PropertyHasChanged("Nome_RazaoSocial");
				}
			}
		}
		private string _cpf = String.Empty;
		public string Cpf
		{
			get { return _cpf; }
			set
			{
				if (value == null) value = String.Empty;
				if (!_cpf.Equals(value))
				{
					_cpf = value;
					this.PropertyHasChanged("Cpf");
				}
			}
		}
		private string _nome = String.Empty;
		public string Nome
		{
			get { return _nome; }
			set
			{
				if (value == null) value = String.Empty;
				if (!_nome.Equals(value))
				{
					_nome = value;
					this.PropertyHasChanged("Nome");
				}
			}
		}
        /// <summary>
        /// Free-text criterion that GetFilter searches across many columns at once inside one
        /// parenthesised OR group.
        /// </summary>
        private string _genericFilter = String.Empty;
        public string GenericFilter
        {
            get { return _genericFilter; }
            set
            {
                if (value == null) value = String.Empty;
                if (!_genericFilter.Equals(value))
                {
                    _genericFilter = value;
                    this.PropertyHasChanged("GenericFilter");
                }
            }
        }
        private string _uf = String.Empty;
        public string UF
        {
            get { return _uf; }
            set
            {
                if (value == null) value = String.Empty;
                if (!_uf.Equals(value))
                {
                    _uf = value;
                    this.PropertyHasChanged("UF");
                }
            }
        }
        /// <summary>
        /// Adds a numeric RetornoCodigo &gt; 0 clause when true. The setter stores the value
        /// without calling PropertyHasChanged, so no dirty flag or change notification follows.
        /// </summary>
        private bool _isRetornoCodigoNotZero = false;
        public bool IsRetornoCodigoNotZero
        {
            get { return _isRetornoCodigoNotZero; }
            set
            {
                if (!_isRetornoCodigoNotZero.Equals(value))
                {
                    _isRetornoCodigoNotZero = value;
                }
            }
        }
        private string _servidorBancoDados = "TODOS";
        public string ServidorBancoDados
        {
            get { return _servidorBancoDados; }
            set
            {
                if (value == null) value = String.Empty;
                if (!_servidorBancoDados.Equals(value))
                {
                    _servidorBancoDados = value;
                    this.PropertyHasChanged("ServidorBancoDados");
                }
            }
        }
        #endregion

        #region Factory Methods

        /// <summary>
        /// Private so that instances come only from the factory method below, following the CSLA
        /// factory pattern.
        /// </summary>
        private WebServiceLogPesquisa() { /* require use of factory methods */ }

        /// <summary>
        /// Returns a fresh object with all criteria at their defaults, which makes GetFilter return
        /// an empty string.
        /// </summary>
        public static WebServiceLogPesquisa New()
        {
            return new WebServiceLogPesquisa();
        }
        #endregion


        #region Methods

        /// <summary>
        /// Appends one clause per active criterion in a fixed order, then the optional generic OR
        /// group, trims the trailing joiner and stores the result in _filter. Calling it has side
        /// effects on the request date-range fields, so repeated calls read the rewritten values.
        /// </summary>
        public string GetFilter()
        {
            // Every clause is written with a trailing " AND " so clauses can be appended without
            // tracking whether one came first; the surplus joiner is removed once at the end.
            System.Text.StringBuilder str = new System.Text.StringBuilder();

            #region Solicitacao DataHoraSolicitacao DateRange
            // The request date range is driven by the start field: when it is set, both bounds
            // come from that same day.
            if (!String.IsNullOrEmpty(_solicitacaoDataHoraDe))
            {
                // Copies the start text into the end field, so the end bound built below always
                // falls on the start day and any earlier end value is lost.
                _solicitacaoDataHoraAte = _solicitacaoDataHoraDe;
                DateTime dataInicial = DateTime.MinValue;
                // TryParse uses the current culture; on failure it yields DateTime.MinValue, which
                // the check below turns into "no lower bound".
                DateTime.TryParse(_solicitacaoDataHoraDe, out dataInicial);

                if(!_horaInicial.Equals("00:00:00"))
                {
                    // Rebuilds the start as day plus the chosen time and parses it again; for a
                    // day D and HoraInicial "08:30:00" the bound becomes D at 08:30:00. The "/" in
                    // the format is the culture's date separator, so the re-parse depends on the
                    // culture reading day before month.
                    _solicitacaoDataHoraDe = dataInicial.ToString("dd/MM/yyyy") + " " + HoraInicial;
                    DateTime.TryParse(_solicitacaoDataHoraDe, out dataInicial);
                }
                
                if (dataInicial != DateTime.MinValue)
                {
                    // The "s" pattern writes a sortable yyyy-MM-ddTHH:mm:ss value, so the bound
                    // does not depend on the culture's display format.
                    str.Append(String.Format("SolicitacaoDataHora >= '{0}' AND ", dataInicial.ToString("s")));
                }
            }
            if (!String.IsNullOrEmpty(_solicitacaoDataHoraAte))
            {
                DateTime dataFinal = DateTime.MinValue;
                // dataValida is kept because the day arithmetic below would turn a failed parse
                // (MinValue) into a value that is no longer MinValue, which the later check alone
                // could not reject.
                bool dataValida = DateTime.TryParse(_solicitacaoDataHoraAte, out dataFinal);

                // Moves the end to the last second of its day: the time is dropped, one day is
                // added and one second is removed, so day D gives D at 23:59:59.
                DateTime diaSeguinte = dataFinal.Date;
                diaSeguinte = diaSeguinte.AddDays(1);
                dataFinal = diaSeguinte.AddSeconds(-1);
                
                if (!_horaFinal.Equals("00:00:00"))
                {
                    // With HoraFinal "17:45:00", the end becomes day D at 17:45:00 instead of
                    // 23:59:59; a failed re-parse leaves MinValue and drops the end bound.
                    _solicitacaoDataHoraAte = dataFinal.ToString("dd/MM/yyyy") + " " + HoraFinal;
                    DateTime.TryParse(_solicitacaoDataHoraAte, out dataFinal);
                }

                // Both conditions must hold: the original text parsed and the final value is still
                // a real date.
                if (dataValida && dataFinal != DateTime.MinValue)
                {
                    str.Append(String.Format("SolicitacaoDataHora <= '{0}' AND ", dataFinal.ToString("s")));
                }
            }
            #endregion
		if (_id != Guid.Empty)
			{
				// Guid criteria become exact-match clauses using the Guid's default hyphenated
				// text.
				str.Append(String.Format("Id = '{0}' AND ", _id));
			}
			if (!String.IsNullOrEmpty(_servidorNome))
			{
				// Text criteria use LIKE with whatever FilterParser.Parse returns; no % is added
				// here, so partial matching depends only on the Parse output.
				str.Append(String.Format("ServidorNome LIKE '{0}' AND ", FilterParser.Parse(_servidorNome)));
			}
			if (!String.IsNullOrEmpty(_servidorAplicacaoNome))
			{
				str.Append(String.Format("ServidorAplicacaoNome LIKE '{0}' AND ", FilterParser.Parse(_servidorAplicacaoNome)));
			}
			if (!String.IsNullOrEmpty(_servidorAplicacaoVersao))
			{
				str.Append(String.Format("ServidorAplicacaoVersao LIKE '{0}' AND ", FilterParser.Parse(_servidorAplicacaoVersao)));
			}
			if (!String.IsNullOrEmpty(_clienteIp))
			{
				str.Append(String.Format("ClienteIp LIKE '{0}' AND ", FilterParser.Parse(_clienteIp)));
			}
			if (_autenticacaoId != Guid.Empty)
			{
				str.Append(String.Format("AutenticacaoId = '{0}' AND ", _autenticacaoId));
			}
			if (_clienteId != Guid.Empty)
			{
				str.Append(String.Format("ClienteId = '{0}' AND ", _clienteId));
			}
			if (!String.IsNullOrEmpty(_autenticacaoLogin))
			{
				str.Append(String.Format("AutenticacaoLogin LIKE '{0}' AND ", FilterParser.Parse(_autenticacaoLogin)));
			}
			if (!String.IsNullOrEmpty(_clienteAplicacaoVersao))
			{
				str.Append(String.Format("ClienteAplicacaoVersao LIKE '{0}' AND ", FilterParser.Parse(_clienteAplicacaoVersao)));
			}
			if (!String.IsNullOrEmpty(_clienteAplicacaoNome))
			{
				// Unlike its neighbours, this criterion uses = rather than LIKE, so any LIKE
				// wildcards in the parsed value are matched literally.
				str.Append(String.Format("ClienteAplicacaoNome = '{0}' AND ", FilterParser.Parse(_clienteAplicacaoNome)));
			}
			if (!String.IsNullOrEmpty(_clienteEstacaoNome))
			{
				str.Append(String.Format("ClienteEstacaoNome LIKE '{0}' AND ", FilterParser.Parse(_clienteEstacaoNome)));
			}
			if (!String.IsNullOrEmpty(_clienteVersaoSO))
			{
				str.Append(String.Format("ClienteVersaoSO LIKE '{0}' AND ", FilterParser.Parse(_clienteVersaoSO)));
			}
			if (!String.IsNullOrEmpty(_respostaDataHoraDe))
			{
				DateTime dateFilter = DateTime.MinValue;
				// An unparsable value leaves MinValue and adds no lower bound for the response
				// date.
				DateTime.TryParse(_respostaDataHoraDe, out dateFilter);
				if (dateFilter != DateTime.MinValue)
				{
					str.Append(String.Format("RespostaDataHora >= '{0}' AND ", dateFilter.ToString("s")));
				}
			}
			if (!String.IsNullOrEmpty(_respostaDataHoraAte))
			{
				DateTime dateFilter = DateTime.MinValue;
				// Only a successful parse moves the date forward; a failed parse stays at MinValue
				// and is skipped below.
				if (DateTime.TryParse(_respostaDataHoraAte, out dateFilter))
				{
					// With an exclusive "<" and one added day, a value parsed as day D at midnight
					// admits every response on D up to, but not including, the next midnight.
					dateFilter = dateFilter.AddDays(1);
				}
				if (dateFilter != DateTime.MinValue)
				{
					str.Append(String.Format("RespostaDataHora < '{0}' AND ", dateFilter.ToString("s")));
				}
			}
			if (!String.IsNullOrEmpty(_tempoProcessamento))
			{
				str.Append(String.Format("TempoProcessamento LIKE '{0}' AND ", FilterParser.Parse(_tempoProcessamento)));
			}
			if (!String.IsNullOrEmpty(_retornoCodigo))
			{
				str.Append(String.Format("RetornoCodigo LIKE '{0}' AND ", FilterParser.Parse(_retornoCodigo)));
			}
			if (!String.IsNullOrEmpty(_retornoDescricao))
			{
				str.Append(String.Format("RetornoDescricao LIKE '{0}' AND ", FilterParser.Parse(_retornoDescricao)));
			}
			if (!String.IsNullOrEmpty(_erroCodigo))
			{
				str.Append(String.Format("ErroCodigo LIKE '{0}' AND ", FilterParser.Parse(_erroCodigo)));
			}
			if (!String.IsNullOrEmpty(_erroDescricao))
			{
				str.Append(String.Format("ErroDescricao LIKE '{0}' AND ", FilterParser.Parse(_erroDescricao)));
			}
			if (!String.IsNullOrEmpty(_erroStackTrace))
			{
				str.Append(String.Format("ErroStackTrace LIKE '{0}' AND ", FilterParser.Parse(_erroStackTrace)));
			}
			if (!String.IsNullOrEmpty(_httpMensagemSolicitacao))
			{
				str.Append(String.Format("HttpMensagemSolicitacao LIKE '{0}' AND ", FilterParser.Parse(_httpMensagemSolicitacao)));
			}
			if (!String.IsNullOrEmpty(_httpMensagemResposta))
			{
				str.Append(String.Format("HttpMensagemResposta LIKE '{0}' AND ", FilterParser.Parse(_httpMensagemResposta)));
			}
			if (!String.IsNullOrEmpty(_httpUrlSolicitacao))
			{
				str.Append(String.Format("HttpUrlSolicitacao LIKE '{0}' AND ", FilterParser.Parse(_httpUrlSolicitacao)));
			}
			if (!String.IsNullOrEmpty(_conteudoSolicitacaoTamanho))
			{
				str.Append(String.Format("ConteudoSolicitacaoTamanho LIKE '{0}' AND ", FilterParser.Parse(_conteudoSolicitacaoTamanho)));
			}
			if (!String.IsNullOrEmpty(_conteudoRespostaTamanho))
			{
				str.Append(String.Format("ConteudoRespostaTamanho LIKE '{0}' AND ", FilterParser.Parse(_conteudoRespostaTamanho)));
			}
			if (!String.IsNullOrEmpty(_verboHTTP))
			{
				str.Append(String.Format("VerboHTTP LIKE '{0}' AND ", FilterParser.Parse(_verboHTTP)));
			}
			if (!String.IsNullOrEmpty(_metodoWeb))
			{
				str.Append(String.Format("MetodoWeb LIKE '{0}' AND ", FilterParser.Parse(_metodoWeb)));
			}
			if (!String.IsNullOrEmpty(_provedor))
			{
				str.Append(String.Format("Provedor LIKE '{0}' AND ", FilterParser.Parse(_provedor)));
			}
			if (!String.IsNullOrEmpty(_provedorMetodoWeb))
			{
				str.Append(String.Format("ProvedorMetodoWeb LIKE '{0}' AND ", FilterParser.Parse(_provedorMetodoWeb)));
			}
			if (!String.IsNullOrEmpty(_provedorMensagemSolicitacao))
			{
				str.Append(String.Format("ProvedorMensagemSolicitacao LIKE '{0}' AND ", FilterParser.Parse(_provedorMensagemSolicitacao)));
			}
			if (!String.IsNullOrEmpty(_provedorMensagemResposta))
			{
				str.Append(String.Format("ProvedorMensagemResposta LIKE '{0}' AND ", FilterParser.Parse(_provedorMensagemResposta)));
			}
			if (!String.IsNullOrEmpty(_provedorConteudoSolicitacaoTamanho))
			{
				str.Append(String.Format("ProvedorConteudoSolicitacaoTamanho LIKE '{0}' AND ", FilterParser.Parse(_provedorConteudoSolicitacaoTamanho)));
			}
			if (!String.IsNullOrEmpty(_provedorConteudoRespostaTamanho))
			{
				str.Append(String.Format("ProvedorConteudoRespostaTamanho LIKE '{0}' AND ", FilterParser.Parse(_provedorConteudoRespostaTamanho)));
			}
			if (!String.IsNullOrEmpty(_provedorUrlSolicitacao))
			{
				str.Append(String.Format("ProvedorUrlSolicitacao LIKE '{0}' AND ", FilterParser.Parse(_provedorUrlSolicitacao)));
			}
			if (!String.IsNullOrEmpty(_provedorVerboHTTP))
			{
				str.Append(String.Format("ProvedorVerboHTTP LIKE '{0}' AND ", FilterParser.Parse(_provedorVerboHTTP)));
			}
			if (!String.IsNullOrEmpty(_login))
			{
				str.Append(String.Format("Login LIKE '{0}' AND ", FilterParser.Parse(_login)));
			}
			if (!String.IsNullOrEmpty(_cPF_CNPJ))
			{
				str.Append(String.Format("CPF_CNPJ LIKE '{0}' AND ", FilterParser.Parse(_cPF_CNPJ)));
			}
			if (!String.IsNullOrEmpty(_nome_RazaoSocial))
			{
				str.Append(String.Format("Nome_RazaoSocial LIKE '{0}' AND ", FilterParser.Parse(_nome_RazaoSocial)));
			}
			if (!String.IsNullOrEmpty(_cpf))
			{
				str.Append(String.Format("Cpf LIKE '{0}' AND ", FilterParser.Parse(_cpf)));
			}
			if (!String.IsNullOrEmpty(_nome))
			{
				str.Append(String.Format("Nome LIKE '{0}' AND ", FilterParser.Parse(_nome)));
			}
            if(!String.IsNullOrEmpty(_uf))
            {
                str.Append(String.Format("UF LIKE '{0}' AND ", FilterParser.Parse(_uf)));
            }
            if (_isRetornoCodigoNotZero)
            {
                // Written without quotes as a numeric comparison, unlike the LIKE clause that
                // RetornoCodigo itself produces.
                str.Append("RetornoCodigo > 0 AND ");
            }

            // The generic group is appended last and has no trailing " AND ", so it is joined to
            // the earlier clauses by the joiner the preceding clause already carries.
            if (_genericFilter != String.Empty)
            {
                // The value is parsed once and reused in every column test of the group.
                string filter = FilterParser.Parse(_genericFilter);

                // Abre separador de campos
                str.Append("(");

                #region Filtros
                // Most columns are wrapped in % on both sides for a contains-match; for
                // GenericFilter "abc" each produces a clause like ServidorNome LIKE '%abc%' OR
                // with the parsed text.
                str.Append(String.Format("ServidorNome LIKE '%{0}%' OR ", filter));
                str.Append(String.Format("ServidorAplicacaoNome LIKE '%{0}%' OR ", filter));
                str.Append(String.Format("ServidorAplicacaoVersao LIKE '%{0}%' OR ", filter));
                str.Append(String.Format("ClienteIp LIKE '%{0}%' OR ", filter));
                str.Append(String.Format("AutenticacaoLogin LIKE '%{0}%' OR ", filter));
                str.Append(String.Format("ClienteAplicacaoVersao LIKE '%{0}%' OR ", filter));
                str.Append(String.Format("ClienteAplicacaoNome LIKE '%{0}%' OR ", filter));
                str.Append(String.Format("ClienteEstacaoNome LIKE '%{0}%' OR ", filter));
                str.Append(String.Format("ClienteVersaoSO LIKE '%{0}%' OR ", filter));
                // The code and size columns (RetornoCodigo, ErroCodigo,
                // ConteudoSolicitacaoTamanho, ConteudoRespostaTamanho) get no % wrapping, so they
                // match the whole value only.
                str.Append(String.Format("RetornoCodigo LIKE '{0}' OR ", filter));
                str.Append(String.Format("RetornoDescricao LIKE '%{0}%' OR ", filter));
                str.Append(String.Format("ErroCodigo LIKE '{0}' OR ", filter));
                str.Append(String.Format("ErroDescricao LIKE '%{0}%' OR ", filter));
                str.Append(String.Format("ErroStackTrace LIKE '%{0}%' OR ", filter));
                str.Append(String.Format("HttpMensagemSolicitacao LIKE '%{0}%' OR ", filter));
                str.Append(String.Format("HttpMensagemResposta LIKE '%{0}%' OR ", filter));
                str.Append(String.Format("HttpUrlSolicitacao LIKE '%{0}%' OR ", filter));
                str.Append(String.Format("ConteudoSolicitacaoTamanho LIKE '{0}' OR ", filter));
                str.Append(String.Format("ConteudoRespostaTamanho LIKE '{0}' OR ", filter));
                str.Append(String.Format("VerboHTTP LIKE '%{0}%' OR ", filter));
                str.Append(String.Format("MetodoWeb LIKE '%{0}%' OR ", filter));
                str.Append(String.Format("Provedor LIKE '%{0}%' OR ", filter));
                str.Append(String.Format("ProvedorMetodoWeb LIKE '%{0}%' OR ", filter));
                str.Append(String.Format("ProvedorMensagemSolicitacao LIKE '%{0}%' OR ", filter));
                str.Append(String.Format("ProvedorMensagemResposta LIKE '%{0}%' OR ", filter));
                // The provider size columns, unlike the plain size columns above, do get %
                // wrapping and match any value containing the text.
                str.Append(String.Format("ProvedorConteudoSolicitacaoTamanho LIKE '%{0}%' OR ", filter));
                str.Append(String.Format("ProvedorConteudoRespostaTamanho LIKE '%{0}%' OR ", filter));
                str.Append(String.Format("ProvedorUrlSolicitacao LIKE '%{0}%' OR ", filter));
                str.Append(String.Format("ProvedorVerboHTTP LIKE '%{0}%' OR ", filter));
                str.Append(String.Format("Login LIKE '%{0}%' OR ", filter));
                str.Append(String.Format("CPF_CNPJ LIKE '%{0}%' OR ", filter));
                str.Append(String.Format("Nome_RazaoSocial LIKE '%{0}%' OR ", filter));
                str.Append(String.Format("Cpf LIKE '%{0}%' OR ", filter));
                str.Append(String.Format("Nome LIKE '%{0}%' OR ", filter));
                #endregion

                // Fecha separador de campos
                str.Append(")");
            }

            // At this point the string is empty, ends with " AND " (no generic filter) or ends
            // with " OR )" (generic filter present); every appended piece is longer than five
            // characters, so the Substring calls below cannot run out of range.
            string s = str.ToString();
            
            //remove ' AND ' do final
            if (s != String.Empty && s.Substring(s.Length - 5, 5) == " AND ")
                s = s.Remove(s.Length - 5, 5);

            //remove ' OR ' antes do ')' final
            if (s != String.Empty && s.Substring(s.Length - 5, 5) == " OR )")
                s = s.Remove(s.Length - 5, 4);

            // The result is cached in _filter so the Filter property returns it until the next
            // call.
            _filter = s;
            return _filter;
        }
        #endregion
    }
}
