using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using CoreLibrary;
using PrincipalLibrary.Historicos;
using Mensagens;
using OtimizaCoreSF;

using OtimizaCsla;

namespace PrincipalLibrary.GruposGerenciais
{
	[Serializable]
	public class GrupoGerencial : HistoricoBusinessBase<GrupoGerencial>											// Classe de negócios pai deve ser a HistoricoBusinessBase<T>
	{
		// Campos.		
		private CytatorSqlConnection _existingConnection;

		[Csla.NotUndoableAttribute]
		private Guid _id = Guid.NewGuid();

		private string _nome = string.Empty;
		private string _observacao = string.Empty;
		private string _responsavelNome = string.Empty;
		private string _responsavelTelefoneDDD = string.Empty;
		private string _responsavelTelefone = string.Empty;
		private string _nomeIdentificacaoRapida = string.Empty;
		
		/// <summary>
		/// Connection string of the fetch or insert that loaded this object. DataPortal_Update
		/// reopens with it, not with CoreDatabase.PrincipalConnections, so an object is saved to
		/// the database it came from.
		/// </summary>
		private string _databaseConnection;
		
		// Construtores.
		protected GrupoGerencial() {}
		
		// Propriedades.
		/// <summary>
		/// Armazena a conexão.
		/// </summary>
		[NotNotifyPropertyChange]
		public CytatorSqlConnection ExistingConnection
		{
			get { return _existingConnection; }
			set { _existingConnection = value; }
		}
		
		[DataObjectField(true, false)]
		[NotNotifyPropertyChange]
		public Guid Id
		{
			get { return _id; }
		}

		public string Nome
		{
			get { return _nome; }
			set
			{
				// Sempre trabalha com o objeto String, nunca em null.
				if (value == null) value = String.Empty;

				// Remove espaços em branco do início e fim da String.
				value = value.Trim();

				// Verificar se aconteceram mudanças.
				if (!_nome.Equals(value))
				{
					_nome = value;
					// Fires only on a real change after trimming, so setting " A " over "A" does
					// not mark the object dirty.
					PropertyHasChanged("Nome");
				}
			}
		}
		[DisplayName("Observação")]
		public string Observacao
		{
			get { return _observacao; }
			set
			{
				// Sempre trabalha com o objeto String, nunca em null.
				if (value == null) value = String.Empty;

				// Remove espaços em branco do início e fim da String.
				value = value.Trim();

				// Verificar se aconteceram mudanças.
				if (!_observacao.Equals(value))
				{
					_observacao = value;
					PropertyHasChanged("Observacao");
				}
			}
		}
		[DisplayName("Responsável")]
		public string ResponsavelNome
		{
			get { return _responsavelNome; }
			set
			{
				// Sempre trabalha com o objeto String, nunca em null.
				if (value == null) value = String.Empty;

				// Remove espaços em branco do início e fim da String.
				value = value.Trim();

				// Verificar se aconteceram mudanças.
				if (!_responsavelNome.Equals(value))
				{
					_responsavelNome = value;
					PropertyHasChanged("ResponsavelNome");
				}
			}
		}
		[DisplayName("Responsável Telefone DDD")]
		public string ResponsavelTelefoneDDD
		{
			get { return _responsavelTelefoneDDD; }
			set
			{
				// Sempre trabalha com o objeto String, nunca em null.
				if (value == null) value = String.Empty;

				// Remove espaços em branco do início e fim da String.
				value = value.Trim();

				// Verificar se aconteceram mudanças.
				if (!_responsavelTelefoneDDD.Equals(value))
				{
					_responsavelTelefoneDDD = value;
					PropertyHasChanged("ResponsavelTelefoneDDD");
				}
			}
		}
		[DisplayName("Responsável Telefone")]
		public string ResponsavelTelefone
		{
			get { return _responsavelTelefone; }
			set
			{
				// Sempre trabalha com o objeto String, nunca em null.
				if (value == null) value = String.Empty;

				// Remove espaços em branco do início e fim da String.
				value = value.Trim();

				// Verificar se aconteceram mudanças.
				if (!_responsavelTelefone.Equals(value))
				{
					_responsavelTelefone = value;
					PropertyHasChanged("ResponsavelTelefone");
				}
			}
		}
		[DisplayName("Nome Identificação Rápida")]
		public string NomeIdentificacaoRapida
		{
			get { return _nomeIdentificacaoRapida; }
			set
			{
				// Sempre trabalha com o objeto String, nunca em null.
				if (value == null) value = String.Empty;

				// Remove espaços em branco do início e fim da String.
				value = value.Trim();

				// Verificar se aconteceram mudanças.
				if (!_nomeIdentificacaoRapida.Equals(value))
				{
					_nomeIdentificacaoRapida = value;
					PropertyHasChanged("NomeIdentificacaoRapida");
				}
			}
		}
		
