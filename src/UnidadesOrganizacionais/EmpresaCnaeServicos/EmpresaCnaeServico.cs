/*
 * Holds one service row, tied to a CnaeId, as a CSLA editable object. The row has a code, a
 * description, a service-list item, a sub-item description, a rate and three flags. It is read
 * from and written to SQL Server through the Financeiro_EmpresaCnaeServicos stored procedures. The
 * factory methods go through DataPortal, which calls the DataPortal_ methods; these open a
 * connection or reuse ExistingConnection, run one procedure, and pass any SqlException to
 * CheckDataBaseRules to turn into a readable message. The connection string used by a fetch or
 * insert is kept so that a later update reaches the same database. The static Try* methods wrap
 * the factories and Save so they return a Mensagem instead of throwing, and two of them first
 * search the view list to find a row by code.
 */
namespace PrincipalLibrary.UnidadesOrganizacionais.EmpresaCnaeServicos
{
    #region Using Directives

    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Data.SqlClient;

    using Csla;
    using Csla.Data;
    using Csla.Validation;
    using CoreLibrary;
    using OtimizaCoreSF;
    using OtimizaCsla;
    using Historicos;
    using UnidadesOrganizacionais.EmpresaCnae;
    using Mensagens;

    #endregion

    #region Business Object: EmpresaCnaeServico

    /// <summary>
    /// Instances are built only through DataPortal, because the constructor is protected; New, Get
    /// and the Try* methods are the entry points.
    /// </summary>
    [Serializable]
    public class EmpresaCnaeServico : HistoricoBusinessBase<EmpresaCnaeServico>
    {
        /// <summary>
        /// Parametros de criteria de seleção
        /// </summary>
        #region Criteria

        [Serializable]
        protected class DeleteCriteria
        {
            public Guid Id;
            /// <summary>
            /// Filled by ExecuteDelete with the rows affected, so 0 means no row had this Id;
            /// Delete returns it to the caller.
            /// </summary>
            public int RowCount;

            public DeleteCriteria(Guid id)
            {
                Id = id;
            }
        }

        /// <summary>
        /// Carries only the Id that ExecuteFetch sends to the Get procedure.
        /// </summary>
        [Serializable]
        protected class Criteria
        {
            public Guid Id;

            public Criteria(Guid id)
            {
                Id = id;
            }
        }
        #endregion

        /// <summary>
        /// Busines Properties e Validation Rules
        /// </summary>
        #region Business Properties and Validation Rules

        private string _databaseConnection;

        /// <summary>
        /// When set, insert, update and delete run on this open connection instead of opening their
        /// own, and they never dispose it, so the caller keeps ownership. Fetch ignores it and
        /// always opens a new connection.
        /// </summary>
        [NotNotifyPropertyChange]
        public CytatorSqlConnection ExistingConnection
        {
            get { return _existingConnection; }
            set { _existingConnection = value; }
        }

        private CytatorSqlConnection _existingConnection;

        /// <summary>
        /// A new object receives a fresh Guid here, so the key is produced before insert and sent
        /// to the Add procedure; FetchObject overwrites it with the stored Id.
        /// </summary>
        private Guid _id = Guid.NewGuid();
        /// <summary>
        /// Marks Id as the primary key and as not generated by the database.
        /// </summary>
        [System.ComponentModel.DataObjectField(true, false)]
        public Guid Id
        {
            get
            {
                return _id;
            }
        }

        private Guid _cnaeId = Guid.Empty;
        public Guid CnaeId
        {
            get
            {
                return _cnaeId;

            }
            set
            {
                if (!_cnaeId.Equals(value))
                {
                    _cnaeId = value;
                    PropertyHasChanged("CnaeId");
                }
            }
        }

