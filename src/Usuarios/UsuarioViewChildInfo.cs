/*
 * Holds one read-only row of the user view. Every value is copied from the current row of a
 * SafeDataReader when the object is built, and after that the class only exposes getters. The list
 * class calls Get once per row while it reads, so the reader must already be positioned on a row.
 * Dates are kept as SmartDate so each one has both a DateTime form and a text form.
 */
using System;
using System.ComponentModel;
using Csla;
using Csla.Data;
using Csla.Validation;
using System.Data;
using CoreLibrary;
using Otimiza;
using System.Data.SqlClient;
namespace PrincipalLibrary.Usuarios
{
	/// <summary>
	/// Classe de UsuarioViewChildInfo
	/// </summary>
	[Serializable()]
	public class UsuarioViewChildInfo : ReadOnlyBase<UsuarioViewChildInfo>
	{
		#region Propriedades e atributos

		private Guid _id = Guid.Empty;
		/// <summary>
		/// Marks Id as the data-object key field for data-bound controls; GetIdValue returns the
		/// same value.
		/// </summary>
		[System.ComponentModel.DataObjectField(true, false)]
		public Guid Id
		{
			get { return _id; }
		}
		
		private string _nome = string.Empty;
		public string Nome
		{
			get { return _nome; }
		}
		
		private string _funcao = string.Empty;
		public string Funcao
		{
			get { return _funcao; }
		}

		private string _email = string.Empty;
		public string Email
		{
			get { return _email; }
		}

		private string _descricao = string.Empty;
		public string Descricao
		{
			get { return _descricao; }
		}

		/// <summary>
		/// Built with emptyIsMin true, so an empty date reads as DateTime.MinValue through
		/// DataCriacao while DataCriacaoString gives an empty string; the other SmartDate fields
		/// follow the same rule.
		/// </summary>
		private SmartDate _dataCriacao = new SmartDate(true);
		public DateTime DataCriacao
		{
			get { return _dataCriacao.Date; }
		}
		public string DataCriacaoString
		{
			get { return _dataCriacao.Text; }
		}

		private SmartDate _ultimaVisita = new SmartDate(true);
		public DateTime UltimaVisita
		{
			get { return _ultimaVisita.Date; }
		}
		public string UltimaVisitaString
		{
			get { return _ultimaVisita.Text; }
		}

		private bool _ativo;
		public bool Ativo
		{
			get { return _ativo; }
		}

		private string _cpf = string.Empty;
		public string Cpf
		{
			get { return _cpf; }
		}
		/// <summary>
		/// Applies the 3-3-3-2 CPF mask to the stored value on every read, while Cpf keeps the raw
		/// value.
		/// </summary>
		public string CpfFormatado
		{
			get { return MaskedString.RenderMask(_cpf, "###.###.###-##"); }
		}

		private SmartDate _dataNascimento = new SmartDate(true);
		public DateTime DataNascimento
		{
			get { return _dataNascimento.Date; }
		}
		public string DataNascimentoString
		{
			get { return _dataNascimento.Text; }
		}
		
		private string _motivoBloqueio = string.Empty;
		public string MotivoBloqueio
		{
			get { return _motivoBloqueio; }
		}

		private SmartDate _ultimaAlteracaoDataHora = new SmartDate(true);
		public DateTime UltimaAlteracaoDataHora
		{
			get { return _ultimaAlteracaoDataHora.Date; }
		}
		public string UltimaAlteracaoDataHoraString
		{
			get { return _ultimaAlteracaoDataHora.Text; }
		}
		
		private string _telefoneDDD = string.Empty;
		public string TelefoneDDD
		{
			get { return _telefoneDDD; }
		}			
		private string _telefone = string.Empty;
		public string Telefone
		{
			get { return _telefone; }
		}			

		#endregion

		#region IsValid  &  IsDirty

		/// <summary>
		/// CSLA uses this value as the object's identity, so two rows with the same Id are treated
		/// as the same object.
		/// </summary>
		protected override object GetIdValue()
		{
			return _id;
		}

		#endregion

		#region Construtor(es)
		#endregion

		/// <summary>
		/// Private so that a row can only be created through Get from a data reader, never as an
		/// empty object.
		/// </summary>
		private UsuarioViewChildInfo(SafeDataReader dr) { Fetch(dr); }

		/// <summary>
		/// Factory method. Creates an UsuarioViewChildInfo object from the
		/// current row
		/// of a SafeDataReader.
		/// </summary>
		internal static UsuarioViewChildInfo Get(SafeDataReader dr) { return new UsuarioViewChildInfo(dr); }

		#region Data Access

		/// <summary>
		/// Loads a UsuarioViewChildInfo object from the current
		/// row of the SafeDataReader.
		/// </summary>
		private void Fetch(SafeDataReader dr)
		{
			FetchObject(dr);
			FetchChildren(dr);
		}

		/// <summary>
		/// Loads a UsuarioViewChildInfo object from the current row.
		/// </summary>
		/// <param name="dr">
		/// The SafeDataReader currently 
		/// being used to load the 
		/// UsuarioViewChildInfo.
		/// </param>
		private void FetchObject(SafeDataReader dr)
		{
			// SafeDataReader turns database nulls into empty strings, false or Guid.Empty, so
			// these fields are never set to null; any other read failure, such as a missing
			// column, is rethrown wrapped in DataReaderException.
			try
			{
				_id = dr.GetGuid("Id");
				_nome = dr.GetString("Nome");
				_funcao = dr.GetString("Funcao");
				_email = dr.GetString("Email");
				_descricao = dr.GetString("Descricao");
				// Passing the field's own EmptyIsMin makes a null column behave like the initial
				// empty date, and values are read as local time.
				_dataCriacao = dr.GetSmartDate("DataCriacao", _dataCriacao.EmptyIsMin, DateTimeKind.Local);
				_ultimaVisita = dr.GetSmartDate("UltimaVisita", _ultimaVisita.EmptyIsMin, DateTimeKind.Local);
				_ativo = dr.GetBoolean("Ativo");
				_cpf = dr.GetString("Cpf");
				_dataNascimento = dr.GetSmartDate("DataNascimento", _dataNascimento.EmptyIsMin, DateTimeKind.Local);
				_motivoBloqueio = dr.GetString("MotivoBloqueio");
				_ultimaAlteracaoDataHora = dr.GetSmartDate("UltimaAlteracaoDataHora", _ultimaAlteracaoDataHora.EmptyIsMin, DateTimeKind.Local);
				_telefoneDDD = dr.GetString("TelefoneDDD");
				_telefone = dr.GetString("Telefone");
			}
			catch (Exception ex)
			{
				throw new DataReaderException(ex);
			}
		}

		/// <summary>
		/// Load a UsuarioViewChildInfo object's related 
		/// children from the database.
		/// </summary>
		/// <param name="dr">
		/// The SafeDataReader currently
		/// being used to load the 
		/// UsuarioViewChildInfo.
		/// </param>
		private void FetchChildren(SafeDataReader dr)
		{
		}

		#endregion
	}
}
