/*
 * Represents one row of the authentication-token table as a CSLA editable business object that
 * also acts as the identity and principal for the current user. Static factories and the Try*
 * wrappers go through the CSLA DataPortal, which calls the DataPortal_* methods. Those methods
 * open a connection, or reuse ExistingConnection for insert, update and delete, and run the
 * Principal_AutenticacoesTokens_* stored procedures. FetchObject copies a fetched row into private
 * fields, and inserts and updates send those same fields back as parameters. Property setters
 * normalize input and call PropertyHasChanged so the rules from AddBusinessRules are rechecked,
 * while the Try* methods turn exceptions and broken rules into a Mensagem instead of throwing.
 */
using System;
using System.Security.Principal;
using Csla;
using Csla.Core;
using Csla.Validation;
using CoreLibrary;
using Otimiza;
using OtimizaCoreSF;
using OtimizaCsla.Core;
using OtimizaCsla.HistoryLogging;

namespace PrincipalLibrary.AutenticacoesTokens
{
  [Serializable()]
  public class AutenticacaoToken : BusinessBase<AutenticacaoToken>, IIdentity, IPrincipal, IAutenticacaoInfo, IPrincipalContextId
  {
    /// <summary>
    /// Set to the connection string after a fetch or a successful insert, and set by the internal
    /// Get overload from its argument.
    /// </summary>
    private string _databaseConnection;
    private CytatorSqlConnection _existingConnection;
    /// <summary>
    /// When set, DataPortal_Insert, DataPortal_Update and DataPortal_Delete run on this connection
    /// instead of opening their own, and they neither open nor dispose it, so the caller must have
    /// it open and owns its lifetime. Fetches always open their own connection.
    /// </summary>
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

    //Id Guid NOT NULL
    [System.ComponentModel.DataObjectField(true, false)]
    public Guid Id
    {
      get
      {
        return _id;
      }
    }

    //AutenticacaoId Guid NOT NULL
    public Guid AutenticacaoId
    {
      get
      {
        return _autenticacaoId;
      }
      set
      {
        if (!_autenticacaoId.Equals(value))
        {
          _autenticacaoId = value;
          PropertyHasChanged("AutenticacaoId");
        }
      }
    }

    //EmpresaId Guid NOT NULL
    public Guid EmpresaId
    {
      get
      {
        return _empresaId;
      }
      set
      {
        if (!_empresaId.Equals(value))
        {
          _empresaId = value;
          PropertyHasChanged("EmpresaId");
        }
      }
    }

    //Login nvarchar (50) NOT NULL
    public String Login
    {
      get
      {
        return _login;
      }
      set
      {
        // Null becomes empty and surrounding spaces are trimmed before the comparison, so
        // assigning " abc " when the value is already "abc" raises no change; the StringRequired
        // rule then reports an empty login.
        if (value == null) value = string.Empty;
        value = value.Trim();
        if (!_login.Equals(value))
        {
          _login = value;
          PropertyHasChanged("Login");
        }
      }
    }

    //PerfilId Guid NOT NULL
    public Guid PerfilId
    {
      get
      {
        return _perfilId;
      }
      set
      {
        if (!_perfilId.Equals(value))
        {
          _perfilId = value;
          PropertyHasChanged("PerfilId");
        }
      }
    }

    //ExpiracaoDataHora datetime NOT NULL
    public DateTime ExpiracaoDataHora
    {
      get
      {
        // Returns the DateTime held by the SmartDate; the setter wraps a new value in a fresh
        // SmartDate and flags a change only when the value differs.
        return _expiracaoDataHora.Date;
      }
      set
      {
        if (!_expiracaoDataHora.Date.Equals(value))
        {
          _expiracaoDataHora = new SmartDate(value);
          PropertyHasChanged("ExpiracaoDataHora");
        }
      }
    }

    /// <summary>
    /// Text view of the same SmartDate that ExpiracaoDataHora uses; StringRequired validates this
    /// property, and AddDependantProperty links the two so a change through either one rechecks the
    /// rule.
    /// </summary>
    public string ExpiracaoDataHoraString
    {
      get
      {
        return _expiracaoDataHora.Text;
      }
      set
      {
        if (value == null) value = string.Empty;
        if (!_expiracaoDataHora.Equals(value))
        {
          // Assigning Text lets SmartDate parse the string; an empty string leaves the date empty,
          // and the StringRequired rule on this property then reports it as broken.
          _expiracaoDataHora.Text = value;
          PropertyHasChanged("ExpiracaoDataHoraString");
        }
      }
    }

