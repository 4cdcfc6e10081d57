/*
 * Holds search fields for CNAE entries and turns the non-empty ones into a SQL WHERE fragment.
 * Each string setter maps null to an empty string, and every setter calls PropertyHasChanged only
 * when the value actually differs. GetFilter joins the field conditions with AND, appends an OR
 * group for the generic text, trims the trailing joiner and caches the result in Filter. Filter
 * stays empty until GetFilter runs. Instances come only from New.
 */
using System;
using System.Text;
using Csla;
using OtimizaCsla;

namespace PrincipalLibrary.UnidadesOrganizacionais.EmpresaCnae
{
	[Serializable]
	public class EmpresaCnaePesquisa : Csla.Core.BusinessBase, ISearchBase
	{
		#region Business Properties

		private string _filter = string.Empty;

		/// <summary>
		/// Read-only copy of the text produced by the last GetFilter call.
		/// </summary>
		public string Filter
		{
			get { return _filter; }
		}

		private Guid _id = Guid.Empty;

		[System.ComponentModel.DataObjectField( true, false )]
		public Guid Id
		{
			get { return _id; }
			set
			{
				if( !_id.Equals( value ) )
				{
					this._id = value;
					PropertyHasChanged( "Id" );
				}
			}
		}

		private string _codigoCnae = string.Empty;

		/// <summary>
		/// Kept as text so it can be matched with LIKE.
		/// </summary>
		public string CodigoCnae
		{
			get { return _codigoCnae; }
			set
			{
				if( value == null )
				{
					value = string.Empty;
				}
				if( !_codigoCnae.Equals( value ) )
				{
					this._codigoCnae = value;
					PropertyHasChanged( "CodigoCnae" );
				}
			}
		}

		private Guid _unidadeOrganizacionalId = Guid.Empty;

		public Guid UnidadeOrganizacionalId
		{
			get { return _unidadeOrganizacionalId; }
			set
			{
				if( !_unidadeOrganizacionalId.Equals( value ) )
				{
					this._unidadeOrganizacionalId = value;
					PropertyHasChanged( "UnidadeOrganizacionalId" );
				}
			}
		}

		private string _codigoCnaeDescricao = string.Empty;

		public string CodigoCnaeDescricao
		{
			get { return _codigoCnaeDescricao; }
			set
			{
				if( value == null )
				{
					value = string.Empty;
				}
				if( !_codigoCnaeDescricao.Equals( value ) )
				{
					this._codigoCnaeDescricao = value;
					PropertyHasChanged( "CodigoCnaeDescricao" );
				}
			}
		}

		/// <summary>
		/// Defaults to "True", so a fresh search filters on active entries unless Ativo is set to
		/// null or an empty string.
		/// </summary>
		private string _ativo = Boolean.TrueString;

		public string Ativo
		{
			get { return _ativo; }
			set
			{
				if( value == null )
				{
					value = string.Empty;
				}
				if( !_ativo.Equals( value ) )
				{
					this._ativo = value;
					PropertyHasChanged( "Ativo" );
				}
			}
		}

		private string _genericFilter = string.Empty;

		/// <summary>
		/// Free text matched against both code and description in an OR group.
		/// </summary>
		public string GenericFilter
		{
			get { return _genericFilter; }
			set
			{
				if( value == null )
				{
					value = string.Empty;
				}
				if( !_genericFilter.Equals( value ) )
				{
					this._genericFilter = value;
					PropertyHasChanged( "GenericFilter" );
				}
			}
		}

		#endregion Business Properties

		private EmpresaCnaePesquisa()
		{
			/* Force Use of Factory Methods */
		}

		public static EmpresaCnaePesquisa New()
		{
			return new EmpresaCnaePesquisa();
		}

		/// <summary>
		/// Retorna filtro para pesquisa, com os campos não vazios.
		/// </summary>
		/// <returns>SQL Filter, string em formato SQL, com os campos não vazios, para pesquisa.</returns>
		public string GetFilter()
		{
			StringBuilder retorno = new StringBuilder();


			if ( _id != Guid.Empty )
			{
				retorno.Append( string.Format("Id = '{0}' AND ", _id ) );
			}

			// Unlike the description below, the code gets no surrounding % wildcards.
			if ( !string.IsNullOrEmpty( _codigoCnae) )
			{
				retorno.Append( string.Format("CodigoCnae LIKE '{0}' AND ", FilterParser.Parse( _codigoCnae ) ) );
			}

			if ( _unidadeOrganizacionalId != Guid.Empty )
			{
				retorno.Append( string.Format("UnidadeOrganizacionalId = '{0}' AND ", _unidadeOrganizacionalId ) );
			}

			if ( !string.IsNullOrEmpty( _codigoCnaeDescricao) )
			{
				retorno.Append( string.Format("CodigoCnaeDescricao LIKE '%{0}%' AND ", FilterParser.Parse( _codigoCnaeDescricao ) ) );
			}

			if ( !string.IsNullOrEmpty( _ativo) )
			{
				// A non-empty Ativo must be text that Convert.ToBoolean accepts, such as "True" or
				// "false". It becomes LIKE '1' or '0', and any other text throws FormatException.
				retorno.Append( string.Format("Ativo LIKE '{0}' AND ", Convert.ToBoolean(_ativo) ? 1 : 0 ) );
			}

			if( _genericFilter != string.Empty )
			{
				string texto = FilterParser.Parse( _genericFilter );
				// The group ends in " OR )". The trimming below removes that last " OR ", so the
				// group reads "(CodigoCnae LIKE 't' OR CodigoCnaeDescricao LIKE '%t%')".
				retorno.Append( "(" );
				retorno.Append( string.Format("CodigoCnae LIKE '{0}' OR ", texto ) );
				retorno.Append( string.Format("CodigoCnaeDescricao LIKE '%{0}%' OR ", texto ) );
				retorno.Append( ")" );
			}

			string strRetorno = retorno.ToString();
			// Only one of the two trims can apply: the text ends in ")" when the generic group was
			// added, otherwise in " AND ". For example, Id g with Ativo "True" gives "Id = 'g' AND
			// Ativo LIKE '1' AND ", which is cut to "Id = 'g' AND Ativo LIKE '1'".
			if( strRetorno != string.Empty && strRetorno.Substring( strRetorno.Length - 5, 5 ) == " AND " )
			{
				strRetorno = strRetorno.Remove( strRetorno.Length - 5, 5 );
			}
			if( strRetorno != string.Empty && strRetorno.Substring( strRetorno.Length - 5, 5 ) == " OR )" )
			{
				// Removes four characters starting at the space before OR, which keeps the closing
				// parenthesis.
				strRetorno = strRetorno.Remove( strRetorno.Length - 5, 4 );
			}

			_filter = strRetorno;
			return _filter;
		}
	}
}
