/*
 * Loads read-only lists of authentication summary rows from the Principal_Autenticacoes_View SQL
 * view through the CSLA data portal. Public factory methods funnel into a single paged Get, which
 * builds a FilterCriteria and hands it to DataPortal_Fetch; that opens the connection and lets
 * ExecuteFetch build the SELECT, read each row into a child item and set the total row count. Two
 * private commands run their own count and Id queries on a separate connection. The Try* methods
 * wrap the factories and return a Mensagem in place of letting exceptions escape.
 */
using System;
using System.Data;
using System.Runtime.CompilerServices;

using Csla;
using Csla.Core;
using Csla.Data;
using Csla.Serialization;

using OtimizaCoreSF;
using CoreLibrary;
using OtimizaCsla;
using Otimiza;
using Mensagens;

namespace PrincipalLibrary.Autenticacoes
{
  /// <summary>
  /// Retorna lista de autenticação resumida.
  /// </summary>
  [Serializable()]
  public class AutenticacaoViewListInfo : ReadOnlyListBase<AutenticacaoViewListInfo, AutenticacaoViewChildInfo>, IReportTotalRowCount
  {
    #region Properties

    /// <summary>
    /// Set by ExecuteFetch: the full number of matching rows for a paged fetch, or the loaded item
    /// count otherwise.
    /// </summary>
    private int _totalRowCount;

    public int TotalRowCount
    {
      get { return _totalRowCount; }
    }
    #endregion

    #region Construção
    /// <summary>
    /// Private so instances come only through the factory methods and the data portal.
    /// </summary>
    private AutenticacaoViewListInfo()
    { /* require use of factory method */ }
    #endregion

    #region Métodos de Fábrica

    /// <summary>
    /// Goes through the overloads with an empty sort and a zero row range, which ExecuteFetch
    /// treats as "no paging".
    /// </summary>
    public static AutenticacaoViewListInfo Get(string filter)
    {
      return Get(filter, String.Empty);
    }

    public static AutenticacaoViewListInfo Get(string filter, string sortOrder)
    {
      return Get(filter, sortOrder, 0, 0);
    }


    public static AutenticacaoViewListInfo Get(string filter, string sortOrder, int rowStart, int rowEnd)
    {
      // Every list fetch passes true for the total count, so a paged fetch always costs a second
      // count query.
      return DataPortal.Fetch<AutenticacaoViewListInfo>(new FilterCriteria(filter, FilterParser.Parse(sortOrder), rowStart, rowEnd, true));
    }

    /// <summary>
    /// The Id is formatted into a filter and fetched as a list, so the result holds zero or more
    /// items rather than one object.
    /// </summary>
    public static AutenticacaoViewListInfo GetById(Guid id)
    {
      return Get(FilterParser.Format("Id = '{0}'", id.ToString()));
    }

    public static Guid GetId(string filter)
    {
      // Returns Guid.Empty when the filter matches no row.
      return DataPortal.Execute<GetIdCommand>(new GetIdCommand(filter)).Id;
    }

    public static int GetCount(string filter)
    {
      return DataPortal.Execute<GetCountCommand>(new GetCountCommand(filter)).Count;
    }

    /// <summary>
    /// Retorna uma única lista ordenada.
    /// </summary>
    public SortedBindingList<AutenticacaoViewChildInfo> GetSortedList()
    {
      // Wraps this list in a sorted view over the same items.
      return new SortedBindingList<AutenticacaoViewChildInfo>(this);
    }
    #endregion

    #region Métodos de Acesso a Dados

    /// <summary>
    /// Carries the fetch arguments to DataPortal_Fetch; Serializable so it can cross the data
    /// portal.
    /// </summary>
    [Serializable]
    private class FilterCriteria
    {
      public string Filter = string.Empty;
      public string SortOrder = string.Empty;
      public int RowStart;
      /// <summary>
      /// Zero or less turns paging off; RowStart and RowEnd are 1-based and inclusive.
      /// </summary>
      public int RowEnd;
      public bool RetrieveTotalRowCount;

      public FilterCriteria(string filter, string sortOrder, int rowStart, int rowEnd, bool retrieveTotalRowCount)
      {
        this.Filter = filter;
        this.SortOrder = sortOrder;
        this.RowStart = rowStart;
        this.RowEnd = rowEnd;
        this.RetrieveTotalRowCount = retrieveTotalRowCount;
      }
    }

