/*
 * Loads one read-only set of e-mail sending parameters from the database: default recipient,
 * sender, user name, password, SMTP server, port, SSL flag and creation time. Get sends an empty
 * Criteria through the Csla DataPortal, which calls DataPortal_Fetch. DataPortal_Fetch opens a
 * connection and runs a stored procedure with no parameters; when a row is read, its columns are
 * copied into the private fields that the getters expose. The TryGet overloads wrap Get and report
 * any exception in a Mensagem instead of throwing it.
 */
using System;
using System.ComponentModel;
using System.Data;
using CoreLibrary;
using Csla;
using Csla.Data;
using PrincipalLibrary;
using PrincipalLibrary.ParametrosEmail;
using OtimizaCoreSF;
using OtimizaCsla;

namespace PrincipalLibrary.ParametrosEmail
{
	/// <summary>
	/// Parâmetros de Email
	/// </summary>
	[Serializable()]
	public class ParametroEmail : ReadOnlyBase<ParametroEmail>
		{
		/// <summary>
		/// Holds the connection string of the connection that produced the loaded row; it stays
		/// null when no row is read.
		/// </summary>
		private string _databaseConnection;
	
		/// <summary>
		/// Csla uses this value as the object's identity. It is Guid.Empty until a row has been
		/// loaded.
		/// </summary>
		protected override object GetIdValue()
			{
				return _id;
			}
	
		private System.Guid _id = System.Guid.Empty;
		private string _emailDestinatarioPadrao = string.Empty;
		private string _emailRemetente = string.Empty;
		private string _nomeUsuario = string.Empty;
		private string _senha = string.Empty;
		private string _servidorSmtp = string.Empty;
		private int _porta;
		private bool _enableSsl;
		/// <summary>
		/// SmartDate(true) treats an empty date as the minimum value. Before loading,
		/// CriadoDataHora returns DateTime.MinValue and CriadoDataHoraString returns an empty
		/// string.
		/// </summary>
		private SmartDate _criadoDataHora = new SmartDate(true);
	
		[DataObjectField(true, false)]
		public System.Guid Id
		{
			get { return _id; }
		}
		public string EmailDestinatarioPadrao
		{
			get
		    {
			        return _emailDestinatarioPadrao;
			}
		}
		public string EmailRemetente
		{
			get
		    {
			        return _emailRemetente;
			}
		}
		public string NomeUsuario
		{
			get
		    {
			        return _nomeUsuario;
			}
		}
		public string Senha
		{
			get
		    {
			        return _senha;
			}
		}
		public string ServidorSmtp
		{
			get
		    {
			        return _servidorSmtp;
			}
		}
		public int Porta
		{
			get
		    {
			        return _porta;
			}
		}
		public bool EnableSsl
		{
			get
		    {
			        return _enableSsl;
			}
		}
		
		public DateTime CriadoDataHora
		{
			get
			{
			    return _criadoDataHora.Date;
			}
		}
	
		public string CriadoDataHoraString
		{
			get
			{
			    return _criadoDataHora.Text;
			}
		}
	
		/// <summary>
		/// Construtor;
		/// Força todas as operações de criação de objetos passarem pelo método Get;
		/// </summary>
		protected ParametroEmail() { }
	
		/// <summary>
		/// Obtém um registro do tipo ParametroEmail
		/// </summary>
		public static ParametroEmail Get()
		{
			// chama o portal de dados passando um objeto critério
			return DataPortal.Fetch<ParametroEmail>(new Criteria());
		}
	
		#region Data Access - Client-side only
	
		/// <summary>
		/// Carries no data; its type only selects DataPortal_Fetch(Criteria) when Get calls
		/// DataPortal.Fetch.
		/// </summary>
		[Serializable()]
		protected class Criteria
		{
			public Criteria()
			{
			}
		}
	
