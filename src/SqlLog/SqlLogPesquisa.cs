/*
 * Holds the criteria for searching SQL command log records and turns them into a parameterized
 * filter string plus a matching list of values. Callers set the properties, and all but the _Edit
 * date property store through the base class's SetValue. GetFilter then walks the criteria in a
 * fixed order. For each criterion not at its default (empty string, Guid.Empty, zero, false), it
 * appends a condition with a '?' placeholder and adds the value at the same position in
 * filterParams. The constructor defaults the request-time window to one hour before and after
 * creation, and GetFilter joins those dates with HoraInicial and HoraFinal, writing the combined
 * text back into the request-date fields.
 */
using System;
using System.ComponentModel;
using System.Text;
using Csla;
using CoreLibrary.Connector;
using CoreLibrary.Message;
using CoreLibrary.Business;
using CoreLibrary.Business.Core;
using System.Collections.Generic;
using OtimizaCsla;

namespace PrincipalLibrary.SqlLog
{
    /// <summary>
    /// String properties pass an extra true flag to SetValue, while the Guid, numeric and bool
    /// properties omit it; every setter passes its own property name.
    /// </summary>
    [Serializable()]
    public class SqlLogPesquisa : CytatorSearchBase<SqlLogPesquisa>
    {
        /// <summary>
        /// GetFilter reads most criteria through their properties, but it reads and rewrites
        /// _solicitacaoDataHoraDe and _solicitacaoDataHoraAte directly and reads _horaInicial and
        /// _horaFinal directly.
        /// </summary>
        private Guid _id;
        private string _connectionString;
        private string _comandoTipo;
        private string _comandoSql;
        private string _comandoParametros;
        private string _comandoDeConsulta;
        /// <summary>
        /// These request-date bounds are kept as text and parsed only in GetFilter with the current
        /// culture, where the day part is joined with HoraInicial or HoraFinal.
        /// </summary>
        private string _solicitacaoDataHoraDe;
        private string _solicitacaoDataHoraAte;
        /// <summary>
        /// Response and command date bounds are parsed as-is, with no time joined, and an
        /// unparseable value adds no condition.
        /// </summary>
        private string _respostaDataHoraDe;
        private string _respostaDataHoraAte;
        private float _tempoProcessamento;
        private int _numeroRegistrosAfetados;
        private bool _retornouDados;
        private string _pilhaExecucao;
        private string _nomeAplicacao;
        private string _loginUsuarioLogado;
        private long _bytesEnviados;
        private string _bytesEnviadosFormatado;
        private long _bytesRecebidos;
        private string _bytesRecebidosFormatado;
        private long _tempoExecucao;
        private string _tempoExecucaoFormatado;
        private string _tempoProcessamentoFormatado;
        private Guid _connectionId;
        private bool _transacional;
        private string _objetoNome;
        private string _servidorNome;
        private byte _numeroChaveamentos;
        private string _chaveamentosMotivosCodigos;
        private Guid _webServiceLogId;
        private string _comandoSolicitacaoDataHoraDe;
        private string _comandoSolicitacaoDataHoraAte;
        private string _comandoRespostaDataHoraDe;
        private string _comandoRespostaDataHoraAte;
        private int _comandoTempoExecucao;
        private string _comandoTempoExecucaoFormatado;
        /// <summary>
        /// Free text matched at once against fifteen text columns in an OR group, ANDed with the
        /// other criteria.
        /// </summary>
        private string _genericFilter;
        /// <summary>
        /// Times as "HH:mm:ss" text. The exact string "00:00:00" tells GetFilter to keep whatever
        /// time the date text already carries.
        /// </summary>
        private string _horaInicial;
        private string _horaFinal;
        /// <summary>
        /// When true, GetFilter adds a condition that has no placeholder and no parameter.
        /// </summary>
        private bool _somenteComPilha;

        /// <summary>
        /// DataObjectField(true, false) marks Id as primary key and not identity for data-bound
        /// components. GetFilter matches it exactly unless it is Guid.Empty.
        /// </summary>
        [DataObjectField(true, false), PrimaryKey]
        public Guid Id
        {
            get { return _id; }
            set { SetValue(value, ref _id, "Id"); }
        }

