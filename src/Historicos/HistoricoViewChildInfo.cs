/*
 * Holds one read-only row of the history view. A private constructor, reached only through the
 * internal Get factory, reads each column from the reader's current row and then stores the server
 * name the caller passes in, since that value is not a column. The properties only expose the
 * stored fields, adding converted views of the operation and the timestamp. Any failure while
 * reading a column is rethrown as a DataReaderException, so callers see one exception type for a
 * bad row.
 */
using System;
using System.ComponentModel;
using System.Data;
using Csla;
using Csla.Data;
using OtimizaCsla.HistoryLogging;

namespace PrincipalLibrary.Historicos
{
	[Serializable]
	public class HistoricoViewChildInfo : ReadOnlyBase<HistoricoViewChildInfo>
	{
		private Guid							_id = Guid.Empty;
		private Guid							_principal_GruposGerenciais_Id = Guid.Empty;
		private string						_objeto = string.Empty;
		private Guid							_identificador = Guid.Empty;
		/// <summary>
		/// Created with emptyIsMin set to true, so an empty date reads back through Date as
		/// DateTime.MinValue; FetchObject passes this same flag on when it loads the column.
		/// </summary>
		private SmartDate					_registroDataHora = new SmartDate(true);
		private string						_usuario = string.Empty;
		private string						_propriedadeNome = string.Empty;
		private string						_campoNome = string.Empty;
		private string						_valorAnterior = string.Empty;
		private string						_valorAtual = string.Empty;
		private string						_versaoAplicacao = string.Empty;
		private string						_servidorNome = string.Empty;
		private Guid							_empresaId = Guid.Empty;
		private Guid							_orgaoId = Guid.Empty;
		private OperationTypes		_operacao = OperationTypes.Insert;

		#region Propriedades

		[DataObjectField(true, false)]
		public Guid Id { get { return _id; } }
		public Guid Principal_GruposGerenciais_Id { get { return _principal_GruposGerenciais_Id; } }
		public string Objeto { get { return _objeto; } }
		public Guid Identificador { get { return _identificador; } }
		public DateTime RegistroDataHora { get { return _registroDataHora.Date; } }
		/// <summary>
		/// Gives null when the stored date is empty, for example a NULL RegistroDataHora column,
		/// where RegistroDataHora would give DateTime.MinValue instead.
		/// </summary>
		public DateTime? RegistroDataHoraString
		{
			get
			{
				if (string.IsNullOrEmpty(_registroDataHora.Text))
					return null;
				else
					return _registroDataHora.Date;
			}
		}
		public OperationTypes Operacao { get { return _operacao; } }
		/// <summary>
		/// OperacaoCodigo and OperacaoValor map the enum back through OperationTypeListValue, the
		/// same table FetchObject uses to turn the stored code into the enum.
		/// </summary>
		public string OperacaoCodigo { get { return OperationTypeListValue.GetKey(_operacao); } }
		public string OperacaoValor { get { return OperationTypeListValue.GetValue(_operacao); } }
		public string Usuario { get { return _usuario; } }
		public string PropriedadeNome { get { return _propriedadeNome; } }
		public string CampoNome { get { return _campoNome; } }
		public string ValorAnterior { get { return _valorAnterior; } }
		public string ValorAtual { get { return _valorAtual; } }
		public string VersaoAplicacao { get { return _versaoAplicacao; } }
		public string ServidorNome { get { return _servidorNome; } }
		public Guid EmpresaId { get { return _empresaId; } }
		public Guid OrgaoId { get { return _orgaoId; } }
		#endregion

		#region Overrides
		/// <summary>
		/// Supplies the row's Id as the identity value the base class asks for.
		/// </summary>
		protected override object GetIdValue()
		{
			return _id;
		}
		#endregion

		#region Funções
		/// <summary>
		/// The list's ExecuteFetch calls this once per row while the reader sits on that row; it
		/// never advances the reader itself.
		/// </summary>
		internal static HistoricoViewChildInfo Get(SafeDataReader dr, string servidorNome)
		{
			return new HistoricoViewChildInfo(dr, servidorNome);
		}
		#endregion

		#region Construtores
		/// <summary>
		/// The columns are read first and the server name is set afterwards, because it does not
		/// come from the reader.
		/// </summary>
		private HistoricoViewChildInfo(SafeDataReader dr, string servidorNome)
		{
			Fetch(dr);
			_servidorNome = servidorNome;
		}
		#endregion

		#region Metodos Data Portal
		private void Fetch(SafeDataReader dr)
		{
			FetchObject(dr);
			FetchChildren(dr);
		}

		private void FetchObject(SafeDataReader dr)
		{
			try
			{
				_id																= dr.GetGuid("Id");
				_principal_GruposGerenciais_Id = dr.GetGuid("Principal_GruposGerenciais_Id");
				_objeto = dr.GetString("Objeto");
				_identificador = dr.GetGuid("Identificador");
				// A NULL column becomes an empty SmartDate because EmptyIsMin is passed through,
				// and the value is read as local time.
				_registroDataHora = dr.GetSmartDate("RegistroDataHora", _registroDataHora.EmptyIsMin, DateTimeKind.Local);
				// The column holds the operation's string code, which GetEnum turns into an
				// OperationTypes value.
				_operacao = OperationTypeListValue.GetEnum(dr.GetString("Operacao"));
				_usuario = dr.GetString("Usuario");
				_propriedadeNome = dr.GetString("PropriedadeNome");
				_campoNome = dr.GetString("CampoNome");
				_valorAnterior = dr.GetString("ValorAnterior");
				_valorAtual = dr.GetString("ValorAtual");
				_versaoAplicacao = dr.GetString("VersaoAplicacao");
				_empresaId = dr.GetGuid("EmpresaId");
				_orgaoId = dr.GetGuid("OrgaoId");
			}
			catch (System.Exception ex)
			{
				throw new DataReaderException(ex);
			}
		}

		private void FetchChildren(SafeDataReader dr)
		{
		}
		#endregion
	}
}