		/// Permite preencher os objetos de negócio sem utilizar os métodos Child_Fetch
		private void DataPortal_Fetch(Criteria criteria)
		{
			using (CytatorSqlConnection cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
			{
				try
				{
					cn.Open();
				}
				catch (Exception ex)
				{
					// A failed Open is rethrown as DatabaseConnectionException, carrying the
					// underlying connection and the original exception.
					throw new DatabaseConnectionException(cn.SqlConnection, ex);
				}
				ExecuteFetch(cn, criteria);
			}
		}

		/// Permite preencher os objetos de negócio sem utilizar os métodos Child_Fetch
		private void ExecuteFetch(CytatorSqlConnection cn, Criteria criteria)
		{
		    // Carrega registro principal
		    using (CytatorSqlCommand cmd = cn.CreateCommand())
		    {
		        cmd.CommandType = CommandType.StoredProcedure;
		          cmd.CommandText = "Principal_ParametrosEmail_Get";
		        using (SafeDataReader dr = new SafeDataReader(cmd.ExecuteReader()))
		        {
		            // When ReadData returns false, no field is assigned and the object keeps its
		            // defaults: Guid.Empty, empty strings, port 0 and SSL off.
		            if (this.ReadData(dr))
		            {
						_databaseConnection = cn.ConnectionString;
						FetchObject(dr);
						FetchChildren(dr);
		            }
		        }
		    }			  
		}
	
		private void FetchObject(SafeDataReader dr)
		    {
            try
            {
                // SafeDataReader returns default values for null columns. Any other read failure,
                // such as a missing column, is rethrown as DataReaderException.
                _id = dr.GetGuid("Id");
                _emailDestinatarioPadrao = dr.GetString("EmailDestinatarioPadrao");
                _emailRemetente = dr.GetString("EmailRemetente");
                _nomeUsuario = dr.GetString("NomeUsuario");
                _senha = dr.GetString("Senha");
                _servidorSmtp = dr.GetString("ServidorSmtp");
                _porta = dr.GetInt32("Porta");
                _enableSsl = dr.GetBoolean("EnableSsl");
                // Passing EmptyIsMin from the initial SmartDate keeps the same empty-date rule, so
                // a null column reads as MinValue.
                _criadoDataHora = dr.GetSmartDate("CriadoDataHora", _criadoDataHora.EmptyIsMin, DateTimeKind.Local);
            }
            catch (Exception ex) 
            {
                throw new DataReaderException(ex);
            }
		}
	
		/// <summary>
		/// Runs after FetchObject but loads nothing; the type has no child objects.
		/// </summary>
		private void FetchChildren(SafeDataReader dr)
		    {		        
		}
	
		#endregion
	
		#region Métodos Try
	
		/// <summary>
		/// On success this returns an empty Mensagem together with the loaded object. On any
		/// exception, CatchGetBlock fills the message and businessObject stays null.
		/// </summary>
		public static Mensagem TryGet(out ParametroEmail businessObject)
		{
			Mensagem message = new Mensagem();
			businessObject = null;
			try
			{
				businessObject = Get();
				return message;
			}
			catch (Exception ex)
			{
				ExceptionHandlerBlock.CatchGetBlock(ex, ref message);
				return message;
			}
		}
	
		/// <summary>
		/// Works like the other TryGet, with one addition. When verificarHasData is set and the
		/// fetch found nothing, the message becomes a not-found text built from the type name,
		/// while businessObject is still the empty object.
		/// </summary>
		public static Mensagem TryGet(out ParametroEmail businessObject, bool verificarHasData)
		{
			Mensagem message = new Mensagem();
			businessObject = null;
			try
			{
				businessObject = Get();
			}
			catch (Exception ex)
			{
				ExceptionHandlerBlock.CatchGetBlock(ex, ref message);
				return message;
			}

			if (verificarHasData && !businessObject.HasData)
				message = new Mensagem(string.Format(MensagemErroSF.RegistroNaoEncontrado, businessObject.GetType().Name));

			return message;
		}
	
		#endregion
	}
}
