/*
 * Loads rows of the Principal_UnidadesOrganizacionais_View database view into a CSLA read-only
 * list of read-only child objects. The static factories build a FilterCriteria (filter text, sort
 * text, row window and two flags) and send it through DataPortal.Fetch to DataPortal_Fetch. That
 * method opens the connection, and ExecuteFetch builds the SQL by concatenating the filter and
 * sort text, turns each row into a child through SafeDataReader, and keeps a row only if
 * UnidadeOrganizacional.CanGetObject allows it or VerTodasAsEmpresas is set. Two nested commands
 * run scalar count and Id queries on the same view through DataPortal.Execute. The TryGet methods
 * wrap these calls and return failures as a Mensagem instead of throwing.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using OtimizaCsla;
using Otimiza;
using Csla;
using Csla.Data;
using CoreLibrary;
using OtimizaCoreSF;

namespace PrincipalLibrary.UnidadesOrganizacionais
{

    /// <summary>
    /// Holds one view row as read-only values. Instances come only from Get(SafeDataReader) while a
    /// list is being fetched, and every field keeps its empty default until FetchObject overwrites
    /// it.
    /// </summary>
    [Serializable()]
    public class UnidadeOrganizacionalViewChildInfo : ReadOnlyBase<UnidadeOrganizacionalViewChildInfo>
    {
        #region Business Properties

        private Guid _id = Guid.Empty;
        private string _nomeFantasia = string.Empty;
        private string _nomeRazaoSocial = string.Empty;
        private string _cpfCnpj = string.Empty;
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
        private Guid _telefone3Tipo = Guid.Empty;
        private string _telefone3DDD = string.Empty;
        private string _telefone3 = string.Empty;
        private Guid _telefone2Tipo = Guid.Empty;
        private string _telefone2DDD = string.Empty;
        private string _telefone2 = string.Empty;
        private Guid _telefone1Tipo = Guid.Empty;
        private string _telefone1DDD = string.Empty;
        private string _email = string.Empty;
        private string _site = string.Empty;
        private bool _ativo = false;
        private string _nomeEnvio = string.Empty;
        private string _enderecoEmail = string.Empty;
        private string _usuario = string.Empty;
        private string _senha = string.Empty;
        private string _servidorSMTP = string.Empty;
        private string _portaSMTP = string.Empty;
        private string _observacoes = string.Empty;
        private Guid _grupoGerencialId = Guid.Empty;
        private string _grupoGerencialNome = string.Empty;
        private string _nomeIdentificacaoRapida = string.Empty;
        /// <summary>
        /// Created with EmptyIsMin set to true; FetchObject passes that same flag back to
        /// GetSmartDate, so an empty DataCadastro reads as DateTime.MinValue through DataCadastro.
        /// </summary>
        private SmartDate _dataCadastro = new SmartDate(true);
        private string _contatoNome = string.Empty;
        private string _contatoCargo = string.Empty;
        private string _loginEmpresarial = string.Empty;
        private string _senhaEmpresarial = string.Empty;
        /// <summary>
        /// Unlike the string fields this starts as null, and only the cast in FetchObject gives it
        /// a value.
        /// </summary>
        private byte[] _logomarca = null;
        private bool _emailSSL = false;
        private bool _empresaPadraoLogin = false;

        /// <summary>
        /// Marks Id as the primary key, and not an identity column, for data-bound controls that
        /// read DataObjectField metadata.
        /// </summary>
        [DataObjectField(true, false)]
        public Guid Id
        {
            get
            {
                return _id;
            }
        }

        public string NomeFantasia
        {
            get
            {
                return _nomeFantasia;
            }
        }

        public string NomeRazaoSocial
        {
            get
            {
                return _nomeRazaoSocial;
            }
        }

        public string CpfCnpj
        {
            get
            {
                return _cpfCnpj;
            }
        }

        public string InscricaoEstadual
        {
            get
            {
                return _inscricaoEstadual;
            }
        }

        public string InscricaoMunicipal
        {
            get
            {
                return _inscricaoMunicipal;
            }
        }

        public string CEP
        {
            get
            {
                return _cep;
            }
        }

        /// <summary>
        /// The mask "#####-###" is applied on every read, while the stored CEP keeps its raw form.
        /// Changing the pattern therefore affects only this property.
        /// </summary>
        public string CEPFormatado
        {
            get
            {
                return MaskedString.RenderMask(_cep, "#####-###");
            }
        }

        public string Logradouro
        {
            get
            {
                return _logradouro;
            }
        }

        public string Numero
        {
            get
            {
                return _numero;
            }
        }

        public string Complemento
        {
            get
            {
                return _complemento;
            }
        }

        public string Bairro
        {
            get
            {
                return _bairro;
            }
        }

        public string Municipio
        {
            get
            {
                return _municipio;
            }
        }

        public string UF
        {
            get
            {
                return _uf;
            }
        }

        public string Telefone1
        {
            get
            {
                return _telefone1;
            }
        }

        public Guid Telefone3Tipo
        {
            get
            {
                return _telefone3Tipo;
            }
        }

        public string Telefone3DDD
        {
            get
            {
                return _telefone3DDD;
            }
        }

        public string Telefone3
        {
            get
            {
                return _telefone3;
            }
        }

        public Guid Telefone2Tipo
        {
            get
            {
                return _telefone2Tipo;
            }
        }

        public string Telefone2DDD
        {
            get
            {
                return _telefone2DDD;
            }
        }

        public string Telefone2
        {
            get
            {
                return _telefone2;
            }
        }

        public Guid Telefone1Tipo
        {
            get
            {
                return _telefone1Tipo;
            }
        }

        public string Telefone1DDD
        {
            get
            {
                return _telefone1DDD;
            }
        }

        public string Email
        {
            get
            {
                return _email;
            }
        }

        public string Site
        {
            get
            {
                return _site;
            }
        }

        public bool Ativo
        {
            get
            {
                return _ativo;
            }
        }

        public string NomeEnvio
        {
            get
            {
                return _nomeEnvio;
            }
        }

        public string EnderecoEmail
        {
            get
            {
                return _enderecoEmail;
            }
        }

        public string Usuario
        {
            get
            {
                return _usuario;
            }
        }

        public string Senha
        {
            get
            {
                return _senha;
            }
        }

        public string ServidorSMTP
        {
            get
            {
                return _servidorSMTP;
            }
        }

        public string PortaSMTP
        {
            get
            {
                return _portaSMTP;
            }
        }

        public string Observacoes
        {
            get
            {
                return _observacoes;
            }
        }

        public Guid GrupoGerencialId
        {
            get
            {
                return _grupoGerencialId;
            }
        }

        public string GrupoGerencialNome
        {
            get
            {
                return _grupoGerencialNome;
            }
        }

        public string NomeIdentificacaoRapida
        {
            get
            {
                return _nomeIdentificacaoRapida;
            }
        }

        /// <summary>
        /// With the EmptyIsMin date built in FetchObject, an empty or NULL DataCadastro comes back
        /// here as DateTime.MinValue, while DataCadastroString gives SmartDate's text for the same
        /// empty value.
        /// </summary>
        public DateTime DataCadastro
        {
            get
            {
                return _dataCadastro.Date;
            }
        }

        public string DataCadastroString
        {
            get
            {
                return _dataCadastro.Text;
            }
        }

        public string ContatoNome
        {
            get
            {
                return _contatoNome;
            }
        }

        public string ContatoCargo
        {
            get
            {
                return _contatoCargo;
            }
        }

        public string LoginEmpresarial
        {
            get
            {
                return _loginEmpresarial;
            }
        }

        public string SenhaEmpresarial
        {
            get
            {
                return _senhaEmpresarial;
            }
        }

        public Byte[] Logomarca
        {
            get
            {
                return _logomarca;
            }
        }

        public bool EmailSSL
        {
            get
            {
                return _emailSSL;
            }
        }

        public bool EmpresaPadraoLogin
        {
            get
            {
                return _empresaPadraoLogin;
            }
        }

        /// <summary>
        /// Retorna uma propriedade de verificação (Ordem NomeIdentificacaoRapida, NomeFantasia, NomeRazaoSocial)
        /// </summary>
        public string Nome
        {
            // Example: an empty NomeIdentificacaoRapida and NomeFantasia "Loja Centro" returns
            // "Loja Centro". When all three are empty, NomeRazaoSocial is returned even though it
            // is empty too.
            get
            {
                // Verifica se existe um Nome de Identificação Rápida
                if (!string.IsNullOrEmpty(_nomeIdentificacaoRapida))
                {
                    return _nomeIdentificacaoRapida;
                }

                // Verifica se existe um Nome Fantasia
                else if (!string.IsNullOrEmpty(_nomeFantasia))
                {
                    return _nomeFantasia;
                }

                // Nome da Razão Social
                else
                {
                    return _nomeRazaoSocial;
                }
            }
        }

        #endregion

        #region Factory Methods

        /// <summary>
        /// Hands the base class the row Id as this object's identity value.
        /// </summary>
        protected override object GetIdValue()
        {
            return _id;
        }


        /// <summary>
        /// Called once per row by ExecuteFetch while the reader is already on that row. It reads
        /// the current row and does not advance the reader.
        /// </summary>
        internal static UnidadeOrganizacionalViewChildInfo Get(SafeDataReader dr)
        {
            return new UnidadeOrganizacionalViewChildInfo(dr);
        }

        private UnidadeOrganizacionalViewChildInfo(SafeDataReader dr)
        {
            Fetch(dr);
        }

        /// <summary>
        /// Column values are read before children. FetchChildren reads nothing, so only the current
        /// row's columns are used.
        /// </summary>
        private void Fetch(SafeDataReader dr)
        {
            // Value properties
            FetchObject(dr);

            // load child objects
            FetchChildren(dr);
        }

        /// <summary>
        /// SafeDataReader turns database NULLs into empty strings, Guid.Empty and false for the
        /// typed getters. A column missing from the result set, or of the wrong type, throws, and
        /// the catch rethrows it as DataReaderException with the original as the inner exception.
        /// Every column named here must therefore come back from the SELECT * in ExecuteFetch.
        /// </summary>
        private void FetchObject(SafeDataReader dr)
        {
            try
            {
                // Carregar Valores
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
                _telefone3Tipo = dr.GetGuid("Telefone3Tipo");
                _telefone3DDD = dr.GetString("Telefone3DDD");
                _telefone3 = dr.GetString("Telefone3");
                _telefone2Tipo = dr.GetGuid("Telefone2Tipo");
                _telefone2DDD = dr.GetString("Telefone2DDD");
                _telefone2 = dr.GetString("Telefone2");
                _telefone1Tipo = dr.GetGuid("Telefone1Tipo");
                _telefone1DDD = dr.GetString("Telefone1DDD");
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
                _grupoGerencialId = dr.GetGuid("GrupoGerencialId");
                _grupoGerencialNome = dr.GetString("GrupoGerencialNome");
                _nomeIdentificacaoRapida = dr.GetString("NomeIdentificacaoRapida");
                // Uses the EmptyIsMin setting of the default field and marks the loaded date as
                // local time.
                _dataCadastro = dr.GetSmartDate("DataCadastro", _dataCadastro.EmptyIsMin, DateTimeKind.Local);
                _contatoNome = dr.GetString("ContatoNome");
                _contatoCargo = dr.GetString("ContatoCargo");
                _loginEmpresarial = dr.GetString("LoginEmpresarial");
                _senhaEmpresarial = dr.GetString("SenhaEmpresarial");
                // Read through the indexer instead of a typed getter and cast straight to byte[].
                // A value of another type makes the cast throw, and the catch below wraps that.
                _logomarca = (Byte[])(dr["Logomarca"]);
                _emailSSL = dr.GetBoolean("EmailSSL");
                _empresaPadraoLogin = dr.GetBoolean("EmpresaPadraoLogin");
            }
            catch (Exception ex)
            {
                throw new DataReaderException(ex);
            }
        }

        private void FetchChildren(SafeDataReader dr)
        {
            // load child object(s)

        }

        #endregion

    }

    /// <summary>
    /// Read-only list of the child infos. It also implements IReportTotalRowCount, so paging
    /// controls can read TotalRowCount, which can be larger than Count when only one page was
    /// loaded.
    /// </summary>
    [Serializable()]
    public class UnidadeOrganizacionalViewListInfo : ReadOnlyListBase<UnidadeOrganizacionalViewListInfo, UnidadeOrganizacionalViewChildInfo>, Csla.Core.IReportTotalRowCount
    {
        #region Factory Methods

        /// <summary>
        /// Private, so lists come only from DataPortal.Fetch through the static factories below.
        /// </summary>
        private UnidadeOrganizacionalViewListInfo() { }


        /// <summary>
        /// No sort and no paging. This goes through the four-argument overload with rowStart and
        /// rowEnd of 0, which requests all matching rows.
        /// </summary>
        public static UnidadeOrganizacionalViewListInfo Get(String filter)
        {
            return Get(filter, string.Empty);
        }

        public static UnidadeOrganizacionalViewListInfo GetSomenteAtivas()
        {
            return Get("Ativo=1");
        }

        /// <summary>
        /// A rowEnd of 0 makes ExecuteFetch skip both TOP and ROW_NUMBER, so every permitted row is
        /// loaded in the given order.
        /// </summary>
        public static UnidadeOrganizacionalViewListInfo Get(String filter, String sortOrder)
        {
            return Get(filter, sortOrder, 0, 0);
        }

        /// <summary>
        /// The only path that passes the caller's VerTodasAsEmpresas through; the other
        /// FilterCriteria here is built with false. It sends an empty sort, no row window and
        /// RetrieveTotalRowCount false, and the sort text does not go through FilterParser.
        /// </summary>
        public static UnidadeOrganizacionalViewListInfo Get(string filter, bool verTodasAsEmpresas)
        {
            return DataPortal.Fetch<UnidadeOrganizacionalViewListInfo>(new FilterCriteria(filter, string.Empty, 0, 0, false, verTodasAsEmpresas));
        }

        /// <summary>
        /// The sort text goes through FilterParser.Parse before it is placed after ORDER BY, but
        /// the filter is used as given. rowStart and rowEnd are 1-based inclusive row numbers, and
        /// rowEnd 0 turns paging off. This requests a database total for full pages and applies the
        /// per-row permission check.
        /// </summary>
        public static UnidadeOrganizacionalViewListInfo Get(String filter, String sortOrder, Int32 rowStart, Int32 rowEnd)
        {
            return DataPortal.Fetch<UnidadeOrganizacionalViewListInfo>(new FilterCriteria(filter, FilterParser.Parse(sortOrder), rowStart, rowEnd, true, false));
        }

        /// <summary>
        /// Builds the Id filter through FilterParser.Format. The result is a list that is empty
        /// when no row matches or when the permission check drops the row.
        /// </summary>
        public static UnidadeOrganizacionalViewListInfo GetById(Guid id, bool verTodasAsEmpresas)
        {
            return Get(FilterParser.Format("Id = '{0}'", id.ToString()), verTodasAsEmpresas);
        }

        /// <summary>
        /// Returns the Id from the first row the query returns, or Guid.Empty when nothing matches.
        /// No ORDER BY is sent, and no per-row permission check is made, unlike the list fetch.
        /// </summary>
        public static Guid GetId(string filter)
        {
            GetIdCommand cmd = DataPortal.Execute<GetIdCommand>(new GetIdCommand(filter));
            return cmd.Id;
        }

        /// <summary>
        /// Counts matching rows directly in the view, without the CanGetObject filter, so the
        /// result can be larger than the Count of a list fetched with the same filter.
        /// </summary>
        public static int GetCount(string filter)
        {
            GetCountCommand cmd = DataPortal.Execute<GetCountCommand>(new GetCountCommand(filter));
            return cmd.Count;
        }

        /// <summary>
        /// Only active units. The Guid is written in its default hyphenated form inside quotes, and
        /// no sort is applied.
        /// </summary>
        public static UnidadeOrganizacionalViewListInfo GetByGrupoGerencial(Guid grupoGerencialId)
        {
            return UnidadeOrganizacionalViewListInfo.Get(string.Format("GrupoGerencialId = '{0}' and Ativo = 1", grupoGerencialId));
        }

        public static UnidadeOrganizacionalViewListInfo GetByGrupoGerencial(Guid grupoGerencialId, bool verTodasEmpresas)
        {
            return UnidadeOrganizacionalViewListInfo.Get(string.Format("GrupoGerencialId = '{0}' and Ativo = 1", grupoGerencialId), verTodasEmpresas);
        }

        /// <summary>
        /// Matches nome anywhere in any of the three name columns. Example: "O'Brien" becomes like
        /// '%O''Brien%'. A null nome becomes an empty string, giving '%%', which matches every
        /// non-null name. Only quotes are escaped, so %, _ and [ in nome keep their LIKE meaning.
        /// </summary>
        public static UnidadeOrganizacionalViewListInfo GetByNome(Guid grupoGerencialId, string nome)
        {
            return UnidadeOrganizacionalViewListInfo.Get(string.Format("GrupoGerencialId = '{0}' and Ativo = 1 and (NomeRazaoSocial like '%{1}%' OR NomeIdentificacaoRapida like '%{1}%' OR NomeFantasia like '%{1}%')", grupoGerencialId, EscaparTexto(nome)));
        }

        /// <summary>
        /// The paged form of the search above. With no sort, any page whose rowStart is not 1 is
        /// numbered with ORDER BY (SELECT NULL), so the database chooses the row order.
        /// </summary>
        public static UnidadeOrganizacionalViewListInfo GetByNome(Guid grupoGerencialId, string nome, int rowStart, int rowEnd)
        {
            return UnidadeOrganizacionalViewListInfo.Get(string.Format("GrupoGerencialId = '{0}' and Ativo = 1 and (NomeRazaoSocial like '%{1}%' OR NomeIdentificacaoRapida like '%{1}%' OR NomeFantasia like '%{1}%')", grupoGerencialId, EscaparTexto(nome)), string.Empty, rowStart, rowEnd);
        }

        /// <summary>
        /// Exact equality on any of the three names after doubling quotes. A null nome becomes ''
        /// and matches only rows where one of those names is empty.
        /// </summary>
        public static UnidadeOrganizacionalViewListInfo GetByNomeExato(Guid grupoGerencialId, string nome)
        {
            return UnidadeOrganizacionalViewListInfo.Get(string.Format("GrupoGerencialId = '{0}' and Ativo = 1 and (NomeRazaoSocial = '{1}' OR NomeIdentificacaoRapida = '{1}' OR NomeFantasia = '{1}')", grupoGerencialId, EscaparTexto(nome)));
        }

        /// <summary>
        /// Returns a SortedBindingList view over this list. Sorting happens in the view and does
        /// not reorder this read-only list.
        /// </summary>
        public SortedBindingList<UnidadeOrganizacionalViewChildInfo> GetSortedList()
        {
            return new SortedBindingList<UnidadeOrganizacionalViewChildInfo>(this);
        }

        /// <summary>
        /// Example: "D'Avila" becomes "D''Avila", so the value stays inside a single-quoted SQL
        /// literal. Null becomes an empty string instead of throwing.
        /// </summary>
        private static string EscaparTexto(string valor)
        {
            if (valor == null)
            {
                return string.Empty;
            }

            return valor.Replace("'", "''");
        }

        #endregion

        #region Data Access

        /// <summary>
        /// Serializable so it can travel through the DataPortal. DataPortal.Fetch routes it to the
        /// DataPortal_Fetch overload that takes this type.
        /// </summary>
        [Serializable()]
        class FilterCriteria
        {
            public string Filter = string.Empty;
            public string SortOrder = string.Empty;
            /// <summary>
            /// RowStart and RowEnd are 1-based inclusive bounds. RowEnd at or below 0 turns paging
            /// off, whatever RowStart holds.
            /// </summary>
            public int RowStart;
            public int RowEnd;
            /// <summary>
            /// Only used when a paged fetch returns a full page. It then decides whether a separate
            /// count query sets TotalRowCount.
            /// </summary>
            public bool RetrieveTotalRowCount;
            /// <summary>
            /// When true, every row read is kept, whatever UnidadeOrganizacional.CanGetObject says.
            /// </summary>
            public bool VerTodasAsEmpresas;

            public FilterCriteria(string filter, string sortOrder, int rowStart, int rowEnd, bool retrieveTotalRowCount, bool verTodasAsEmpresas)
            {
                this.Filter = filter;
                this.SortOrder = sortOrder;
                this.RowStart = rowStart;
                this.RowEnd = rowEnd;
                this.RetrieveTotalRowCount = retrieveTotalRowCount;
                this.VerTodasAsEmpresas = verTodasAsEmpresas;
            }
        }

        /// <summary>
        /// Runs a scalar count in DataPortal_Execute. The caller must read Count from the object
        /// that DataPortal.Execute returns, as GetCount does, not from the instance it passed in.
        /// </summary>
        [Serializable()]
        private class GetCountCommand : CommandBase
        {
            private string _filter = string.Empty;

            private int _count;
            public int Count
            {
                get
                {
                    return _count;
                }
            }

            public GetCountCommand(string filter)
            {
                _filter = filter;
            }

            protected override void DataPortal_Execute()
            {
                // A failure to open is rethrown as DatabaseConnectionException, carrying the
                // underlying SqlConnection with the original exception.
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

                    using (var cmd = cn.CreateCommand())
                    {
                        string query = "SELECT count(*) FROM dbo.Principal_UnidadesOrganizacionais_View WITH (NOLOCK)";

                        // With an empty filter the whole view is counted.
                        if (_filter != string.Empty)
                        {
                            query += " WHERE " + _filter;
                        }

                        cmd.CommandType = CommandType.Text;
                        cmd.CommandText = query;

                        // count(*) comes back as an int. If nothing is returned, _count keeps its
                        // default of 0.
                        object obj = cmd.ExecuteScalar();

                        if (obj != null)
                        {
                            _count = (int)obj;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same shape as GetCountCommand, but it reads a single Id. The caller must read Id from
        /// the object returned by DataPortal.Execute.
        /// </summary>
        [Serializable()]
        private class GetIdCommand : CommandBase
        {
            private string _filter;

            private Guid _id = Guid.Empty;
            public Guid Id
            {
                get
                {
                    return _id;
                }
            }

            public GetIdCommand(string filter)
            {
                _filter = filter;
            }

            protected override void DataPortal_Execute()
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

                    using (var cmd = cn.CreateCommand())
                    {
                        string query = "SELECT Id FROM dbo.Principal_UnidadesOrganizacionais_View WITH (NOLOCK)";

                        if (_filter != string.Empty)
                        {
                            query += " WHERE " + _filter;
                        }

                        cmd.CommandType = CommandType.Text;
                        cmd.CommandText = query;

                        // ExecuteScalar takes the first column of the first row. When no row
                        // matches, it returns null and _id stays Guid.Empty.
                        object obj = cmd.ExecuteScalar();

                        if (obj != null)
                        {
                            _id = (Guid)obj;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Entered through DataPortal.Fetch with a FilterCriteria. IsReadOnly is lowered so that
        /// ExecuteFetch can Add children, because a read-only CSLA list rejects additions. It is
        /// raised again once loading ends, so callers cannot change the list.
        /// </summary>
        private void DataPortal_Fetch(FilterCriteria criteria)
        {
            // don't raise list changed events during data load
            this.RaiseListChangedEvents = false;

            IsReadOnly = false;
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
                // The command and reader are created and disposed inside ExecuteFetch, before this
                // using block closes the connection.
                ExecuteFetch(cn, criteria);
            }
            IsReadOnly = true;

            // reraise list changed events and notify of whole-list change
            this.RaiseListChangedEvents = true;
        }

        /// <summary>
        /// Builds one of three SELECT forms from the criteria, loads the permitted rows and then
        /// works out TotalRowCount. Filter and SortOrder are placed into the SQL text as given, so
        /// they must be valid SQL fragments for this view.
        /// </summary>
        private void ExecuteFetch(CytatorSqlConnection cn, FilterCriteria criteria)
        {
            string filterString = string.Empty;
            if (criteria.Filter != string.Empty)
            {
                filterString = " WHERE " + criteria.Filter;
            }

            string sortString = string.Empty;
            if (criteria.SortOrder != string.Empty)
            {
                sortString = " ORDER BY " + criteria.SortOrder;
            }

            string sql = string.Empty;
            // RowEnd at or below 0 loads everything. RowEnd above 0 with RowStart 1 uses TOP. Any
            // other RowStart, including 0, uses the ROW_NUMBER window below.
            if (criteria.RowEnd > 0)
            {
                if (criteria.RowStart == 1)
                {
                    // Example: RowStart 1, RowEnd 10 gives SELECT TOP 10 with the filter and sort,
                    // so the first page needs no row numbering.
                    sql = string.Format("SELECT TOP {0} * FROM dbo.Principal_UnidadesOrganizacionais_View WITH (NOLOCK) {1}{2}", criteria.RowEnd, filterString, sortString);
                }
                else
                {
                    // Example: RowStart 11, RowEnd 20 and sort "NomeFantasia" number the filtered
                    // rows with ROW_NUMBER() OVER ( ORDER BY NomeFantasia) and keep Row 11 through
                    // 20. ROW_NUMBER needs an ORDER BY, so with no sort it falls back to ORDER BY
                    // (SELECT NULL). RowStart 0 keeps rows 1 through RowEnd.
                    sql = string.Format("SELECT TOP {3} * FROM (SELECT ROW_NUMBER() OVER ({0}) AS Row, * FROM dbo.Principal_UnidadesOrganizacionais_View WITH (NOLOCK) {1}) as Result WHERE Row >= {2} AND Row <= {3} ORDER BY Row", sortString == string.Empty ? " ORDER BY (SELECT NULL)" : sortString, filterString, criteria.RowStart, criteria.RowEnd);
                }
            }
            else
            {
                sql = string.Format("SELECT * FROM dbo.Principal_UnidadesOrganizacionais_View WITH (NOLOCK) {0}{1}", filterString, sortString);
            }

            using (var cmd = cn.CreateCommand())
            {
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = sql;

                using (SafeDataReader dr = new SafeDataReader(cmd.ExecuteReader()))
                {
                    while (dr.Read())
                    {
                        UnidadeOrganizacionalViewChildInfo objeto = UnidadeOrganizacionalViewChildInfo.Get(dr);

                        // CanGetObject is called for every row, even when VerTodasAsEmpresas is
                        // true, because it comes first in the condition. Rows dropped here were
                        // still counted in the SQL row window, so a page can hold fewer items than
                        // RowEnd - RowStart + 1.
                        if (UnidadeOrganizacional.CanGetObject(objeto.Id) || criteria.VerTodasAsEmpresas)
                        {
                            this.Add(objeto);
                        }
                    }
                }
            }

            // Without paging, the total is just the number of rows kept after the permission
            // check.
            _totalRowCount = this.Count;

            if (criteria.RowStart > 0 && criteria.RowEnd > 0)
            {
                // Quando for paginado eh verificado se o numero de itens retornado eh igual ao numero de itens por pagina
                // se for, obtem o total de itens salvos na banco e repassa para a propriedade TotalRowCount
                if (((criteria.RowEnd - criteria.RowStart) + 1) == this.Count)
                {
                    if (criteria.RetrieveTotalRowCount)
                    {
                        // Runs GetCountCommand through the DataPortal with its own connection
                        // while this fetch's connection is still open. That count skips the
                        // CanGetObject filter.
                        _totalRowCount = GetCount(criteria.Filter);
                    }

                }

                // Quando for paginado e o numero de itens for menor que o numero de itens por pagina 
                // repassa o total de itens obtidos 
                else
                {
                    // Example: RowStart 11 with 7 items kept gives 7 + 11 - 1 = 17, treating this
                    // short page as the last one.
                    _totalRowCount = (this.Count + criteria.RowStart) - 1;
                }
            }
        }

        #endregion

        #region SearchById
        /// <summary>
        /// Linear scan in list order. A missing Id throws ArgumentException instead of returning
        /// null, so callers that may miss should check first.
        /// </summary>
        public UnidadeOrganizacionalViewChildInfo FindBy(Guid id)
        {
            foreach (UnidadeOrganizacionalViewChildInfo item in this)
            {
                if (item.Id.Equals(id))
                    return item;
            }
            throw new ArgumentException("Elemento não encontrado na lista");
        }
        #endregion

        #region IReportTotalRowCount Members
        /// <summary>
        /// Set only by ExecuteFetch, and left unchanged after the list is loaded.
        /// </summary>
        private int _totalRowCount;
        public int TotalRowCount
        {
            get
            {
                return _totalRowCount;
            }
        }

        #region TryGet

        /// <summary>
        /// The out list is set to null first and stays null on failure. The exception goes to
        /// ExceptionHandlerBlock.CatchGetBlock, which fills the returned Mensagem, so callers check
        /// Sucesso, as ObterUnidadeOrganizacionalId does, before using the list.
        /// </summary>
        public static Mensagem TryGet(string filter, out UnidadeOrganizacionalViewListInfo businessObject, bool verTodasAsEmpresas)
        {
            Mensagem retorno = new Mensagem();
            businessObject = null;

            try
            {
                businessObject = UnidadeOrganizacionalViewListInfo.Get(filter, verTodasAsEmpresas);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref retorno);

                return retorno;
            }

            return retorno;
        }

        /// <summary>
        /// Same pattern, with a sort and no paging, through Get(filter, sortOrder).
        /// </summary>
        public static Mensagem TryGet(string filter, string sortOrder, out UnidadeOrganizacionalViewListInfo businessObject)
        {
            Mensagem retorno = new Mensagem();
            businessObject = null;

            try
            {
                businessObject = UnidadeOrganizacionalViewListInfo.Get(filter, sortOrder);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref retorno);

                return retorno;
            }

            return retorno;
        }

        /// <summary>
        /// Same pattern for a paged fetch, so TotalRowCount on the result follows the paging rules
        /// in ExecuteFetch.
        /// </summary>
        public static Mensagem TryGet(string filter, string sortOrder, int rowStart, int rowEnd, out UnidadeOrganizacionalViewListInfo businessObject)
        {
            Mensagem retorno = new Mensagem();
            businessObject = null;

            try
            {
                businessObject = UnidadeOrganizacionalViewListInfo.Get(filter, sortOrder, rowStart, rowEnd);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref retorno);

                return retorno;
            }

            return retorno;
        }

        /// <summary>
        /// Exact match on CpfCnpj after doubling quotes. The value is compared as given, so its
        /// formatting has to match the stored column.
        /// </summary>
        public static Mensagem TryGetByCpfCnpj(string cnpj, out UnidadeOrganizacionalViewListInfo businessObject, bool verTodasEmpresas)
        {
            Mensagem retorno = new Mensagem();
            businessObject = null;

            try
            {
                businessObject = UnidadeOrganizacionalViewListInfo.Get(string.Format("CpfCnpj='{0}'", EscaparTexto(cnpj)), verTodasEmpresas);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref retorno);

                return retorno;
            }

            return retorno;
        }

        /// <summary>
        /// Same pattern around GetById. On success the list can still be empty when no row matches
        /// or the permission check drops it.
        /// </summary>
        public static Mensagem TryGetById(Guid id, out UnidadeOrganizacionalViewListInfo viewListInfo, bool verTodasAsEmpresas)
        {
            Mensagem retorno = new Mensagem();
            viewListInfo = null;

            try
            {
                viewListInfo = GetById(id, verTodasAsEmpresas);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref retorno);

                return retorno;
            }

            return retorno;
        }

        /// <summary>
        /// count is 0 both on failure and when nothing matches, so only the returned Mensagem tells
        /// the two apart.
        /// </summary>
        public static Mensagem TryGetCount(string filter, out int count)
        {
            Mensagem retorno = new Mensagem();
            count = 0;

            try
            {
                count = UnidadeOrganizacionalViewListInfo.GetCount(filter);
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref retorno);

                return retorno;
            }

            return retorno;
        }

        /// <summary>
        /// Resolves a CpfCnpj to a unit Id through TryGetByCpfCnpj. A failed fetch returns that
        /// call's Mensagem, and an empty result returns the FalhaAoCarregarPrestadorLote message.
        /// In both cases id stays Guid.Empty.
        /// </summary>
        public static Mensagem ObterUnidadeOrganizacionalId(string cnpj, out Guid id, bool verTodasEmpresas)
        {
            id = Guid.Empty;

            UnidadeOrganizacionalViewListInfo uniOrg;

            Mensagem retorno = UnidadeOrganizacionalViewListInfo.TryGetByCpfCnpj(cnpj, out uniOrg,
                verTodasEmpresas);

            if (!retorno.Sucesso)
            {
                return retorno;
            }

            if (uniOrg.Count == 0)
            {
                return new Mensagem(Mensagens.MensagemErro.FalhaAoCarregarPrestadorLote);
            }

            // No sort is sent, so when several units share the same CpfCnpj, the first row in the
            // order the database returns wins.
            id = uniOrg[0].Id;

            return retorno;
        }
        #endregion
        #endregion
    }
}
