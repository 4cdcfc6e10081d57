using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Reflection;
using CoreLibrary.Business;
using CoreLibrary.BusinessHistory;
using Csla;
using Csla.Data;
using Csla.Serialization;
using Csla.Validation;
using CoreLibrary.Connector;
using System.Threading.Tasks;
using CoreLibrary;
using OtimizaCoreSF;
using System.Data;
using ReplicacaoLibrary;
using OtimizaCsla;
using OtimizaCsla.HistoryLogging;
using System.Diagnostics;

namespace PrincipalLibrary.Historicos
{
    #region Conectores e Procedures

    /// <summary>
    /// Informe aqui a estrutura básica com a qual será realizada a conexão com o banco de dados.
    /// Os dados serão utilizados para conectar e retornar informações.
    /// </summary>
    [Serializable()]
    [Procedures(Add = "Historicos_Add", Delete = "Historicos_Delete")]
    [View("Historico_View")]
    public class Historico : CytatorBusinessBase<Historico>
    {
        #region Métodos

        /// <summary>
        /// Informe aqui o nome do conector de banco de dados da classe.
        /// Utilize Core.NomeDoConectorDaClasse para pegar o conector da base de dados principal.
        /// Para pegar o conector de outra base de dados, utilize Core.XX (XX = Sigla da outra base).
        /// A partir do conector, será extraída a conexão de banco de dados.
        /// </summary>
        /// <returns>CytatorSqlConnector</returns>
        public override CytatorSqlConnector GetConnector()
        {
            return CoreDatabase.Historico;
        }

        #endregion

        #region Atributos

        #region Campos do Banco de Dados

        #region Primary Key

        /// <summary>
        /// Id
        /// </summary>
        [DataObjectField(true, false)]
        [PrimaryKey]
        public Guid Id
        {
            get
            {
                // Recupera o valor da primary key das classes derivadas
                return this._id;
            }
            protected set
            {
                // Define o valor da primary key das classes derivadas
                SetValue(value, ref this._id, "Id");
            }
        }
        /// <summary>
        /// Each new instance gets its own key at construction, so rows copied in bulk already carry
        /// distinct Ids and need no key from the database.
        /// </summary>
        private Guid _id = Guid.NewGuid();

        #endregion

        /// <summary>
        /// Principal_GruposGerenciais_Id
        /// </summary>
        public Guid Principal_GruposGerenciais_Id
        {
            get { return this._principal_GruposGerenciais_Id; }
            set { SetValue(value, ref this._principal_GruposGerenciais_Id, "Principal_GruposGerenciais_Id"); }
        }
        private Guid _principal_GruposGerenciais_Id = Guid.Empty;

        /// <summary>
        /// Objeto
        /// </summary>
        [StringMaxLength(255)]
        public string Objeto
        {
            get { return this._objeto; }
            set { SetValue(value, ref this._objeto, true, "Objeto"); }
        }
        private string _objeto = string.Empty;

        /// <summary>
        /// Identificador
        /// </summary>
        public Guid Identificador
        {
            get { return this._identificador; }
            set { SetValue(value, ref this._identificador, "Identificador"); }
        }
        private Guid _identificador = Guid.Empty;

        /// <summary>
        /// RegistroDataHora
        /// </summary>
        public DateTime RegistroDataHora
        {
            get { return this._registroDataHora.Date; }
            set { SetValue(value, ref this._registroDataHora, "RegistroDataHora"); }
        }
        /// <summary>
        /// The default is the construction time. Entries that never set RegistroDataHora, as in
        /// LogCustomInfo, keep this value.
        /// </summary>
        private SmartDate _registroDataHora = new SmartDate(DateTime.Now);

        /// <summary>
        /// Ignore keeps this display text out of the persisted columns.
        /// </summary>
        [Ignore]
        public string RegistroDataHoraString { get { return this._registroDataHora.Text; } }

        /// <summary>
        /// Operacao
        /// </summary>
        [Ignore]
        public OperationTypes OperacaoEnum
        {
            get { return this._operacao; }
            set { SetValue(value, ref this._operacao, "OperacaoEnum"); }
        }
        private OperationTypes _operacao;

        public string Operacao
        {
            get { return OperationTypeListValue.GetKey(this._operacao); }
            // The string is converted back to the enum, so a value read from the database restores
            // OperacaoEnum.
            set { SetValue(OperationTypeListValue.GetEnum(value), ref this._operacao, "Operacao"); }
        }

        /// <summary>
        /// Human-readable label of the operation for display. It is not persisted.
        /// </summary>
        [Ignore]
        public string OperacaoValor { get { return OperationTypeListValue.GetValue(this._operacao); } }

        /// <summary>
        /// Usuario
        /// </summary>
        [StringMaxLength(255)]
        public string Usuario
        {
            get { return this._usuario; }
            set { SetValue(value, ref this._usuario, true, "Usuario"); }
        }
        private string _usuario = string.Empty;

        /// <summary>
        /// PropriedadeNome
        /// </summary>
        [StringMaxLength(255)]
        public string PropriedadeNome
        {
            get { return this._propriedadeNome; }
            set { SetValue(value, ref this._propriedadeNome, true, "PropriedadeNome"); }
        }
        private string _propriedadeNome = string.Empty;