        private string _codigo = string.Empty;
        public string Codigo
        {
            get
            {
                return _codigo;

            }
            // Null becomes empty and spaces are trimmed before the comparison. Setting "  A1 "
            // stores "A1", and setting "A1" again afterwards raises no change and leaves IsDirty
            // as it was. The other string properties follow the same steps.
            set
            {
                if (value == null)
                    value = string.Empty;
                value = value.Trim();
                if (!_codigo.Equals(value))
                {
                    _codigo = value;
                    PropertyHasChanged("Codigo");
                }
            }
        }

        private string _descricao = string.Empty;
        public string Descricao
        {
            get
            {
                return _descricao;

            }
            set
            {
                if (value == null)
                    value = string.Empty;
                value = value.Trim();
                if (!_descricao.Equals(value))
                {
                    _descricao = value;
                    PropertyHasChanged("Descricao");
                }
            }
        }

        private string _itemListaServico = string.Empty;
        public string ItemListaServico
        {
            get
            {
                return _itemListaServico;

            }
            set
            {
                if (value == null)
                    value = string.Empty;
                value = value.Trim();
                if (!_itemListaServico.Equals(value))
                {
                    _itemListaServico = value;
                    PropertyHasChanged("ItemListaServico");
                }
            }
        }

        private string _descricaoSubItem = string.Empty;
        public string DescricaoSubItem
        {
            get
            {
                return _descricaoSubItem;

            }
            set
            {
                if (value == null)
                    value = string.Empty;
                value = value.Trim();
                if (!_descricaoSubItem.Equals(value))
                {
                    _descricaoSubItem = value;
                    PropertyHasChanged("DescricaoSubItem");
                }
            }
        }

        /// <summary>
        /// The only rule on the rate is a minimum of 0; there is no upper bound.
        /// </summary>
        private decimal _aliquota;
        public decimal Aliquota
        {
            get
            {
                return _aliquota;

            }
            set
            {
                if (!_aliquota.Equals(value))
                {
                    _aliquota = value;
                    PropertyHasChanged("Aliquota");
                }
            }
        }


        /// <summary>
        /// A new object starts active, with both retention flags on, and these defaults are sent on
        /// insert unless changed.
        /// </summary>
        private bool _ativo = true;
        public bool Ativo
        {
            get
            {
                return _ativo;

            }
            set
            {
                if (!_ativo.Equals(value))
                {
                    _ativo = value;
                    PropertyHasChanged("Ativo");
                }
            }
        }

        private bool _retemPCC = true;
        public bool RetemPCC
        {
            get
            {
                return _retemPCC;
            }
            set
            {
                if (!_retemPCC.Equals(value))
                {
                    _retemPCC = value;
                    PropertyHasChanged("RetemPCC");
                }
            }
        }

        private bool _retemIR = true;
        public bool RetemIR
        {
            get
            {
                return _retemIR;
            }
            set
            {
                if (!_retemIR.Equals(value))
                {
                    _retemIR = value;
                    PropertyHasChanged("RetemIR");
                }
            }
        }

        /// <summary>
        /// CSLA uses this value as the object's identity in equality checks.
        /// </summary>
        protected override object GetIdValue()
        {
            return _id;
        }

        private void AddCustomRules()
        {

        }

        /// <summary>
        /// Because the setters trim, a Codigo of only spaces is stored as empty and fails
        /// StringRequired. DescricaoSubItem has only a length limit, so it may stay empty.
        /// </summary>
        private void AddCommonRules()
        {
            ValidationRules.AddRule(CommonRules.StringRequired, "Codigo");
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Codigo", 20));
            ValidationRules.AddRule(CommonRules.StringRequired, "Descricao");
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Descricao", 300));

            ValidationRules.AddRule(CommonRules.StringRequired, "ItemListaServico");
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("ItemListaServico", 5));
            ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("DescricaoSubItem", 300));

