/*
 * Reads REST web service log rows into a read-only list, either from one log database or from
 * several, with paging, counting, single-id lookup and database-name lookup. The Get overloads
 * fill a FilterCriteria and call DataPortal.Fetch. Its DataPortal_Fetch opens the first configured
 * connection or each matching one, and ExecuteFetch appends rows from a query built from the
 * filter, sort and row window. Servers that can't be reached go into a per-thread list that
 * DataPortal_Fetch resets; each TryGet reads it right after its Get on the same thread.
 * TotalRowCount, AtingiuLimiteRowEnd and CriteriaRowEnd describe the fetched page.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Csla;
using CoreLibrary;
using CoreLibrary.Business;
using CoreLibrary.Connector;
using OtimizaCsla;
using Csla.Data;
using Csla.Validation;
using System.ComponentModel;
using OtimizaCoreSF;
using Mensagens;

namespace PrincipalLibrary.WebServiceLogs
{
  [Serializable()]
  public class WebServiceLogViewListInfo : ReadOnlyListBase<WebServiceLogViewListInfo, WebServiceLogViewChildInfo>, Csla.Core.IReportTotalRowCount
  {
    #region [ Contructors ]
    private WebServiceLogViewListInfo() { }
    #endregion

    /// <summary>
    /// Set by DataPortal_Fetch. On the single-connection path it is true when the computed total
    /// equals RowEnd. On the multi-server path it is true when the list fills the requested window
    /// or the total exceeds the rows held.
    /// </summary>
    public bool AtingiuLimiteRowEnd;
    public int CriteriaRowEnd;

    /// <summary>
    /// Because of ThreadStatic, each thread has its own list, which is null on a thread until
    /// DataPortal_Fetch or TryGetCount assigns it.
    /// </summary>
    [ThreadStatic]
    private static List<string> _conexoesComFalha;

    public static WebServiceLogViewListInfo Get(string bancoNome, string servidorBancoDados)
    {
      // With no filter, the call falls through to the overload that also defaults the sort order
      // to empty.
      return Get(bancoNome, string.Empty, servidorBancoDados);
    }

    public static WebServiceLogViewListInfo Get(string bancoNome, string filter, string servidorBancoDados)
    {
      return Get(bancoNome, filter, string.Empty, servidorBancoDados);
    }

    public static WebServiceLogViewListInfo Get(string bancoNome, string filter, string sortOrder, string servidorBancoDados)
    {
      // Row bounds of 0 mean no paging, so ExecuteFetch issues the unlimited SELECT.
      return Get(bancoNome, filter, sortOrder, 0, 0, servidorBancoDados);
    }

    public static WebServiceLogViewListInfo Get(string bancoNome, string filter, string sortOrder, int rowStart, int rowEnd, string servidorBancoDados)
    {
      // The sort text passes through FilterParser.Parse, and the total row count is always
      // requested (true).
      return DataPortal.Fetch<WebServiceLogViewListInfo>(new FilterCriteria(bancoNome, filter, FilterParser.Parse(sortOrder), rowStart, rowEnd, true, servidorBancoDados));
    }

    public static WebServiceLogViewListInfo GetById(string bancoNome, Guid id)
    {
      string filter = FilterParser.Format("Id = '{0}'", id.ToString());

      // This resolves to the (bancoNome, filter, servidorBancoDados) overload with an empty
      // server, so only the first configured connection is searched.
      return Get(bancoNome, filter, string.Empty);
    }

    public static Guid GetId(string bancoNome, string filter)
    {
      // Returns Guid.Empty when the query yields no row.
      return DataPortal.Execute(new GetIdCommand(bancoNome, filter)).Id;
    }

    public static int GetCount(string bancoNome, string filter, string connectionString)
    {
      // Counts rows against the single connection string given, not across every server.
      return DataPortal.Execute(new GetCountCommand(bancoNome, filter, connectionString)).Count;
    }

    public SortedBindingList<WebServiceLogViewChildInfo> GetSortedList(string propriedade, ListSortDirection sortDirection)
    {
      // The sorted result is a separate view over this list, so the list's own order and read-only
      // state stay unchanged.
      SortedBindingList<WebServiceLogViewChildInfo> lista = new SortedBindingList<WebServiceLogViewChildInfo>(this);

      lista.ApplySort(propriedade, sortDirection);

      return lista;
    }

    #region [ DataPortal_Fetch ]
    private void DataPortal_Fetch(FilterCriteria criteria)
    {
      // Events are muted and the list is unlocked so Add can run during loading. Both are restored
      // at the end of a fetch that completes.
      this.RaiseListChangedEvents = false;
      this.IsReadOnly = false;
      _conexoesComFalha = new List<string>();

      // An empty server name means only the first configured log connection is read.
      if (string.IsNullOrEmpty(criteria.ServidorBancoDados))
      {
        using (var cn = new CytatorSqlConnection(CoreDatabase.RestWSLogConnections[0]))
        {
          try
          {
            cn.Open();
          }
          catch (Exception ex)
          {
            throw new Csla.DatabaseConnectionException(cn.SqlConnection, ex);
          }

          ExecuteFetch(cn, criteria);
        }

        // Start from the rows fetched, then refine for paging. Example: RowStart 21 and RowEnd 40
        // returning all 20 rows means more may exist, so GetCount is asked when requested.
        // Returning only 7 rows means this is the last page, giving a total of 7+21-1 = 27.
        _totalRowCount = this.Count;
        if (criteria.RowStart > 0 && criteria.RowEnd > 0)
        {
          if ((criteria.RowEnd - criteria.RowStart + 1) == this.Count)
          {
            if (criteria.RetrieveTotalRowCount)
            {
              _totalRowCount = GetCount(criteria.BancoNome, criteria.Filter, CoreDatabase.RestWSLogConnections[0]);
            }
          }
          else
          {
            _totalRowCount = this.Count + criteria.RowStart - 1;
          }
        }

        // Without paging, RowEnd is 0, so an empty result (total 0) also sets this flag to true.
        AtingiuLimiteRowEnd = (_totalRowCount == criteria.RowEnd);
      }
      else
      {
        bool conexaoEstabelecida = false;
        int rowEndBase = criteria.RowEnd;

        if (criteria.ServidorBancoDados.Equals("TODOS") && criteria.RowEnd > 0)
        {
          // Splits the window evenly across servers using integer division. With 3 connections,
          // RowStart 31 and RowEnd 60, each server is asked for rows 11–20. With RowEnd 50 each
          // gets TOP 16, so at most 48 rows come back.
          criteria.RowStart = ((criteria.RowStart - 1) / CoreDatabase.RestWSLogConnections.Length) + 1;
          criteria.RowEnd = (criteria.RowEnd / CoreDatabase.RestWSLogConnections.Length);
        }
        for (int i = 0; i < CoreDatabase.RestWSLogConnections.Length; i++)
        {
          string connectionString = CoreDatabase.RestWSLogConnections[i];
          if (criteria.ServidorBancoDados.Equals("TODOS") || connectionString.Contains(criteria.ServidorBancoDados))
          {          
            using (var cn = new CytatorSqlConnection(connectionString))
            {
              try
              {
                cn.Open();
                conexaoEstabelecida = true;
              }
              catch (Exception ex)
              {
                // A failure whose message contains that no-available-server text is only recorded.
                // Any other failure throws only when it happens on the array's final entry and no
                // earlier connection opened; otherwise it is recorded too.
                if (!ex.Message.Contains("Não foi possível encontrar nenhum servidor de banco de dados disponível"))
                {
                  if (i == CoreDatabase.RestWSLogConnections.Length - 1 && conexaoEstabelecida == false)
                    throw new Csla.DatabaseConnectionException(cn.SqlConnection, ex);
                }
                // Records the text between the first '=' and the next '=' or ';'. For "Data
                // Source=SRV1;Initial Catalog=X" that is "SRV1".
                _conexoesComFalha.Add(connectionString.Split(new char[] { '=', ';' })[1]);
                continue;
              }

              // Rows from every matching server are appended to the same list, so this.Count grows
              // across iterations.
              ExecuteFetch(cn, criteria);

              if (criteria.RowStart > 0 && rowEndBase > 0)
              {
                // Count here is cumulative. Example: 2 servers, RowStart 1, base RowEnd 20,
                // per-server RowEnd 10. Server one returns 10, which matches 20 = 10+10, so its
                // count is added. Server two returning 10 makes Count 20, so that count is added
                // as well. Returning 4 instead makes Count 14, which matches neither, so the total
                // becomes 14.
                if ((((rowEndBase - criteria.RowStart + 1) == this.Count) || ((rowEndBase - criteria.RowStart + 1) == (this.Count + criteria.RowEnd))))
                {
                  if (criteria.RetrieveTotalRowCount)
                  {
                    _totalRowCount = _totalRowCount + GetCount(criteria.BancoNome, criteria.Filter, cn.ConnectionString);
                  }
                }
                else
                {
                  _totalRowCount = this.Count + criteria.RowStart - 1;
                }
              }
              else
              {
                // Without paging, the total is simply every row gathered so far.
                _totalRowCount = this.Count;
              }
            }
          }
        }
        // When neither condition holds, both limit fields keep their defaults (false and 0).
        if (this.Count == rowEndBase)
        {
          AtingiuLimiteRowEnd = true;
          CriteriaRowEnd = rowEndBase;
        }
        else
        {
          if (_totalRowCount > this.Count)
          { 
            AtingiuLimiteRowEnd = true;
            CriteriaRowEnd = criteria.RowEnd;
          }
        }
      }

      this.IsReadOnly = true;
      this.RaiseListChangedEvents = true;
    }
    #endregion
  
    #region [ ExecuteFetch ]
    private void ExecuteFetch(CytatorSqlConnection cn, FilterCriteria criteria)
    {
      string where = string.Empty;
      // Filter and SortOrder are inserted verbatim, so they must already be valid SQL fragments.
      if (criteria.Filter != string.Empty)
        where = " WHERE " + criteria.Filter;

      string order = string.Empty;
      if (criteria.SortOrder != string.Empty)
        order = " ORDER BY " + criteria.SortOrder;

      string command;
      if (criteria.RowEnd > 0)
      {
        // With RowStart 1, TOP RowEnd returns the first page directly, using the plain WHERE and
        // ORDER BY.
        if (criteria.RowStart == 1 && criteria.RowEnd > 0)
        {
          command = string.Format("SELECT TOP {0}  Id, ServidorNome, ServidorAplicacaoNome, ServidorAplicacaoVersao, ClienteId, ClienteIp, AutenticacaoId, AutenticacaoLogin, ClienteAplicacaoVersao,ClienteAplicacaoNome, ClienteEstacaoNome, ClienteVersaoSO, SolicitacaoDataHora, RespostaDataHora, TempoProcessamento, RetornoCodigo, ErroCodigo, ConteudoSolicitacaoTamanho, ConteudoRespostaTamanho, VerboHTTP, MetodoWeb, Login, CPF_CNPJ, Nome_RazaoSocial, Cpf, Nome, UF, Provedor, ProvedorMetodoWeb, ProvedorConteudoSolicitacaoTamanho, ProvedorConteudoRespostaTamanho, TempoProcessamentoRemoto, ProvedorVerboHTTP, ExisteErroStackTrace FROM {3}.dbo.RestWebServiceLog_View WITH (NOLOCK) {1}{2}", criteria.RowEnd, where, order,criteria.BancoNome);
        }
        else
        {
          // ROW_NUMBER needs an ORDER BY, so (SELECT NULL) fills in when there is no sort.
          // Example: RowStart 21 and RowEnd 40 keep Row 21–40 in Row order. TOP RowEnd is never
          // smaller than that window.
          command = string.Format("SELECT TOP {3} Id, ServidorNome, ServidorAplicacaoNome, ServidorAplicacaoVersao, ClienteId, ClienteIp, AutenticacaoId, AutenticacaoLogin, ClienteAplicacaoVersao,ClienteAplicacaoNome, ClienteEstacaoNome, ClienteVersaoSO, SolicitacaoDataHora, RespostaDataHora, TempoProcessamento, RetornoCodigo, ErroCodigo, ConteudoSolicitacaoTamanho, ConteudoRespostaTamanho, VerboHTTP, MetodoWeb, Login, CPF_CNPJ, Nome_RazaoSocial, Cpf, Nome, UF, Provedor, ProvedorMetodoWeb, ProvedorConteudoSolicitacaoTamanho, ProvedorConteudoRespostaTamanho, TempoProcessamentoRemoto, ProvedorVerboHTTP, ExisteErroStackTrace FROM (SELECT ROW_NUMBER() OVER ({0}) AS Row, * FROM {4}.dbo.RestWebServiceLog_View WITH (NOLOCK) {1}) as Result WHERE Row >= {2} AND Row <= {3} ORDER BY Row", order == string.Empty ? " ORDER BY (SELECT NULL)" : order, where, criteria.RowStart, criteria.RowEnd,criteria.BancoNome);
        }
      }
      else
      {
        // RowEnd 0 (no paging) reads every matching row.
        command = string.Format("SELECT  Id, ServidorNome, ServidorAplicacaoNome, ServidorAplicacaoVersao, ClienteId, ClienteIp, AutenticacaoId, AutenticacaoLogin, ClienteAplicacaoVersao,ClienteAplicacaoNome, ClienteEstacaoNome, ClienteVersaoSO, SolicitacaoDataHora, RespostaDataHora, TempoProcessamento, RetornoCodigo, ErroCodigo, ConteudoSolicitacaoTamanho, ConteudoRespostaTamanho, VerboHTTP, MetodoWeb, Login, CPF_CNPJ, Nome_RazaoSocial, Cpf, Nome, UF, Provedor, ProvedorMetodoWeb, ProvedorConteudoSolicitacaoTamanho, ProvedorConteudoRespostaTamanho, TempoProcessamentoRemoto, ProvedorVerboHTTP, ExisteErroStackTrace FROM {2}.dbo.RestWebServiceLog_View WITH (NOLOCK) {0}{1}", where, order,criteria.BancoNome);
      }

      using (var cmd = cn.CreateCommand())
      {
        cmd.CommandType = CommandType.Text;
        cmd.CommandText = command;

        // The CSLA SafeDataReader returns default values in place of database nulls for the
        // child's Get to read.
        using (var dataReader = new SafeDataReader(cmd.ExecuteReader()))
        {

          while (dataReader.Read())
          {
            // The list is not cleared beforehand, which lets repeated calls for several
            // connections accumulate.
            this.Add(WebServiceLogViewChildInfo.Get(dataReader));
          }

        }
      }
    }
    #endregion
    
    #region [ FindBy ]
    /// <summary>
    /// Método FindBy massificado. Caso a lista seja vazia, esse método sempre
    /// retornará um ArgumentException("Elemento não encontrado na lista").
    /// </summary>
    public WebServiceLogViewChildInfo FindBy(Guid id)
    {
      // A linear scan that returns the first item whose Id matches. The exception also occurs in a
      // non-empty list with no match.
      foreach (var item in this)
      {
        if (item.Id.Equals(id))
          return item;
      }
      throw new ArgumentException("Elemento não encontrado na lista");
    }
    #endregion

    #region [ TotalRowCount ]
    /// <summary>
    /// Written only by DataPortal_Fetch and exposed read-only through TotalRowCount.
    /// </summary>
    private int _totalRowCount;
    public int TotalRowCount
    {
      get
      {
        return _totalRowCount;
      }
    }
    #endregion

    #region [ TryGet ]
    public static Mensagem TryGet(string bancoNome, string filter, string servidorBancoDados, out WebServiceLogViewListInfo businessObject)
    {
      Mensagem msg = new Mensagem();
      // Stays null when Get throws, so callers must check the message before using it.
      businessObject = null;
      try
      {
        businessObject = Get(bancoNome, filter, servidorBancoDados);

        // The list was reset by the fetch that Get just ran on this thread, so it holds only this
        // call's failures.
        if (_conexoesComFalha.Count > 0)
        {
          string conexoesFalharam = string.Empty;
          foreach (var conexao in _conexoesComFalha)
          {
            // Each name is prepended, so failures A then B produce "B. A. ".
            conexoesFalharam = conexao + ". " + conexoesFalharam;
          }
          msg = new Mensagem(string.Format(MensagemErro.ExceptionHandlerBlock_FalhaConexaoComBanco, "Falha ao conectar no(s) servidor(es): " + conexoesFalharam));
        }
      }
      catch (Exception ex)
      {
        // The handler fills msg through ref in place of the empty message.
        ExceptionHandlerBlock.CatchGetBlock(ex, ref msg);
      }
      return msg;
    }
    public static Mensagem TryGet(string bancoNome, string filter,string sortOrder, string servidorBancoDados, out WebServiceLogViewListInfo businessObject)
    {
      Mensagem msg = new Mensagem();
      businessObject = null;
      try
      {
        // Same pattern as the previous overload, with a sort order added.
        businessObject = Get(bancoNome, filter, sortOrder, servidorBancoDados);

        if (_conexoesComFalha.Count > 0)
        {
          string conexoesFalharam = string.Empty;
          foreach (var conexao in _conexoesComFalha)
          {
            conexoesFalharam = conexao + ". " + conexoesFalharam;
          }
          msg = new Mensagem(string.Format(MensagemErro.ExceptionHandlerBlock_FalhaConexaoComBanco, "Falha ao conectar no(s) servidor(es): " + conexoesFalharam));
        }
      }
      catch (Exception ex)
      {
        ExceptionHandlerBlock.CatchGetBlock(ex, ref msg);
      }
      return msg;
    }
    public static Mensagem TryGet(string bancoNome, string filter, string sortOrder, int rowStart, int rowEnd, string servidorBancoDados, out WebServiceLogViewListInfo businessObject)
    {
      Mensagem msg = new Mensagem();
      businessObject = null;
      try
      {
        // The paged variant; row bounds are forwarded unchanged to FilterCriteria.
        businessObject = Get(bancoNome, filter, sortOrder, rowStart, rowEnd, servidorBancoDados);

        if (_conexoesComFalha.Count > 0)
        {
          string conexoesFalharam = string.Empty;
          foreach (var conexao in _conexoesComFalha)
          {
            conexoesFalharam = conexao + ". " + conexoesFalharam;
          }
          msg = new Mensagem(string.Format(MensagemErro.ExceptionHandlerBlock_FalhaConexaoComBanco, "Falha ao conectar no(s) servidor(es): " + conexoesFalharam));
        }
      }
      catch (Exception ex)
      {
        ExceptionHandlerBlock.CatchGetBlock(ex, ref msg);
      }
      return msg;
    }

    public static Mensagem TryGetById(string bancoNome, Guid id, out WebServiceLogViewListInfo businessObject)
    {
      Mensagem msg = new Mensagem();
      businessObject = null;
      try
      {
        // GetById reads only the first connection, through the single-connection branch of
        // DataPortal_Fetch.
        businessObject = GetById(bancoNome, id);
        if (_conexoesComFalha.Count > 0)
        {
          string conexoesFalharam = string.Empty;
          foreach (var conexao in _conexoesComFalha)
          {
            conexoesFalharam = conexao + ". " + conexoesFalharam;
          }
          msg = new Mensagem(string.Format(MensagemErro.ExceptionHandlerBlock_FalhaConexaoComBanco, "Falha ao conectar no(s) servidor(es): " + conexoesFalharam));
        }
      }
      catch (Exception ex)
      {
        ExceptionHandlerBlock.CatchGetBlock(ex, ref msg);
      }
      return msg;
    }

    public static Mensagem TryGetCount(string bancoNome, string filter, out int count)
    {
      Mensagem msg = new Mensagem();
      count = 0;
      try
      {
        // Reset here because this path does not go through DataPortal_Fetch.
        _conexoesComFalha = new List<string>();
        // Counts only on the first configured connection; count stays 0 if an exception is caught.
        count = GetCount(bancoNome, filter, CoreDatabase.RestWSLogConnections[0]);

        if (_conexoesComFalha.Count > 0)
        {
          string conexoesFalharam = string.Empty;
          foreach (var conexao in _conexoesComFalha)
          {
            conexoesFalharam = conexao + ". " + conexoesFalharam;
          }
          msg = new Mensagem(string.Format(MensagemErro.ExceptionHandlerBlock_FalhaConexaoComBanco, "Falha ao conectar no(s) servidor(es): " + conexoesFalharam));
        }

      }
      catch (Exception ex)
      {
        ExceptionHandlerBlock.CatchGetBlock(ex, ref msg);
      }
      return msg;
    }
    #endregion

    public static bool CanGetObject()
    {
      // Checks the CSLA ApplicationContext user for the WebServiceLogRestGet role.
      return ApplicationContext.User.IsInRole("WebServiceLogRestGet");
    }

    #region [ GetNomeBanco ]
    public static string GetNomeBanco(DateTime dataSolicitacao)
    {
      string nomeBanco = string.Empty;
      // The whole connection list is handed to the connection object rather than a single entry.
      using (var cn = new CytatorSqlConnection(CoreDatabase.RestWSLogConnections))
      {
        try
        {
          cn.Open();
        }
        catch (Exception ex)
        {
          throw new Csla.DatabaseConnectionException(cn.SqlConnection, ex);
        }

        using (var cmd = cn.CreateCommand())
        {
          cmd.CommandType = CommandType.StoredProcedure;
          cmd.CommandText = "Storage_WebServiceLog_ObterNomeBanco";

          cmd.Parameters.AddWithValue("@DataHora", dataSolicitacao);
          // Output parameter sized to 50 varchar characters for the stored procedure to fill.
          cmd.Parameters.Add("@DatabaseName", SqlDbType.VarChar);
          cmd.Parameters["@DatabaseName"].Direction = ParameterDirection.Output;
          cmd.Parameters["@DatabaseName"].Size = 50;
          cmd.ExecuteNonQuery();
          // A database null becomes string.Empty, because DBNull.ToString returns an empty string.
          nomeBanco = cmd.Parameters["@DatabaseName"].Value.ToString();
        }
      }
      return nomeBanco;
    }
    #endregion

    public static Mensagem TryGetNomeBanco(DateTime dataSolicitacao, out String nomeBanco)
    {
      nomeBanco = string.Empty;
      Mensagem msg = new Mensagem();
      try
      {
        nomeBanco = GetNomeBanco(dataSolicitacao);
      }
      catch (Exception ex)
      {
        // Unlike the TryGet methods, failures here go to CatchNewBlock; nomeBanco stays empty.
        ExceptionHandlerBlock.CatchNewBlock(ex, ref msg);
      }
      return msg;
    }

    #region [ Criteria ]

    [Serializable()]
    private class FilterCriteria
    {
      public string BancoNome = string.Empty;
      public string Filter = string.Empty;
      public string SortOrder = string.Empty;
      public int RowStart = 0;
      public int RowEnd = 0;
      public bool RetrieveTotalRowCount = false;
      public string ServidorBancoDados = string.Empty;
            
      public FilterCriteria(string bancoNome, string filter, string sortOrder, int rowStart, int rowEnd, bool retrieveTotalRowCount, string servidorBancoDados)
      {
        this.BancoNome = bancoNome;
        this.Filter = filter;
        this.SortOrder = sortOrder;
        this.RowStart = rowStart;
        this.RowEnd = rowEnd;
        this.RetrieveTotalRowCount = retrieveTotalRowCount;
        this.ServidorBancoDados = servidorBancoDados;
      }
    }
    #endregion

    #region [ Commands ]

    [Serializable()]
    private class GetCountCommand : CommandBase
    {
      private string _bancoNome = string.Empty;
      private string _filter = string.Empty;
      private string _connectrionString = string.Empty;

      public int Count
      {
        get { return _count; }
      }
      private int _count;

      public GetCountCommand(string bancoNome, string filter, string connectionString)
      {
        _bancoNome = bancoNome;
        _filter = filter;
        _connectrionString = connectionString;
      }

      protected override void DataPortal_Execute()
      {
        using (var cn = new CytatorSqlConnection(_connectrionString))
        {
          try
          {
            cn.Open();
          }
          catch (Exception ex)
          {
            throw new Csla.DatabaseConnectionException(cn.SqlConnection, ex);
          }

          using (var cmd = cn.CreateCommand())
          {
            string command = string.Format(@"SELECT count(*) FROM {0}.dbo.RestWebServiceLog_View WITH (NOLOCK)",_bancoNome);

            if (_filter != string.Empty)
              command = command + " WHERE " + _filter;

            cmd.CommandType = CommandType.Text;
            cmd.CommandText = command;

            object count = cmd.ExecuteScalar();
            // count(*) yields an int, so the unboxing cast matches; Count stays 0 when no scalar
            // comes back.
            if (count != null)
              _count = (int)count;
          }
        }
      }
    }

    [Serializable()]
    private class GetIdCommand : CommandBase
    {
      private string _bancoNome = string.Empty;
      private string _filter;

      public Guid Id
      {
        get { return _id; }
      }
      private Guid _id = Guid.Empty;

      public GetIdCommand(string bancoNome, string filter)
      {
        _filter = filter;
        _bancoNome = bancoNome;
      }

      protected override void DataPortal_Execute()
      {
        // Like GetNomeBanco, this passes the whole connection list to the connection object.
        using (var cn = new CytatorSqlConnection(CoreDatabase.RestWSLogConnections))
        {
          try
          {
            cn.Open();
          }
          catch (Exception ex)
          {
            throw new Csla.DatabaseConnectionException(cn.SqlConnection, ex);
          }

          using (var cmd = cn.CreateCommand())
          {
            string command = string.Format(@"SELECT Id FROM {0}.dbo.RestWebServiceLog_View WITH (NOLOCK)",_bancoNome);

            if (_filter != string.Empty)
              command = command + " WHERE " + _filter;

            cmd.CommandType = CommandType.Text;
            cmd.CommandText = command;

            // ExecuteScalar takes the first column of the first row, and without an ORDER BY,
            // which matching Id comes first is not fixed.
            object id = cmd.ExecuteScalar();
            if (id != null)
              _id = (Guid)id;
          }
        }
      }
    }
    #endregion
  }

} // PrincipalLibrary.WebServiceLogs