        /// <summary>
        /// CampoNome
        /// </summary>
        [StringMaxLength(255)]
        public string CampoNome
        {
            get { return this._campoNome; }
            set { SetValue(value, ref this._campoNome, true, "CampoNome"); }
        }
        private string _campoNome = string.Empty;

        /// <summary>
        /// ValorAnterior
        /// </summary>
        [StringMaxLength(4000)]
        public string ValorAnterior
        {
            // Values longer than 4000 characters exceed the declared maximum length of this
            // column.
            get { return this._valorAnterior; }
            set { SetValue(value, ref this._valorAnterior, true, "ValorAnterior"); }
        }
        private string _valorAnterior = string.Empty;

        /// <summary>
        /// ValorAtual
        /// </summary>
        [StringMaxLength(4000)]
        public string ValorAtual
        {
            get { return this._valorAtual; }
            set { SetValue(value, ref this._valorAtual, true, "ValorAtual"); }
        }
        private string _valorAtual = string.Empty;

        /// <summary>
        /// VersaoAplicacao
        /// </summary>
        [StringMaxLength(15)]
        public string VersaoAplicacao
        {
            get { return this._versaoAplicacao; }
            set { SetValue(value, ref this._versaoAplicacao, true, "VersaoAplicacao"); }
        }
        private string _versaoAplicacao = string.Empty;

        /// <summary>
        /// EmpresaId
        /// </summary>
        public Guid EmpresaId
        {
            get { return this._empresaId; }
            set { SetValue(value, ref this._empresaId, "EmpresaId"); }
        }
        private Guid _empresaId = Guid.Empty;

        /// <summary>
        /// OrgaoId
        /// </summary>
        public Guid OrgaoId
        {
            get { return this._orgaoId; }
            set { SetValue(value, ref this._orgaoId, "OrgaoId"); }
        }
        private Guid _orgaoId = Guid.Empty;

        #endregion

        #endregion

        #region Construtores

        /// <summary>
        /// Construtor vazio.
        /// Utilizado pelo CSLA Framework.
        /// </summary>
        protected Historico() { /* Nada aqui. */ }

        #endregion

        #region Sobrescritas

        protected override object GetIdValue()
        {
            return this._id;
        }

        /// <summary>
        /// Error number 50000 is the SQL Server number for RAISERROR with a message text. Those
        /// errors become validation exceptions that show the procedure's message. Any other
        /// database error is rethrown unchanged.
        /// </summary>
        protected override void CheckDataBaseRules(CheckDatabaseRulesEventArgs e)
        {
            if (e.Exception.Number == 50000)
            {
                throw new Csla.DatabaseValidationException(e.Exception.Message);
            }

            throw e.Exception;
        }

        #endregion

        /// <summary>
        /// Returns all history of one record, newest first. The Mensagem result reports success or
        /// failure, and the list is returned through the out parameter.
        /// </summary>
        public static Mensagem TryGetByIdentificador(Guid indentificador, out List<Historico> businessObject)
        {
            QueryOptions qo = new QueryOptions();
            qo.OrderBy = "RegistroDataHora DESC";

            // The identifier is passed as text into the "?" placeholder of the condition.
            return TrySelect(out businessObject, qo, "Identificador=?", indentificador.ToString());
        }
    }
    #endregion

    #region Classes
    /// <summary>
    /// Classe base que salva em banco de dados os métodos de serialização no update ou create.
    /// </summary>
    [Serializable()]
    public abstract class HistoricoBusinessBase<T> : HistoryLogBusinessBase<T>, IHistoryLogView where T : HistoryLogBusinessBase<T>
    {
        #region Configurações

        // Permitir ou não gerar o log quando houver CRIAÇÃO de algo
        public bool LogarHistoricoOperacaoCreate = true;
        // Permitir ou não gerar o log quando houver ATUALIZAÇÃO de algo
        public bool LogarHistoricoOperacaoUpdate = true;
        // Permitir ou não gerar o log quando houver EXCLUSÃO de algo
        public bool LogarHistoricoOperacaoDelete = true;
        //Permitir ou não gerar o log em outras possíveis operações
        public bool LogarHistoricoOperacaoInformation = true;

        #endregion

        #region Sobrescritas

