/*
 * Read-only row of the request log view, built from the current record of a SafeDataReader.
 * RelatorioLogViewListInfo calls Get for each row it reads; the private constructor runs Fetch,
 * which copies every column into the fields behind the getters. Date columns are kept as
 * SmartDate, so each has both a DateTime getter and a text getter.
 */
using System;
using System.ComponentModel;
using System.Data;
using CoreLibrary;
using Csla;
using Csla.Data;
using PrincipalLibrary;
using OtimizaCsla;

namespace PrincipalLibrary.RelatoriosLogs
{
	[Serializable()]
	public class RelatorioLogViewChildInfo : ReadOnlyBase<RelatorioLogViewChildInfo>
		{
		/// <summary>
		/// Csla uses the row's Id as the object's identity.
		/// </summary>
		protected override object GetIdValue()
			{
				return _id;
			}
	
		private System.Guid _id = System.Guid.Empty;
		private string _servico = string.Empty;
		/// <summary>
		/// SmartDate(true) makes an empty date read as DateTime.MinValue through Solicitacao and as
		/// empty text through SolicitacaoString. Resposta works the same way.
		/// </summary>
		private SmartDate _solicitacao = new SmartDate(true);
		private string _usuarioLogin = string.Empty;
		private SmartDate _resposta = new SmartDate(true);
		private double _tempoProcessamento;
		private string _descricao = string.Empty;
		private string _tipoServico = string.Empty;
		private string _parametros = string.Empty;
		private string _ipSolicitante = string.Empty;
	
		[DataObjectField(true, false)]
		public System.Guid Id
		{
		    get { return _id; }
		}
	
		public string Servico
		{
		    get { return _servico; }
		}
	
		public DateTime Solicitacao
		{
		    get { return _solicitacao.Date; }
		}
	
		public string SolicitacaoString
		{
		    get { return _solicitacao.Text; }
		}
	
		public string UsuarioLogin
		{
		    get { return _usuarioLogin; }
		}
	
		public DateTime Resposta
		{
		    get { return _resposta.Date; }
		}
	
		public string RespostaString
		{
		    get { return _resposta.Text; }
		}
	
		public double TempoProcessamento
		{
		    get { return _tempoProcessamento; }
		}
	
		public string Descricao
		{
		    get { return _descricao; }
		}
	
		public string TipoServico
		{
		    get { return _tipoServico; }
		}
	
		public string Parametros
		{
		    get { return _parametros; }
		}
	
		public string IpSolicitante
		{
		    get { return _ipSolicitante; }
		}
	
		/// <summary>
		/// Reads only the reader's current row. The caller must already have advanced the reader
		/// with Read and still owns it.
		/// </summary>
		internal static RelatorioLogViewChildInfo Get(SafeDataReader dr)
		    {
			return new RelatorioLogViewChildInfo(dr);
		    }
	
		private RelatorioLogViewChildInfo(SafeDataReader dr)
	    {
			Fetch(dr);
	    }
	
		private void Fetch(SafeDataReader dr)
		    {
			FetchObject(dr);
		        FetchChildren(dr);
		}
	
		private void FetchObject(SafeDataReader dr)
		    {
            try
            {
                // Null columns come back as SafeDataReader defaults. Any read error, such as a
                // missing or wrongly typed column, is rethrown as DataReaderException.
                _id = dr.GetGuid("Id");
                _servico = dr.GetString("Servico");
                _solicitacao = dr.GetSmartDate("Solicitacao", _solicitacao.EmptyIsMin, DateTimeKind.Local);
                _usuarioLogin = dr.GetString("UsuarioLogin");
                _resposta = dr.GetSmartDate("Resposta", _resposta.EmptyIsMin, DateTimeKind.Local);
                _tempoProcessamento = dr.GetDouble("TempoProcessamento");
                _descricao = dr.GetString("Descricao");
                _tipoServico = dr.GetString("TipoServico");
                _parametros = dr.GetString("Parametros");
                _ipSolicitante = dr.GetString("IpSolicitante");
            }
            catch (Exception ex) 
            {
                throw new DataReaderException(ex);
            }
		}
	
		private void FetchChildren(SafeDataReader dr)
		    {
		}
	}
}