    //IncluidoDataHora datetime NOT NULL
    public DateTime IncluidoDataHora
    {
      get
      {
        return _incluidoDataHora.Date;
      }
      set
      {
        if (!_incluidoDataHora.Date.Equals(value))
        {
          _incluidoDataHora = new SmartDate(value);
          PropertyHasChanged("IncluidoDataHora");
        }
      }
    }

    /// <summary>
    /// Same text and date pairing as ExpiracaoDataHoraString, for the inclusion timestamp.
    /// </summary>
    public string IncluidoDataHoraString
    {
      get
      {
        return _incluidoDataHora.Text;
      }
      set
      {
        if (value == null) value = string.Empty;
        if (!_incluidoDataHora.Equals(value))
        {
          _incluidoDataHora.Text = value;
          PropertyHasChanged("IncluidoDataHoraString");
        }
      }
    }

    //UltimaAlteracaoDataHora datetime NOT NULL
    public DateTime UltimaAlteracaoDataHora
    {
      get
      {
        return _ultimaAlteracaoDataHora.Date;
      }
      set
      {
        if (!_ultimaAlteracaoDataHora.Date.Equals(value))
        {
          _ultimaAlteracaoDataHora = new SmartDate(value);
          PropertyHasChanged("UltimaAlteracaoDataHora");
        }
      }
    }

    /// <summary>
    /// Same text and date pairing as ExpiracaoDataHoraString, for the last-change timestamp.
    /// </summary>
    public string UltimaAlteracaoDataHoraString
    {
      get
      {
        return _ultimaAlteracaoDataHora.Text;
      }
      set
      {
        if (value == null) value = string.Empty;
        if (!_ultimaAlteracaoDataHora.Equals(value))
        {
          _ultimaAlteracaoDataHora.Text = value;
          PropertyHasChanged("UltimaAlteracaoDataHoraString");
        }
      }
    }

    //Token NOT NULL
    public String Token
    {
      get
      {
        return _token;
      }
      set
      {
        // Same null-to-empty and trim normalization as Login; no length rule is registered for the
        // token.
        if (value == null) value = string.Empty;
        value = value.Trim();
        if (!_token.Equals(value))
        {
          _token = value;
          PropertyHasChanged("Token");
        }
      }
    }

    public override string ToString()
    {
      // PerfilId is the one persisted field not included in this text.
      return string.Format("[AutenticacaoToken: Id={0}, AutenticacaoId={1}, EmpresaId={2}, Login={3}, ExpiracaoDataHora={4}, IncluidoDataHora={5}, UltimaAlteracaoDataHora={6}, Token={7}]", 
                            Id, 
                            AutenticacaoId, 
                            EmpresaId, 
                            Login, 
                            ExpiracaoDataHora, 
                            IncluidoDataHora, 
                            UltimaAlteracaoDataHora, 
                            Token);
    }

    /// <summary>
    /// Supplies the identity CSLA uses to tell instances apart, which is the Id primary key.
    /// </summary>
    protected override object GetIdValue()
    {
      return _id;
    }

    private void AddCustomRules()
    {
    }

    /// <summary>
    /// Login is required and limited to 50 characters to match its nvarchar(50) column. Each date
    /// is required through its string form, and AddDependantProperty with true makes the link
    /// two-way, so editing the DateTime property also rechecks the string rule.
    /// </summary>
    private void AddCommonRules()
    {
      ValidationRules.AddRule(CommonRules.StringRequired, "Login");
      ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Login", 50));
      ValidationRules.AddRule(CommonRules.StringRequired, "ExpiracaoDataHoraString");
      ValidationRules.AddDependantProperty("ExpiracaoDataHora", "ExpiracaoDataHoraString", true);
      ValidationRules.AddRule(CommonRules.StringRequired, "IncluidoDataHoraString");
      ValidationRules.AddDependantProperty("IncluidoDataHora", "IncluidoDataHoraString", true);
      ValidationRules.AddRule(CommonRules.StringRequired, "UltimaAlteracaoDataHoraString");
      ValidationRules.AddDependantProperty("UltimaAlteracaoDataHora", "UltimaAlteracaoDataHoraString", true);
    }

    /// <summary>
    /// Registers the common rules first, then the custom ones, and AddCustomRules adds none.
    /// </summary>
    protected override void AddBusinessRules()
    {
      AddCommonRules();
      AddCustomRules();
    }