        public string ConnectionString
        {
            get { return _connectionString; }
            set { SetValue(value, ref _connectionString, true, "ConnectionString"); }
        }

        [StringMaxLength(20)]
        public string ComandoTipo
        {
            get { return _comandoTipo; }
            set { SetValue(value, ref _comandoTipo, true, "ComandoTipo"); }
        }

        public string ComandoSql
        {
            get { return _comandoSql; }
            set { SetValue(value, ref _comandoSql, true, "ComandoSql"); }
        }

        public string ComandoParametros
        {
            get { return _comandoParametros; }
            set { SetValue(value, ref _comandoParametros, true, "ComandoParametros"); }
        }

        [StringMaxLength(10)]
        public string ComandoDeConsulta
        {
            get { return _comandoDeConsulta; }
            set { SetValue(value, ref _comandoDeConsulta, true, "ComandoDeConsulta"); }
        }

        public string SolicitacaoDataHoraDe
        {
            get { return _solicitacaoDataHoraDe; }
            set { SetValue(value, ref _solicitacaoDataHoraDe, true, "SolicitacaoDataHoraDe"); }
        }

        public string SolicitacaoDataHoraAte
        {
            get { return _solicitacaoDataHoraAte; }
            set { SetValue(value, ref _solicitacaoDataHoraAte, true, "SolicitacaoDataHoraAte"); }
        }

        /// <summary>
        /// Exposes the request-date lower bound as a nullable DateTime over the same text field
        /// that GetFilter parses.
        /// </summary>
        public DateTime? SolicitacaoDataHoraDe_Edit
        {
            get
            {
                // A null or empty field reads as no date rather than as DateTime.MinValue.
                if (String.IsNullOrEmpty(_solicitacaoDataHoraDe))
                    return null;

                // DateTime.Parse throws FormatException on unreadable text, unlike the TryParse
                // used in GetFilter. After GetFilter has run, the field also carries the joined
                // time, so the returned value includes it.
                return DateTime.Parse(_solicitacaoDataHoraDe);
            }
            set
            {
                // Writes the field directly instead of through SetValue. The "dd/MM/yyyy" format
                // drops the time, which GetFilter later supplies from HoraInicial.
                if (!value.HasValue)
                    _solicitacaoDataHoraDe = string.Empty;
                else
                    _solicitacaoDataHoraDe = value.Value.ToString("dd/MM/yyyy");
            }
        }

        public string RespostaDataHoraDe
        {
            get { return _respostaDataHoraDe; }
            set { SetValue(value, ref _respostaDataHoraDe, true, "RespostaDataHoraDe"); }
        }

        public string RespostaDataHoraAte
        {
            get { return _respostaDataHoraAte; }
            set { SetValue(value, ref _respostaDataHoraAte, true, "RespostaDataHoraAte"); }
        }

        /// <summary>
        /// GetFilter compares this with a strict greater-than, not equality, so it acts as a
        /// minimum processing time.
        /// </summary>
        public float TempoProcessamento
        {
            get { return _tempoProcessamento; }
            set { SetValue(value, ref _tempoProcessamento, "TempoProcessamento"); }
        }

        /// <summary>
        /// Like the other int, long and byte criteria, this is applied only when above zero. The
        /// default zero therefore means any value, and a search for exactly zero is not possible.
        /// </summary>
        public int NumeroRegistrosAfetados
        {
            get { return _numeroRegistrosAfetados; }
            set { SetValue(value, ref _numeroRegistrosAfetados, "NumeroRegistrosAfetados"); }
        }

        public bool RetornouDados
        {
            get { return _retornouDados; }
            set { SetValue(value, ref _retornouDados, "RetornouDados"); }
        }

        public string PilhaExecucao
        {
            get { return _pilhaExecucao; }
            set { SetValue(value, ref _pilhaExecucao, true, "PilhaExecucao"); }
        }