        // Salvar historico de alterações de propriedades
        protected override void OnSaveHistory(HistoryLogPropertyInfo[] historyLogProperties, OperationTypes operationType)
        {
            // Se não houver dados do usuário logado o log não é gerado.
            if (DadosUsuarioLogado == null)
                return;

            // If nothing changed there are no rows, and SalvarEmLote is never called with an empty
            // list.
            if (historyLogProperties.Length == 0)
                return;

            // VERIFICAR SE A OPERAÇÃO FOI PERMITIDA PELO DESENVOLVEDOR.
            if (operationType == OperationTypes.Create && !LogarHistoricoOperacaoCreate) { return; }
            if (operationType == OperationTypes.Update && !LogarHistoricoOperacaoUpdate) { return; }
            if (operationType == OperationTypes.Delete && !LogarHistoricoOperacaoDelete) { return; }
            if (operationType == OperationTypes.Information && !LogarHistoricoOperacaoInformation) { return; }

            try
            {
                // The time is read once, before the loop, so every row of this save carries the
                // same value.
                DateTime curDateTime = DateTime.Now;
                Assembly assembly = Assembly.GetEntryAssembly();

                List<Historico> historicoList = new List<Historico>();

                // Entries are built from the last property to the first, so this reverse order is
                // the order in which they are saved or copied. All entries share one timestamp, so
                // a single save can be grouped by RegistroDataHora.
                for (int i = historyLogProperties.Length - 1; i >= 0; i--)
                {
                    Historico historico = Historico.New();

                    // Objeto alterado
                    historico.Principal_GruposGerenciais_Id = DadosUsuarioLogado.GrupoId;
                    historico.RegistroDataHora = curDateTime;
                    historico.Usuario = DadosUsuarioLogado.Login;
                    historico.Objeto = HistoryLogObjectName;
                    historico.Identificador = HistoryLogId;
                    historico.OperacaoEnum = operationType;
                    historico.PropriedadeNome = historyLogProperties[i].PropertyName;
                    historico.CampoNome = historyLogProperties[i].DisplayName;
                    historico.ValorAnterior = historyLogProperties[i].OriginalValueString;
                    historico.ValorAtual = historyLogProperties[i].ValueString;
                    historico.EmpresaId = DadosUsuarioLogado.EmpresaId;
                    historico.OrgaoId = DadosUsuarioLogado.OrgaoId;

                    // GetEntryAssembly returns null when the process was not started from a
                    // managed executable, and the version is then stored as empty. The FileVersion
                    // text must fit the 15-character limit of VersaoAplicacao.
                    if (assembly != null)
                        historico.VersaoAplicacao = FileVersionInfo.GetVersionInfo(assembly.Location).FileVersion;
                    else
                        historico.VersaoAplicacao = string.Empty;

                    historicoList.Add(historico);
                }

                SalvarEmLote(historicoList);
            }
            catch (Exception ex)
            {
                // Any failure while building the rows or saving them synchronously is rethrown
                // wrapped in HistoryLogException.
                throw new HistoryLogException(ex);
            }
        }

        // Aqui pode fazer alguma ação antes de concluir o salvamento.
        // Nesse momento, estamos desacoplar da transaction e iniciando a requisição a outra Thread...
        private void SalvarEmLote(List<Historico> historicoList)
        {
            // Se for menos que 4, não vale a pena fazer o BulkCopy, pois fica mais oneroso... Logo, sendo menos que 4 faz o Insert individual.
            if (historicoList.Count < 4)
            {
                foreach (Historico historico in historicoList)
                {
                    // Salvar
                    historico.Save();
                }
            }
            else // Se for maior ou igual a 4, fazer o BulkCopy para aumentar a eficiencia.
            {
                // Criar um DataTable vazio
                DataTable dt = new DataTable();

                // Preencher o DataTable vazio com as informações passadas pelo objeto
                (new Csla.Data.ObjectAdapter()).Fill(dt,
                    historicoList,
                    new List<string>() {
                        "Id",
                        "Objeto",
                        "Identificador",
                        "RegistroDataHora",
                        "Operacao",
                        "Usuario",
                        "PropriedadeNome",
                        "CampoNome",
                        "ValorAnterior",
                        "ValorAtual",
                        "Principal_GruposGerenciais_Id",
                        "VersaoAplicacao",
                        "EmpresaId",
                        "OrgaoId",
                    },
                    true);

                // Only the primary key and the table name are configured. The change, group and
                // last-updated column names are left empty for this table.
                TableConfig config = new TableConfig();
                config.DataChangedColumnName = string.Empty;
                config.GroupKeyColumnName = string.Empty;
                config.LastUpdatedColumnName = string.Empty;
                config.PrimaryKeyColumnName = "Id";
                config.TableName = "Historicos";

                // The bulk insert runs on a thread-pool task and this method returns without
                // waiting for it. An exception thrown inside the task does not reach the catch in
                // OnSaveHistory, and it is not wrapped in HistoryLogException. The rows are
                // written outside the caller's transaction.
                Task.Factory.StartNew(() =>
                {
                    // Every bulk batch goes to the first configured history connection.
                    BulkCopyController.ApplyTargetInsertUpdate(config, null, dt, CoreDatabase.HistoricoConnections[0]);
                });
            }
        }

        #endregion

        #region Métodos

        /// <summary>
        /// This only forwards to the base save. History is written through OnSaveHistory, which the
        /// base class calls.
        /// </summary>
        public override T Save()
        {
            return base.Save();
        }

        #endregion

        #region Implementação de IHistoryLogView