    /// <summary>
    /// Each permission check asks the current CSLA principal for a role named after the operation.
    /// When that principal is an AutenticacaoToken, its IsInRole returns false, so all four checks
    /// fail.
    /// </summary>
    public static bool CanGetObject()
    {
      return Csla.ApplicationContext.User.IsInRole("AutenticacaoTokenGet");
    }

    public static bool CanAddObject()
    {
      return Csla.ApplicationContext.User.IsInRole("AutenticacaoTokenAdd");
    }

    public static bool CanUpdateObject()
    {
      return Csla.ApplicationContext.User.IsInRole("AutenticacaoTokenUpdate");
    }

    public static bool CanDeleteObject()
    {
      return Csla.ApplicationContext.User.IsInRole("AutenticacaoTokenDelete");
    }

    /// <summary>
    /// The Id is generated at construction, so a new object already carries the key that
    /// ExecuteInsert sends; FetchObject overwrites it with the stored value.
    /// </summary>
    private Guid _id = Guid.NewGuid();
    private Guid _autenticacaoId = Guid.Empty;
    private Guid _empresaId = Guid.Empty;
    private String _login = string.Empty;
    private Guid _perfilId = Guid.Empty;
    /// <summary>
    /// All three timestamps start at the current local time, so a new object passes the
    /// required-date rules without any assignment.
    /// </summary>
    private SmartDate _expiracaoDataHora = new SmartDate(DateTime.Now);
    private SmartDate _incluidoDataHora = new SmartDate(DateTime.Now);
    private SmartDate _ultimaAlteracaoDataHora = new SmartDate(DateTime.Now);
    private String _token = string.Empty;
    /// <summary>
    /// Context id generated per instance; FetchObject does not read it and the insert and update
    /// parameters do not include it.
    /// </summary>
    private Guid _contextId = Guid.NewGuid();

    /// <summary>
    /// Protected so that instances come from New, Get or the DataPortal rather than from callers.
    /// </summary>
    protected AutenticacaoToken()
    { /* require use of factory methods */ }

    public static AutenticacaoToken New()
    {
      // DataPortal.Create ends in DataPortal_Create, which only runs the validation rules against
      // the default field values.
      return DataPortal.Create<AutenticacaoToken>();
    }

    public static AutenticacaoToken Get(Guid id)
    {
      // Reaches DataPortal_Fetch; when no row matches, the returned object keeps its default
      // fields instead of throwing, and TryGet uses HasData to detect that case.
      return DataPortal.Fetch<AutenticacaoToken>(new Criteria(id));
    }

    public static int Delete(Guid id)
    {
      var criteria = new DeleteCriteria(id);
      DataPortal.Delete(criteria);
      // Returns the affected-row count that ExecuteDelete stores on this criteria object.
      return criteria.RowCount;
    }

    /// <summary>
    /// Builds an object from a reader that is already on a row, for callers reading a result set of
    /// their own. MarkOld flags it as existing and clean, so a later Save runs an update rather
    /// than an insert.
    /// </summary>
    internal static AutenticacaoToken Get(String databaseConnection, Csla.Data.SafeDataReader dr)
    {
      var businessObject = new AutenticacaoToken();
      businessObject._databaseConnection = databaseConnection;
      businessObject.FetchObject(dr);
      businessObject.FetchChildren(dr);
      businessObject.MarkOld();
      if (businessObject is IHistoryLogging) ((INoticeable)businessObject).StoreFields();
      return businessObject;
    }

    /// <summary>
    /// Deletes through a caller-supplied connection. An object that is clean or new is left alone
    /// and nothing reaches the database; after a delete, MarkNew means a later Save of the same
    /// instance would insert it again.
    /// </summary>
    internal void Delete(CytatorSqlConnection cn)
    {
      if (!IsDirty)
        return;

      if (IsNew)
        return;

      ExecuteDelete(cn, new DeleteCriteria(_id));

      if (this is IHistoryLogging)
      {
        ((INoticeable)this).NotifyDeleted();
        ((INoticeable)this).StoreFields();
      }
      MarkNew();
    }

    /// <summary>
    /// RunLocal keeps creation on the calling side, because creating a new object needs no database
    /// work.
    /// </summary>
    [RunLocal()]
    protected override void DataPortal_Create()
    {
      ValidationRules.CheckRules();
    }

