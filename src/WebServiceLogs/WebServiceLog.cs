/*
 * Models one logged web service call as a CSLA editable business object. The object is created in
 * memory, filled in through its properties, inserted once through the Storage_WebServiceLog_Add
 * stored procedure, and can later be read back by id and reference date. Callers get instances
 * from New or Get, or from the Try wrappers that turn exceptions into a returned Mensagem. They
 * set the properties and then call TrySave or Save, which CSLA routes to DataPortal_Insert while
 * the object is new. The insert runs on ExistingConnection when a caller has set one; otherwise it
 * opens and disposes its own connection from CoreDatabase.RestWSLogConnections. Updating or
 * deleting a single record throws NotSupportedException, and TryDelete runs a separate bulk delete
 * procedure instead.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using CoreLibrary;
using OtimizaCsla;
using OtimizaCoreSF;
using Csla;
using Csla.Data;
using Csla.Validation;

namespace PrincipalLibrary.WebServiceLogs
{
    #region WebServiceLog

    /// <summary>
    /// Serializable because CSLA's data portal may copy the object between the calling process and
    /// the server that runs the DataPortal_ methods, so all of its private fields must be
    /// serializable.
    /// </summary>
    [Serializable]
    public class WebServiceLog : BusinessBase<WebServiceLog>
    {               
        #region Properties Get/Set

        private Guid _id = Guid.NewGuid();              
        private string _servidorNome = string.Empty;
        private string _servidorAplicacaoNome = string.Empty;
        private string _servidorAplicacaoVersao = string.Empty;
        private string _clienteIp = string.Empty;
        /// <summary>
        /// Guid.Empty here, and in _clienteId below, means "not set": AddInsertParameters sends
        /// DBNull for these two fields instead of the empty Guid.
        /// </summary>
        private Guid _autenticacaoId = Guid.Empty;
        private Guid _clienteId = Guid.Empty;
        private string _autenticacaoLogin = string.Empty;
        private string _clienteAplicacaoNome = string.Empty;
        private string _clienteAplicacaoVersao = string.Empty;
        private string _clienteEstacaoNome = string.Empty;
        private string _clienteVersaoSO = string.Empty;
        /// <summary>
        /// Both timestamps start as the moment the object is constructed, so a log saved without
        /// setting them records its creation time rather than the time of the call.
        /// </summary>
        private SmartDate _solicitacaoDataHora = new SmartDate(DateTime.Now);
        private SmartDate _respostaDataHora = new SmartDate(DateTime.Now);
        private string _retornoDescricao = string.Empty;
        private string _erroDescricao = string.Empty;
        private string _erroStackTrace = string.Empty;
        private string _httpCabecalhoSolicitacao = string.Empty;
        private string _httpMensagemSolicitacao = string.Empty;
        private string _httpCabecalhoResposta = string.Empty;
        private string _httpMensagemResposta = string.Empty;
        private string _httpUrlSolicitacao = string.Empty;
        private string _verboHTTP = string.Empty;
        private string _metodoWeb = string.Empty;
        private string _provedor = string.Empty;
        private string _provedorMetodoWeb = string.Empty;
        private string _provedorMensagemSolicitacao = string.Empty;
        private string _provedorMensagemResposta = string.Empty;
        private string _provedorUrlSolicitacao = string.Empty;
        private string _provedorVerboHTTP = string.Empty;
        private string _placa = string.Empty;

        /// <summary>
        /// Lets a caller supply a connection for the insert. DataPortal_Insert uses it as it is,
        /// without opening or disposing it, so the caller must hand it over in a usable state and
        /// remains responsible for closing it.
        /// </summary>
        [NotNotifyPropertyChange]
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
        /// Filled with the connection string only after a fetch has opened its reader or an insert
        /// has succeeded; it stays null if neither has happened.
        /// </summary>
        private string _databaseConnection = null;
        private CytatorSqlConnection _existingConnection = null;   

        /// <summary>
        /// Marked as the key for data-binding tools. It is read-only, so the Guid drawn at
        /// construction is what GetIdValue reports and what the insert stores.
        /// </summary>
        [DataObjectField(true, false)]
        public Guid Id
        {
            get { return _id; }
        }

        public string ServidorNome
        {
            get
            {
                return _servidorNome;
            }
            // Like most string setters here, this one turns null into empty and trims before
            // comparing, so setting " web01 " after "web01" raises no change. PropertyHasChanged
            // runs only on a real change; in CSLA that marks the object dirty, rechecks this
            // property's rules and raises change notification.
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();
                if (!this._servidorNome.Equals(value))
                {
                    _servidorNome = value;
                    PropertyHasChanged("ServidorNome");
                }
            }
        }

        public string ServidorAplicacaoNome
        {
            get
            {
                return _servidorAplicacaoNome;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();
                if (!this._servidorAplicacaoNome.Equals(value))
                {
                    _servidorAplicacaoNome = value;
                    PropertyHasChanged("ServidorAplicacaoNome");
                }
            }
        }

        public string ServidorAplicacaoVersao
        {
            get
            {
                return _servidorAplicacaoVersao;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();
                if (!this._servidorAplicacaoVersao.Equals(value))
                {
                    _servidorAplicacaoVersao = value;
                    PropertyHasChanged("ServidorAplicacaoVersao");
                }
            }
        }

        public string ClienteIp
        {
            get
            {
                return _clienteIp;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();
                if (!this._clienteIp.Equals(value))
                {
                    _clienteIp = value;
                    PropertyHasChanged("ClienteIp");
                }
            }
        }

        public Guid AutenticacaoId
        {
            get
            {
                return _autenticacaoId;
            }
            // Guid setters compare by value and do no normalization, so assigning Guid.Empty is
            // allowed and is later written as DBNull.
            set
            {
                if (!this._autenticacaoId.Equals(value))
                {
                    _autenticacaoId = value;
                    PropertyHasChanged("AutenticacaoId");
                }
            }
        }

        public Guid ClienteId
        {
            get
            {
                return _clienteId;
            }
            set
            {
                if (!this._clienteId.Equals(value))
                {
                    _clienteId = value;
                    PropertyHasChanged("ClienteId");
                }
            }
        }

        public string AutenticacaoLogin
        {
            get
            {
                return _autenticacaoLogin;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();
                if (!this._autenticacaoLogin.Equals(value))
                {
                    _autenticacaoLogin = value;
                    PropertyHasChanged("AutenticacaoLogin");
                }
            }
        }

        public string ClienteAplicacaoNome
        {
            get
            {
                return _clienteAplicacaoNome;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();
                if (!this._clienteAplicacaoNome.Equals(value))
                {
                    _clienteAplicacaoNome = value;
                    PropertyHasChanged("ClienteAplicacaoNome");
                }
            }
        }

        public string ClienteAplicacaoVersao
        {
            get
            {
                return _clienteAplicacaoVersao;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();
                if (!this._clienteAplicacaoVersao.Equals(value))
                {
                    _clienteAplicacaoVersao = value;
                    PropertyHasChanged("ClienteAplicacaoVersao");
                }
            }
        }

        public string ClienteEstacaoNome
        {
            get
            {
                return _clienteEstacaoNome;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();
                if (!this._clienteEstacaoNome.Equals(value))
                {
                    _clienteEstacaoNome = value;
                    PropertyHasChanged("ClienteEstacaoNome");
                }
            }
        }

        public string ClienteVersaoSO
        {
            get
            {
                return _clienteVersaoSO;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();
                if (!this._clienteVersaoSO.Equals(value))
                {
                    _clienteVersaoSO = value;
                    PropertyHasChanged("ClienteVersaoSO");
                }
            }
        }

        public DateTime SolicitacaoDataHora
        {
            get
            {
                return this._solicitacaoDataHora.Date;
            }
            // Replaces the whole SmartDate instead of changing it in place, and notifies only
            // under the name SolicitacaoDataHora, even though SolicitacaoDataHoraString reads the
            // same field.
            set
            {
                if (!this._solicitacaoDataHora.Date.Equals(value))
                {
                    _solicitacaoDataHora = new SmartDate(value);
                    PropertyHasChanged("SolicitacaoDataHora");
                }
            }
        }

        /// <summary>
        /// Text view of the same SmartDate that backs SolicitacaoDataHora, so setting either
        /// property changes what the other returns. A null value becomes empty before it reaches
        /// SmartDate's Text setter, which does the parsing.
        /// </summary>
        public string SolicitacaoDataHoraString
        {
            get
            {
                return this._solicitacaoDataHora.Text;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!this._solicitacaoDataHora.Equals(value))
                {
                    _solicitacaoDataHora.Text = value;
                    PropertyHasChanged("SolicitacaoDataHoraString");
                }
            }
        }

        public DateTime RespostaDataHora
        {
            get
            {
                return this._respostaDataHora.Date;
            }
            // Mirrors SolicitacaoDataHora for the response time, including replacing the SmartDate
            // on each real change.
            set
            {
                if (!this._respostaDataHora.Date.Equals(value))
                {
                    _respostaDataHora = new SmartDate(value);
                    PropertyHasChanged("RespostaDataHora");
                }
            }
        }

        /// <summary>
        /// Text view sharing _respostaDataHora with RespostaDataHora, so a value parsed here is
        /// what RespostaDataHora returns and what the insert sends.
        /// </summary>
        public string RespostaDataHoraString
        {
            get
            {
                return this._respostaDataHora.Text;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!this._respostaDataHora.Equals(value))
                {
                    _respostaDataHora.Text = value;
                    PropertyHasChanged("RespostaDataHoraString");
                }
            }
        }

        private double _tempoProcessamento;
        /// <summary>
        /// Tempo de processamento em milissegundos
        /// </summary>
        public double TempoProcessamento
        {
            get
            {
                return this._tempoProcessamento;
            }
            // double.Equals treats NaN as equal to NaN, so assigning NaN twice marks the object
            // changed only once, while 0.0 and -0.0 also compare equal and raise no change.
            set
            {
                if (!this._tempoProcessamento.Equals(value))
                {
                    _tempoProcessamento = value;
                    PropertyHasChanged("TempoProcessamento");
                }
            }
        }

        private int _retornoCodigo;
        public int RetornoCodigo
        {
            get
            {
                return this._retornoCodigo;
            }
            // Value types are compared with Equals, so only a different number triggers
            // PropertyHasChanged; the initial value is 0 and is written as 0, not as null.
            set
            {
                if (!this._retornoCodigo.Equals(value))
                {
                    _retornoCodigo = value;
                    PropertyHasChanged("RetornoCodigo");
                }
            }
        }

        public string RetornoDescricao
        {
            get
            {
                return _retornoDescricao;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();
                if (!this._retornoDescricao.Equals(value))
                {
                    _retornoDescricao = value;
                    PropertyHasChanged("RetornoDescricao");
                }
            }
        }

        private int _erroCodigo;
        public int ErroCodigo
        {
            get
            {
                return this._erroCodigo;
            }
            set
            {
                if (!this._erroCodigo.Equals(value))
                {
                    _erroCodigo = value;
                    PropertyHasChanged("ErroCodigo");
                }
            }
        }

        public string ErroDescricao
        {
            get
            {
                return _erroDescricao;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();
                if (!this._erroDescricao.Equals(value))
                {
                    _erroDescricao = value;
                    PropertyHasChanged("ErroDescricao");
                }
            }
        }

        public string ErroStackTrace
        {
            get
            {
                return _erroStackTrace;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();
                if (!this._erroStackTrace.Equals(value))
                {
                    _erroStackTrace = value;
                    PropertyHasChanged("ErroStackTrace");
                }
            }
        }

        public string HttpCabecalhoSolicitacao
        {
            get
            {
                return _httpCabecalhoSolicitacao;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();
                if (!this._httpCabecalhoSolicitacao.Equals(value))
                {
                    _httpCabecalhoSolicitacao = value;
                    PropertyHasChanged("HttpCabecalhoSolicitacao");
                }
            }
        }

        public string HttpMensagemSolicitacao
        {
            get
            {
                return _httpMensagemSolicitacao;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();
                if (!this._httpMensagemSolicitacao.Equals(value))
                {
                    _httpMensagemSolicitacao = value;
                    PropertyHasChanged("HttpMensagemSolicitacao");
                }
            }
        }

        public string HttpCabecalhoResposta
        {
            get
            {
                return _httpCabecalhoResposta;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();
                if (!this._httpCabecalhoResposta.Equals(value))
                {
                    _httpCabecalhoResposta = value;
                    PropertyHasChanged("HttpCabecalhoResposta");
                }
            }
        }

        public string HttpMensagemResposta
        {
            get
            {
                return _httpMensagemResposta;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();
                if (!this._httpMensagemResposta.Equals(value))
                {
                    _httpMensagemResposta = value;
                    PropertyHasChanged("HttpMensagemResposta");
                }
            }
        }

        public string HttpUrlSolicitacao
        {
            get
            {
                return _httpUrlSolicitacao;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();
                if (!this._httpUrlSolicitacao.Equals(value))
                {
                    _httpUrlSolicitacao = value;
                    PropertyHasChanged("HttpUrlSolicitacao");
                }
            }
        }

        /// <summary>
        /// Sizes are kept as long so bodies larger than int.MaxValue bytes can still be recorded;
        /// the value is stored exactly as given, without range checks.
        /// </summary>
        private long _conteudoSolicitacaoTamanho;
        /// <summary>
        /// Tamanho em bytes
        /// </summary>
        public long ConteudoSolicitacaoTamanho
        {
            get
            {
                return this._conteudoSolicitacaoTamanho;
            }
            set
            {
                if (!this._conteudoSolicitacaoTamanho.Equals(value))
                {
                    _conteudoSolicitacaoTamanho = value;
                    PropertyHasChanged("ConteudoSolicitacaoTamanho");
                }
            }
        }

        private long _conteudoRespostaTamanho;
        /// <summary>
        /// Tamanho em Bytes
        /// </summary>
        public long ConteudoRespostaTamanho
        {
            get
            {
                return this._conteudoRespostaTamanho;
            }
            set
            {
                if (!this._conteudoRespostaTamanho.Equals(value))
                {
                    _conteudoRespostaTamanho = value;
                    PropertyHasChanged("ConteudoRespostaTamanho");
                }
            }
        }

        public string VerboHTTP
        {
            get
            {
                return this._verboHTTP;
            }
            // The verb is trimmed but its case is kept, so "get" and "GET" are stored as different
            // values and both count as a change.
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!this._verboHTTP.Equals(value))
                {
                    _verboHTTP = value;
                    PropertyHasChanged("VerboHTTP");
                }
            }
        }

        public string MetodoWeb
        {
            get
            {
                return this._metodoWeb;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                value = value.Trim();

                if (!this._metodoWeb.Equals(value))
                {
                    _metodoWeb = value;
                    PropertyHasChanged("MetodoWeb");
                }
            }
        }

        #region Propriedades Provedor

        /// <summary>
        /// Unlike the request-side strings above, the provider setters and Placa turn null into
        /// empty but do not trim. For example, " x" and "x" are stored as different values, and
        /// setting one after the other marks the object dirty.
        /// </summary>
        public string Provedor
        {
            get
            {
                return this._provedor;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!this._provedor.Equals(value))
                {
                    _provedor = value;
                    PropertyHasChanged("Provedor");
                }
            }
        }

        public string ProvedorMetodoWeb
        {
            get
            {
                return this._provedorMetodoWeb;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!this._provedorMetodoWeb.Equals(value))
                {
                    _provedorMetodoWeb = value;
                    PropertyHasChanged("ProvedorMetodoWeb");
                }
            }
        }

        public string ProvedorMensagemSolicitacao
        {
            get
            {
                return this._provedorMensagemSolicitacao;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!this._provedorMensagemSolicitacao.Equals(value))
                {
                    _provedorMensagemSolicitacao = value;
                    PropertyHasChanged("ProvedorMensagemSolicitacao");
                }
            }
        }

        public string ProvedorMensagemResposta
        {
            get
            {
                return this._provedorMensagemResposta;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!this._provedorMensagemResposta.Equals(value))
                {
                    _provedorMensagemResposta = value;
                    PropertyHasChanged("ProvedorMensagemResposta");
                }
            }
        }

        private long _provedorConteudoSolicitacaoTamanho;
        /// <summary>
        /// Tamanho em bytes
        /// </summary>
        public long ProvedorConteudoSolicitacaoTamanho
        {
            get
            {
                return this._provedorConteudoSolicitacaoTamanho;
            }
            // Same change-only pattern as ConteudoSolicitacaoTamanho, applied to the size reported
            // for the provider call.
            set
            {
                if (!this._provedorConteudoSolicitacaoTamanho.Equals(value))
                {
                    _provedorConteudoSolicitacaoTamanho = value;
                    PropertyHasChanged("ProvedorConteudoSolicitacaoTamanho");
                }
            }
        }

        private long _provedorConteudoRespostaTamanho;
        /// <summary>
        /// Tamanho em Bytes
        /// </summary>
        public long ProvedorConteudoRespostaTamanho
        {
            get
            {
                return this._provedorConteudoRespostaTamanho;
            }
            set
            {
                if (!this._provedorConteudoRespostaTamanho.Equals(value))
                {
                    _provedorConteudoRespostaTamanho = value;
                    PropertyHasChanged("ProvedorConteudoRespostaTamanho");
                }
            }
        }

        public string ProvedorUrlSolicitacao
        {
            get
            {
                return this._provedorUrlSolicitacao;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!this._provedorUrlSolicitacao.Equals(value))
                {
                    _provedorUrlSolicitacao = value;
                    PropertyHasChanged("ProvedorUrlSolicitacao");
                }
            }
        }

        public string ProvedorVerboHTTP
        {
            get
            {
                return this._provedorVerboHTTP;
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!this._provedorVerboHTTP.Equals(value))
                {
                    _provedorVerboHTTP = value;
                    PropertyHasChanged("ProvedorVerboHTTP");
                }
            }
        }

        private double _tempoProcessamentoRemoto;
        /// <summary>
        /// Tempo de processamento em milissegundos
        /// </summary>
        public double TempoProcessamentoRemoto
        {
            get
            {
                return this._tempoProcessamentoRemoto;
            }
            // Kept separate from TempoProcessamento; both are sent as their own parameters, so
            // neither is derived from the other by this class.
            set
            {
                if (!this._tempoProcessamentoRemoto.Equals(value))
                {
                    _tempoProcessamentoRemoto = value;
                    PropertyHasChanged("TempoProcessamentoRemoto");
                }
            }
        }

        #endregion

        public string Placa
        {
            get
            {
                return this._placa;
            }
            // Stored untrimmed, like the provider fields, and sent as @Placa at the end of the
            // insert parameter list.
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!this._placa.Equals(value))
                {
                    _placa = value;
                    PropertyHasChanged("Placa");
                }
            }
        }

        #endregion

        #region Metodos

        /// <summary>
        /// CSLA asks this method for the object's identity, so it must return the same Guid that is
        /// used as the database key.
        /// </summary>
        protected override object GetIdValue()
        {
            return _id;
        }

        #endregion        

        #region Rules

        private void AddCustomRules()
        {
        }

        private void AddCommonRules()
        {
        }

        /// <summary>
        /// Called by CSLA when it sets up validation for the type; common rules are registered
        /// before custom ones, so a custom rule for a property runs after any common rule for it.
        /// </summary>
        protected override void AddBusinessRules()
        {                        
          AddCommonRules();
          AddCustomRules();
        }

        #endregion

        /// <summary>
        /// Protected so instances come only from the data portal through New and Get, which also
        /// gives CSLA the chance to mark them new or fetched.
        /// </summary>
        protected WebServiceLog()
        { 
        
        }
 
        /// <summary>
        /// Goes through the data portal, so DataPortal_Create runs and the object starts marked as
        /// new. That new state is what makes a later Save call DataPortal_Insert.
        /// </summary>
        public static WebServiceLog New()
        {
            return DataPortal.Create<WebServiceLog>();
        }

        public static WebServiceLog Get(Guid id, DateTime data)
        {
          return DataPortal.Fetch<WebServiceLog>(
            new Criteria(id, data));
        }

        /// <summary>
        /// Always throws. This class offers no way to remove one record; TryDelete is the only
        /// removal path, and it runs a bulk procedure.
        /// </summary>
        public static void Delete(Guid id)
        {                      
            throw new NotSupportedException("Não permitido.");      
        }

        /// <summary>
        /// RunLocal makes CSLA run creation in the calling process without a trip to a remote data
        /// portal. Creation only evaluates the rules, so broken rules are known before any property
        /// is set.
        /// </summary>
        [RunLocal]
        protected override void DataPortal_Create()
        {
            ValidationRules.CheckRules();
        }

        /// <summary>
        /// The data portal calls this for Get. A failure to open is wrapped in
        /// DatabaseConnectionException together with the underlying SqlConnection, and the using
        /// block closes the connection after ExecuteFetch, including when it throws.
        /// </summary>
        private void DataPortal_Fetch(Criteria criteria)
        {            
          using (CytatorSqlConnection cn = new CytatorSqlConnection(CoreDatabase.RestWSLogConnections))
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

        private void ExecuteFetch(
            CytatorSqlConnection cn,
            Criteria criteria)
        {
            // Both the command and the reader are disposed by using blocks before the connection
            // that DataPortal_Fetch owns is closed.
            using (CytatorSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Storage_WebServiceLog_Get";

                cm.Parameters.AddWithValue("@Id", criteria.Id);
                cm.Parameters.AddWithValue("@DataHoraReferencia", criteria.Data);

                using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    // Recorded as soon as the reader exists, before checking whether a row came
                    // back, so it is set even when nothing is found.
                    _databaseConnection = cn.ConnectionString;

                    // When ReadData returns false, the object keeps its constructor defaults (a
                    // fresh Id and the current timestamps) and only the rules are checked, so Get
                    // returns an object instead of throwing.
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
        /// Assigns fields directly, bypassing the setters, so no trimming, no null handling from
        /// the setters and no dirty marking happens during the fetch. Any failure while reading a
        /// column, such as a missing column name, is rethrown wrapped in Csla.DataReaderException.
        /// </summary>
        private void FetchObject(SafeDataReader dr)
        {
            try
            {
                this._retornoDescricao = dr.GetString("RetornoDescricao");
                this._erroDescricao = dr.GetString("ErroDescricao");
                this._erroStackTrace = dr.GetString("ErroStackTrace");
                this._httpUrlSolicitacao = dr.GetString("HttpUrlSolicitacao");
                this._httpCabecalhoSolicitacao = dr.GetString("HttpCabecalhoSolicitacao");
                this._httpMensagemSolicitacao = dr.GetString("HttpMensagemSolicitacao");
                this._httpCabecalhoResposta = dr.GetString("HttpCabecalhoResposta");
                this._httpMensagemResposta = dr.GetString("HttpMensagemResposta");
                this._provedorUrlSolicitacao = dr.GetString("ProvedorUrlSolicitacao");
                this._provedorMensagemSolicitacao = dr.GetString("ProvedorMensagemSolicitacao");
                this._provedorMensagemResposta = dr.GetString("ProvedorMensagemResposta");
            }
            catch (Exception ex)
            {
                throw new Csla.DataReaderException(ex);
            }
        }

        private void FetchChildren(SafeDataReader dr)
        {
        }

        /// <summary>
        /// CSLA calls this from Save while the object is new. If ExistingConnection is set, the
        /// insert runs on it and returns before any connection of its own is created. Otherwise a
        /// connection is opened with LogQueryType.Insert and disposed by the using block, with open
        /// failures wrapped in DatabaseConnectionException.
        /// </summary>
        protected override void DataPortal_Insert()
        {
            if (ExistingConnection != null)
            {
                ExecuteInsert(ExistingConnection);
                return;
            }

          using (CytatorSqlConnection cn = new CytatorSqlConnection(CoreDatabase.RestWSLogConnections, LogQueryType.Insert))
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
          }
        }
        
        /// <summary>
        /// Builds and runs the stored procedure call on whichever connection DataPortal_Insert
        /// chose; the command is disposed whether or not the call succeeds.
        /// </summary>
        private void ExecuteInsert(CytatorSqlConnection cn)
        {
            using (CytatorSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Storage_WebServiceLog_Add";

                AddInsertParameters(cm);

                try
                {
                    cm.ExecuteNonQuery();
                    // Set only after ExecuteNonQuery returns, so a failed insert leaves
                    // _databaseConnection unchanged.
                    _databaseConnection = cn.ConnectionString;
                }
                catch (SqlException ex)
                {
                    // Every SqlException leaves through CheckDataBaseRules, which always throws in
                    // some form, so a failed insert never returns normally. Exceptions of other
                    // types are not caught here and pass straight up to Save.
                    CheckDataBaseRules(ex);
                }
            }
        }

        /// <summary>
        /// Parameter names must match the ones declared by Storage_WebServiceLog_Add. Private
        /// fields are sent directly, so their values are exactly what the setters stored: trimmed
        /// for most request-side strings, untrimmed for the provider fields and Placa.
        /// </summary>
        private void AddInsertParameters(CytatorSqlCommand cm)
        {
            cm.Parameters.AddWithValue("@Id", _id);
            cm.Parameters.AddWithValue("@ServidorNome", this._servidorNome);
            cm.Parameters.AddWithValue("@ServidorAplicacaoNome", this._servidorAplicacaoNome);
            cm.Parameters.AddWithValue("@ServidorAplicacaoVersao", this._servidorAplicacaoVersao);
            cm.Parameters.AddWithValue("@ClienteIp", this._clienteIp);
            // Guid.Empty becomes DBNull. For example, an unauthenticated call with AutenticacaoId
            // never set is stored with a null AutenticacaoId instead of the empty Guid.
            if (this._autenticacaoId.Equals(Guid.Empty))
                cm.Parameters.AddWithValue("@AutenticacaoId", DBNull.Value);
            else
                cm.Parameters.AddWithValue("@AutenticacaoId", this._autenticacaoId);
            if (this._clienteId.Equals(Guid.Empty))
                cm.Parameters.AddWithValue("@ClienteId", DBNull.Value);
            else
                cm.Parameters.AddWithValue("@ClienteId", this._clienteId);
            cm.Parameters.AddWithValue("@AutenticacaoLogin", this._autenticacaoLogin);
            cm.Parameters.AddWithValue("@ClienteAplicacaoNome", this._clienteAplicacaoNome);
            cm.Parameters.AddWithValue("@ClienteAplicacaoVersao", this._clienteAplicacaoVersao);
            cm.Parameters.AddWithValue("@ClienteEstacaoNome", this._clienteEstacaoNome);
            cm.Parameters.AddWithValue("@ClienteVersaoSO", this._clienteVersaoSO);
            // DBValue comes from CSLA's SmartDate, which yields DBNull when the date is empty and
            // the DateTime otherwise, so an empty date text reaches the database as null.
            cm.Parameters.AddWithValue("@SolicitacaoDataHora", _solicitacaoDataHora.DBValue);
            cm.Parameters.AddWithValue("@RespostaDataHora", _respostaDataHora.DBValue);
            cm.Parameters.AddWithValue("@TempoProcessamento", _tempoProcessamento);
            cm.Parameters.AddWithValue("@RetornoCodigo", _retornoCodigo);
            cm.Parameters.AddWithValue("@RetornoDescricao", _retornoDescricao);            
            cm.Parameters.AddWithValue("@ErroCodigo", _erroCodigo);             
            cm.Parameters.AddWithValue("@ErroDescricao", _erroDescricao);
            cm.Parameters.AddWithValue("@ErroStackTrace", _erroStackTrace);
            cm.Parameters.AddWithValue("@HttpCabecalhoSolicitacao", _httpCabecalhoSolicitacao);
            cm.Parameters.AddWithValue("@HttpMensagemSolicitacao", _httpMensagemSolicitacao);
            cm.Parameters.AddWithValue("@HttpCabecalhoResposta", _httpCabecalhoResposta);
            cm.Parameters.AddWithValue("@HttpMensagemResposta", _httpMensagemResposta);
            cm.Parameters.AddWithValue("@HttpUrlSolicitacao", _httpUrlSolicitacao);
            cm.Parameters.AddWithValue("@ConteudoSolicitacaoTamanho", _conteudoSolicitacaoTamanho);
            cm.Parameters.AddWithValue("@ConteudoRespostaTamanho", _conteudoRespostaTamanho);            
            cm.Parameters.AddWithValue("@VerboHTTP", _verboHTTP);
            cm.Parameters.AddWithValue("@MetodoWeb", _metodoWeb); 
            cm.Parameters.AddWithValue("@Provedor", _provedor);
            cm.Parameters.AddWithValue("@ProvedorMetodoWeb", _provedorMetodoWeb);
            cm.Parameters.AddWithValue("@ProvedorMensagemSolicitacao", _provedorMensagemSolicitacao);
            cm.Parameters.AddWithValue("@ProvedorMensagemResposta", _provedorMensagemResposta);
            cm.Parameters.AddWithValue("@ProvedorConteudoSolicitacaoTamanho", _provedorConteudoSolicitacaoTamanho);
            cm.Parameters.AddWithValue("@ProvedorConteudoRespostaTamanho", _provedorConteudoRespostaTamanho);
            cm.Parameters.AddWithValue("@ProvedorUrlSolicitacao", _provedorUrlSolicitacao);
            cm.Parameters.AddWithValue("@ProvedorVerboHTTP", _provedorVerboHTTP);
            cm.Parameters.AddWithValue("@TempoProcessamentoRemoto", _tempoProcessamentoRemoto);
            cm.Parameters.AddWithValue("@Placa", this._placa);
        }

        /// <summary>
        /// Always throws. Once inserted, a log record cannot be changed through this class; a
        /// second Save of a modified object that is no longer new ends here.
        /// </summary>
        protected override void DataPortal_Update()
        {
            throw new NotSupportedException("Não permitido");
        }

        /// <summary>
        /// Always throws, so calling Delete on the instance and then Save also fails rather than
        /// removing the record.
        /// </summary>
        protected override void DataPortal_DeleteSelf()
        {
            throw new NotSupportedException("Não permitido.");
        }       

        /// <summary>
        /// Only delegates to CSLA's Save. The returned instance should replace the caller's
        /// reference, which is why TrySave reassigns its ref argument.
        /// </summary>
        public override WebServiceLog Save()
        {
            return base.Save();
        }

        /// <summary>
        /// Turns business errors raised by the stored procedure into a DatabaseValidationException
        /// that carries only the message text. Any other error number, such as a timeout, rethrows
        /// the original SqlException.
        /// </summary>
        private void CheckDataBaseRules(SqlException ex)
        {
            if (ex.Number == 50000) // Exceção genérica do SQL Server que significa que um erro de negócio foi enviado pela Stored Procedure
                throw new DatabaseValidationException(ex.Message);
            else // Outros tipos de erro
                throw ex;
        }

        /// <summary>
        /// Wraps Get. On failure, businessObject stays null and the caught exception is passed to
        /// CatchGetBlock, which fills the returned Mensagem; callers must check the Mensagem rather
        /// than expect an exception.
        /// </summary>
        public static Mensagem TryGet(Guid id, DateTime data, out WebServiceLog businessObject)
        {
            Mensagem mensagem = new Mensagem();
            businessObject = null;

            try
            {
                businessObject = Get(id, data);
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
            }

            return mensagem;
        }

        /// <summary>
        /// Wraps New in the same way as TryGet, but hands exceptions to CatchNewBlock;
        /// businessObject stays null when creation fails.
        /// </summary>
        public static Mensagem TryNew(out WebServiceLog businessObject)
        {
            Mensagem mensagem = new Mensagem();
            businessObject = null;

            try
            {
                businessObject = New();
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchNewBlock(ex, ref mensagem);
            }

            return mensagem;
        }

        /// <summary>
        /// Saves through a ref argument so the caller's variable receives the instance that Save
        /// returns. Null and invalid objects are reported in the Mensagem without touching the
        /// database.
        /// </summary>
        public static Mensagem TrySave(ref WebServiceLog businessObject)
        {
            Mensagem mensagem = new Mensagem();

            try
            {
                // The null check throws inside its own try so that the catch can build a message
                // from the exception's stack trace through the ArgumentoNulo format, then return
                // before anything else runs.
                if (businessObject == null)
                    throw new ArgumentNullException("businessObject");
            }
            catch (Exception ex)
            {
                mensagem = new Mensagem(
                                    string.Format(
                                        OtimizaCoreSF.MensagemDefeitoSF.ArgumentoNulo, ex.StackTrace));
                return mensagem;
            }

            try
            {
                // Broken rules are formatted into the ObjetoNaoValido message and returned without
                // saving, so an invalid object is never sent to the data portal from here.
                if (!businessObject.IsValid)
                {
                    mensagem = new Mensagem(
                                string.Format(
                                OtimizaCoreSF.MensagemErroSF.ObjetoNaoValido, businessObject.BrokenRulesCollection.ToString()));
                    return mensagem;
                }

                // ApplyEdit commits any pending BeginEdit first, so Save is not refused because an
                // edit level is still open. If Save throws, businessObject keeps its previous
                // reference and the error goes to CatchSaveBlock.
                businessObject.ApplyEdit();
                businessObject = businessObject.Save();
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchSaveBlock(ex, ref mensagem);
            }

            return mensagem;
        }

        /// <summary>
        /// Deleta todos os objetos do banco de dados
        /// </summary>
        public static Mensagem TryDelete(bool excluirSomenteXml, out int rowsAffected)
        {
            // Runs the bulk delete procedure and passes excluirSomenteXml through unchanged, so
            // what gets removed is decided entirely by the procedure. Every exception from opening
            // the connection or running the command is caught by the outer try and turned into the
            // returned Mensagem, and rowsAffected then stays 0.
            Mensagem mensagem = new Mensagem();
            rowsAffected = 0;

            try
            {
                using (CytatorSqlConnection cn = new CytatorSqlConnection(CoreDatabase.RestWSLogConnections))
                {
                    try
                    {
                        cn.Open();
                    }
                    catch (Exception ex)
                    {
                        throw new DatabaseConnectionException(cn.SqlConnection, ex);
                    }

                    using (CytatorSqlCommand cm = cn.CreateCommand())
                    {
                        cm.CommandType = CommandType.StoredProcedure;
                        cm.CommandText = "Storage_WebServiceLog_Delete";

                        cm.Parameters.AddWithValue("@ExcluirSomenteXml", excluirSomenteXml);

                        // The count is whatever ExecuteNonQuery reports for the procedure and is
                        // assigned only when the call completes.
                        rowsAffected = cm.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                OtimizaCoreSF.ExceptionHandlerBlock.CatchNewBlock(ex, ref mensagem);
            }

            return mensagem;
        }

        #region Criteria

        /// <summary>
        /// Serializable so it can travel through the data portal to DataPortal_Fetch. When the
        /// one-argument constructor is used, Data stays DateTime.MinValue.
        /// </summary>
        [Serializable]
        protected class Criteria
        {
            public Guid Id;
            public DateTime Data;

            public Criteria(Guid id)
            {
                this.Id = id;
            }

            public Criteria(Guid id, DateTime data)
            {
                this.Id = id;
                this.Data = data;
            }            
        }

        #endregion
    }

    #endregion
}