        [NotNotifyPropertyChange]
        IAutenticacaoInfo DadosUsuarioLogado
        {
            get
            {
                // Any error while reading the principal is treated as "no logged user", so logging
                // is silently skipped.
                try
                {
                    return (Csla.ApplicationContext.User as IAutenticacaoInfo);
                }
                catch
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Writes one free-form entry and saves it immediately, without batching. PropriedadeNome
        /// and CampoNome stay empty. RegistroDataHora keeps the time at which Historico.New created
        /// the object.
        /// </summary>
        public virtual void LogCustomInfo(OperationTypes operacao, string valorAnterior, string valorAtual)
        {
            // Se não houver dados do usuário logado o log não é gerado.
            if (DadosUsuarioLogado == null)
            {
                return;
            }

            try
            {
                Assembly assembly = Assembly.GetEntryAssembly();

                // Objeto alterado
                Historico historico = Historico.New();
                historico.Principal_GruposGerenciais_Id = DadosUsuarioLogado.GrupoId;
                historico.Objeto = HistoryLogObjectName;
                historico.Identificador = HistoryLogId;
                historico.OperacaoEnum = operacao;
                historico.Usuario = DadosUsuarioLogado.Login;
                historico.ValorAnterior = valorAnterior;
                historico.ValorAtual = valorAtual;
                historico.EmpresaId = DadosUsuarioLogado.EmpresaId;
                historico.OrgaoId = DadosUsuarioLogado.OrgaoId;

                if (assembly != null)
                    historico.VersaoAplicacao = FileVersionInfo.GetVersionInfo(assembly.Location).FileVersion;
                else
                    historico.VersaoAplicacao = string.Empty;

                // ApplyEdit is called before Save here. The batched path in OnSaveHistory calls
                // Save directly.
                historico.ApplyEdit();
                historico.Save();
            }
            catch (Exception ex)
            {
                throw new HistoryLogException(ex);
            }
        }

        /// <summary>
        /// The view list is loaded by HistoryLogId, so it shows every history entry of this record.
        /// </summary>
        public HistoricoViewListInfo GetHistoryLogViewListInfo()
        {
            return HistoricoViewListInfo.GetByIdentificador(HistoryLogId);
        }

        #endregion
    }

    /// <summary>
    /// Classe base que salva em banco de dados os métodos de serialização no update ou create.
    /// </summary>
    [Serializable()]
    public abstract class HistoricoCytatorBusinessBase<T> : CytatorHistoryLogBusinessBase<T>, IHistoryLogView where T : CytatorHistoryLogBusinessBase<T>
    {
        #region Configurações

        // Permitir ou não gerar o log quando houver CRIAÇÃO de algo
        public bool LogarHistoricoOperacaoCreate = true;
        // Permitir ou não gerar o log quando houver ATUALIZAÇÃO de algo
        public bool LogarHistoricoOperacaoUpdate = true;
        // Permitir ou não gerar o log quando houver EXCLUSÃO de algo
        public bool LogarHistoricoOperacaoDelete = true;
        //Permitir ou não gerar o log em outras possíveis operações
        public bool LogarHistoricoOperacaoInformation = true;

        #endregion

        #region Sobrescritas

        // Salvar historico de alterações de propriedades
        protected override void OnSaveHistory(CoreLibrary.BusinessHistory.HistoryLogPropertyValueInfo[] historyLogProperties, OperationTypes operationType)
        {
            // Se não houver dados do usuário logado o log não é gerado.
            if (DadosUsuarioLogado == null)
                return;

            if (historyLogProperties.Length == 0)
                return;

            // VERIFICAR SE A OPERAÇÃO FOI PERMITIDA PELO DESENVOLVEDOR.
            if (operationType == OperationTypes.Create && !LogarHistoricoOperacaoCreate) { return; }
            if (operationType == OperationTypes.Update && !LogarHistoricoOperacaoUpdate) { return; }
            if (operationType == OperationTypes.Delete && !LogarHistoricoOperacaoDelete) { return; }
            if (operationType == OperationTypes.Information && !LogarHistoricoOperacaoInformation) { return; }

            try
            {
                DateTime curDateTime = DateTime.Now;
                Assembly assembly = Assembly.GetEntryAssembly();

                List<Historico> historicoList = new List<Historico>();

                // As in the other base class, the rows are built from the last property to the
                // first and share the timestamp taken before the loop.
                for (int i = historyLogProperties.Length - 1; i >= 0; i--)
                {
                    Historico historico = Historico.New();

                    // Objeto alterado
                    historico.Principal_GruposGerenciais_Id = DadosUsuarioLogado.GrupoId;
                    historico.RegistroDataHora = curDateTime;
                    historico.Usuario = DadosUsuarioLogado.Login;
                    historico.Objeto = HistoryLogObjectName;
                    historico.Identificador = HistoryLogId;
                    historico.OperacaoEnum = operationType;
                    historico.PropriedadeNome = historyLogProperties[i].PropertyName;
                    historico.CampoNome = historyLogProperties[i].DisplayName;
                    historico.ValorAnterior = historyLogProperties[i].OriginalValueString;
                    historico.ValorAtual = historyLogProperties[i].ValueString;
                    historico.EmpresaId = DadosUsuarioLogado.EmpresaId;
                    historico.OrgaoId = DadosUsuarioLogado.OrgaoId;

                    if (assembly != null)
                        historico.VersaoAplicacao = FileVersionInfo.GetVersionInfo(assembly.Location).FileVersion;
                    else
                        historico.VersaoAplicacao = string.Empty;

                    historicoList.Add(historico);
                }

                SalvarEmLote(historicoList);
            }
            catch (Exception ex)
            {
                throw new HistoryLogException(ex);
            }
        }

        // Aqui pode fazer alguma ação antes de concluir o salvamento.
        // Nesse momento, estamos desacoplar da transaction e iniciando a requisição a outra Thread...
        private void SalvarEmLote(List<Historico> historicoList)
        {
            // Se for menos que 4, não vale a pena fazer o BulkCopy, pois fica mais oneroso... Logo, sendo menos que 4 faz o Insert individual.
            if (historicoList.Count < 4)
            {
                foreach (Historico historico in historicoList)
                {
                    // Salvar
                    historico.Save();
                }
            }
            else // Se for maior ou igual a 4, fazer o BulkCopy para aumentar a eficiencia.
            {
                // Criar um DataTable vazio
                DataTable dt = new DataTable();

                // Preencher o DataTable vazio com as informações passadas pelo objeto
                (new Csla.Data.ObjectAdapter()).Fill(dt,
                    historicoList,
                    new List<string>() {
                        "Id",
                        "Objeto",
                        "Identificador",
                        "RegistroDataHora",
                        "Operacao",
                        "Usuario",
                        "PropriedadeNome",
                        "CampoNome",
                        "ValorAnterior",
                        "ValorAtual",
                        "Principal_GruposGerenciais_Id",
                        "VersaoAplicacao",
                        "EmpresaId",
                        "OrgaoId",
                    },
                    true);

                TableConfig config = new TableConfig();
                config.DataChangedColumnName = string.Empty;
                config.GroupKeyColumnName = string.Empty;
                config.LastUpdatedColumnName = string.Empty;
                config.PrimaryKeyColumnName = "Id";
                config.TableName = "Historicos";

                // This works the same way as the bulk path of the other base class. The copy runs in the
                // background, any exception stays inside the task, and the first history
                // connection is used.
                Task.Factory.StartNew(() =>
                {
                    BulkCopyController.ApplyTargetInsertUpdate(config, null, dt, CoreDatabase.HistoricoConnections[0]);
                });
            }
        }

        #endregion

        #region Métodos

        /// <summary>
        /// This only forwards to the base save. OnSaveHistory is invoked by the base class.
        /// </summary>
        public override int Save()
        {
            return base.Save();
        }

        #endregion

        #region Implementação de IHistoryLogView

        [NotNotifyPropertyChange]
        IAutenticacaoInfo DadosUsuarioLogado
        {
            get
            {
                try
                {
                    return (Csla.ApplicationContext.User as IAutenticacaoInfo);
                }
                catch
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Same behaviour as the other LogCustomInfo: a single entry is saved immediately, with
        /// empty property and field names and its time taken at creation.
        /// </summary>
        public virtual void LogCustomInfo(OperationTypes operacao, string valorAnterior, string valorAtual)
        {
            // Se não houver dados do usuário logado o log não é gerado.
            if (DadosUsuarioLogado == null)
            {
                return;
            }

            try
            {
                Assembly assembly = Assembly.GetEntryAssembly();

                // Objeto alterado
                Historico historico = Historico.New();
                historico.Principal_GruposGerenciais_Id = DadosUsuarioLogado.GrupoId;
                historico.Objeto = HistoryLogObjectName;
                historico.Identificador = HistoryLogId;
                historico.OperacaoEnum = operacao;
                historico.Usuario = DadosUsuarioLogado.Login;
                historico.ValorAnterior = valorAnterior;
                historico.ValorAtual = valorAtual;
                historico.EmpresaId = DadosUsuarioLogado.EmpresaId;
                historico.OrgaoId = DadosUsuarioLogado.OrgaoId;

                if (assembly != null)
                    historico.VersaoAplicacao = FileVersionInfo.GetVersionInfo(assembly.Location).FileVersion;
                else
                    historico.VersaoAplicacao = string.Empty;

                historico.ApplyEdit();
                historico.Save();
            }
            catch (Exception ex)
            {
                throw new HistoryLogException(ex);
            }
        }

        public HistoricoViewListInfo GetHistoryLogViewListInfo()
        {
            return HistoricoViewListInfo.GetByIdentificador(HistoryLogId);
        }

        #endregion
    }
    #endregion

    #region Enumeradores

    public enum AmbienteEnum
    {
        /// <summary>
        /// 0 - Todos
        /// </summary>
        [Description("Todos")]
        TODOS = 0,
        /// <summary>
        /// 1 - Talberia
        /// </summary>
        [Description("Talberia")]
        TALBERIA,
        /// <summary>
        /// 2 - Orgão
        /// </summary>
        [Description("Orgão")]
        ORGAO,
        /// <summary>
        /// 3 - GPS
        /// </summary>
        [Description("GPS")]
        GPS,
    }

    #endregion

    #region Classe de pesquisa

    /// <summary>
    /// Classe com dados para filtros de pesquisa.
    /// </summary>
    [Serializable()]
    public class HistoricoPesquisa : Csla.Core.BusinessBase, ISearchBase
    {
        #region Campos

        private string _filter = string.Empty;
        private Guid _id = Guid.Empty;
        private Guid _principal_GruposGerenciais_Id = Guid.Empty;
        private string[] _objetoArray;
        private Guid _identificador = Guid.Empty;
        private string _registroDataHoraDe = string.Empty;
        private string _registroDataHoraAte = string.Empty;
        private string _operacao = string.Empty;
        private string _usuario = string.Empty;
        private string _propriedadeNome = string.Empty;
        private string _campoNome = string.Empty;
        private string _valorAnterior = string.Empty;
        private string _valorAtual = string.Empty;
        private string _versaoAplicacao = string.Empty;
        private string _servidorBancoDados = "TODOS";
        private Guid _empresaId = Guid.Empty;
        private Guid _orgaoId = Guid.Empty;
        private string _genericFilter = string.Empty;
        private AmbienteEnum _ambienteEnum;

        #endregion

        #region Propriedades

        /// <summary>
        /// Filtro que será utilizado para pesquisa.
        /// </summary>
        public string Filter
        {
            get
            {
                return _filter;
            }
        }

        /// <summary>
        /// Filtro: Id.
        /// </summary>
        [DataObjectField(true, false)]
        public Guid Id
        {
            get { return this._id; }
            set
            {
                // As in the other filter setters, PropertyHasChanged is raised only for a real
                // change.
                if (!this._id.Equals(value))
                {
                    this._id = value;
                    PropertyHasChanged("Id");
                }
            }
        }

        /// <summary>
        /// Filtro: Principal_GruposGerenciais_Id.
        /// </summary>
        public Guid Principal_GruposGerenciais_Id
        {
            get { return this._principal_GruposGerenciais_Id; }
            set
            {
                if (!this._principal_GruposGerenciais_Id.Equals(value))
                {
                    this._principal_GruposGerenciais_Id = value;
                    PropertyHasChanged("Principal_GruposGerenciais_Id");
                }
            }
        }

        /// <summary>
        /// Filtro: ObjetoArray.
        /// </summary>
        public string[] ObjetoArray
        {
            get { return this._objetoArray; }
            // This setter raises no change notification. A null or empty array means no object
            // filter.
            set { _objetoArray = value; }
        }

        /// <summary>
        /// Filtro: Identificador.
        /// </summary>
        public Guid Identificador
        {
            get { return this._identificador; }
            set
            {
                if (!this._identificador.Equals(value))
                {
                    this._identificador = value;
                    PropertyHasChanged("Identificador");
                }
            }
        }

        /// <summary>
        /// Filtro: RegistroDataHoraDe.
        /// </summary>
        public string RegistroDataHoraDe
        {
            get { return this._registroDataHoraDe; }
            set
            {
                // Null is stored as empty text, which the filter treats as "not set". This keeps
                // Equals in the comparison below from failing on null.
                if (value == null)
                    value = string.Empty;

                if (!this._registroDataHoraDe.Equals(value))
                {
                    this._registroDataHoraDe = value;
                    PropertyHasChanged("RegistroDataHoraDe");
                }
            }
        }

        /// <summary>
        /// Filtro: RegistroDataHoraAte.
        /// </summary>
        public string RegistroDataHoraAte
        {
            get { return this._registroDataHoraAte; }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!this._registroDataHoraAte.Equals(value))
                {
                    this._registroDataHoraAte = value;
                    PropertyHasChanged("RegistroDataHoraAte");
                }
            }
        }

        /// <summary>
        /// Filtro: Operacao.
        /// </summary>
        public string Operacao
        {
            get { return this._operacao; }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!this._operacao.Equals(value))
                {
                    this._operacao = value;
                    PropertyHasChanged("Operacao");
                }
            }
        }