        [StringMaxLength(50)]
        public string NomeAplicacao
        {
            get { return _nomeAplicacao; }
            set { SetValue(value, ref _nomeAplicacao, true, "NomeAplicacao"); }
        }

        [StringMaxLength(50)]
        public string LoginUsuarioLogado
        {
            get { return _loginUsuarioLogado; }
            set { SetValue(value, ref _loginUsuarioLogado, true, "LoginUsuarioLogado"); }
        }

        public long BytesEnviados
        {
            get { return _bytesEnviados; }
            set { SetValue(value, ref _bytesEnviados, "BytesEnviados"); }
        }

        [StringMaxLength(50)]
        public string BytesEnviadosFormatado
        {
            get { return _bytesEnviadosFormatado; }
            set { SetValue(value, ref _bytesEnviadosFormatado, true, "BytesEnviadosFormatado"); }
        }

        public long BytesRecebidos
        {
            get { return _bytesRecebidos; }
            set { SetValue(value, ref _bytesRecebidos, "BytesRecebidos"); }
        }

        [StringMaxLength(50)]
        public string BytesRecebidosFormatado
        {
            get { return _bytesRecebidosFormatado; }
            set { SetValue(value, ref _bytesRecebidosFormatado, true, "BytesRecebidosFormatado"); }
        }

        public long TempoExecucao
        {
            get { return _tempoExecucao; }
            set { SetValue(value, ref _tempoExecucao, "TempoExecucao"); }
        }

        [StringMaxLength(50)]
        public string TempoExecucaoFormatado
        {
            get { return _tempoExecucaoFormatado; }
            set { SetValue(value, ref _tempoExecucaoFormatado, true, "TempoExecucaoFormatado"); }
        }

        [StringMaxLength(50)]
        public string TempoProcessamentoFormatado
        {
            get { return _tempoProcessamentoFormatado; }
            set { SetValue(value, ref _tempoProcessamentoFormatado, true, "TempoProcessamentoFormatado"); }
        }

        public Guid ConnectionId
        {
            get { return _connectionId; }
            set { SetValue(value, ref _connectionId, "ConnectionId"); }
        }

        public bool Transacional
        {
            get { return _transacional; }
            set { SetValue(value, ref _transacional, "Transacional"); }
        }

        [StringMaxLength(100)]
        public string ObjetoNome
        {
            get { return _objetoNome; }
            set { SetValue(value, ref _objetoNome, true, "ObjetoNome"); }
        }

        [StringMaxLength(50)]
        public string ServidorNome
        {
            get { return _servidorNome; }
            set { SetValue(value, ref _servidorNome, true, "ServidorNome"); }
        }

        /// <summary>
        /// A byte, so the criterion ranges from 1 to 255 once it is above zero.
        /// </summary>
        public byte NumeroChaveamentos
        {
            get { return _numeroChaveamentos; }
            set { SetValue(value, ref _numeroChaveamentos, "NumeroChaveamentos"); }
        }

        public string ChaveamentosMotivosCodigos
        {
            get { return _chaveamentosMotivosCodigos; }
            set { SetValue(value, ref _chaveamentosMotivosCodigos, true, "ChaveamentosMotivosCodigos"); }
        }

        public Guid WebServiceLogId
        {
            get { return _webServiceLogId; }
            set { SetValue(value, ref _webServiceLogId, "WebServiceLogId"); }
        }

        public string ComandoSolicitacaoDataHoraDe
        {
            get { return _comandoSolicitacaoDataHoraDe; }
            set { SetValue(value, ref _comandoSolicitacaoDataHoraDe, true, "ComandoSolicitacaoDataHoraDe"); }
        }

        public string ComandoSolicitacaoDataHoraAte
        {
            get { return _comandoSolicitacaoDataHoraAte; }
            set { SetValue(value, ref _comandoSolicitacaoDataHoraAte, true, "ComandoSolicitacaoDataHoraAte"); }
        }

