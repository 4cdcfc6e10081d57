/*
 * Builds a read-only list of company CNAE entries keyed by the integer CNAE code rather than the
 * row Id, labelled "description (code)". It reads the same stored procedure as the Guid-keyed list
 * and filters in memory by unit and active flag. An inactive row is kept when its code equals the
 * requested one. After reading, if a positive requested code was not loaded, it is added with the
 * caller's own description, so a code already chosen stays selectable. TryGet wraps Get and
 * reports failures through a Mensagem.
 */
using System;
using CoreLibrary;
using Csla;
using Csla.Data;
using OtimizaCoreSF;

namespace PrincipalLibrary.UnidadesOrganizacionais.EmpresaCnae
{
	[Serializable]
	public class EmpresaCnaeListValueNfse : NameValueListBase< int, string>
	{
		private EmpresaCnaeListValueNfse ()
		{
		}

		/// <summary>
		/// Loads every unit with no placeholder. CodCnae stays 0 here, so the final
		/// add-missing-code step is skipped.
		/// </summary>
		public static EmpresaCnaeListValueNfse Get ()
		{
			return DataPortal.Fetch< EmpresaCnaeListValueNfse >( new FilterCriteria() );
		}

		/// <summary>
		/// codCnaeDescricao is used only to label codCnae when no fetched row carries that code.
		/// </summary>
		public static EmpresaCnaeListValueNfse Get ( string initialValue, Guid unidadeOrganizacionalId, int codCnae, string codCnaeDescricao )
		{
			return DataPortal.Fetch< EmpresaCnaeListValueNfse >( new FilterCriteria( initialValue, unidadeOrganizacionalId, codCnae, codCnaeDescricao ) );
		}
		
		#region DataAccess

		[Serializable()]
		private class FilterCriteria
		{
            public bool InitialValueEnabled;
            public int CodCnae;
			public string InitialValue = string.Empty;
			public Guid UnidadeOrganizacionalId = Guid.Empty;
			public bool TodasAsUnidades;
            /// <summary>
            /// Label text for the fallback item that is added when CodCnae is absent from the
            /// fetched rows.
            /// </summary>
            public string CodCnaeDescricao = string.Empty;
			
			public FilterCriteria( string initialValue, Guid unidadeOrganizacionalId, int codCnae, string codCnaeDescricao )
			{
				InitialValue = initialValue;
				InitialValueEnabled = true;
				UnidadeOrganizacionalId = unidadeOrganizacionalId;
                CodCnae = codCnae;
                CodCnaeDescricao = codCnaeDescricao;
			}

			public FilterCriteria()
			{ TodasAsUnidades = true; }
		}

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

						if( criteria.InitialValueEnabled )
						{
							// The placeholder uses key 0, which is also the CodCnae value when no
							// code is given.
							Add( new NameValuePair( 0, criteria.InitialValue ) );
						}

						while( dr.Read() )
						{
                            if (criteria.TodasAsUnidades || dr.GetGuid("UnidadeOrganizacionalId") == criteria.UnidadeOrganizacionalId)
                            {
                                // Inactive rows stay when their code is the requested one. For the
                                // parameterless Get, that means code 0.
                                if (dr.GetBoolean("Ativo") || dr.GetInt32("CodigoCnae") == criteria.CodCnae)
                                {
                                    Add( new NameValuePair( dr.GetInt32( "CodigoCnae" ), string.Format( "{0} ({1})", dr.GetString( "CodigoCnaeDescricao" ), dr.GetInt32( "CodigoCnae" ).ToString()) ) );
                                }
							}
						}

                        // For codCnae 6201 with description "X" and no row carrying 6201, this
                        // adds "X (6201)" at the end. A code of 0 or below, or one already in the
                        // list, adds nothing. ContainsKey also sees the placeholder's key.
                        if (!ContainsKey(criteria.CodCnae) && criteria.CodCnae > 0)
                        {
                            Add(new NameValuePair(criteria.CodCnae, string.Format("{0} ({1})",
                                                                                  criteria.CodCnaeDescricao,
                                                                                  criteria.CodCnae.ToString())));
                        }

						IsReadOnly = true;
					}
				}
			}

			RaiseListChangedEvents = true;
		}
		#endregion

		#region Exception Block

		public static OtimizaCoreSF.Mensagem TryGet( out EmpresaCnaeListValueNfse businessObject )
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

		/// <summary>
		/// Passes the unit, code and fallback description through to Get. On failure,
		/// businessObject stays null and the Mensagem carries the error.
		/// </summary>
		public static OtimizaCoreSF.Mensagem TryGet(string initialValue, Guid unidadeOrganizacionalId, int codCnae, string codCnaeDescricao,  out EmpresaCnaeListValueNfse businessObject)
		{
			Mensagem erro = new Mensagem();
			businessObject = null;
			try
			{
				businessObject = Get(initialValue, unidadeOrganizacionalId, codCnae, codCnaeDescricao);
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
