using System;
using System.Data.SqlClient;
using Csla;
using Csla.Validation;
using System.Data;
using CoreLibrary;
using Otimiza;
using OtimizaCoreSF;
using OtimizaCsla;

namespace PrincipalLibrary.Usuarios
{
	/// <summary>
	/// Classe de alteração de senha do usuário
	/// </summary>
	public class UsuarioAlterarSenha : BusinessBase<UsuarioAlterarSenha>
	{

		#region Propriedades e atributos

		/// <summary>
		/// Defaults to Guid.Empty until DataPortal_Create copies the id from the criteria.
		/// </summary>
		private Guid _usuarioId = Guid.Empty;
		/// <summary>
		/// id do usuario
		/// </summary>
		[System.ComponentModel.DataObjectField(true, false)]
		public Guid UsuarioId
		{
			get { return _usuarioId; }
			set
			{
				// Assigning the value already held raises no change, so the object is not marked
				// dirty.
				if (!_usuarioId.Equals(value))
				{
					_usuarioId = value;
					PropertyHasChanged("UsuarioId");
				}
			}
		}

		private string _senhaAtual = string.Empty;
		/// <summary>
		/// senha atual do usuario
		/// </summary>
		public string SenhaAtual
		{
			get { return _senhaAtual; }
			set
			{
				// Null becomes empty and surrounding whitespace is dropped, so the 64-character
				// limit and the match check both see the trimmed text. For example, " abc " is
				// held as "abc".
				if (value == null) value = string.Empty;
				value = value.Trim();
				if (!_senhaAtual.Equals(value))
				{
					_senhaAtual = value;
					PropertyHasChanged("SenhaAtual");
				}
			}
		}
				
		private string _novaSenha = string.Empty;
		/// <summary>
		/// nova senha do usuario
		/// </summary>
		public string NovaSenha
		{
			get { return _novaSenha; }
			set
			{
				if (value == null) value = string.Empty;
				value = value.Trim();
				if (!_novaSenha.Equals(value))
				{
					_novaSenha = value;
					PropertyHasChanged("NovaSenha");
				}
			}
		}
		
		private string _novaSenhaConfirmacao = string.Empty;
		/// <summary>
		/// confirmação da nova senha
		/// </summary>
		public string NovaSenhaConfirmacao
		{
			get { return _novaSenhaConfirmacao; }
			set
			{
				if (value == null) value = string.Empty;
				value = value.Trim();
				if (!_novaSenhaConfirmacao.Equals(value))
				{
					_novaSenhaConfirmacao = value;
					PropertyHasChanged("NovaSenhaConfirmacao");
				}
			}
		}
		#endregion

		#region Construtor(es)

		public UsuarioAlterarSenha()
		{ /* require use of factory method */ }

		#endregion

		#region IsValid  &  IsDirty

        /// <summary>
		/// Returns the id of the business object.
        /// </summary>
        protected override object GetIdValue()
		{
			// The object's identity is the user id it was created for.
			return _usuarioId;
        }

		#endregion

		#region Business Rules

		private void AddCustomRules()
		{
		}