    /// <summary>
    /// Always opens its own connection; a failure to open is wrapped in a
    /// DatabaseConnectionException that carries the SqlConnection.
    /// </summary>
    private void DataPortal_Fetch(Criteria criteria)
    {
      using (var cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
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

    private void ExecuteFetch(CytatorSqlConnection cn, Criteria criteria)
    {
      using (var cm = cn.CreateCommand())
      {
        cm.CommandType = System.Data.CommandType.StoredProcedure;
        cm.CommandText = "Principal_AutenticacoesTokens_Get";

        cm.Parameters.AddWithValue("@Id", criteria.Id);
        using (var dr = new Csla.Data.SafeDataReader(cm.ExecuteReader()))
        {
          _databaseConnection = cn.ConnectionString;
          // ReadData receives the reader before any column is read; when it returns false, the
          // fields keep their defaults and only the rules are checked.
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

    private void FetchObject(Csla.Data.SafeDataReader dr)
    {
      try
      {
        _id = dr.GetGuid("Id");
        _autenticacaoId = dr.GetGuid("AutenticacaoId");
        _empresaId = dr.GetGuid("EmpresaId");
        _login = dr.GetString("Login");
        _perfilId = dr.GetGuid("PerfilId");
        // EmptyIsMin is taken from the current field, so a null column follows the same empty-date
        // convention, and the value is tagged as local time.
        _expiracaoDataHora = dr.GetSmartDate("ExpiracaoDataHora", _expiracaoDataHora.EmptyIsMin, DateTimeKind.Local);
        _incluidoDataHora = dr.GetSmartDate("IncluidoDataHora", _incluidoDataHora.EmptyIsMin, DateTimeKind.Local);
        _ultimaAlteracaoDataHora = dr.GetSmartDate("UltimaAlteracaoDataHora", _ultimaAlteracaoDataHora.EmptyIsMin, DateTimeKind.Local);
        _token = dr.GetString("Token");
      }
      catch (Exception ex)
      {
        // Any failure reading a column surfaces as DataReaderException, and the rules are then
        // left unchecked.
        throw new DataReaderException(ex);
      }
      ValidationRules.CheckRules();
    }

    private void FetchChildren(Csla.Data.SafeDataReader dr)
    {
    }

    protected override void DataPortal_Insert()
    {
      // Insert and update call UpdateChildren after the main command, but it has no body, so only
      // this row is written.
      if (_existingConnection != null)
      {
        ExecuteInsert(_existingConnection);
        UpdateChildren(_existingConnection);
        return;
      }
      using (var cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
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
        UpdateChildren(cn);
      }
    }

    private void ExecuteInsert(CytatorSqlConnection cn)
    {
      using (var cm = cn.CreateCommand())
      {
        cm.CommandType = System.Data.CommandType.StoredProcedure;
        cm.CommandText = "Principal_AutenticacoesTokens_Add";
        AddInsertParameters(cm);
        try
        {
          cm.ExecuteNonQuery();
          // The connection string is recorded only after the insert succeeds.
          _databaseConnection = cn.ConnectionString;
        }
        catch (System.Data.SqlClient.SqlException error)
        {
          // CheckDataBaseRules always throws, so a SQL error here never lets the save continue.
          CheckDataBaseRules(error);
        }
      }
    }

    private void AddInsertParameters(CytatorSqlCommand cm)
    {
      cm.Parameters.AddWithValue("@Id", _id);
      cm.Parameters.AddWithValue("@AutenticacaoId", _autenticacaoId);
      cm.Parameters.AddWithValue("@EmpresaId", _empresaId);
      cm.Parameters.AddWithValue("@Login", _login);
      cm.Parameters.AddWithValue("@PerfilId", _perfilId);
      cm.Parameters.AddWithValue("@ExpiracaoDataHora", _expiracaoDataHora.DBValue);
      cm.Parameters.AddWithValue("@IncluidoDataHora", _incluidoDataHora.DBValue);
      cm.Parameters.AddWithValue("@UltimaAlteracaoDataHora", _ultimaAlteracaoDataHora.DBValue);
      cm.Parameters.AddWithValue("@Token", _token);
    }

    protected override void DataPortal_Update()
    {
      if (_existingConnection != null)
      {
        // The update command runs only when the object is dirty, while UpdateChildren runs either
        // way; the same holds for the own-connection path below.
        if (IsDirty)
        {
          ExecuteUpdate(_existingConnection);
        }
        UpdateChildren(_existingConnection);
        return;
      }
      using (var cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
      {
        try
        {
          cn.Open();
        }
        catch (Exception ex)
        {
          throw new DatabaseConnectionException(cn.SqlConnection, ex);
        }
        if (IsDirty)
        {
          ExecuteUpdate(cn);
        }
        UpdateChildren(cn);
      }
    }

    private void ExecuteUpdate(CytatorSqlConnection cn)
    {
      using (var cm = cn.CreateCommand())
      {
        cm.CommandType = System.Data.CommandType.StoredProcedure;
        cm.CommandText = "Principal_AutenticacoesTokens_Update";
        AddUpdateParameters(cm);
        try
        {
          cm.ExecuteNonQuery();
        }
        catch (System.Data.SqlClient.SqlException error)
        {
          CheckDataBaseRules(error);
        }
      }
    }

    private void AddUpdateParameters(CytatorSqlCommand cm)
    {
      cm.Parameters.AddWithValue("@Id", _id);
      cm.Parameters.AddWithValue("@AutenticacaoId", _autenticacaoId);
      cm.Parameters.AddWithValue("@EmpresaId", _empresaId);
      cm.Parameters.AddWithValue("@Login", _login);
      cm.Parameters.AddWithValue("@PerfilId", _perfilId);
      cm.Parameters.AddWithValue("@ExpiracaoDataHora", _expiracaoDataHora.DBValue);
      cm.Parameters.AddWithValue("@IncluidoDataHora", _incluidoDataHora.DBValue);
      cm.Parameters.AddWithValue("@UltimaAlteracaoDataHora", _ultimaAlteracaoDataHora.DBValue);
      cm.Parameters.AddWithValue("@Token", _token);
    }

    private void UpdateChildren(CytatorSqlConnection cn)
    {
    }

    protected override void DataPortal_DeleteSelf()
    {
      // Save on an object marked for deletion arrives here and reuses the criteria-based delete
      // with this object's Id.
      DataPortal_Delete(new DeleteCriteria(_id));
    }

    private void DataPortal_Delete(DeleteCriteria criteria)
    {
      if (_existingConnection != null)
      {
        ExecuteDelete(_existingConnection, criteria);
        return;
      }
      using (var cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
      {
        try
        {
          cn.Open();
        }
        catch (Exception ex)
        {
          throw new DatabaseConnectionException(cn.SqlConnection, ex);
        }
        ExecuteDelete(cn, criteria);
      }
    }

    private void ExecuteDelete(CytatorSqlConnection cn, DeleteCriteria criteria)
    {
      using (var cm = cn.CreateCommand())
      {
        cm.CommandType = System.Data.CommandType.StoredProcedure;
        cm.CommandText = "Principal_AutenticacoesTokens_Delete";

        cm.Parameters.AddWithValue("@Id", criteria.Id);
        try
        {
          // The affected-row count from ExecuteNonQuery is stored for the static Delete to return.
          criteria.RowCount = cm.ExecuteNonQuery();
        }
        catch (System.Data.SqlClient.SqlException error)
        {
          CheckDataBaseRules(error);
        }
      }
    }

    public override AutenticacaoToken Save()
    {
      // Returns what base.Save returns, which is the object as it stands after saving; TrySave
      // assigns that back through its ref parameter.
      return base.Save();
    }

    private void CheckDataBaseRules(System.Data.SqlClient.SqlException ex)
    {
      // SQL Server assigns error 50000 to RAISERROR messages given as text, so those become a
      // DatabaseValidationException carrying the procedure's message; any other SQL error is
      // rethrown.
      if (ex.Number == 50000)
        throw new DatabaseValidationException(ex.Message);
      else
        throw ex;
    }

    /// <summary>
    /// Metodo responsavel em buscar um registro e faz as validacoes necessarias
    /// </summary>
    public static Mensagem TryGet(Guid id, out AutenticacaoToken businessObject, bool verificarHasData)
    {
      // An empty Mensagem means success. If the fetch throws, CatchGetBlock fills the message and
      // businessObject stays null. When verificarHasData is true and no row came back, the message
      // names the type as not found, but businessObject still holds the empty instance.
      var mensagem = new Mensagem();
      businessObject = null;
      try
      {
        businessObject = Get(id);
      }
      catch (Exception ex)
      {
        ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
        return mensagem;
      }
      if (verificarHasData && !businessObject.HasData)
      {
        mensagem = new Mensagem(string.Format(MensagemErroSF.RegistroNaoEncontrado, businessObject.GetType().Name));
        return mensagem;
      }
      return mensagem;
    }
    public static Mensagem TryGet(Guid id, out AutenticacaoToken businessObject)
    {
      // Overload that always checks HasData.
      return TryGet(id, out businessObject, true);
    }

    /// <summary>
    /// Metodo responsavel em criar um novo objeto e faz as validacoes necessarias
    /// </summary>
    public static Mensagem TryNew(out AutenticacaoToken businessObject)
    {
      var mensagem = new Mensagem();
      businessObject = null;
      try
      {
        // If New throws, the handler fills the message and businessObject is left null.
        businessObject = New();
      }
      catch (Exception ex)
      {
        ExceptionHandlerBlock.CatchNewBlock(ex, ref mensagem);
      }
      return mensagem;
    }

    /// <summary>
    /// Metodo responsavel em deletar um registro e faz as validacoes necessarias
    /// </summary>
    public static Mensagem TryDelete(Guid id)
    {
      var mensagem = new Mensagem();
      try
      {
        // The affected-row count is discarded, so deleting an Id that has no row still yields an
        // empty message.
        Delete(id);
      }
      catch (Exception ex)
      {
        ExceptionHandlerBlock.CatchDeleteBlock(ex, ref mensagem);
      }
      return mensagem;
    }

    /// <summary>
    /// Metodo responsavel em salvar um objeto e faz as validacoes necessarias
    /// </summary>
    public static Mensagem TrySave(ref AutenticacaoToken businessObject)
    {
      var mensagem = new Mensagem();
      try
      {
        // A null argument is thrown and caught at once so that the message can include the stack
        // trace.
        if (businessObject == null) throw new ArgumentNullException("businessObject");
      }
      catch (Exception ex)
      {
        mensagem = new Mensagem(string.Format(MensagemDefeitoSF.ArgumentoNulo, ex.StackTrace));
        return mensagem;
      }
      try
      {
        // Broken rules stop the save before any database call, and BrokenRulesCollection is
        // formatted into the message.
        if (!businessObject.IsValid)
        {
          mensagem = new Mensagem(string.Format(MensagemErroSF.ObjetoNaoValido, businessObject.BrokenRulesCollection));
          return mensagem;
        }
        // ApplyEdit commits pending edit levels before Save, and the object Save returns replaces
        // the caller's reference through ref. If the save fails, the reference keeps the unsaved
        // object.
        businessObject.ApplyEdit();
        businessObject = businessObject.Save();
      }
      catch (Exception ex)
      {
        ExceptionHandlerBlock.CatchSaveBlock(ex, ref mensagem);
      }
      return mensagem;
    }

    #region IIdentity Members

    public string Name
    {
      // The identity name is the login; IsAuthenticated below returns true with no check of
      // ExpiracaoDataHora.
      get { return Login; }
    }

    public string AuthenticationType
    {
      get
      {
        return "Csla";
      }
    }

    public bool IsAuthenticated
    {
      get
      {
        return true;
      }
    }

    #endregion

    #region IPrincipal Members

    public IIdentity Identity
    {
      get
      {
        // The object is its own identity, so setting it as the principal also supplies the
        // IIdentity.
        return this;
      }
    }

    public bool IsInRole(string role)
    {
      // Returns false for every role string, null included.
      return false;
    }

    #endregion

    #region IPrincipalContextId Members

    public Guid ContextId
    {
      get
      {
        return _contextId;
      }
      set
      {
        // Callers may replace the context id; the new value stays on this instance only.
        _contextId = value;
      }
    }

    #endregion

    #region IAutenticacaoInfo Members

    public Guid GrupoId
    {
      get
      {
        // Both IAutenticacaoInfo ids return Guid.Empty for a token.
        return Guid.Empty;
      }
    }

    public Guid OrgaoId
    {
      get
      {
        return Guid.Empty;
      }
    }

    #endregion

    /// <summary>
    /// Serializable so the DataPortal can pass the criteria to DataPortal_Fetch.
    /// </summary>
    [Serializable()]
    protected class Criteria
    {
      public Guid Id;

      public Criteria(Guid id)
      {
        Id = id;
      }
    }

    [Serializable()]
    protected class DeleteCriteria
    {
      public Guid Id;
      /// <summary>
      /// RowCount is an output slot that ExecuteDelete fills, while Id selects the row to delete.
      /// </summary>
      public int RowCount;

      public DeleteCriteria(Guid id)
      {
        Id = id;
      }
    }
  }
}
