/*
 * Holds one read-only row of a web service call log, built from a data reader row through the
 * internal Get factory, whose private constructor runs Fetch. Fetch copies every column into
 * private fields. The properties mostly return those fields unchanged, but some derive values:
 * date-only and formatted timestamps, yes/no flags from return and error codes or from the
 * provider method name, local processing time, and a masked CPF. After construction nothing
 * changes the fields, so every value reflects the reader row at fetch time.
 */
using System;
using Csla;
using System.Data;
using System.Data.SqlClient;
using Csla.Data;
using System.ComponentModel;
using Otimiza;

namespace PrincipalLibrary.WebServiceLogs
{
	/// <summary>
	/// Serializable so CSLA can copy the object across its data portal; the CSLA base class gives
	/// it no public setters, and the only way to fill it is the reader constructor.
	/// </summary>
	[Serializable]
	public class WebServiceLogViewChildInfo : ReadOnlyBase<WebServiceLogViewChildInfo>
	{
		#region Business Methods
        /// <summary>
        /// Marks Id as the primary key (and not database-generated) for data-bound designers; the
        /// same value is returned by GetIdValue.
        /// </summary>
        [DataObjectField(true, false)]
		public Guid Id 
		{
			get { return _id; }
		}
		
				public string ServidorNome 
		{
			get { return _servidorNome; }
		}
		
				public string ServidorAplicacaoNome 
		{
			get { return _servidorAplicacaoNome; }
		}

        public string ServidorAplicacaoVersao
        {
            get { return _servidorAplicacaoVersao; }
        }
		
				public string ClienteIp 
		{
			get { return _clienteIp; }
		}

        public Guid ClienteId
        {
            get { return _clienteId; }
        }

		public Guid AutenticacaoId 
		{
			get { return _autenticacaoId; }
		}

        public string AutenticacaoLogin 
		{
			get { return _autenticacaoLogin; }
		}
		
				public string ClienteAplicacaoVersao 
		{
			get { return _clienteAplicacaoVersao; }
		}
		
				public string ClienteAplicacaoNome 
		{
			get { return _clienteAplicacaoNome; }
		}
		
				public string ClienteEstacaoNome 
		{
			get { return _clienteEstacaoNome; }
		}
		
				public string ClienteVersaoSO 
		{
			get { return _clienteVersaoSO; }
		}
		
				public DateTime SolicitacaoDataHora 
		{
            // Returns only the calendar date, with the time of day dropped, so grouping or
            // filtering by this property treats all calls on the same day alike; use
            // SolicitacaoDataHoraString when the time matters.
            get { return _solicitacaoDataHora.Date; }
		}

        public string SolicitacaoDataHoraString
        {
            // Keeps the full time with up to three fraction digits; FFF drops trailing zeros, so
            // 14:05:09.120 prints with ".12" rather than ".120".
            get { return _solicitacaoDataHora.ToString("dd/MM/yyyy HH:mm:ss.FFF"); }
        }

        public DateTime RespostaDataHora
        {
            // Same date-only truncation as SolicitacaoDataHora, so two calls on one day compare
            // equal here even hours apart.
            get { return _respostaDataHora.Date; }
        }

        public string RespostaDataHoraString
        {
            get { return _respostaDataHora.ToString("dd/MM/yyyy HH:mm:ss.FFF"); }
        }

		public double TempoProcessamento 
		{
			get { return _tempoProcessamento; }
		}

        /// <summary>
        /// Código de retorno do método web
        /// </summary>
        public int RetornoCodigo
        {
            get { return _retornoCodigo; }
        }

        /// <summary>
		/// Exsite mensagem de retorno?
		/// </summary>
        public bool ExisteRetornoDescricao
        {
            // Only a strictly positive code counts as having a return description; zero (the value
            // SafeDataReader gives for a null column) and negative codes both yield false.
            get 
            {
                // Se existe mensagem de retorno retorna true, caso contrário retorna false
                if (_retornoCodigo <= 0)
                    return false;
                else
                    return true; 
            }
        }
		
		/// <summary>
		/// Código de erro do método web
		/// </summary>
        public int ErroCodigo
        {
            get { return _erroCodigo; }
        }

        /// <summary>
        /// Exsite mensagem de erro?
        /// </summary>
        public bool ExisteErroDescricao
        {
            // Same rule as ExisteRetornoDescricao: an error code of 0 or below means no error
            // description, so only codes of 1 and up set this flag.
            get 
            {
                // Se existe mensagem de erro retorna true, caso contrário retorna false
                if (_erroCodigo <= 0)
                    return false;
                else
                    return true;
            }
        }

        public bool ExisteErroStackTrace
        {
            // Comes straight from the ExisteErroStackTrace column rather than being derived from
            // the error code.
            get { return _existeErroStackTrace; }
        }
		
				public long ConteudoSolicitacaoTamanho 
		{
			get { return _conteudoSolicitacaoTamanho; }
		}
		
				public long ConteudoRespostaTamanho 
		{
			get { return _conteudoRespostaTamanho; }
		}
		
				public string VerboHTTP 
		{
			get { return _verboHTTP; }
		}
		
