/*
 * Builds a read-only list of company CNAE entries, keyed by row Guid and labelled "description
 * (code)", for use as selectable values. Each Get overload packs its arguments into a private
 * FilterCriteria and passes it to DataPortal.Fetch, which runs DataPortal_Fetch. That method reads
 * every row from a parameterless stored procedure and applies the unit, active-flag and kept-Id
 * checks in memory. The TryGet wrappers call the matching Get and return a Mensagem describing any
 * exception instead of throwing it.
 */
using System;
using System.Text;
using Csla;
using Csla.Data;
using CoreLibrary;
using OtimizaCoreSF;

namespace PrincipalLibrary.UnidadesOrganizacionais.EmpresaCnae
{
	[Serializable]
	public class EmpresaCnaeListValue : NameValueListBase < Guid, string>
	{
		private EmpresaCnaeListValue ()
		{
		}

		/// <summary>
		/// With no arguments the criteria accepts rows of every unit and adds no placeholder.
		/// Inactive rows are kept only when their Id equals Guid.Empty.
		/// </summary>
		public static EmpresaCnaeListValue Get ()
		{
			return DataPortal.Fetch< EmpresaCnaeListValue >( new FilterCriteria() );
		}

		/// <summary>
		/// Lists only the active entries of the given unit, with no placeholder item.
		/// </summary>
		public static EmpresaCnaeListValue Get ( Guid unidadeOrganizacionalId )
		{
			return DataPortal.Fetch< EmpresaCnaeListValue >( new FilterCriteria( unidadeOrganizacionalId ) );
		}
		
		/// <summary>
		/// Works like the unit-only overload but first adds an item keyed Guid.Empty and labelled
		/// with initialValue.
		/// </summary>
		public static EmpresaCnaeListValue Get ( string initialValue, Guid unidadeOrganizacionalId )
		{
			return DataPortal.Fetch< EmpresaCnaeListValue >( new FilterCriteria( initialValue, unidadeOrganizacionalId ) );
		}
		
		/// <summary>
		/// empresaCnaeId keeps that entry in the list even when it is inactive, so a record that
		/// already points at a deactivated entry can still show it.
		/// </summary>
		public static EmpresaCnaeListValue Get( string initialValue, Guid unidadeOrganizacionalId, Guid empresaCnaeId )
		{
			return DataPortal.Fetch<EmpresaCnaeListValue>( new FilterCriteria( initialValue, unidadeOrganizacionalId, empresaCnaeId ) );
		}

		#region DataAccess

		[Serializable()]
		private class FilterCriteria
		{
			/// <summary>
			/// Set by each constructor that takes initialValue. It tells the fetch to add the
			/// Guid.Empty placeholder before any row.
			/// </summary>
			public bool InitialValueEnabled;
			public string InitialValue = string.Empty;
			public Guid UnidadeOrganizacionalId = Guid.Empty;
			public Guid EmpresaCnaeId = Guid.Empty;
			/// <summary>
			/// Only the parameterless constructor sets this, and it makes the fetch skip the unit
			/// comparison.
			/// </summary>
			public bool TodasAsUnidades;
			
			public FilterCriteria( string initialValue, Guid unidadeOrganizacionalId )
			{
				InitialValue = initialValue;
				InitialValueEnabled = true;
				UnidadeOrganizacionalId = unidadeOrganizacionalId;
			}
			
			public FilterCriteria( Guid unidadeOrganizacionalId )
			{
				InitialValueEnabled = false;
				UnidadeOrganizacionalId = unidadeOrganizacionalId;
			}
			
			public FilterCriteria( string initialValue, Guid unidadeOrganizacionalId, Guid empresaCnaeId )
			{
				InitialValue = initialValue;
				InitialValueEnabled = true;
				UnidadeOrganizacionalId = unidadeOrganizacionalId;
				EmpresaCnaeId = empresaCnaeId;
			}

			public FilterCriteria()
			{ TodasAsUnidades = true; }
		}

		/// <summary>
		/// The data portal calls this with the criteria. List-change events are muted, and
		/// IsReadOnly is lifted, while items are added; both are set back once the reader is done.
		/// </summary>
		private void DataPortal_Fetch( FilterCriteria criteria )
		{
			RaiseListChangedEvents = false;

			using( CytatorSqlConnection cn = new CytatorSqlConnection( CoreDatabase.PrincipalConnections ) )
			{
				using( CytatorSqlCommand cm = cn.CreateCommand() )
				{
					try
					{
						cn.Open();
					}
					catch( Exception ex )
					{
						throw new DatabaseConnectionException( cn.SqlConnection, ex );
					}

					cm.CommandType = System.Data.CommandType.StoredProcedure;
					cm.CommandText = "Financeiro_EmpresaCnae_GetListValue";
					using( SafeDataReader dr = new SafeDataReader( cm.ExecuteReader() ) )
					{
						IsReadOnly = false;

						// The placeholder is added before the loop, so when enabled it is the
						// first item.
						if( criteria.InitialValueEnabled )
						{
							Add( new NameValuePair( Guid.Empty, criteria.InitialValue ) );
						}

						while( dr.Read() )
						{
							// The procedure gets no parameters, so every row comes back from the
							// database and the filtering happens here.
							if( criteria.TodasAsUnidades || dr.GetGuid( "UnidadeOrganizacionalId" ) == criteria.UnidadeOrganizacionalId )
							{
								if( dr.GetBoolean("Ativo") || dr.GetGuid("Id") == criteria.EmpresaCnaeId)
								{
									// A row with description "X" and code 6201 yields the label "X
									// (6201)".
									Add( new NameValuePair( dr.GetGuid( "Id" ), string.Format( "{0} ({1})", dr.GetString( "CodigoCnaeDescricao" ), dr.GetInt32( "CodigoCnae" ).ToString()) ) );
								}
							}
						}

						IsReadOnly = true;
					}
				}
			}

			RaiseListChangedEvents = true;
		}
		#endregion

		#region Exception Block

		/// <summary>
		/// On failure, CatchGetBlock fills the returned Mensagem and businessObject stays null, so
		/// callers should check the message before using the list.
		/// </summary>
		public static OtimizaCoreSF.Mensagem TryGet( out EmpresaCnaeListValue businessObject )
		{
			Mensagem erro = new Mensagem();
			businessObject = null;
			try
			{
				businessObject = Get();
			}
			catch( Exception ex )
			{
				OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock( ex, ref  erro );
			}

			return erro;
		}

		public static OtimizaCoreSF.Mensagem TryGet( string initialValue, Guid unidadeOrganizacionalId, out EmpresaCnaeListValue businessObject )
		{
			Mensagem erro = new Mensagem();
			businessObject = null;
			try
			{
				businessObject = Get( initialValue, unidadeOrganizacionalId );
			}
			catch( Exception ex )
			{
				OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock( ex, ref erro );
			}

			return erro;
		}

		public static OtimizaCoreSF.Mensagem TryGet( string initialValue, Guid unidadeOrganizacionalId, Guid empresaCnaeId, out EmpresaCnaeListValue businessObject )
		{
			Mensagem erro = new Mensagem();
			businessObject = null;
			try
			{
				businessObject = Get( initialValue, unidadeOrganizacionalId, empresaCnaeId );
			}
			catch( Exception ex )
			{
				OtimizaCoreSF.ExceptionHandlerBlock.CatchGetBlock( ex, ref erro );
			}

			return erro;
		}
		#endregion
	}
}