		/// <summary>
		/// Retorna o valor da chave primária.
		/// </summary>
		/// <returns>Valor da chave primária.</returns>
		protected override object GetIdValue()
		{
			return _id;
		}

		// Regras de Negócio.
		private void AddCustomRules()
		{
		}

		private void AddCommonRules()
		{
			// Rules see values after the setters trim them. "   " fails StringRequired, and "  Abc
			// " counts as 3 characters toward the 255 limit.
			ValidationRules.AddRule(Csla.Validation.CommonRules.StringRequired, "Nome");
			ValidationRules.AddRule(Csla.Validation.CommonRules.StringMaxLength,
				new Csla.Validation.CommonRules.MaxLengthRuleArgs("Nome", 255));

			ValidationRules.AddRule(Csla.Validation.CommonRules.StringMaxLength,
				new Csla.Validation.CommonRules.MaxLengthRuleArgs("ResponsavelNome", 255));
			
			ValidationRules.AddRule(Csla.Validation.CommonRules.StringMaxLength,
				new Csla.Validation.CommonRules.MaxLengthRuleArgs("ResponsavelTelefoneDDD", 3));
			
			ValidationRules.AddRule(Csla.Validation.CommonRules.StringMaxLength,
				new Csla.Validation.CommonRules.MaxLengthRuleArgs("ResponsavelTelefone", 9));
			
			// Observacao has no length rule here; it goes to the database as varchar(max) when
			// empty.
			ValidationRules.AddRule(Csla.Validation.CommonRules.StringRequired, "NomeIdentificacaoRapida");
			ValidationRules.AddRule(Csla.Validation.CommonRules.StringMaxLength,
				new Csla.Validation.CommonRules.MaxLengthRuleArgs("NomeIdentificacaoRapida", 50));
		}

		protected override void AddBusinessRules()
		{
			// Adicionando as regras de negócio comuns e específicas.
			AddCommonRules();
			AddCustomRules();
		}

		/// <summary>
		/// Retorna um valor indicando se o usuário atual tem a permissão de buscar objetos.
		/// </summary>
		/// <returns>True, se o usuário tem a permissão de buscar objetos; caso contrário, falso.</returns>
		public static bool CanGetObject()
		{
			return Csla.ApplicationContext.User.IsInRole("Financeiro_GrupoGerencialGet");
		}

		/// <summary>
		/// Retorna um valor indicando se o usuário atual tem a permissão de adicionar novos objetos.
		/// </summary>
		/// <returns>True, se o usuário tem a permissão de de adicionar novos objetos; caso contrário, falso.</returns>
		public static bool CanAddObject()
		{
			return Csla.ApplicationContext.User.IsInRole("Financeiro_GrupoGerencialInsert");
		}

		/// <summary>
		/// Retorna um valor indicando se o usuário atual tem a permissão de editar objetos.
		/// </summary>
		/// <returns>True, se o usuário tem a permissão de editar objetos; caso contrário, falso.</returns>
		public static bool CanEditObject()
		{
			return Csla.ApplicationContext.User.IsInRole("Financeiro_GrupoGerencialUpdate");
		}

		/// <summary>
		/// Retorna um valor indicando se o usuário atual tem a permissão de excluir objetos existentes.
		/// </summary>
		/// <returns>True, se o usuário tem a permissão de excluir objetos; caso contrário, falso.</returns>
		public static bool CanDeleteObject()
		{
			return Csla.ApplicationContext.User.IsInRole("Financeiro_GrupoGerencialDelete");
		}

