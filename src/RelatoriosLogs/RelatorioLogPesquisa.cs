/*
 * Holds the search fields of the request log report and turns them into a WHERE fragment over the
 * log view's columns. Each setter stores a value only when it differs from the current one, then
 * calls PropertyHasChanged; most string setters first turn null into an empty string. GetFilter
 * reads every field and appends one condition per non-empty field, joined by AND. It adds an OR
 * group for the generic text, trims the trailing joiner and caches the result in Filter. The
 * returned text suits the filter argument of RelatorioLogViewListInfo, which places it after
 * WHERE.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Globalization;
using CoreLibrary;
using Csla;
using Csla.Data;
using PrincipalLibrary;
using OtimizaCsla;

namespace PrincipalLibrary.RelatoriosLogs
{
	[Serializable()]
	public class RelatorioLogPesquisa: Csla.Core.BusinessBase, ISearchBase
	{
		/// <summary>
		/// Last result of GetFilter; it stays empty until GetFilter runs.
		/// </summary>
		private string _filter = string.Empty;
		private System.Guid _id = System.Guid.Empty;
		private string _servico = string.Empty;
		private string _solicitacaoDe = string.Empty;
		private string _solicitacaoAte = string.Empty;
		/// <summary>
		/// The value "00:00:00" means no time was given. GetFilter applies HoraInicial or HoraFinal
		/// only when they differ from it.
		/// </summary>
		private string _horaInicial = "00:00:00";
		private string _horaFinal = "00:00:00";
		/// <summary>
		/// Date-with-time range. In GetFilter a non-empty De overwrites Ate, so both bounds fall on
		/// De's day.
		/// </summary>
		private string _solicitacaoDataHoraDe = string.Empty;
		private string _solicitacaoDataHoraAte = string.Empty;
		private string _usuarioLogin = string.Empty;
		private string _respostaDe = string.Empty;
		private string _respostaAte = string.Empty;
		private string _tempoProcessamento = string.Empty;
		private string _descricao = string.Empty;
		private string _tipoServico = string.Empty;
		private string _parametros = string.Empty;
		private string _ipSolicitante = string.Empty;
		private string _genericFilter = string.Empty;
	
		/// <summary>
		/// The constructor is private, so New is the only way to create an instance.
		/// </summary>
		private RelatorioLogPesquisa() { }
	
		public static RelatorioLogPesquisa New()
		{
			return new RelatorioLogPesquisa();
		}
	
		public string Filter
		{
			get { return _filter; }
		}
	
		[DataObjectField(true, false)]
		public System.Guid Id
		{
			get { return _id; }
			set
			{
				// Comparing first keeps PropertyHasChanged from firing when the same value is set
				// again. PropertyHasChanged marks the object dirty and raises change notification.
				if (!_id.Equals(value))
				{
					_id = value;
					PropertyHasChanged("Id");
				}
			}
		}
	
		public string Servico
		{
			get { return _servico; }
			set
			{
				// Null becomes an empty string, so the Equals call on the field and the
				// IsNullOrEmpty checks in GetFilter always work on a string.
				if (value == null)
					value = string.Empty;
				if (!_servico.Equals(value))
				{
					_servico = value;
					PropertyHasChanged("Servico");
				}
			}
		}
	
		public string SolicitacaoDe
		{
			get { return _solicitacaoDe; }
			set
			{
				if (value == null)
					value = string.Empty;
				if (!_solicitacaoDe.Equals(value))
				{
					_solicitacaoDe = value;
					PropertyHasChanged("SolicitacaoDe");
				}
			}
		}
	
		public string SolicitacaoAte
		{
			get { return _solicitacaoAte; }
			set
			{
				if (value == null)
					value = string.Empty;
				if (!_solicitacaoAte.Equals(value))
				{
					_solicitacaoAte = value;
					PropertyHasChanged("SolicitacaoAte");
				}
			}
		}
	
		public string HoraInicial
		{
			get { return _horaInicial; }
			set
			{
				// Unlike the text fields, null is not replaced here.
				if (!_horaInicial.Equals(value))
				{
					_horaInicial = value;
					PropertyHasChanged("HoraInicial");
				}
			}
		}
	
		public string HoraFinal
		{
			get { return _horaFinal; }
			set
			{
				if (!_horaFinal.Equals(value))
				{
					_horaFinal = value;
					PropertyHasChanged("HoraFinal");
				}
			}
		}

		public string SolicitacaoDataHoraDe
		{
			get { return _solicitacaoDataHoraDe; }
			set
			{
				if (!_solicitacaoDataHoraDe.Equals(value))
				{
					_solicitacaoDataHoraDe = value;
					PropertyHasChanged("SolicitacaoDataHoraDe");
				}
			}
		}

		public string SolicitacaoDataHoraAte
		{
			get { return _solicitacaoDataHoraAte; }
			set
			{
				if (!_solicitacaoDataHoraAte.Equals(value))
				{
					_solicitacaoDataHoraAte = value;
					PropertyHasChanged("SolicitacaoDataHoraAte");
				}
			}
		}

		public string UsuarioLogin
		{
			get { return _usuarioLogin; }
			set
			{
				if (value == null)
					value = string.Empty;
				if (!_usuarioLogin.Equals(value))
				{
					_usuarioLogin = value;
					PropertyHasChanged("UsuarioLogin");
				}
			}
		}
	
		public string RespostaDe
		{
			get { return _respostaDe; }
			set
			{
				if (value == null)
					value = string.Empty;
				if (!_respostaDe.Equals(value))
				{
					_respostaDe = value;
					PropertyHasChanged("RespostaDe");
				}
			}
		}
	
		public string RespostaAte
		{
			get { return _respostaAte; }
			set
			{
				if (value == null)
					value = string.Empty;
				if (!_respostaAte.Equals(value))
				{
					_respostaAte = value;
					PropertyHasChanged("RespostaAte");
				}
			}
		}
	
		public string TempoProcessamento
		{
			get { return _tempoProcessamento; }
			set
			{
				if (value == null)
					value = string.Empty;
				if (!_tempoProcessamento.Equals(value))
				{
					_tempoProcessamento = value;
					PropertyHasChanged("TempoProcessamento");
				}
			}
		}
	
		public string Descricao
		{
			get { return _descricao; }
			set
			{
				if (value == null)
					value = string.Empty;
				if (!_descricao.Equals(value))
				{
					_descricao = value;
					PropertyHasChanged("Descricao");
				}
			}
		}
	
		public string TipoServico
		{
			get { return _tipoServico; }
			set
			{
				if (value == null)
					value = string.Empty;
				if (!_tipoServico.Equals(value))
				{
					_tipoServico = value;
					PropertyHasChanged("TipoServico");
				}
			}
		}
	
		public string Parametros
		{
			get { return _parametros; }
			set
			{
				if (value == null)
					value = string.Empty;
				if (!_parametros.Equals(value))
				{
					_parametros = value;
					PropertyHasChanged("Parametros");
				}
			}
		}
	
		public string IpSolicitante
		{
			get { return _ipSolicitante; }
			set
			{
				if (value == null)
					value = string.Empty;
				if (!_ipSolicitante.Equals(value))
				{
					_ipSolicitante = value;
					PropertyHasChanged("IpSolicitante");
				}
			}
		}
	
		public string GenericFilter
		{
			get {return _genericFilter; }
			set
			{
				if (value == null)
					value = string.Empty;
				if (!_genericFilter.Equals(value))
				{
					_genericFilter = value;
					PropertyHasChanged("GenericFilter");
				}
			}
		}
	
		public string GetFilter()
		{
			StringBuilder filter = new StringBuilder();
	
			// Id is matched exactly, quoted in its standard hyphenated text form.
			if(_id != Guid.Empty)
			    filter.Append(string.Format("Id = '{0}' AND ", _id));
			// Wrapping the value in % on both sides matches it anywhere in the column. The value
			// passes through FilterParser.Parse first.
			if(!string.IsNullOrEmpty(_servico))
			    filter.Append(string.Format("Servico LIKE '%{0}%' AND ", FilterParser.Parse(_servico)));
			if(!string.IsNullOrEmpty(_solicitacaoDe))
			{
			    DateTime dataInicial = DateTime.MinValue;
			    // Text that does not parse leaves dataInicial at MinValue, so the condition is
			    // skipped instead of failing. Dates are written in the sortable "s" form,
			    // yyyy-MM-ddTHH:mm:ss.
			    DateTime.TryParse(_solicitacaoDe, out dataInicial);
			    if (dataInicial != DateTime.MinValue)
			         filter.Append(string.Format("Solicitacao >= '{0}' AND ", dataInicial.ToString("s")));
			}
			if(!string.IsNullOrEmpty(_solicitacaoAte))
			{
			    DateTime dataFinal = DateTime.MinValue;
			    // Adding a day turns the chosen date into an exclusive bound at the next midnight,
			    // so the whole day is included: day D gives Solicitacao < D+1 00:00:00. A failed
			    // parse leaves MinValue and the condition is skipped.
			    if (DateTime.TryParse(_solicitacaoAte, out dataFinal))
			          dataFinal = dataFinal.AddDays(1);
			    if (dataFinal != DateTime.MinValue)
			         filter.Append(string.Format("Solicitacao < '{0}' AND ", dataFinal.ToString("s")));
			}
			if(!string.IsNullOrEmpty(_solicitacaoDataHoraDe))
			{
                // Copying De into Ate makes the next block build the upper bound on the same
                // calendar day as De, replacing any Ate the caller set.
                _solicitacaoDataHoraAte = _solicitacaoDataHoraDe;

				DateTime dataInicial = DateTime.MinValue;
				DateTime.TryParse(_solicitacaoDataHoraDe, out dataInicial);

				// With a start time, the text is rebuilt as dd/MM/yyyy plus HoraInicial and parsed
				// again, so the current culture must read the day before the month. The combined
				// text is stored back in the field without PropertyHasChanged.
				if (!_horaInicial.Equals("00:00:00"))
				{
                    _solicitacaoDataHoraDe = dataInicial.ToString("dd/MM/yyyy") + " " + HoraInicial;
				    DateTime.TryParse(_solicitacaoDataHoraDe, out dataInicial);
				}

				if (dataInicial != DateTime.MinValue)
				    filter.Append(string.Format("Solicitacao >= '{0}' AND ", dataInicial.ToString("s")));
			}
			if(!string.IsNullOrEmpty(_solicitacaoDataHoraAte))
			{
			    DateTime dataFinal = DateTime.MinValue;
				bool dataValida = DateTime.TryParse(_solicitacaoDataHoraAte, out dataFinal);

				// By default the upper bound is the last second of the day: date D becomes D
				// 23:59:59 after adding one day and removing one second.
				var diaSeguinte = dataFinal.Date;
					diaSeguinte = diaSeguinte.AddDays(1);
					dataFinal = diaSeguinte.AddSeconds(-1);

				// A set HoraFinal replaces that time; for example 18:30:00 gives D 18:30:00. The
				// bound is inclusive (<=).
				if (!_horaFinal.Equals("00:00:00"))
				{
					_solicitacaoDataHoraAte = dataFinal.ToString("dd/MM/yyyy") + " " + HoraFinal;
                    DateTime.TryParse(_solicitacaoDataHoraAte, out dataFinal);
				}
				
			    // dataValida comes from the first parse, so unparsable text adds nothing even
			    // though dataFinal was moved off MinValue.
			    if (dataValida && dataFinal != DateTime.MinValue)
			         filter.Append(string.Format("Solicitacao <= '{0}' AND ", dataFinal.ToString("s")));
			}
			if(!string.IsNullOrEmpty(_usuarioLogin))
			    filter.Append(string.Format("UsuarioLogin LIKE '%{0}%' AND ", FilterParser.Parse(_usuarioLogin)));
			if(!string.IsNullOrEmpty(_respostaDe))
			{
			    DateTime dataInicial = DateTime.MinValue;
			    DateTime.TryParse(_respostaDe, out dataInicial);
			    if (dataInicial != DateTime.MinValue)
			         filter.Append(string.Format("Resposta >= '{0}' AND ", dataInicial.ToString("s")));
			}
			// Resposta follows the same rule as SolicitacaoAte: day D gives Resposta < D+1
			// 00:00:00.
			if(!string.IsNullOrEmpty(_respostaAte))
			{
			    DateTime dataFinal = DateTime.MinValue;
			    if (DateTime.TryParse(_respostaAte, out dataFinal))
			          dataFinal = dataFinal.AddDays(1);
			    if (dataFinal != DateTime.MinValue)
			         filter.Append(string.Format("Resposta < '{0}' AND ", dataFinal.ToString("s")));
			}
			// This column and the next two use the parsed value without % wrapping. LIKE then
			// matches the whole value unless the text itself holds wildcards.
			if(!string.IsNullOrEmpty(_tempoProcessamento))
			    filter.Append(string.Format("TempoProcessamento LIKE '{0}' AND ", FilterParser.Parse(_tempoProcessamento)));
			if(!string.IsNullOrEmpty(_descricao))
			    filter.Append(string.Format("Descricao LIKE '{0}' AND ", FilterParser.Parse(_descricao)));
			if(!string.IsNullOrEmpty(_tipoServico))
			    filter.Append(string.Format("TipoServico LIKE '%{0}%' AND ", FilterParser.Parse(_tipoServico)));
			if(!string.IsNullOrEmpty(_parametros))
			    filter.Append(string.Format("Parametros LIKE '{0}' AND ", FilterParser.Parse(_parametros)));
			if(!string.IsNullOrEmpty(_ipSolicitante))
			    filter.Append(string.Format("IpSolicitante LIKE '%{0}%' AND ", FilterParser.Parse(_ipSolicitante)));
			// The generic text is tested against six columns in one parenthesised OR group. The
			// group joins the other conditions through the AND each of them leaves at its end.
			if (_genericFilter != string.Empty)
			{
			    string value = FilterParser.Parse(_genericFilter);
			    filter.Append("(");
			    filter.Append(string.Format("Servico LIKE '%{0}%' OR ", value));
			    filter.Append(string.Format("UsuarioLogin LIKE '%{0}%' OR ", value));
			    filter.Append(string.Format("Descricao LIKE '{0}' OR ", value));
			    filter.Append(string.Format("TipoServico LIKE '%{0}%' OR ", value));
			    filter.Append(string.Format("Parametros LIKE '{0}' OR ", value));
			    filter.Append(string.Format("IpSolicitante LIKE '%{0}%' OR ", value));
			    filter.Append(")");
			}
	
			_filter = filter.ToString();
			// When the last condition ends in " AND ", those five characters are removed.
			if (_filter != String.Empty && _filter.Substring(_filter.Length - 5, 5) == " AND ")
			    _filter = _filter.Remove(_filter.Length - 5, 5);
			// When the OR group ends the filter, its last " OR " is removed and the closing
			// parenthesis is kept, so "(A OR B OR )" becomes "(A OR B)".
			if (_filter != String.Empty && _filter.Substring(_filter.Length - 5, 5) == " OR )")
			    _filter = _filter.Remove(_filter.Length - 5, 4);
			
			return _filter;
		}	
	}
}