        public string ComandoRespostaDataHoraDe
        {
            get { return _comandoRespostaDataHoraDe; }
            set { SetValue(value, ref _comandoRespostaDataHoraDe, true, "ComandoRespostaDataHoraDe"); }
        }

        public string ComandoRespostaDataHoraAte
        {
            get { return _comandoRespostaDataHoraAte; }
            set { SetValue(value, ref _comandoRespostaDataHoraAte, true, "ComandoRespostaDataHoraAte"); }
        }

        public int ComandoTempoExecucao
        {
            get { return _comandoTempoExecucao; }
            set { SetValue(value, ref _comandoTempoExecucao, "ComandoTempoExecucao"); }
        }

        [StringMaxLength(50)]
        public string ComandoTempoExecucaoFormatado
        {
            get { return _comandoTempoExecucaoFormatado; }
            set { SetValue(value, ref _comandoTempoExecucaoFormatado, true, "ComandoTempoExecucaoFormatado"); }
        }

        /// <summary>
        /// The attribute caps the free-text search at 30 characters and carries its own error
        /// message.
        /// </summary>
        [StringMaxLength(30, ErrorMessage = "A pesquisa genérica não pode exceder 30 caracteres")]
        public string GenericFilter
        {
            get { return _genericFilter; }
            set { SetValue(value, ref _genericFilter, true, "GenericFilter"); }
        }

        /// <summary>
        /// Eight characters fit exactly one "HH:mm:ss" value.
        /// </summary>
        [StringMaxLength(8)]
        public string HoraInicial
        {
            get { return _horaInicial; }
            set { SetValue(value, ref _horaInicial, true, "HoraInicial"); }
        }

        [StringMaxLength(8)]
        public string HoraFinal
        {
            get { return _horaFinal; }
            set { SetValue(value, ref _horaFinal, true, "HoraFinal"); }
        }

        public bool SomenteComPilha
        {
            get { return _somenteComPilha; }
            set { SetValue(value, ref _somenteComPilha, "SomenteComPilha"); }
        }

