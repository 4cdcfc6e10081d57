/*
 * Holds one read-only record of a logged SQL command, read through the connector that GetConnector
 * returns. The stored values have private setters, so callers can only read them. Each ...String,
 * ...Bool and Possui... property carries IgnoreAttribute and derives display text or a flag from a
 * stored value on every read. Dates render as day/month/year with up to three fraction digits,
 * counts and durations use default ToString, and flags render as Sim or Não.
 */
using System;
using System.Web.Configuration;
using CoreLibrary.Business;
using CoreLibrary.Connector;
using OtimizaCsla;
using SecurityLibrary;
using CoreLibrary.Exceptions;
using Csla.Data;
using System.Web.Security;

namespace PrincipalLibrary.SqlLog
{
  [Serializable()]
  [CoreLibrary.Connector.ViewAttribute("SqlLog_View")]
  public class SqlLogInfo : CytatorReadOnlyBase<SqlLogInfo>
  {

    /// <summary>
    /// Overrides the base member so this type uses CoreDatabase.SqlLog rather than another
    /// configured database.
    /// </summary>
    public override CytatorSqlConnector GetConnector()
    {
      return CoreLibrary.CoreDatabase.SqlLog;
    }

    public Guid Id { get; private set; }

    public DateTime SolicitacaoDataHora { get; private set; }
    [CoreLibrary.Connector.IgnoreAttribute]
    public string SolicitacaoDataHoraString
    {
      // The FFF specifier drops trailing zero fraction digits, and drops the dot too when all
      // three are zero. A stored 14:05:09.120 gives "…14:05:09.12" and 14:05:09.000 gives
      // "…14:05:09".
      get { return SolicitacaoDataHora.ToString("dd/MM/yyyy HH:mm:ss.FFF"); }
    }
    
    public DateTime RespostaDataHora { get; private set; }
    [CoreLibrary.Connector.IgnoreAttribute]
    public string RespostaDataHoraString
    {
      get { return RespostaDataHora.ToString("dd/MM/yyyy HH:mm:ss.FFF"); }
    }

    public float TempoProcessamento { get; private set; }
    [CoreLibrary.Connector.IgnoreAttribute]
    public string TempoProcessamentoString
    {
      // float.ToString() follows the current culture, so the decimal separator depends on the
      // thread culture, for example "1,5" or "1.5".
      get { return TempoProcessamento.ToString(); }
    }
    /// <summary>
    /// Holds ready-made duration text as loaded, kept apart from the numeric TempoProcessamento. It
    /// defaults to string.Empty when nothing sets it.
    /// </summary>
    public string TempoProcessamentoFormatado { get; private set; } = string.Empty;

    public int NumeroRegistrosAfetados { get; private set; }
    [CoreLibrary.Connector.IgnoreAttribute]
    public string NumeroRegistrosAfetadosString
    {
      get { return NumeroRegistrosAfetados.ToString(); }
    }

    public bool RetornouDados { get; private set; }
    [CoreLibrary.Connector.IgnoreAttribute]
    public string RetornouDadosString
    {
      get
      {
        // Maps the flag to fixed text: false gives "Não" and true gives "Sim".
        if (this.RetornouDados == false)
          return "Não";
        else
          return "Sim";
      }
    }

    public long BytesEnviados { get; private set; }
    /// <summary>
    /// Unlike the properties initialised to string.Empty, this and BytesRecebidosFormatado have no
    /// initializer, so they stay null until a value is assigned.
    /// </summary>
    public string BytesEnviadosFormatado{ get; private set; }
    [CoreLibrary.Connector.IgnoreAttribute]
    public string BytesEnviadosString
    {
      get { return BytesEnviados.ToString(); }
    }

    public long BytesRecebidos { get; private set; }
    public string BytesRecebidosFormatado { get; private set; }
    [CoreLibrary.Connector.IgnoreAttribute]
    public string BytesRecebidosString
    {
      get { return BytesRecebidos.ToString(); }
    }