            // Zero is allowed; a rate of -1 breaks this rule and makes IsValid false, which
            // TrySave reports without saving.
            ValidationRules.AddRule(CommonRules.DecimalMinValue, new CommonRules.DecimalMinValueRuleArgs("Aliquota", 0));
        }

        /// <summary>
        /// Adiciona os métodos de validação dos dados da classe
        /// </summary>
        protected override void AddBusinessRules()
        {
            // The common rules are added first; AddCustomRules registers none.
            AddCommonRules();
            AddCustomRules();
        }

        #endregion

        /// <summary>
        /// Autênticação e autorização de usuários que terão acesso
        /// </summary>
        #region Authorization Rules

        public static bool CanGetObject()
        {
            // Each Can* method only checks whether the current CSLA principal is in one role; none
            // of them is called inside this class.
            return ApplicationContext.User.IsInRole("Financeiro_EmpresaCnaeServicoViewGroup");
        }

        public static bool CanAddObject()
        {
            return ApplicationContext.User.IsInRole("Financeiro_EmpresaCnaeServicoAddGroup");
        }

        public static bool CanEditObject()
        {
            return ApplicationContext.User.IsInRole("Financeiro_EmpresaCnaeServicoEditGroup");
        }

        public static bool CanDeleteObject()
        {
            return ApplicationContext.User.IsInRole("Financeiro_EmpresaCnaeServicoDeleteGroup");
        }

        #endregion

        /// <summary>
        /// Contrutor (apenar disponível para classes derivadas)
        /// </summary>
        #region Constructor

        protected EmpresaCnaeServico() { /* require use of factory methods */ }

        #endregion

        /// <summary>
        /// Factory Methods
        /// </summary>
        #region Factory Methods

        public static EmpresaCnaeServico New()
        {
            // DataPortal_Create is marked RunLocal, so creation never touches the database.
            return DataPortal.Create<EmpresaCnaeServico>();
        }

        public static EmpresaCnaeServico Get(Guid id)
        {
            // A missing Id ends in RowNotFoundException raised by FetchObject.
            return DataPortal.Fetch<EmpresaCnaeServico>(new Criteria(id));
        }

        public static int Delete(Guid id)
        {
            DeleteCriteria criteria = new DeleteCriteria(id);
            // ExecuteDelete writes the affected row count onto this criteria object, and that
            // count is what is returned.
            DataPortal.Delete(criteria);

            return criteria.RowCount;
        }
        #endregion

        /// <summary>
        /// DataPortal Methods
        /// </summary>
        #region DataPortal Methods

        #region Data Access - Create

        [RunLocal]
        protected override void DataPortal_Create()
        {
            // Checking rules at creation marks the blank Codigo, Descricao and ItemListaServico as
            // broken, so a new object stays invalid until all three are filled.
            ValidationRules.CheckRules();
        }
        #endregion

        #region Data Access - Fetch

        private void DataPortal_Fetch(Criteria criteria)
        {
            using (CytatorSqlConnection cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
            {
                try
                {
                    cn.Open();
                }
                catch (Exception Ex)
                {
                    // A failure to open the connection is wrapped together with the connection so
                    // the caller sees which database failed.
                    throw new DatabaseConnectionException(cn.SqlConnection, Ex);
                }
                ExecuteFetch(cn, criteria);
            }
        }

        private void ExecuteFetch(CytatorSqlConnection cn, Criteria criteria)
        {
            using (CytatorSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = System.Data.CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_EmpresaCnaeServicos_Get";
                cm.Parameters.AddWithValue("@Id", criteria.Id);
                using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    // Keeping the connection string lets DataPortal_Update reconnect to the same
                    // database this row came from.
                    _databaseConnection = cn.ConnectionString;
                    FetchObject(dr);
                    // Rules are checked again after loading so BrokenRulesCollection reflects the
                    // stored values; for example, a stored Codigo longer than 20 characters makes
                    // the fetched object invalid.
                    ValidationRules.CheckRules();
                    FetchChildren(dr);
                }
            }
        }

        private void FetchObject(SafeDataReader dr)
        {
            // Only the first row is read; no row means the Id does not exist.
            if (!dr.Read())
                throw new RowNotFoundException();

            try
            {
                _id = dr.GetGuid("Id");
                _cnaeId = dr.GetGuid("CnaeId");
                _codigo = dr.GetString("Codigo");
                _descricao = dr.GetString("Descricao");
                _itemListaServico = dr.GetString("ItemListaServico");
                _descricaoSubItem = dr.GetString("DescricaoSubItem");
                _aliquota = dr.GetDecimal("Aliquota");
                _ativo = dr.GetBoolean("Ativo");
                _retemPCC = dr.GetBoolean("RetemPCC");
                _retemIR = dr.GetBoolean("RetemIR");
            }
            catch (Exception ex)
            {
                // A missing column or a type mismatch on any field is rethrown as
                // DataReaderException.
                throw new DataReaderException(ex);
            }
        }

        private void FetchChildren(SafeDataReader dr)
        {
        }

        #endregion

        #region Data Access - Insert

        protected override void DataPortal_Insert()
        {
            if (_existingConnection != null)
            {
                ExecuteInsert(_existingConnection);
                UpdateChildren(_existingConnection);
            }
            else
            {
                // Inserts open CoreDatabase.PrincipalConnections, while updates use the string
                // kept from the fetch or insert.
                using (CytatorSqlConnection cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
                {
                    try
                    {
                        cn.Open();
                    }
                    catch (Exception Ex)
                    {
                        throw new DatabaseConnectionException(cn.SqlConnection, Ex);
                    }
                    ExecuteInsert(cn);
                    UpdateChildren(cn);
                }
            }
        }

        private void ExecuteInsert(CytatorSqlConnection cn)
        {
            using (CytatorSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = System.Data.CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_EmpresaCnaeServicos_Add";
                AddInsertParameters(cm);
                try
                {
                    cm.ExecuteNonQuery();
                    // CheckDataBaseRules always throws, so this line runs only when the procedure
                    // succeeds.
                    _databaseConnection = cn.ConnectionString;
                }
                catch (SqlException ex)
                {
                    CheckDataBaseRules(ex);
                }
            }
        }

        private void AddInsertParameters(CytatorSqlCommand cm)
        {
            // All ten fields are sent, defaults included; AddUpdateParameters sends the same set
            // to the Update procedure.
            cm.Parameters.AddWithValue("@Id", _id);
            cm.Parameters.AddWithValue("@CnaeId", _cnaeId);
            cm.Parameters.AddWithValue("@Codigo", _codigo);
            cm.Parameters.AddWithValue("@Descricao", _descricao);
            cm.Parameters.AddWithValue("@ItemListaServico", _itemListaServico);
            cm.Parameters.AddWithValue("@DescricaoSubItem", _descricaoSubItem);
            cm.Parameters.AddWithValue("@Aliquota", _aliquota);
            cm.Parameters.AddWithValue("@Ativo", _ativo);
            cm.Parameters.AddWithValue("@RetemPCC", _retemPCC);
            cm.Parameters.AddWithValue("@RetemIR", _retemIR);
        }

        #endregion

        #region Data Access - Update

        protected override void DataPortal_Update()
        {
            if (_existingConnection != null)
            {
                // The update procedure runs only when a property changed, while UpdateChildren
                // runs either way.
                if (IsDirty)
                    ExecuteUpdate(_existingConnection);

                UpdateChildren(_existingConnection);
            }
            else
            {
                // This uses the string captured by ExecuteFetch or ExecuteInsert, not
                // CoreDatabase.PrincipalConnections.
                using (CytatorSqlConnection cn = new CytatorSqlConnection(_databaseConnection))
                {
                    try
                    {
                        cn.Open();
                    }
                    catch (Exception Ex)
                    {
                        throw new DatabaseConnectionException(cn.SqlConnection, Ex);
                    }

                    if (IsDirty)
                        ExecuteUpdate(cn);

                    UpdateChildren(cn);
                }
            }
        }

        private void ExecuteUpdate(CytatorSqlConnection cn)
        {
            using (CytatorSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = System.Data.CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_EmpresaCnaeServicos_Update";
               
                
                AddUpdateParameters(cm);
                try
                {
                    cm.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    // A SqlException here goes through the same constraint-name mapping as insert
                    // and delete.
                    CheckDataBaseRules(ex);
                }
            }
        }

        private void AddUpdateParameters(CytatorSqlCommand cm)
        {
            cm.Parameters.AddWithValue("@Id", _id);
            cm.Parameters.AddWithValue("@CnaeId", _cnaeId);
            cm.Parameters.AddWithValue("@Codigo", _codigo);
            cm.Parameters.AddWithValue("@Descricao", _descricao);
            cm.Parameters.AddWithValue("@ItemListaServico", _itemListaServico);
            cm.Parameters.AddWithValue("@DescricaoSubItem", _descricaoSubItem);
            cm.Parameters.AddWithValue("@Aliquota", _aliquota);
            cm.Parameters.AddWithValue("@Ativo", _ativo);
            cm.Parameters.AddWithValue("@RetemPCC", _retemPCC);
            cm.Parameters.AddWithValue("@RetemIR", _retemIR);
        }

        #endregion

        #region Data Access - Update - Children

        private void UpdateChildren(CytatorSqlConnection cn)
        {

        }

        #endregion

        #region Data Acess - Delete

        protected override void DataPortal_DeleteSelf()
        {
            // DeleteSelf builds its criteria from the object's own Id, and the row count it
            // receives is discarded.
            DataPortal_Delete(new DeleteCriteria(_id));
        }

        private void DataPortal_Delete(DeleteCriteria criteria)
        {
            // With ExistingConnection set, the delete joins the caller's open connection.
            if (_existingConnection != null)
                ExecuteDelete(_existingConnection, criteria);
            else
            {
                using (CytatorSqlConnection cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
                {
                    try
                    {
                        cn.Open();
                    }
                    catch (Exception Ex)
                    {
                        throw new DatabaseConnectionException(cn.SqlConnection, Ex);
                    }
                    ExecuteDelete(cn, criteria);
                }
            }
        }

        private void ExecuteDelete(CytatorSqlConnection cn, DeleteCriteria criteria)
        {
            using (CytatorSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = System.Data.CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_EmpresaCnaeServicos_Delete";
                cm.Parameters.AddWithValue("@Id", criteria.Id);
                try
                {
                    // ExecuteNonQuery returns the rows affected, for example 1 when the row was
                    // removed and 0 when no row had that Id.
                    criteria.RowCount = cm.ExecuteNonQuery();
                }
                catch (SqlException sx)
                {
                    CheckDataBaseRules(sx);
                }
            }
        }

        #endregion

        #endregion

        /// OVERRIDES
        #region [ Overrides ]

        public override EmpresaCnaeServico Save()
        {
            return base.Save();
        }

        #endregion

        /// HELPER METHODS
        #region [ HELPER METHODS ]

        private void CheckDataBaseRules(SqlException ex)
        {

            // The constraint names are matched inside the server's message text, so each known
            // name maps to a fixed message from MensagemRestricao.
            if (ex.Message.Contains("FK_Financeiro_Contratos_Financeiro_EmpresaCnaeServicos"))
            {
                string message = String.Format(
                                                     MensagemRestricao.FK_Financeiro_Contratos_Financeiro_EmpresaCnaeServicos
                                              );

                throw new DatabaseValidationException(message);

            }

            // The message for this index name comes from MensagemRestricao and replaces the server
            // text.
            if (ex.Message.Contains("IX_Financeiro_EmpresaCnaeServicos_CnaeId_Codigo_Descricao"))
            {
                string message = MensagemRestricao.IX_Financeiro_EmpresaCnaeServicos_CnaeId_Codigo_Descricao;

                throw new DatabaseValidationException(message);

            }

            // SQL Server reports error 50000 for RAISERROR with a message text, so such messages
            // from the procedures reach the user as they are. Any other error is rethrown.
            if (ex.Number == 50000)
                throw new DatabaseValidationException(
                    ex.Message);
            else
                throw ex;
        }

        /// <summary>
        /// Doubles single quotes so that a value can sit inside the quoted filter string built by
        /// TryGetByCnaeIdeCodigoBH; for example a'b becomes a''b. Null passes through unchanged.
        /// </summary>
        private static string EscaparAspas(string valor)
        {
            if (valor == null)
                return valor;

            return valor.Replace("'", "''");
        }

        /// <summary>
        /// Fetch failures never propagate: CatchGetBlock records them in the Mensagem and
        /// businessObject stays null.
        /// </summary>
        public static Mensagem TryGet(Guid id, out EmpresaCnaeServico businessObject)
        {
            Mensagem returnValue = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = EmpresaCnaeServico.Get(id);
            }
            catch (Exception error)
            {
                ExceptionHandlerBlock.CatchGetBlock(error, ref returnValue);
            }
            return returnValue;
        }

        public static Mensagem TryGetByCnaeIdeCodigoCuiaba(Guid cnaeId, string itemListaServico, out EmpresaCnaeServico businessObject)
        {
            Mensagem returnValue = new Mensagem();
            businessObject = null;

            EmpresaCnaeServicoViewListInfo empresaCnaeServicoViewListInfo;
            // This loads every row for cnaeId; if that list cannot be fetched, its failure message
            // is returned at once.
            returnValue = EmpresaCnaeServicoViewListInfo.TryGetByCnaeId(cnaeId, out empresaCnaeServicoViewListInfo);

            if (!returnValue.Sucesso)
                return returnValue;

            for (int i = 0; i < empresaCnaeServicoViewListInfo.Count; i++)
            {
                // The first row whose ItemListaServico or Codigo equals the given text wins, then
                // is loaded in full. With a row whose Codigo is "0101" and ItemListaServico
                // "1.01", an input of "1.01" matches by ItemListaServico.
                if (empresaCnaeServicoViewListInfo[i].ItemListaServico == itemListaServico  || empresaCnaeServicoViewListInfo[i].Codigo == itemListaServico)
                {
                    returnValue = TryGet(empresaCnaeServicoViewListInfo[i].Id, out businessObject);
                    return returnValue;
                }
            }

            // With no match, the success message from the list fetch is returned while
            // businessObject is null, so callers must check the object as well as Sucesso.
            return returnValue;
        }

        public static Mensagem TryGetByCnaeIdeCodigoBH(string codigoServico, string itemListaServico, out EmpresaCnaeServico businessObject)
        {
            Mensagem returnValue = new Mensagem();
            businessObject = null;

            EmpresaCnaeServicoViewListInfo empresaCnaeServicoViewListInfo;
            // The filter requires both Codigo and ItemListaServico to match exactly, and both
            // values are escaped so quotes stay inside the literal.
            returnValue = EmpresaCnaeServicoViewListInfo.TryGet(String.Format("Codigo='{0}' AND ItemListaServico='{1}'", EscaparAspas(codigoServico), EscaparAspas(itemListaServico)), out empresaCnaeServicoViewListInfo);

            if (!returnValue.Sucesso)
                return returnValue;

            for (int i = 0; i < empresaCnaeServicoViewListInfo.Count; i++)
            {

                PrincipalLibrary.UnidadesOrganizacionais.EmpresaCnae.EmpresaCnae empresaCnae;

                // A row is used only if its CnaeId loads through EmpresaCnae.TryGet. Rows whose
                // EmpresaCnae fails to load are skipped, and the first row that loads is fetched
                // in full.
                returnValue = EmpresaCnae.TryGet(empresaCnaeServicoViewListInfo[i].CnaeId, out empresaCnae);
                if (returnValue.Sucesso)
                {
                    returnValue = TryGet(empresaCnaeServicoViewListInfo[i].Id, out businessObject);
                    return returnValue;
                }
            }

            // If every EmpresaCnae lookup failed, the last failure message is returned. An empty
            // list returns the list's success message with a null object.
            return returnValue;
        }

        public static Mensagem TryNew(out EmpresaCnaeServico businessObject)
        {
            businessObject = null;
            Mensagem returnValue = new Mensagem();
            try
            {
                businessObject = New();
            }
            catch (Exception error)
            {
                // A creation failure is recorded in the Mensagem and businessObject stays null.
                ExceptionHandlerBlock.CatchNewBlock(error, ref returnValue);
            }
            return returnValue;
        }

        public static Mensagem TryDelete(Guid id)
        {
            Mensagem returnValue = new Mensagem();
            try
            {
                Delete(id);
            }
            catch (Exception error)
            {
                ExceptionHandlerBlock.CatchDeleteBlock(error, ref returnValue);

                // The Mensagem filled by CatchDeleteBlock is replaced by one built from
                // FalhaAoExcluirServicoCnae and the message of the exception that CatchDeleteBlock
                // placed on it. Only that combined text reaches the caller.
                returnValue = new Mensagem(String.Format(MensagemErro.FalhaAoExcluirServicoCnae,
                                                             returnValue.Exception.Message));
            }
            return returnValue;
        }

        public static Mensagem TrySave(ref EmpresaCnaeServico businessObject)
        {
            Mensagem returnValue = new Mensagem();

            try
            {
                #region " Validação dos objetos especiais " 

                if (businessObject == null)
                    throw new ArgumentNullException("businessObject");

                #endregion
            }
            catch (Exception error)
            {
                // A null argument returns a message carrying the stack trace and stops before any
                // save is tried.
                returnValue = new Mensagem(string.Format(MensagemDefeitoSF.ArgumentoNulo, error.StackTrace));

                return returnValue;
            }

            try
            {
                #region " Validação dos objetos " 

                if (!businessObject.IsValid)
                {
                    // An invalid object is not saved; the message lists the broken rules, such as
                    // a missing Codigo or a negative Aliquota.
                    returnValue = new Mensagem(String.Format(MensagemErroSF.ObjetoNaoValido, businessObject.BrokenRulesCollection.ToString()));

                    return returnValue;
                }

                #endregion
               
                // ApplyEdit closes any open edit level first. Save returns a new instance, which
                // replaces the caller's reference through ref, so the caller must keep using that
                // reference after the call.
                businessObject.ApplyEdit();

                businessObject = businessObject.Save();
            }
            catch (Exception error)
            {
                ExceptionHandlerBlock.CatchSaveBlock(error, ref returnValue);

                // The save error is reported as FalhaAoSalvarServicoCnae with the caught
                // exception's message, and the caller's reference keeps the unsaved object.
                returnValue = new Mensagem(String.Format(MensagemErro.FalhaAoSalvarServicoCnae,
                                                        returnValue.Exception.Message));
            }
            return returnValue;
        }

        public static string ObterNome(Guid cnaeServicoId)
        {
            string returnValue = string.Empty;

            // Guid.Empty returns an empty string without querying the database.
            if (cnaeServicoId == Guid.Empty)
                return returnValue;

            EmpresaCnaeServico empresaCnaeServico;
            Mensagem result = EmpresaCnaeServico.TryGet(cnaeServicoId, out empresaCnaeServico);

            // A failed fetch also yields an empty string, so an empty result does not tell "no id"
            // apart from "not found".
            if (result.Sucesso)
                returnValue = empresaCnaeServico.Descricao;

            return returnValue;
        }
        
        #endregion 
    }
    #endregion
}