		// Métodos.
		/// <summary>
		/// Cria novo objeto.
		/// </summary>
		/// <returns>Novo objeto criado.</returns>
		public static GrupoGerencial New()
		{
			// Verificação pelo método DataPortal_Create do próprio objeto é apenas um
			// complemento a implementação original da CSLA.
			return Csla.DataPortal.Create<GrupoGerencial>();
		}
		
		/// <summary>
		/// Busca objeto.
		/// </summary>
		/// <param name="id">Valor do ID do objeto a ser recuperado.</param>
		/// <returns>Objeto recuperado.</returns>
		public static GrupoGerencial Get(Guid id)
		{
			// Verificação pelo método DataPortal_Fetch do próprio objeto é apenas um
			// complemento a implementação original da CSLA.
			return Csla.DataPortal.Fetch<GrupoGerencial>(new Criteria(id));
		}

		/// <summary>
		/// Exclui um objeto.
		/// </summary>
		/// <param name="id">Valor do ID do objeto a ser recuperado.</param>
		/// <returns>Retorna a quantidade de linhas afetadas pelo método Delete.</returns>
		public static int Delete(Guid id)
		{
			// Verificação pelo método DataPortal_Delete do próprio objeto é apenas um
			// complemento a implementação original da CSLA.
			var criteria = new DeleteCriteria(id);
			// criteria.RowCount is filled by ExecuteDelete; 0 means no row matched the id.
			Csla.DataPortal.Delete(criteria);
			return criteria.RowCount;
		}

		/// <summary>
		/// Roda localmente as regras programadas como comuns e específicas.
		/// </summary>
		[Csla.RunLocal]
		protected override void DataPortal_Create()
		{
			// Runs on the client. A new object starts with Nome and NomeIdentificacaoRapida empty,
			// so it is invalid at once and its broken rules show immediately.
			ValidationRules.CheckRules();
		}