				public string MetodoWeb 
		{
			get { return _metodoWeb; }
		}
		
				public string Provedor 
		{
			get { return _provedor; }
		}

        public string ProvedorMetodoWeb
        {
            get { return _provedorMetodoWeb; }
        }

        /// <summary>
        /// Mensagem do provedor de solictação existe?
        /// </summary>
        public bool ExisteProvedorMensagemSolicitacao
        {
            // Returns true when the provider method name is neither null nor empty.
            get 
            {
                // Se a string é nula ou está vazia retorna false, caso contrário retorna true
                if (string.IsNullOrEmpty(_provedorMetodoWeb))
                    return false;
                else
                    return true; 
            }
        }

        /// <summary>
        /// Mensagem do provedor de resposta existe?
        /// </summary>
        public bool ExisteProvedorMensagemResposta
        {
            // Returns true when the provider method name is neither null nor empty.
            get
            {
                // Se a string é nula ou está vazia retorna false, caso contrário retorna true
                if (string.IsNullOrEmpty(_provedorMetodoWeb))
                    return false;
                else
                    return true;
            }
        }
		
				public long ProvedorConteudoSolicitacaoTamanho 
		{
			get { return _provedorConteudoSolicitacaoTamanho; }
		}
		
				public long ProvedorConteudoRespostaTamanho 
		{
			get { return _provedorConteudoRespostaTamanho; }
		}

        /// <summary>
        /// URL do provedor de solicitação existe?
        /// </summary>
        public bool ExisteProvedorUrlSolicitacao
        {
            // Returns true when the provider method name is neither null nor empty.
            get 
            {
                // Se a string é nula ou está vazia retorna false, caso contrário retorna true
                if (string.IsNullOrEmpty(_provedorMetodoWeb))
                    return false;
                else
                    return true; 
            }
        }

        public string ProvedorVerboHTTP
        {
            get { return _provedorVerboHTTP; }
        }

        public double TempoProcessamentoRemoto
        {
            get { return _tempoProcessamentoRemoto; }
        }

        /// <summary>
        /// Tempo de processamento local diminuindo o tempo de processamento remoto.
        /// </summary>
        public double TempoProcessamentoLocal
        {
            // Derived on each read from the two stored times, e.g. total 2.5 and remote 1.75 give
            // 0.75; nothing clamps it, so a remote time above the total yields a negative value.
            get { return TempoProcessamento - TempoProcessamentoRemoto; }
        }

        /// <summary>
        /// Login
        /// </summary>
        public string Login
        {
            get { return _login; }
        }

        public string CPF_CNPJ
        {
            get { return _cpf_CNPJ; }
        }

        /// <summary>
        /// Nome ou razão social de acordo com a pessoa física ou jurídica
        /// </summary>
        public string Nome_RazaoSocial
        {
            get { return _nome_RazaoSocial; }
        }

        /// <summary>
        /// UF da empresa
        /// </summary>
        public string UF
        {
            get { return _uf; }
        }

        public string Cpf
        {
            get { return _cpf; }
        }

        public string CpfString
        {
            // Removes any mask from the stored value first, then renders it with the
            // ###.###.###-## pattern, so the formatted output does not depend on whether the
            // column held plain digits or an already formatted CPF.
            get { return MaskedString.RenderMask(MaskedString.RemoveMask(_cpf), "###.###.###-##"); }
        }

        public string Nome 
		{
			get { return _nome; }
        }

		/// <summary>
		/// Supplies the identity that the CSLA base class uses when comparing instances and
		/// computing hash codes, so two objects read from rows with the same Id compare as equal.
		/// </summary>
		protected override object GetIdValue()
		{
			return _id;
		}

		/// <summary>
		/// Internal factory used by the owning list code while it walks a reader; the reader must
		/// already be positioned on the row to read, since this call does not advance it.
		/// </summary>
		internal static WebServiceLogViewChildInfo Get(SafeDataReader dr)
		{
			return new WebServiceLogViewChildInfo(dr);
		}
		#endregion
	
		#region Private Fields 
		/// <summary>
		/// Defaults cover the case where no fetch has run; after Fetch, SafeDataReader turns null
		/// columns into these same kinds of empty values (empty string, Guid.Empty, zero, false).
		/// </summary>
		private Guid _id = Guid.Empty;
		private string _servidorNome = string.Empty;
		private string _servidorAplicacaoNome = string.Empty;
        private string _servidorAplicacaoVersao = string.Empty;
		private string _clienteIp = string.Empty;
        private Guid _clienteId = Guid.Empty;
		private Guid _autenticacaoId = Guid.Empty;
		private string _autenticacaoLogin = string.Empty;
		private string _clienteAplicacaoVersao = string.Empty;
		private string _clienteAplicacaoNome = string.Empty;
		private string _clienteEstacaoNome = string.Empty;
		private string _clienteVersaoSO = string.Empty;
        /// <summary>
        /// SmartDate(true) marks an empty date as DateTime.MinValue; FetchObject passes this
        /// EmptyIsMin setting on, so a null column keeps that meaning after the read.
        /// </summary>
        private SmartDate _solicitacaoDataHora = new SmartDate(true);
        private SmartDate _respostaDataHora = new SmartDate(true);
		private double _tempoProcessamento;
		private string _retornoDescricao = string.Empty;
        private int _retornoCodigo;
        private int _erroCodigo;
		private long _conteudoSolicitacaoTamanho;
		private long _conteudoRespostaTamanho;
		private string _verboHTTP = string.Empty;
		private string _metodoWeb = string.Empty;
		private string _provedor = string.Empty;
        private string _provedorMetodoWeb = string.Empty;
		private long _provedorConteudoSolicitacaoTamanho;
		private long _provedorConteudoRespostaTamanho;
		private string _provedorVerboHTTP = string.Empty;
		private double _tempoProcessamentoRemoto;
		private string _login = string.Empty;
		private string _cpf_CNPJ = string.Empty;
		private string _nome_RazaoSocial = string.Empty;
		private string _cpf = string.Empty;
		private string _nome = string.Empty;
        private string _uf = string.Empty;
        private bool _existeErroStackTrace;
		#endregion
	