        /// <summary>
        /// Builds filter as a chain of "Column op ?" conditions joined by AND, with an optional
        /// parenthesized OR group at the end. filterParams holds one value per '?' in the same
        /// order, so any new condition must add its value right after its text. With no criteria
        /// set, filter is empty and filterParams is an empty list. The request-date fields are
        /// rewritten as a side effect.
        /// </summary>
        public void GetFilter(out string filter, out List<Object> filterParams)
        {
            StringBuilder strFilter = new StringBuilder();
            filterParams = new List<object>();

            // Guid.Empty stands for "not set"; any other Id is matched exactly.
            if (Id != Guid.Empty)
            {
                strFilter.Append("Id = ? AND ");
                filterParams.Add(Id);
            }

            // Text criteria are passed to LIKE exactly as typed, with no wildcards added. They
            // match the whole column value unless the text itself contains LIKE wildcards.
            if (!String.IsNullOrEmpty(ConnectionString))
            {
                strFilter.Append("ConnectionString LIKE ? AND ");
                filterParams.Add(ConnectionString);
            }

            if (!String.IsNullOrEmpty(ComandoTipo))
            {
                strFilter.Append("ComandoTipo LIKE ? AND ");
                filterParams.Add(ComandoTipo);
            }

            if (!String.IsNullOrEmpty(ComandoSql))
            {
                strFilter.Append("ComandoSql LIKE ? AND ");
                filterParams.Add(ComandoSql);
            }

            if (!String.IsNullOrEmpty(ComandoParametros))
            {
                strFilter.Append("ComandoParametros LIKE ? AND ");
                filterParams.Add(ComandoParametros);
            }

            if (!String.IsNullOrEmpty(ComandoDeConsulta))
            {
                strFilter.Append("ComandoDeConsulta LIKE ? AND ");
                filterParams.Add(ComandoDeConsulta);
            }
            // Lower request bound: parse the date, optionally replace its time with HoraInicial,
            // then add a >= condition.
            if (!String.IsNullOrEmpty(SolicitacaoDataHoraDe))
            {
                DateTime solicitacaoDataHoraDe = DateTime.MinValue;
                // On failure TryParse leaves MinValue in the out variable, which the check below
                // treats as no value.
                DateTime.TryParse(SolicitacaoDataHoraDe, out solicitacaoDataHoraDe);
                // Example: with HoraInicial "13:25:00", the parsed day is reformatted as
                // "dd/MM/yyyy" and becomes "dd/MM/yyyy 13:25:00", then parsed again to give the
                // bound.
                if (!_horaInicial.Equals("00:00:00"))
                {
                    // The joined text is stored back in the field. A later call re-extracts the
                    // day and appends the same time, so repeated calls give the same bound.
                    _solicitacaoDataHoraDe = solicitacaoDataHoraDe.ToString("dd/MM/yyyy") + " " + HoraInicial;
                    DateTime.TryParse(_solicitacaoDataHoraDe, out solicitacaoDataHoraDe);
                }
                // Here no separate success flag is kept, so the MinValue check is the only guard
                // before the condition is added.
                if (solicitacaoDataHoraDe != DateTime.MinValue)
                {
                    strFilter.Append("SolicitacaoDataHora >= ? AND ");
                    filterParams.Add(solicitacaoDataHoraDe);
                }
            }

            if (!String.IsNullOrEmpty(SolicitacaoDataHoraAte))
            {
                DateTime solicitacaoDataHoraAte = DateTime.MinValue;
                // dataValida records only the first parse. If that fails, the text rebuilt on the
                // MinValue day parses successfully but still adds no upper bound.
                bool dataValida = DateTime.TryParse(SolicitacaoDataHoraAte, out solicitacaoDataHoraAte);
                // Example: HoraFinal "15:25:00" turns the day's text into "dd/MM/yyyy 15:25:00",
                // so the bound is <= that time instead of <= midnight at the start of the day.
                if (!_horaFinal.Equals("00:00:00"))
                {
                    _solicitacaoDataHoraAte = solicitacaoDataHoraAte.ToString("dd/MM/yyyy") + " " + HoraFinal;
                    DateTime.TryParse(_solicitacaoDataHoraAte, out solicitacaoDataHoraAte);
                }

                if (dataValida && solicitacaoDataHoraAte != DateTime.MinValue)
                {
                    strFilter.Append("SolicitacaoDataHora <= ? AND ");
                    filterParams.Add(solicitacaoDataHoraAte);
                }
            }

            // A date-only string parses to 00:00:00. An upper bound given as day D therefore keeps
            // only records at or before D 00:00:00, not the whole of D.
            if (!String.IsNullOrEmpty(RespostaDataHoraDe))
            {
                DateTime respostaDataHoraDe;
                DateTime.TryParse(RespostaDataHoraDe, out respostaDataHoraDe);

                if (respostaDataHoraDe != DateTime.MinValue)
                {
                    strFilter.Append("RespostaDataHora >= ? AND ");
                    filterParams.Add(respostaDataHoraDe);
                }

            }
            if (!String.IsNullOrEmpty(RespostaDataHoraAte))
            {
                DateTime respostaDataHoraAte;
                DateTime.TryParse(RespostaDataHoraAte, out respostaDataHoraAte);
                if (respostaDataHoraAte != DateTime.MinValue)
                {
                    strFilter.Append("RespostaDataHora <= ? AND ");
                    filterParams.Add(respostaDataHoraAte);
                }

            }

            {
                // A bare block that scopes result to the text-based processing-time criterion.
                float result = 0;
                // Parsing uses the current culture. Empty or unreadable text leaves result at 0
                // and adds nothing.
                float.TryParse(TempoProcessamentoFormatado, out result);

                if (result > 0)
                {
                    strFilter.Append("TempoProcessamento > ? AND ");
                    // The parameter is the original text with commas turned into dots, not the
                    // parsed float. For example, "1,5" is sent as "1.5".
                    filterParams.Add(TempoProcessamentoFormatado.Replace(',', '.'));
                }
            }

            // This is independent of the text criterion above. When both are set, two
            // "TempoProcessamento > ?" conditions are ANDed together.
            if (TempoProcessamento > 0)
            {
                strFilter.Append("TempoProcessamento > ? AND ");
                filterParams.Add(TempoProcessamento);
            }

            if (NumeroRegistrosAfetados > 0)
            {
                strFilter.Append("NumeroRegistrosAfetados = ? AND ");
                filterParams.Add(NumeroRegistrosAfetados);
            }

            if (!String.IsNullOrEmpty(PilhaExecucao))
            {
                strFilter.Append("PilhaExecucao LIKE ? AND ");
                filterParams.Add(PilhaExecucao);
            }

            if (!String.IsNullOrEmpty(NomeAplicacao))
            {
                strFilter.Append("NomeAplicacao LIKE ? AND ");
                filterParams.Add(NomeAplicacao);
            }

            if (!String.IsNullOrEmpty(LoginUsuarioLogado))
            {
                strFilter.Append("LoginUsuarioLogado LIKE ? AND ");
                filterParams.Add(LoginUsuarioLogado);
            }

            // Byte counts and execution times are matched for equality, unlike TempoProcessamento.
            if (BytesEnviados > 0)
            {
                strFilter.Append("BytesEnviados = ? AND ");
                filterParams.Add(BytesEnviados);
            }

            if (!String.IsNullOrEmpty(BytesEnviadosFormatado))
            {
                strFilter.Append("BytesEnviadosFormatado LIKE ? AND ");
                filterParams.Add(BytesEnviadosFormatado);
            }

            if (BytesRecebidos > 0)
            {
                strFilter.Append("BytesRecebidos = ? AND ");
                filterParams.Add(BytesRecebidos);
            }

            if (!String.IsNullOrEmpty(BytesRecebidosFormatado))
            {
                strFilter.Append("BytesRecebidosFormatado LIKE ? AND ");
                filterParams.Add(BytesRecebidosFormatado);
            }

            if (TempoExecucao > 0)
            {
                strFilter.Append("TempoExecucao = ? AND ");
                filterParams.Add(TempoExecucao);
            }

            if (ConnectionId != Guid.Empty)
            {
                strFilter.Append("ConnectionId = ? AND ");
                filterParams.Add(ConnectionId);
            }

            if (!String.IsNullOrEmpty(ObjetoNome))
            {
                strFilter.Append("ObjetoNome LIKE ? AND ");
                filterParams.Add(ObjetoNome);
            }

            if (!String.IsNullOrEmpty(ServidorNome))
            {
                strFilter.Append("ServidorNome LIKE ? AND ");
                filterParams.Add(ServidorNome);
            }

            if (NumeroChaveamentos > 0)
            {
                strFilter.Append("NumeroChaveamentos = ? AND ");
                filterParams.Add(NumeroChaveamentos);
            }

            if (!String.IsNullOrEmpty(ChaveamentosMotivosCodigos))
            {
                strFilter.Append("ChaveamentosMotivosCodigos LIKE ? AND ");
                filterParams.Add(ChaveamentosMotivosCodigos);
            }

            if (WebServiceLogId != Guid.Empty)
            {
                strFilter.Append("WebServiceLogId = ? AND ");
                filterParams.Add(WebServiceLogId);
            }

            // Command date bounds are parsed as given with no time joined, and each one is skipped
            // when its parse leaves MinValue.
            if (!String.IsNullOrEmpty(ComandoSolicitacaoDataHoraDe))
            {
                DateTime comandoSolicitacaoDataHoraDe = DateTime.MinValue;
                DateTime.TryParse(ComandoSolicitacaoDataHoraDe, out comandoSolicitacaoDataHoraDe);

                if (comandoSolicitacaoDataHoraDe != DateTime.MinValue)
                {
                    strFilter.Append("ComandoSolicitacaoDataHora >= ? AND ");
                    filterParams.Add(comandoSolicitacaoDataHoraDe);
                }

            }

            if (!String.IsNullOrEmpty(ComandoSolicitacaoDataHoraAte))
            {
                DateTime comandoSolicitacaoDataHoraAte = DateTime.MinValue;
                DateTime.TryParse(ComandoSolicitacaoDataHoraAte, out comandoSolicitacaoDataHoraAte);

                if (comandoSolicitacaoDataHoraAte != DateTime.MinValue)
                {
                    strFilter.Append("ComandoSolicitacaoDataHora <= ? AND ");
                    filterParams.Add(comandoSolicitacaoDataHoraAte);
                }

            }
            if (!String.IsNullOrEmpty(ComandoRespostaDataHoraDe))
            {
                DateTime comandoRespostaDataHoraDe = DateTime.MinValue;
                DateTime.TryParse(ComandoRespostaDataHoraDe, out comandoRespostaDataHoraDe);
                if (comandoRespostaDataHoraDe != DateTime.MinValue)
                {
                    strFilter.Append("ComandoRespostaDataHora >= ? AND ");
                    filterParams.Add(comandoRespostaDataHoraDe);
                }

            }
            if (!String.IsNullOrEmpty(ComandoRespostaDataHoraAte))
            {
                DateTime comandoRespostaDataHoraAte = DateTime.MinValue;
                DateTime.TryParse(ComandoRespostaDataHoraAte, out comandoRespostaDataHoraAte);

                if (comandoRespostaDataHoraAte != DateTime.MinValue)
                {
                    strFilter.Append("ComandoRespostaDataHora <= ? AND ");
                    filterParams.Add(comandoRespostaDataHoraAte);
                }

            }
            // Matched for equality and only when above zero.
            if (ComandoTempoExecucao > 0)
            {
                strFilter.Append("ComandoTempoExecucao = ? AND ");
                filterParams.Add(ComandoTempoExecucao);
            }

            if (!String.IsNullOrEmpty(ComandoTempoExecucaoFormatado))
            {
                strFilter.Append("ComandoTempoExecucaoFormatado LIKE ? AND ");
                filterParams.Add(ComandoTempoExecucaoFormatado);
            }

            // This condition has no '?', so nothing is added to filterParams and the
            // placeholder-to-value alignment is kept.
            if (SomenteComPilha)
            {
                strFilter.Append("PossuiPilhaExecucao > 0 AND ");
            }

            // Appended last, so any earlier conditions end with " AND " directly before the
            // opening parenthesis.
            if (!String.IsNullOrEmpty(GenericFilter))
            {
                // Cria filtro de geral (com os campos desejados)
                string parsedFilter = FilterParser.Parse(GenericFilter);
                // For example, if FilterParser.Parse returns abc, every column in the group is
                // tested against %abc%. The same string is added fifteen times, once per
                // placeholder.
                string likeFilter = "%" + parsedFilter + "%";

                // The parentheses keep the ORs from binding with the preceding ANDs.
                strFilter.Append("(");
                strFilter.Append("ConnectionString LIKE ? OR ");
                filterParams.Add(likeFilter);
                strFilter.Append("ComandoTipo LIKE ? OR ");
                filterParams.Add(likeFilter);
                strFilter.Append("ComandoSql LIKE ? OR ");
                filterParams.Add(likeFilter);
                strFilter.Append("ComandoParametros LIKE ? OR ");
                filterParams.Add(likeFilter);
                strFilter.Append("ComandoDeConsulta LIKE ? OR ");
                filterParams.Add(likeFilter);
                strFilter.Append("PilhaExecucao LIKE ? OR ");
                filterParams.Add(likeFilter);
                strFilter.Append("NomeAplicacao LIKE ? OR ");
                filterParams.Add(likeFilter);
                strFilter.Append("LoginUsuarioLogado LIKE ? OR ");
                filterParams.Add(likeFilter);
                strFilter.Append("BytesEnviadosFormatado LIKE ? OR ");
                filterParams.Add(likeFilter);
                strFilter.Append("BytesRecebidosFormatado LIKE ? OR ");
                filterParams.Add(likeFilter);
                strFilter.Append("TempoExecucaoFormatado LIKE ? OR ");
                filterParams.Add(likeFilter);
                strFilter.Append("ObjetoNome LIKE ? OR ");
                filterParams.Add(likeFilter);
                strFilter.Append("ServidorNome LIKE ? OR ");
                filterParams.Add(likeFilter);
                strFilter.Append("ChaveamentosMotivosCodigos LIKE ? OR ");
                filterParams.Add(likeFilter);
                strFilter.Append("ComandoTempoExecucaoFormatado LIKE ? OR ");
                filterParams.Add(likeFilter);
                // The last column leaves a dangling " OR " before this parenthesis, which is
                // trimmed below.
                strFilter.Append(")");
            }

            // Every appended fragment is longer than five characters, so the Substring calls below
            // are safe on any non-empty filter.
            filter = strFilter.ToString();
            // A chain without the generic group ends in " AND ". For example, "Id = ? AND "
            // becomes "Id = ?".
            if (filter != string.Empty && filter.Substring(filter.Length - 5, 5).Equals(" AND "))
                filter = filter.Remove(filter.Length - 5, 5);

            // Remove(Length - 5, 4) drops the four characters " OR " and keeps the closing
            // parenthesis, turning "... LIKE ? OR )" into "... LIKE ?)". The AND check above never
            // matches this ending.
            if (filter != string.Empty && filter.Substring(filter.Length - 5, 5).Equals(" OR )"))
                filter = filter.Remove(filter.Length - 5, 4);
        }