		/// <summary>
		/// Common rules for business object.
		/// </summary>
		private void AddCommonRules()
		{

			ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("SenhaAtual", 64));
			ValidationRules.AddRule(CommonRules.StringRequired, "SenhaAtual");
			
			ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("NovaSenha", 64));
			ValidationRules.AddRule(CommonRules.StringRequired, "NovaSenha");
			
			ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("NovaSenhaConfirmacao", 64));
			ValidationRules.AddRule(CommonRules.StringRequired, "NovaSenhaConfirmacao");
			
			// Bidirectional dependency: editing either NovaSenha or NovaSenhaConfirmacao re-runs
			// the other's rules, so the match result never goes stale after only one side changes.
			ValidationRules.AddDependantProperty("NovaSenha", "NovaSenhaConfirmacao", true);
		}

		/// <summary>
		/// Add object business rules.
		/// </summary>
		protected override void AddBusinessRules()
		{
			AddCommonRules();
            AddCustomRules();
		}

		/// <summary>
		/// Add instance rules.
		/// </summary>
		protected override void AddInstanceBusinessRules()
		{
			ValidationRules.AddInstanceRule(NovaSenhaValidationRule, "NovaSenha");
			ValidationRules.AddInstanceRule(NovaSenhaConfirmacaoValidationRule, "NovaSenhaConfirmacao");
		}
		/// <summary>
		/// Verifica se a nova senha foi preenchida.
		/// </summary>
		/// <param name="target">The Rule target.</param>
		/// <param name="e">The Rule arguments.</param>
		private bool NovaSenhaValidationRule(object target, RuleArgs e)
		{
			// Fails only while the object is new. Once IsNew is false, an empty NovaSenha passes
			// here, although StringRequired still applies.
			if (string.IsNullOrEmpty(NovaSenha) && IsNew)
			{
				e.Description = "O campo da nova senha é de preenchimento obrigatório";
				return false;					
			}
			return true;
		}
		/// <summary>
		/// Verifica se a nova senha e a confirmação conferem.
		/// </summary>
		/// <param name="target">The Rule target.</param>
		/// <param name="e">The Rule arguments.</param>
		private bool NovaSenhaConfirmacaoValidationRule(object target, RuleArgs e)
		{
			// If both fields are empty, this rule passes and the StringRequired rules report the
			// problem. Otherwise the comparison is ordinal on the already trimmed values.
			if (!string.IsNullOrEmpty(NovaSenha) ||
				!string.IsNullOrEmpty(NovaSenhaConfirmacao))
			{
				if(NovaSenha != NovaSenhaConfirmacao)
				{
					e.Description = "Os campos da nova senha e a confirmação da nova senha não conferem.";
					return false;
				}
			}

			return true;

		}
		#endregion

		#region Factory Methods

		/// <summary>
		/// Factory method. Creates a new <see cref="UsuarioAlterarSenha"/> object.
		/// </summary>
		/// <returns>A reference to the created <see cref="UsuarioAlterarSenha"/> object.</returns>
		public static UsuarioAlterarSenha New(Guid usuarioId)
		{
            // The object is built through the data portal, which runs DataPortal_Create.
            return DataPortal.Create<UsuarioAlterarSenha>(new CreateCriteria(usuarioId));
		}

		[Serializable]
		private class CreateCriteria
		{
			public Guid UsuarioId;
			public CreateCriteria(Guid usuarioId)
			{
				UsuarioId = usuarioId;
			}
		}

		/// <summary>
		/// Creation runs on the client; the only work is copying the id and checking the rules.
		/// </summary>
		[RunLocal()]
		private void DataPortal_Create(CreateCriteria criteria)
		{
            _usuarioId = criteria.UsuarioId;
			// Rules are checked right away, so a new object is invalid until all three password
			// fields are filled.
			ValidationRules.CheckRules();
		}

		#endregion

		#region Data Access

		/// <summary>
		/// Insert a <see cref="UsuarioAlterarSenha"/> object into the database.
		/// </summary>
		protected override void DataPortal_Insert()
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

				// Insert and Update run the same stored procedure, so new or existing state does
				// not change what is executed.
				Execute(cn);
			}
		}

		private void Execute(CytatorSqlConnection cn)
		{
			using (CytatorSqlCommand cm = cn.CreateCommand())
			{
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = "Principal_Usuarios_AlterarSenha";
				
				AddParameters(cm);

				try
				{
					cm.ExecuteNonQuery();
				}
				catch (SqlException ex)
				{
					CheckDataBaseRules(ex);
				}
			}
		}

		private void AddParameters(CytatorSqlCommand cm)
		{

			cm.Parameters.AddWithValue("@UsuarioId", _usuarioId);
			// The passwords are sent only in encoded form. NovaSenhaConfirmacao is never sent; it
			// is used only for validation.
			cm.Parameters.AddWithValue("@SenhaAtual", Cryptography.EncodePassword(_senhaAtual));
			cm.Parameters.AddWithValue("@NovaSenha", Cryptography.EncodePassword(_novaSenha));
		}
		/// <summary>
		/// Update a <see cref="UsuarioAlterarSenha"/> object in the database.
		/// </summary>
		protected override void DataPortal_Update()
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

				Execute(cn);
			}
		}
		private void CheckDataBaseRules(SqlException ex)
		{
			//emite uma exception com os erros da RAISERROR da SP
			if (ex.Number == 50000)
				throw new DatabaseValidationException(ex.Message);
			else
				throw ex;
		}
		#endregion

		#region "Métodos estáticos"

		/// <summary>
		/// Factory method. Creates a new <see cref="UsuarioAlterarSenha"/> object.
		/// </summary>
		/// <returns>a Mensagem with the return.</returns>
		public static Mensagem TryNew(Guid usuarioId, out UsuarioAlterarSenha businessObject)
		{
			Mensagem mensagemRetorno = new Mensagem();
			// On failure the caller gets null in the out argument, and the error is in the
			// returned Mensagem.
			businessObject = null;
			try
			{
                businessObject = UsuarioAlterarSenha.New(usuarioId);				
			}
			catch (Exception ex)
			{
				ExceptionHandlerBlock.CatchNewBlock(ex, ref mensagemRetorno);
			}
			return mensagemRetorno;
		}
		
		/// <summary>
		/// Try to save a <see cref="UsuarioAlterarSenha"/> object.
		/// </summary>
		/// <param name="businessObject">a object of UsuarioAlterarSenha type.</param>
		/// <returns>a Mensagem with the return.</returns>
		public static Mensagem TrySave(ref UsuarioAlterarSenha businessObject)
		{
			Mensagem mensagemRetorno = new Mensagem();
			try
			{
				// A null argument is reported through the returned Mensagem, not thrown to the
				// caller.
				if (businessObject == null)
					throw new ArgumentNullException("businessObject");
			}				
			catch (Exception ex)
			{
				mensagemRetorno = new Mensagem(string.Format(MensagemDefeitoSF.ArgumentoNulo, ex.StackTrace));
				return mensagemRetorno;
			}

			try
			{
				if (!businessObject.IsValid)
					mensagemRetorno = new Mensagem(string.Format(MensagemErroSF.ObjetoNaoValido, businessObject.BrokenRulesCollection.ToString()));

				businessObject.ApplyEdit();
                // Save returns the saved instance, so the caller's reference is replaced through
                // ref.
                businessObject = businessObject.Save();
			}
			catch (Exception ex)
			{
				ExceptionHandlerBlock.CatchSaveBlock(ex, ref mensagemRetorno);
			}
			return mensagemRetorno;
		}
		#endregion
	}
}