    public long TempoExecucao { get; private set; }
    [CoreLibrary.Connector.IgnoreAttribute]
    public string TempoExecucaoString
    {
      get { return TempoExecucao.ToString(); }
    }
    public string TempoExecucaoFormatado { get; private set; } = string.Empty;

    public Guid ConnectionId { get; private set; }

    public bool Transacional { get; private set; }
    [CoreLibrary.Connector.IgnoreAttribute]
    public string TransacionalString
    {
      get
      {
        if (this.Transacional == false)
          return "Não";
        else
          return "Sim";
      }
    }

    public string ConnectionString { get; private set; } = string.Empty;
    
    public string ComandoTipo { get; private set; } = string.Empty;
    
    public string ComandoSql { get; private set; } = string.Empty;
    
    public string ComandoParametros { get; private set; } = string.Empty;
    
    public string ComandoDeConsulta { get; private set; } = string.Empty;

    /// <summary>
    /// A byte, so the count stays within 0–255; NumeroChaveamentosString renders it as plain
    /// digits, for example "3".
    /// </summary>
    public byte NumeroChaveamentos { get; private set; }
    [CoreLibrary.Connector.IgnoreAttribute]
    public string NumeroChaveamentosString
    {
      get { return NumeroChaveamentos.ToString(); }
    }

    public string ChaveamentosMotivosCodigos { get; private set; } = string.Empty;

    public string PilhaExecucao { get; private set; } = string.Empty;

    public string NomeAplicacao { get; private set; } = string.Empty;

    public string LoginUsuarioLogado { get; private set; } = string.Empty;

    public string ObjetoNome { get; private set; } = string.Empty;

    public string ServidorNome { get; private set; } = string.Empty;

    public Guid WebServiceLogId { get; private set; }
    
    public DateTime ComandoSolicitacaoDataHora { get; private set; }
    [CoreLibrary.Connector.IgnoreAttribute]
    public string ComandoSolicitacaoDataHoraString
    {
      get { return ComandoSolicitacaoDataHora.ToString("dd/MM/yyyy HH:mm:ss.FFF"); }
    }

    public DateTime ComandoRespostaDataHora { get; private set; }
    [CoreLibrary.Connector.IgnoreAttribute]
    public string ComandoRespostaDataHoraString
    {
      get { return ComandoRespostaDataHora.ToString("dd/MM/yyyy HH:mm:ss.FFF"); }
    }

    public int ComandoTempoExecucao { get; private set; }
    [CoreLibrary.Connector.IgnoreAttribute]
    public string ComandoTempoExecucaoString
    {
      get { return ComandoTempoExecucao.ToString(); }
    }
    public string ComandoTempoExecucaoFormatado { get; private set; }
    
    /// <summary>
    /// Stored as a number but read as a flag through PossuiPilhaExecucaoBool. Any positive value,
    /// for example 1 or 42, means a stack is present, while 0 or a negative value gives false.
    /// </summary>
    public long PossuiPilhaExecucao { get; private set; }
    [CoreLibrary.Connector.IgnoreAttribute]
    public bool PossuiPilhaExecucaoBool
    {
      get
      {
        if (PossuiPilhaExecucao > 0)
          return true;
        return false;
      }
    }


    [CoreLibrary.Connector.IgnoreAttribute]
    public bool PossuiComandoParametros
    {
      get
      {
        // ComandoParametros starts as string.Empty, so a new instance reports false until
        // non-empty text is assigned.
        if (ComandoParametros.Length > 0)
          return true;
        return false;
      }
    }

    [CoreLibrary.Connector.IgnoreAttribute]
    public bool PossuiComandoSql
    {
      get
      {
        if (ComandoSql.Length > 0)
          return true;
        return false;
      }
    }

    /// <summary>
    /// Supplies Id as the object's identity value for the base class.
    /// </summary>
    protected override object GetIdValue()
    {
      return this.Id;
    }
    /// <summary>
    /// Non-public, so instances come from the framework's creation path or a subclass rather than
    /// from new.
    /// </summary>
    protected SqlLogInfo() { }
  }

} // PrincipalLibrary.SqlLog