        /// <summary>
        /// Filtro: Usuario.
        /// </summary>
        public string Usuario
        {
            get { return this._usuario; }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!this._usuario.Equals(value))
                {
                    this._usuario = value;
                    PropertyHasChanged("Usuario");
                }
            }
        }

        /// <summary>
        /// Filtro: PropriedadeNome.
        /// </summary>
        public string PropriedadeNome
        {
            get { return this._propriedadeNome; }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!this._propriedadeNome.Equals(value))
                {
                    this._propriedadeNome = value;
                    PropertyHasChanged("PropriedadeNome");
                }
            }
        }

        /// <summary>
        /// Filtro: CampoNome.
        /// </summary>
        public string CampoNome
        {
            get { return this._campoNome; }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!this._campoNome.Equals(value))
                {
                    this._campoNome = value;
                    PropertyHasChanged("CampoNome");
                }
            }
        }

        /// <summary>
        /// Filtro: ValorAnterior.
        /// </summary>
        public string ValorAnterior
        {
            get { return this._valorAnterior; }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!this._valorAnterior.Equals(value))
                {
                    this._valorAnterior = value;
                    PropertyHasChanged("ValorAnterior");
                }
            }
        }

        /// <summary>
        /// Filtro: ValorAtual.
        /// </summary>
        public string ValorAtual
        {
            get { return this._valorAtual; }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!this._valorAtual.Equals(value))
                {
                    this._valorAtual = value;
                    PropertyHasChanged("ValorAtual");
                }
            }
        }

        /// <summary>
        /// Filtro: GenericFilter.
        /// </summary>
        public string GenericFilter
        {
            get { return this._genericFilter; }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!this._genericFilter.Equals(value))
                {
                    this._genericFilter = value;
                    PropertyHasChanged("GenericFilter");
                }
            }
        }

        /// <summary>
        /// Filtro: VersaoAplicacao.
        /// </summary>
        public string VersaoAplicacao
        {
            get { return this._versaoAplicacao; }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!this._versaoAplicacao.Equals(value))
                {
                    this._versaoAplicacao = value;
                    PropertyHasChanged("VersaoAplicacao");
                }
            }
        }

        /// <summary>
        /// Filtro: ServidorBancoDados.
        /// </summary>
        public string ServidorBancoDados
        {
            get { return this._servidorBancoDados; }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (!this._servidorBancoDados.Equals(value))
                {
                    this._servidorBancoDados = value;
                    PropertyHasChanged("ServidorBancoDados");
                }
            }
        }

        /// <summary>
        /// Filtro: EmpresaId.
        /// </summary>
        public Guid EmpresaId
        {
            get { return this._empresaId; }
            set
            {
                if (!this._empresaId.Equals(value))
                {
                    this._empresaId = value;
                    PropertyHasChanged("EmpresaId");
                }
            }
        }

        /// <summary>
        /// Filtro: OrgaoId.
        /// </summary>
        public Guid OrgaoId
        {
            get { return this._orgaoId; }
            set
            {
                if (!this._orgaoId.Equals(value))
                {
                    this._orgaoId = value;
                    PropertyHasChanged("OrgaoId");
                }
            }
        }



        #region Outros filtros

        public AmbienteEnum AmbienteEnum
        {
            get { return this._ambienteEnum; }
            // This setter raises no change notification.
            set { _ambienteEnum = value; }
        }

        #endregion

        #endregion

        #region Construtores

        /// <summary>
        /// Construtor privado.
        /// Com ela, é possivel criar informar qual a base que será procurada (útil para casos de multibases).
        /// </summary>
        private HistoricoPesquisa(Guid gruposGerenciaisId)
        {
            // Searches created through New start already filtered by this group. Guid.Empty adds
            // no group condition in GetFilter.
            _principal_GruposGerenciais_Id = gruposGerenciaisId;
        }

        #endregion

        #region Métodos

        /// <summary>
        /// Cria o filtro SQL Where utilizado para pesquisa baseada nas propriedades desta classe.
        /// </summary>
        /// <returns>Filtro SQL formatado.</returns>
        public string GetFilter()
        {
            StringBuilder sb = new StringBuilder();

            //RegistroDataHora
            if (!string.IsNullOrEmpty(this._registroDataHoraDe))
            {
                DateTime registroDataHoraDe = DateTime.MinValue;
                // A lower bound that fails to parse leaves MinValue, and the condition is then
                // skipped rather than raising an error.
                DateTime.TryParse(this._registroDataHoraDe, out registroDataHoraDe);

                if (registroDataHoraDe != DateTime.MinValue)
                {
                    // The "s" format gives a sortable ISO 8601 text without a time zone, for
                    // comparison against the stored column.
                    sb.Append(string.Format("RegistroDataHora >= '{0}' AND ", registroDataHoraDe.ToString("s")));
                }
            }
            if (!string.IsNullOrEmpty(this._registroDataHoraAte))
            {
                DateTime registroDataHoraAte = DateTime.MinValue;

                // The upper bound is made exclusive by moving it one day forward, so records from
                // the whole entered day are included. For example, a value that parses to midnight
                // of day D produces "RegistroDataHora < midnight of D+1". If the text does not
                // parse, the value stays at MinValue and no upper bound is added.
                if (DateTime.TryParse(this._registroDataHoraAte, out registroDataHoraAte))
                {
                    registroDataHoraAte = registroDataHoraAte.AddDays(1);
                }

                if (registroDataHoraAte != DateTime.MinValue)
                {
                    sb.Append(string.Format("RegistroDataHora < '{0}' AND ", registroDataHoraAte.ToString("s")));
                }
            }



            //Identificador
            if (_identificador != Guid.Empty)
            {
                sb.Append(string.Format("Identificador = '{0}' AND ", this._identificador));
            }



            //Objeto
            if (_objetoArray != null && _objetoArray.Length > 0)
            {
                // A single object name uses equality. Several names are joined into an IN list,
                // and the trailing comma is removed below. For example, {"A","B"} gives "Objeto
                // IN ('A','B')".
                if (_objetoArray.Length == 1)
                {
                    // FilterParser.Parse is applied to every user text before it is placed inside
                    // quotes. Guid values are formatted directly.
                    sb.Append(string.Format("Objeto = '{0}' AND ", FilterParser.Parse(_objetoArray[0])));
                }
                else
                {
                    string stringObjetoArrayParsed = string.Empty;

                    foreach (string objetoStr in _objetoArray)
                    {
                        stringObjetoArrayParsed += string.Format("'{0}',", FilterParser.Parse(objetoStr));
                    }

                    stringObjetoArrayParsed = stringObjetoArrayParsed.Remove(stringObjetoArrayParsed.Length - 1, 1);

                    sb.Append(string.Format("Objeto IN ({0}) AND ", stringObjetoArrayParsed));
                }
            }


            //Id
            if (_id != Guid.Empty)
            {
                sb.Append(string.Format("Id = '{0}' AND ", this._id));
            }


            //Principal_GruposGerenciais_Id
            if (_principal_GruposGerenciais_Id != Guid.Empty)
            {
                // The group restriction applies only when a group was given to New or set
                // afterwards.
                sb.Append(string.Format("Principal_GruposGerenciais_Id = '{0}' AND ", this._principal_GruposGerenciais_Id));
            }

            //Operacao
            if (!string.IsNullOrEmpty(this._operacao))
            {
                // The operation is matched by substring against the stored key text, which is the
                // form Operacao saves.
                sb.Append(string.Format("Operacao LIKE '%{0}%' AND ", FilterParser.Parse(this._operacao)));
            }

            //Usuario
            if (!string.IsNullOrEmpty(this._usuario))
            {
                sb.Append(string.Format("Usuario LIKE '%{0}%' AND ", FilterParser.Parse(this._usuario)));
            }

            //PropriedadeNome
            if (!string.IsNullOrEmpty(this._propriedadeNome))
            {
                sb.Append(string.Format("PropriedadeNome LIKE '%{0}%' AND ", FilterParser.Parse(this._propriedadeNome)));
            }

            //CampoNome
            if (!string.IsNullOrEmpty(this._campoNome))
            {
                sb.Append(string.Format("CampoNome LIKE '%{0}%' AND ", FilterParser.Parse(this._campoNome)));
            }

            //ValorAnterior
            if (!string.IsNullOrEmpty(this._valorAnterior))
            {
                sb.Append(string.Format("ValorAnterior LIKE '{0}' AND ", FilterParser.Parse(this._valorAnterior)));
            }

            //ValorAtual
            if (!string.IsNullOrEmpty(this._valorAtual))
            {
                sb.Append(string.Format("ValorAtual LIKE '{0}' AND ", FilterParser.Parse(this._valorAtual)));
            }

            //VersaoAplicacao
            if (!string.IsNullOrEmpty(this._versaoAplicacao))
            {
                sb.Append(string.Format("VersaoAplicacao LIKE '%{0}%' AND ", FilterParser.Parse(this._versaoAplicacao)));
            }

            //EmpresaId
            if (_empresaId != Guid.Empty)
            {
                sb.Append(string.Format("EmpresaId = '{0}' AND ", this._empresaId));
            }

            //OrgaoId
            if (_orgaoId != Guid.Empty)
            {
                sb.Append(string.Format("OrgaoId = '{0}' AND ", this._orgaoId));
            }

            if (_ambienteEnum == AmbienteEnum.TALBERIA)
            {
                // All-zero Guids are written as literals because those rows store Guid.Empty in
                // these columns.
                sb.Append(string.Format("EmpresaId = '00000000-0000-0000-0000-000000000000' AND OrgaoId = '00000000-0000-0000-0000-000000000000' AND "));
            }
            else if (_ambienteEnum == AmbienteEnum.ORGAO)
            {
                sb.Append(string.Format("EmpresaId = '00000000-0000-0000-0000-000000000000' AND "));
            }

            // The generic text is matched against every text column inside one parenthesised OR
            // group. That group is ANDed with all the specific filters above it.
            if (_genericFilter != string.Empty)
            {
                // The parsed value is kept apart from the field, so a second call to GetFilter
                // parses the text as typed again.
                string genericFilter = FilterParser.Parse(_genericFilter);

                sb.Append(@"(");
                sb.Append(string.Format("Objeto LIKE '%{0}%' OR ", genericFilter));
                sb.Append(string.Format("Operacao LIKE '%{0}%' OR ", genericFilter));
                sb.Append(string.Format("Usuario LIKE '%{0}%' OR ", genericFilter));
                sb.Append(string.Format("PropriedadeNome LIKE '%{0}%' OR ", genericFilter));
                sb.Append(string.Format("CampoNome LIKE '%{0}%' OR ", genericFilter));
                // ValorAnterior and ValorAtual are matched without surrounding % wildcards, both
                // here and in the specific filters. These two columns match the whole value unless
                // the user types wildcards, while the other columns match any substring.
                sb.Append(string.Format("ValorAnterior LIKE '{0}' OR ", genericFilter));
                sb.Append(string.Format("ValorAtual LIKE '{0}' OR ", genericFilter));
                sb.Append(string.Format("VersaoAplicacao LIKE '%{0}%' OR ", genericFilter));
                sb.Append(@")");
            }


            // Without any filter the result is empty text. The two trim checks below are skipped
            // then, so Substring is never called on a string shorter than five characters.
            string filter = sb.ToString();


            // The builder always ends with either " AND " from the last single-field condition or
            // ")" from the generic group. Only the first case is handled here, by cutting the last
            // five characters. For example, "Usuario LIKE '%x%' AND " becomes "Usuario LIKE
            // '%x%'".
            if (filter != string.Empty && filter.Substring(filter.Length - 5, 5) == " AND ")
            {
                filter = filter.Remove(filter.Length - 5, 5);
            }

            // When the generic group was appended, the text ends in " OR )". Removing four
            // characters starting five from the end drops " OR " and keeps the closing
            // parenthesis, so "(... OR VersaoAplicacao LIKE '%x%' OR )" becomes "(... OR
            // VersaoAplicacao LIKE '%x%')". The earlier conditions keep their trailing " AND ",
            // which now joins them to the group.
            if (filter != string.Empty && filter.Substring(filter.Length - 5, 5) == " OR )")
            {
                filter = filter.Remove(filter.Length - 5, 4);
            }



            // The built text is cached in _filter, so the Filter property returns the result of
            // the last GetFilter call. Before the first call it is empty.
            _filter = filter;
            return _filter;
        }

        /// <summary>
        /// Cria uma nova instancia sobrescrevendo o banco de dados a ser usado
        /// </summary>
        public static HistoricoPesquisa New(Guid gruposGerenciaisId)
        {
            // This is the only way to create a search object, because the constructor is private.
            return new HistoricoPesquisa(gruposGerenciaisId);
        }

        #endregion
    }
    #endregion
}