		/// <summary>
		/// Preenche os dados do objeto em questão pesquisando pelo critério passado.
		/// </summary>
		/// <param name="criteria">Campos chaves do objeto em questão.</param>
		private void DataPortal_Fetch(Criteria criteria)
		{
			using (var cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
			{
				try { cn.Open(); }
				catch (Exception ex) { throw new Csla.DatabaseConnectionException(cn.SqlConnection, ex); }
				ExecuteFetch(cn, criteria);
			}
		}

		private void ExecuteFetch(CytatorSqlConnection cn, Criteria criteria)
		{
			using (var cm = cn.CreateCommand())
			{
				cm.CommandType = CommandType.StoredProcedure;
				cm.CommandText = "Principal_GruposGerenciais_Get";

				cm.Parameters.AddWithValue("@Id", criteria.Id);

				using (var dr = new Csla.Data.SafeDataReader(cm.ExecuteReader()))
				{
					// FetchObject writes the fields directly, bypassing the setters, so no rule
					// runs on its own. CheckRules must follow the load to reflect the fetched
					// values.
					_databaseConnection = cn.ConnectionString;
					FetchObject(dr);
					ValidationRules.CheckRules();
					FetchChildren(dr);
				}
			}
		}

		private void FetchObject(Csla.Data.SafeDataReader dr)
		{
			// Only the first row is used. Zero rows ends the fetch with RowNotFoundException.
			if (!dr.Read())
			{
				throw new Csla.RowNotFoundException();
			}
			
			// Any read or conversion failure is rethrown as DataReaderException, with the original
			// as the inner exception.
			try
			{
				_id = dr.GetGuid("Id");

				_nome = dr.GetString("Nome");

				_observacao = dr.GetString("Observacao");

				_responsavelNome = dr.GetString("ResponsavelNome");
				
				_responsavelTelefoneDDD = dr.GetString("ResponsavelTelefoneDDD");
				
				_responsavelTelefone = dr.GetString("ResponsavelTelefone");

				_nomeIdentificacaoRapida = dr.GetString("NomeIdentificacaoRapida");

			}
			catch (Exception ex)
			{
				// Jogo a exceção para a camada superior.
				throw new Csla.DataReaderException(ex);
			}
		}

		/// <summary>
		/// Preenche dados dos objetos filhos.
		/// </summary>
		/// <param name="dr">Datareader.</param>
		private void FetchChildren(Csla.Data.SafeDataReader dr)
		{
		}

		/// <summary>
		/// Insere um novo objeto.
		/// </summary>
		protected override void DataPortal_Insert()
		{
			// Vincular a uma conexão existente.
			if(_existingConnection != null)
			{
				// The caller owns this connection. It is neither opened nor disposed here, and the
				// insert and the children share it.
				ExecuteInsert(_existingConnection);
				UpdateChildren(_existingConnection);
			}
			// Abrir uma nova conexão local.
			else
			{
				using (var cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
				{
					try { cn.Open(); }
					catch (Exception ex) { throw new Csla.DatabaseConnectionException(cn.SqlConnection, ex); }
					ExecuteInsert(cn);
					UpdateChildren(cn);
				}
			}
		}

		/// <summary>
		/// Executa instruções para inserir um novo objeto.
		/// </summary>
		/// <param name="cn">Conexão aberta com o banco de dados.</param>
		private void ExecuteInsert(CytatorSqlConnection cn)
		{
			using (var cm = cn.CreateCommand())
			{
				cm.CommandType = CommandType.StoredProcedure;
				cm.CommandText = "Principal_GruposGerenciais_Add";

				AddInsertParameters(cm);

				try
				{
					cm.ExecuteNonQuery();

					// Set only after a successful insert. On SqlException, CheckDataBaseRules
					// throws, so _databaseConnection stays unchanged.
					_databaseConnection = cn.ConnectionString;
				}
				catch (SqlException ex)
				{
					CheckDataBaseRules(ex);
				}
			}
		}

		/// <summary>
		/// Adiciona parâmetros no Command Insert.
		/// </summary>
		/// <param name="cm">objeto Command.</param>
		private void AddInsertParameters(CytatorSqlCommand cm)
		{
			cm.Parameters.AddWithValue("@Id", _id);

			cm.Parameters.AddWithValue("@Nome", _nome);

			// An empty optional field is stored as NULL, with size -1 for varchar(max).
			// SafeDataReader.GetString reads NULL back as an empty string, so "" survives the
			// round trip. Nome and NomeIdentificacaoRapida are required and are always sent as
			// text.
			if (_observacao.Length > 0) 
				cm.Parameters.AddWithValue("@Observacao", _observacao);
			else 
				cm.Parameters.Add("@Observacao", SqlDbType.VarChar, -1).Value = DBNull.Value;

			if (_responsavelNome.Length > 0)
				cm.Parameters.AddWithValue("@ResponsavelNome", _responsavelNome);
			else 
				cm.Parameters.Add("@ResponsavelNome", SqlDbType.VarChar, -1).Value = DBNull.Value;

			if (_responsavelTelefoneDDD.Length > 0)
				cm.Parameters.AddWithValue("@ResponsavelTelefoneDDD", _responsavelTelefoneDDD);
			else 
				cm.Parameters.Add("@ResponsavelTelefoneDDD", SqlDbType.VarChar, -1).Value = DBNull.Value;

			if (_responsavelTelefone.Length > 0)
				cm.Parameters.AddWithValue("@ResponsavelTelefone", _responsavelTelefone);
			else 
				cm.Parameters.Add("@ResponsavelTelefone", SqlDbType.VarChar, -1).Value = DBNull.Value;

			cm.Parameters.AddWithValue("@NomeIdentificacaoRapida", _nomeIdentificacaoRapida);
		}
		
		/// <summary>
		/// Atualiza um objeto.
		/// </summary>
		protected override void DataPortal_Update()
		{
		    // Verificar se o objeto em questão já está vinculado a uma conexão existente.
			if (_existingConnection != null)
			{
				// The row is written only when something changed, but children are always passed
				// on. A clean parent can still have dirty children.
				if (this.IsDirty) ExecuteUpdate(_existingConnection);
				UpdateChildren(_existingConnection);
			}
			else
			{
				// _databaseConnection must already hold a connection string from a fetch or an
				// insert done without an existing connection.
				using (var cn = new CytatorSqlConnection(_databaseConnection))
				{
					try { cn.Open(); }
					catch (Exception ex) { throw new Csla.DatabaseConnectionException(cn.SqlConnection, ex); }
					if (this.IsDirty) ExecuteUpdate(cn);
					UpdateChildren(cn);
				}
			}
		}

		/// <summary>
		/// Executa instruções para atualizar um objeto.
		/// </summary>
		/// <param name="cn">Conexão aberta com o banco de dados.</param>
		private void ExecuteUpdate(CytatorSqlConnection cn)
		{
			using (var cm = cn.CreateCommand())
			{
				cm.CommandType = CommandType.StoredProcedure;
				cm.CommandText = "Principal_GruposGerenciais_Update";

				AddUpdateParameters(cm);

				try { cm.ExecuteNonQuery(); }
				catch (SqlException ex) { CheckDataBaseRules(ex); }
			}
		}

		/// <summary>
		/// Adiciona parâmetros no Command Update.
		/// </summary>
		/// <param name="cm">objeto Command.</param>
		private void AddUpdateParameters(CytatorSqlCommand cm)
		{
			cm.Parameters.AddWithValue("@Id", _id);

			cm.Parameters.AddWithValue("@Nome", _nome);

			// Same NULL mapping as AddInsertParameters. Both methods must stay in step with each
			// other and with the procedures' parameter lists.
			if (_observacao.Length > 0) 
				cm.Parameters.AddWithValue("@Observacao", _observacao);
			else 
				cm.Parameters.Add("@Observacao", SqlDbType.VarChar, -1).Value = DBNull.Value;

			if (_responsavelNome.Length > 0)
				cm.Parameters.AddWithValue("@ResponsavelNome", _responsavelNome);
			else 
				cm.Parameters.Add("@ResponsavelNome", SqlDbType.VarChar, -1).Value = DBNull.Value;

			if (_responsavelTelefoneDDD.Length > 0)
				cm.Parameters.AddWithValue("@ResponsavelTelefoneDDD", _responsavelTelefoneDDD);
			else 
				cm.Parameters.Add("@ResponsavelTelefoneDDD", SqlDbType.VarChar, -1).Value = DBNull.Value;

			if (_responsavelTelefone.Length > 0) 
				cm.Parameters.AddWithValue("@ResponsavelTelefone", _responsavelTelefone);
			else 
				cm.Parameters.Add("@ResponsavelTelefone", SqlDbType.VarChar, -1).Value = DBNull.Value;
				
			cm.Parameters.AddWithValue("@NomeIdentificacaoRapida", _nomeIdentificacaoRapida);
		}

		/// <summary>
		/// Atualiza dados dos objetos filhos.
		/// </summary>
		/// <param name="cn">conexão aberta com o banco de dados.</param>
		private void UpdateChildren(CytatorSqlConnection cn)
		{
		}

		/// <summary>
		/// Exclui um objeto.
		/// </summary>
		protected override void DataPortal_DeleteSelf()
		{
			// Reuses the delete-by-criteria path, so ExistingConnection and the constraint
			// messages apply to self-delete too.
			DataPortal_Delete(new DeleteCriteria(_id));
		}

		/// <summary>
		/// Exclui um objeto.
		/// </summary>
		/// <param name="criteria">Campos chaves do objeto em questão.</param>
		private void DataPortal_Delete(DeleteCriteria criteria)
		{
		    // Verificar se o objeto em questão já está vinculado a uma conexão existente.
			if(_existingConnection != null)
			{
				ExecuteDelete(_existingConnection, criteria);
			}
			else
			{
				// Abrir uma conexão nova.
				using (var cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
				{
					try { cn.Open(); }
					catch (Exception ex) { throw new Csla.DatabaseConnectionException(cn.SqlConnection, ex); }
					ExecuteDelete(cn, criteria);
				}
			}
		}

		private void ExecuteDelete(CytatorSqlConnection cn, DeleteCriteria criteria)
		{
			using (var cm = cn.CreateCommand())
			{
				cm.CommandType = CommandType.StoredProcedure;
				cm.CommandText = "Principal_GruposGerenciais_Delete";

				cm.Parameters.AddWithValue("@Id", criteria.Id);

				// ExecuteNonQuery gives the rows the procedure reports, or -1 if it reports none.
				// The value travels back in the criteria for Delete to return.
				try { criteria.RowCount = cm.ExecuteNonQuery(); }
				catch (SqlException ex) { CheckDataBaseRules(ex); }
			}
		}

		/// <summary>
		/// Salva/Exclui o objeto.
		/// </summary>
		/// <returns>Retorna o conteúdo do objeto.</returns>
		public override GrupoGerencial Save()
		{
			return base.Save();
		}

		// Verifica se a exceção SQL tem relação com alguma regra específica do banco de dados.
		private void CheckDataBaseRules(SqlException ex)
		{
			// - Mensagens contidas são relacionadas a regras específicas do banco de dados. 
			if (ex.Message.Contains("FK_Financeiro_DocumentosTipos_Principal_GruposGerenciais"))
				throw new Csla.DatabaseValidationException(MensagemRestricao.FK_Financeiro_DocumentosTipos_Principal_GruposGerenciais);
			if (ex.Message.Contains("FK_Financeiro_Mensagens_Principal_GruposGerenciais"))
				throw new Csla.DatabaseValidationException(MensagemRestricao.FK_Financeiro_Mensagens_Principal_GruposGerenciais);
			if (ex.Message.Contains("FK_Financeiro_ParametrosData_Principal_GruposGerenciais"))
				throw new Csla.DatabaseValidationException(MensagemRestricao.FK_Financeiro_ParametrosData_Principal_GruposGerenciais);
			if (ex.Message.Contains("FK_Financeiro_Parametros_Principal_GruposGerenciais"))
				throw new Csla.DatabaseValidationException(MensagemRestricao.FK_Financeiro_Parametros_Principal_GruposGerenciais);
			if (ex.Message.Contains("FK_Financeiro_Transferencias_Principal_GruposGerenciais"))
				throw new Csla.DatabaseValidationException(MensagemRestricao.FK_Financeiro_Transferencias_Principal_GruposGerenciais);
			if (ex.Message.Contains("FK_Principal_Cargos_Principal_GruposGerenciais"))
				throw new Csla.DatabaseValidationException(MensagemRestricao.FK_Principal_Cargos_Principal_GruposGerenciais);
			if (ex.Message.Contains("FK_Principal_Contatos_Principal_GruposGerenciais"))
				throw new Csla.DatabaseValidationException(MensagemRestricao.FK_Principal_Contatos_Principal_GruposGerenciais);
			if (ex.Message.Contains("FK_Principal_DocumentosPadroes_Principal_GruposGerenciais"))
				throw new Csla.DatabaseValidationException(MensagemRestricao.FK_Principal_DocumentosPadroes_Principal_GruposGerenciais);
			if (ex.Message.Contains("FK_Principal_TiposTelefone_Principal_GruposGerenciais"))
				throw new Csla.DatabaseValidationException(MensagemRestricao.FK_Principal_TiposTelefone_Principal_GruposGerenciais);
			if (ex.Message.Contains("FK_Principal_UnidadesOrganizacionais_Principal_GruposGerenciais"))
				throw new Csla.DatabaseValidationException(MensagemRestricao.FK_Principal_UnidadesOrganizacionais_Principal_GruposGerenciais);
			if (ex.Message.Contains("FK_SIVPP_Funcoes_Principal_GruposGerenciais"))
				throw new Csla.DatabaseValidationException(MensagemRestricao.FK_SIVPP_Funcoes_Principal_GruposGerenciais);
			if (ex.Message.Contains("FK_Financeiro_ConciliacaoAutomaticaRegras_Principal_GruposGerenciais"))
				throw new Csla.DatabaseValidationException(MensagemRestricao.FK_Financeiro_Principal_GruposGerenciais_ConciliacaoAutomaticaRegras);
			if (ex.Message.Contains("FK_Financeiro_ConciliacaoCondicoesAgrupamento_Principal_GruposGerenciais"))
				throw new Csla.DatabaseValidationException(MensagemRestricao.FK_Financeiro_Principal_GruposGerenciais_ConciliacaoCondicoesAgrupamento);
			if (ex.Message.Contains("FK_Financeiro_ConciliacaoCriacaoLancamentos_Principal_GruposGerenciais"))
				throw new Csla.DatabaseValidationException(MensagemRestricao.FK_Financeiro_Principal_GruposGerenciais_ConciliacaoCriacaoLancamentos);
			if (ex.Message.Contains("FK_Financeiro_ParametrosConciliacao_Principal_GruposGerenciais"))
				throw new Csla.DatabaseValidationException(MensagemRestricao.FK_Financeiro_Principal_GruposGerenciais_ParametrosConciliacao);
			// 50000 is the number SQL Server gives to errors raised with a message text and no
			// message id, so a procedure's own message reaches the user unchanged as a validation
			// error.
			if (ex.Number == 50000)
				throw new Csla.DatabaseValidationException(ex.Message);

			// Mensagens não contidas são relacionadas a regras gerais de SQL.
			throw ex;
		}

		// Try/Catch paradigma

		public static Mensagem TryGet(Guid id, out GrupoGerencial businessObject, bool verificarHasData)
		{
			var mensagem = new Mensagem();
			businessObject = null;
			// On failure businessObject stays null, and the message carries the error. Callers
			// check Sucesso before using the object.
			try { businessObject = Get(id); }
			catch(Exception ex) { ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem); return mensagem; }
			// Get already throws when no row exists. This extra check reports an object without
			// HasData as not found, and still returns that object in businessObject.
			if (verificarHasData && !businessObject.HasData)
			{
				mensagem = new Mensagem(string.Format(MensagemErroSF.RegistroNaoEncontrado, businessObject.GetType().Name));
				return mensagem;
			}
			return mensagem;
		}

		public static Mensagem TryGet(Guid id, out GrupoGerencial businessObject)
		{
			// Default overload that also checks HasData.
			return TryGet(id, out businessObject, true);
		}

		public static Mensagem TryNew(out GrupoGerencial businessObject) 
		{
			var mensagem= new Mensagem();
			businessObject = null;
			try { businessObject = New(); }
			catch(Exception ex) { ExceptionHandlerBlock.CatchNewBlock(ex, ref mensagem); }
			return mensagem;
		}

		public static Mensagem TryDelete(Guid id)
		{
			var mensagem = new Mensagem();
			try { Delete(id); }
			catch (Exception ex)
			{
				ExceptionHandlerBlock.CatchDeleteBlock(ex, ref mensagem);
				// Replaces the handler's message with the delete failure text, embedding the
				// original exception message.
				mensagem = new Mensagem(string.Format(MensagemErro.FalhaAoExcluir, mensagem.Exception.Message));
			}
			return mensagem;
		}

		public static Mensagem TrySave(ref GrupoGerencial businessObject)
		{
			var mensagem = new Mensagem();
			try { if (businessObject == null) throw new ArgumentNullException("businessObject"); }
			catch (Exception ex) { mensagem = new Mensagem(string.Format(MensagemDefeitoSF.ArgumentoNulo, ex.StackTrace)); return mensagem; }
			
			try
			{
				// An invalid object is never sent to the database. The message lists its broken
				// rules.
				if (!businessObject.IsValid) 
				{
					mensagem = new Mensagem(string.Format(MensagemErroSF.ObjetoNaoValido, businessObject.BrokenRulesCollection.ToString()));
					return mensagem;
				}
				// Closes any pending BeginEdit, so the edit level is zero when Save runs.
				businessObject.ApplyEdit();
				// Save returns the saved instance, so the caller's reference is replaced. On
				// failure the caller keeps the old object.
				businessObject = businessObject.Save();
				
			}
			catch (Exception ex) { ExceptionHandlerBlock.CatchSaveBlock(ex, ref mensagem); mensagem = new Mensagem(string.Format(MensagemErro.FalhaAoSalvar, mensagem.Exception.Message)); }
			return mensagem;
		}		

		public static string ObterNome(Guid grupoGerencialId)
		{
			var result = String.Empty;
			// Guid.Empty, the placeholder id in GrupoGerencialListValue, yields "" without a
			// database call. A failed or missing lookup also yields "".
			if (grupoGerencialId == Guid.Empty)
				return result;
			GrupoGerencial grupoGerencial;
			if (TryGet(grupoGerencialId, out grupoGerencial).Sucesso)			
				result = grupoGerencial.Nome;			
			return result;
		}

		/// <summary>
		/// Serializable so it can cross the data portal. RowCount carries the delete result back.
		/// </summary>
		[Serializable]
		protected class DeleteCriteria
		{
			public Guid Id;
			public int RowCount;

			public DeleteCriteria(Guid id)
			{
				this.Id = id;
			}
		}

		[Serializable]
		protected class Criteria
		{
			public Guid Id;

			public Criteria(Guid id)
			{
				this.Id = id;
			}
		}
	}
}