        #region Construtores

        /// <summary>
        /// Text criteria start empty, not null, so the IsNullOrEmpty checks in GetFilter skip them.
        /// HoraInicial and HoraFinal are always set here, which the Equals calls in GetFilter rely
        /// on.
        /// </summary>
        public SqlLogPesquisa()
        {
            _id = Guid.Empty;
            _connectionString = string.Empty;
            _comandoTipo = string.Empty;
            _comandoSql = string.Empty;
            _comandoParametros = string.Empty;
            _comandoDeConsulta = string.Empty;
            // The request-date range defaults to the days of the hour window below in the current
            // culture's short date format, so a new search near midnight spans both days.
            _solicitacaoDataHoraDe = DateTime.Now.AddHours(-1).ToShortDateString();
            _solicitacaoDataHoraAte = DateTime.Now.AddHours(1).ToShortDateString();
            _respostaDataHoraDe = string.Empty;
            _respostaDataHoraAte = string.Empty;
            _pilhaExecucao = string.Empty;
            _nomeAplicacao = string.Empty;
            _loginUsuarioLogado = string.Empty;
            _bytesEnviadosFormatado = string.Empty;
            _bytesRecebidosFormatado = string.Empty;
            _tempoExecucaoFormatado = string.Empty;
            _tempoProcessamentoFormatado = string.Empty;
            _connectionId = Guid.Empty;
            _objetoNome = string.Empty;
            _servidorNome = string.Empty;
            _chaveamentosMotivosCodigos = string.Empty;
            _webServiceLogId = Guid.Empty;
            _comandoSolicitacaoDataHoraDe = string.Empty;
            _comandoSolicitacaoDataHoraAte = string.Empty;
            _comandoRespostaDataHoraDe = string.Empty;
            _comandoRespostaDataHoraAte = string.Empty;
            _comandoTempoExecucaoFormatado = string.Empty;
            _genericFilter = string.Empty;
            // Seconds are forced to zero. For example, a search created at 14:25 gets HoraInicial
            // "13:25:00" and HoraFinal "15:25:00", so GetFilter by default searches from an hour
            // before creation to an hour after.
            _horaInicial = string.Format("{0}:00", SmartDate.Now.AddHours(-1).ToString("HH:mm"));
            // Created at 23:30, this gives "00:30:00", paired with the next day's date in
            // _solicitacaoDataHoraAte.
            _horaFinal = string.Format("{0}:00", SmartDate.Now.AddHours(1).ToString("HH:mm"));
        }

        #endregion
    }
}