    private void DataPortal_Fetch(FilterCriteria criteria)
    {
      // Events are silenced and the read-only flag is lifted so ExecuteFetch can Add items; both
      // are set back once loading ends.
      this.RaiseListChangedEvents = false;
      this.IsReadOnly = false;

      using (CytatorSqlConnection cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
      {
        try
        {
          cn.Open();
        }
        catch (Exception ex)
        {
          // A failed Open is rethrown as a DatabaseConnectionException that carries the underlying
          // SqlConnection.
          throw new Csla.DatabaseConnectionException(cn.SqlConnection, ex);
        }

        // execute fetch
        ExecuteFetch(cn, criteria);
      }

      this.IsReadOnly = true;
      this.RaiseListChangedEvents = true;
    }

   
    /// <summary>
    /// Busca resumos das autenticações de acordo com o critério passado para fetch
    /// </summary>
    private void ExecuteFetch(CytatorSqlConnection cn, FilterCriteria criteria)
    {
      // An empty filter or sort order adds no WHERE or ORDER BY clause at all.
      string whereClause = string.Empty;
      if (criteria.Filter != string.Empty)
        whereClause = " WHERE " + criteria.Filter;
        
      string orderBy = string.Empty;
      if (criteria.SortOrder != string.Empty)
        orderBy = " ORDER BY " + criteria.SortOrder;

      string cmdText = String.Empty;
      // Paging is chosen by RowEnd alone, so RowStart has no effect when RowEnd is zero or less.
      if (criteria.RowEnd > 0)
      {
        // Starting at row 1 needs no numbering: TOP RowEnd returns rows 1 through RowEnd in the
        // requested order.
        if (criteria.RowStart == 1)
        {
          cmdText = String.Format("SELECT TOP {0} * FROM dbo.Principal_Autenticacoes_View WITH (NOLOCK) {1}{2}",
            criteria.RowEnd, whereClause, orderBy);
        }
        else
        {
          // Any other start numbers the rows with ROW_NUMBER and keeps Row between RowStart and
          // RowEnd; for 11 and 20 that yields rows 11 to 20. ROW_NUMBER needs an ORDER BY, so
          // ORDER BY (SELECT NULL) fills in when no sort was given, which leaves the order
          // undefined. A RowStart of 0 also lands here and returns rows 1 to RowEnd.
          cmdText = String.Format("SELECT TOP {3} * FROM (SELECT ROW_NUMBER() OVER ({0}) AS Row, * FROM dbo.Principal_Autenticacoes_View WITH (NOLOCK) {1}) as Result WHERE Row >= {2} AND Row <= {3} ORDER BY Row",
            orderBy == string.Empty ? " ORDER BY (SELECT NULL)" : orderBy, whereClause, criteria.RowStart, criteria.RowEnd);
        }
      }
      else
      {
        cmdText = String.Format("SELECT * FROM dbo.Principal_Autenticacoes_View WITH (NOLOCK) {0}{1}",
          whereClause, orderBy);
      }

      using (CytatorSqlCommand cmd = cn.CreateCommand())
      {
        cmd.CommandType = CommandType.Text;
        cmd.CommandText = cmdText;
        using (SafeDataReader dr = new SafeDataReader(cmd.ExecuteReader()))
        {
          while (dr.Read())
          {
            // Each reader row becomes one child item through AutenticacaoViewChildInfo.Get.
            this.Add(AutenticacaoViewChildInfo.Get(dr));
          }
        }
      }
      
      if (criteria.RowEnd > 0)
      {
        // A page holds only part of the matches, so the total comes from a separate count query
        // over the same filter.
        if (criteria.RetrieveTotalRowCount)
          this._totalRowCount = GetCount(criteria.Filter);
      }
      else
      {
        // Without paging every match is already loaded, so the item count is the total.
        this._totalRowCount = this.Count;
      }
    }

    /// <summary>
    /// Busca um item da lista a partir do Id passado
    /// </summary>
    public AutenticacaoViewChildInfo FindBy(Guid id)
    {
        // Linear scan that returns the first item whose Id matches.
        foreach (AutenticacaoViewChildInfo item in this)
        {
            if (item.Id.Equals(id))
            {
                return item;
            }
        }
        // A missing Id throws rather than returning null.
        throw new ArgumentException("Elemento não encontrado na lista");
    }

    /// <summary>
    /// Comando para retornar contagem de Autenticacaos
    /// </summary>
    [Serializable]
    private class GetCountCommand : CommandBase
    {
      /// <summary>
      /// Stays 0 unless the query returns a value.
      /// </summary>
      private int _count;
      public int Count
      {
        get { return _count; }
      }

      private string _filter = string.Empty;

      public GetCountCommand(string filter)
      {
        this._filter = filter;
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

          using (CytatorSqlCommand cmd = cn.CreateCommand())
          {
            // The WHERE text is built the same way as in ExecuteFetch, so the count matches what
            // an unpaged fetch with the same filter would load.
            string sql = "SELECT count(*) FROM dbo.Principal_Autenticacoes_View WITH (NOLOCK)";
            if (_filter != string.Empty)
              sql += " WHERE " + _filter;

            cmd.CommandType = CommandType.Text;
            cmd.CommandText = sql;
            object _returnValue = cmd.ExecuteScalar();
            if (_returnValue != null)
              this._count = (int)_returnValue;
          }
        }
      }
    }

    /// <summary>
    /// Busca o ID da primeira autenticação onde o filtro seja válido.
    /// </summary>
    [Serializable]
    private class GetIdCommand : CommandBase
    {
      private string _filter;
      /// <summary>
      /// Left as Guid.Empty when the query returns no rows.
      /// </summary>
      private Guid _id= Guid.Empty;
      public Guid Id
      {
        get { return _id; }
      }

