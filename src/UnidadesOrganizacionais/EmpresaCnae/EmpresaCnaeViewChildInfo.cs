/*
 * Read-only snapshot of one row of the CNAE view, filled from the current row of a SafeDataReader
 * that the owning list is stepping through. Get is internal, so only code in this assembly creates
 * instances, and the constructor reads each column once in FetchObject.
 */
using System;
using System.Data;
using System.Text;
using CoreLibrary;
using Csla;
using Csla.Data;

namespace PrincipalLibrary.UnidadesOrganizacionais.EmpresaCnae
{
	[Serializable]
	public class EmpresaCnaeViewChildInfo : ReadOnlyBase< EmpresaCnaeViewChildInfo >
	{
		#region Business Properties

		private Guid _id = Guid.Empty;
		[System.ComponentModel.DataObjectField( true, false )]
		public Guid Id
		{
			get { return _id; }
		}

		private int _codigoCnae = 0;
		public int CodigoCnae
		{
			get { return _codigoCnae; }
		}

		private Guid _unidadeOrganizacionalId = Guid.Empty;
		public Guid UnidadeOrganizacionalId
		{
			get { return _unidadeOrganizacionalId; }
		}

		private string _codigoCnaeDescricao = string.Empty;
		public string CodigoCnaeDescricao
		{
			get { return _codigoCnaeDescricao; }
		}

		private bool _ativo = false;
		public bool Ativo
		{
			get { return _ativo; }
		}

		#endregion Business Properties

		/// <summary>
		/// The CSLA base uses this value as the object's identity.
		/// </summary>
		protected override object GetIdValue()
		{
			return _id; 
		}

		/// <summary>
		/// Does not advance the reader, so the caller must already have called Read and positioned
		/// it on a row.
		/// </summary>
		internal static EmpresaCnaeViewChildInfo Get( SafeDataReader dr )
		{
			return new EmpresaCnaeViewChildInfo( dr );
		}
		
		private EmpresaCnaeViewChildInfo( SafeDataReader dr )
		{
			Fetch( dr );
		}
		
		private void Fetch( SafeDataReader dr )
		{
			FetchObject( dr );
			FetchChildren( dr );
		}
		
		/// <summary>
		/// Any failure reading a column, such as a missing column or a wrong type, is rethrown
		/// wrapped in DataReaderException.
		/// </summary>
		private void FetchObject( SafeDataReader dr )
		{
			try
			{
				this._id = dr.GetGuid( "Id" );
				this._codigoCnae = dr.GetInt32( "CodigoCnae" );
				this._unidadeOrganizacionalId = dr.GetGuid( "UnidadeOrganizacionalId" );
				this._codigoCnaeDescricao = dr.GetString( "CodigoCnaeDescricao" );
				this._ativo = dr.GetBoolean( "Ativo" );
			}
			catch ( Exception ex )
			{
				throw new DataReaderException( ex );
			}
		}
		
		private void FetchChildren( SafeDataReader dr )
		{
		}
		

	}
}