		#region Constructors
		private WebServiceLogViewChildInfo(SafeDataReader dr)
		{
			Fetch(dr);
		}
		#endregion
	
		#region Data Access - Fetch
		/// <summary>
		/// Reads the scalar columns first and then FetchChildren, both from the current row of the
		/// same reader.
		/// </summary>
		private void Fetch(SafeDataReader dr)
		{
			// fetch object
			FetchObject(dr);

			// fetch list
			FetchChildren(dr);
		}

		private void FetchObject(SafeDataReader dr)
		{
			try
			{
				// Columns are read by name, so their order in the query does not matter, but every
				// name must exist in the result set or the read fails.
				_id = dr.GetGuid("Id");
				_servidorNome = dr.GetString("ServidorNome");
				_servidorAplicacaoNome = dr.GetString("ServidorAplicacaoNome");
                _servidorAplicacaoVersao = dr.GetString("ServidorAplicacaoVersao");
				_clienteIp = dr.GetString("ClienteIp");
				_autenticacaoId = dr.GetGuid("AutenticacaoId");
				_autenticacaoLogin = dr.GetString("AutenticacaoLogin");
				_clienteAplicacaoVersao = dr.GetString("ClienteAplicacaoVersao");
				_clienteAplicacaoNome = dr.GetString("ClienteAplicacaoNome");
				_clienteEstacaoNome = dr.GetString("ClienteEstacaoNome");
				_clienteVersaoSO = dr.GetString("ClienteVersaoSO");
                // Dates are read with DateTimeKind.Local and the EmptyIsMin setting taken from the
                // field's default, so a null column becomes an empty SmartDate treated as the
                // minimum date.
                _solicitacaoDataHora = dr.GetSmartDate("SolicitacaoDataHora", _solicitacaoDataHora.EmptyIsMin, DateTimeKind.Local);
                _respostaDataHora = dr.GetSmartDate("RespostaDataHora", _respostaDataHora.EmptyIsMin, DateTimeKind.Local);
				_tempoProcessamento = dr.GetDouble("TempoProcessamento");
                _retornoCodigo = dr.GetInt32("RetornoCodigo");
                _erroCodigo = dr.GetInt32("ErroCodigo");
				_conteudoSolicitacaoTamanho = dr.GetInt64("ConteudoSolicitacaoTamanho");
				_conteudoRespostaTamanho = dr.GetInt64("ConteudoRespostaTamanho");
				_verboHTTP = dr.GetString("VerboHTTP");
				_metodoWeb = dr.GetString("MetodoWeb");
				_provedor = dr.GetString("Provedor");
				_provedorMetodoWeb = dr.GetString("ProvedorMetodoWeb");
				_provedorConteudoSolicitacaoTamanho = dr.GetInt64("ProvedorConteudoSolicitacaoTamanho");
				_provedorConteudoRespostaTamanho = dr.GetInt64("ProvedorConteudoRespostaTamanho");
				_provedorVerboHTTP = dr.GetString("ProvedorVerboHTTP");
				_tempoProcessamentoRemoto = dr.GetDouble("TempoProcessamentoRemoto");
				_login = dr.GetString("Login");
				_cpf_CNPJ = dr.GetString("CPF_CNPJ");
				_nome_RazaoSocial = dr.GetString("Nome_RazaoSocial");
				_cpf = dr.GetString("Cpf");
				_nome = dr.GetString("Nome");
                _uf = dr.GetString("UF");
                _existeErroStackTrace = dr.GetBoolean("ExisteErroStackTrace");
                // ClienteId is read last although the property sits near ClienteIp; order here has
                // no effect because each read is by column name.
                _clienteId = dr.GetGuid("ClienteId");
            }
			catch (Exception ex)
			{
				// Any failure, such as a missing column or a type that does not match the getter,
				// is rethrown as DataReaderException built from the original exception, so callers
				// deal with a single exception type for fetch errors.
				throw new DataReaderException(ex);
			}
		}

		private void FetchChildren(SafeDataReader dr)
		{
		}
		#endregion
    }
}