      public GetIdCommand(string filter)
      {
        this._filter = filter;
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

          using (CytatorSqlCommand cmd = cn.CreateCommand())
          {
            // There is no ORDER BY, so when several rows match, which Id comes first is not
            // defined.
            string sql = "SELECT Id FROM dbo.Principal_Autenticacoes_View WITH (NOLOCK)";
            if (_filter != string.Empty)
              sql += " WHERE " + _filter;

            cmd.CommandType = CommandType.Text;
            cmd.CommandText = sql;

            // ExecuteScalar reads only the first column of the first row and returns null when
            // there are no rows.
            object _returnValue = cmd.ExecuteScalar();
            if (_returnValue != null)
              this._id = (Guid)_returnValue;
          }
        }
      }
    }
    #endregion

    /// <summary>
    /// Tenta retornar o resumo de autenticação da busca feita pelo filtro.
    /// </summary>
    public static Mensagem TryGet(string filter, out AutenticacaoViewListInfo businessObject)
    {
      Mensagem mensagem = new Mensagem();
      // Set to null before the call, so on any exception the caller gets null together with the
      // filled Mensagem.
      businessObject = null;

      try
      {
        businessObject = Get(filter);
      }
      catch (Exception ex)
      {
        // Every exception is handed to the handler block, which gets the Mensagem by reference;
        // none propagates to the caller.
        ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
      }

      return mensagem;
    }

    public static Mensagem TryGetByUsuarioIdEmpresaId(Guid usuarioId, Guid empresaId, out AutenticacaoViewListInfo businessObject)
    {
      Mensagem mensagem = new Mensagem();
      businessObject = null;

      try
      {
        // Both Guids are formatted into the filter as quoted values and combined with AND, so only
        // rows matching both the user and the company are returned.
        businessObject = AutenticacaoViewListInfo.Get(FilterParser.Format("UsuarioId='{0}' AND EmpresaId='{1}'", usuarioId, empresaId));
      }
      catch (Exception ex)
      {
        ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
      }

      return mensagem;
    }

    /// <summary>
    /// Tenta retornar o resumo de autenticação da busca feita pelo filtro.
    /// </summary>
    public static Mensagem TryGet(string filter, string sortOrder, out AutenticacaoViewListInfo businessObject)
    {
      Mensagem mensagem = new Mensagem();
      businessObject = null;

      try
      {
        businessObject = Get(filter, sortOrder);

      }
      catch (Exception ex)
      {
        ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
      }

      return mensagem;
    }

    /// <summary>
    /// Tenta retornar o resumo de autenticação da busca feita pelo filtro.
    /// </summary>
    public static Mensagem TryGet(string filter, string sortOrder, int rowStart, int rowEnd, out AutenticacaoViewListInfo businessObject)
    {
      Mensagem mensagem = new Mensagem();
      businessObject = null;

      try
      {
        // Passes the row range through unchanged, so the same paging rules as in ExecuteFetch
        // apply.
        businessObject = Get(filter, sortOrder, rowStart, rowEnd);

      }
      catch (Exception ex)
      {
        ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
      }

      return mensagem;
    }

    /// <summary>
    /// Tenta retornar o resumo de autenticação.
    /// </summary>
    public static Mensagem TryGetById(Guid id, out AutenticacaoViewListInfo businessObject)
    {
      Mensagem mensagem = new Mensagem();
      businessObject = null;

      try
      {
        // The result is a list, so the caller must check its items; an Id with no match gives an
        // empty list, not an error.
        businessObject = GetById(id);
      }
      catch (Exception ex)
      {
        ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
      }

      return mensagem;
    }

    /// <summary>
    /// Tenta retornar o número de resumos de Autenticação que atendem ao filtro informado.
    /// </summary>
    public static Mensagem TryGetCount(string filter, out int count)
    {
      Mensagem mensagem = new Mensagem();
      // Stays 0 when the count query throws.
      count = 0;

      try
      {
        count = GetCount(filter);

      }
      catch (Exception ex)
      {
        ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
      }

      return mensagem;
    }

    /// <summary>
    /// Tenta retornar o resumo de autenticação através do login.
    /// </summary>
    public static Mensagem TryGetByLogin(string login, out AutenticacaoViewListInfo businessObject)
    {
      Mensagem mensagem = new Mensagem();
      businessObject = null;
      // Built before the try block, so an exception thrown here is not turned into a Mensagem.
      string filter = FilterParser.Format("Login='{0}'", login);

      try
      {
        businessObject = Get(filter);

      }
      catch (Exception ex)
      {
        ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
      }

      return mensagem;
    }

    public static Mensagem TryGetAutenticacaoEmpresaById(Guid empresaId, out AutenticacaoViewListInfo businessObject)
    {
      Mensagem mensagem = new Mensagem();
      businessObject = null;

      try
      {
        // Matches rows for the company whose UsuarioId is NULL, that is, rows tied to the company
        // but to no user.
        businessObject = AutenticacaoViewListInfo.Get(FilterParser.Format(" EmpresaId = '{0}' AND UsuarioId IS NULL ", empresaId));
      }
      catch (Exception ex)
      {
        ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
      }

      return mensagem;
    }
  }
}
