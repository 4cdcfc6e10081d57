/*
 * Business object for one pending outgoing e-mail record linked by ReclamacaoId. The
 * CytatorBusinessBase connector persists it through the stored procedures named in the Procedures
 * attribute and reads it through the view in the View attribute. Every property change goes
 * through SetValue, and CheckDataBaseRules sorts the database errors raised while saving.
 * TryGetUltimosNaoEnviados loads unsent records in batches.
 */
using System;
using System.Collections.Generic;
using CoreLibrary;
using CoreLibrary.Business;
using CoreLibrary.Connector;
using Csla;
using OtimizaCoreSF;

namespace PrincipalLibrary.Reclamacoes
{
    [Serializable]
    [Procedures(
         Add = "SAC_EmailPendenteEnvio_Add",
         Get = "SAC_EmailPendenteEnvio_Get",
         Update = "SAC_EmailPendenteEnvio_Update",
         Delete = "SAC_EmailPendenteEnvio_Delete"
         )]
    [View("SAC_EmailPendenteEnvio_View")]
     public class ReclamacaoPendenteEnvio : CytatorBusinessBase<ReclamacaoPendenteEnvio>
     {
        #region Attribute -------------------------------------------------------

/// <summary>
/// New instances get a fresh Id at construction, so an object has its key before it is first saved.
/// </summary>
private Guid _id = Guid.NewGuid();
private Guid _reclamacaoId = Guid.Empty;
private bool _enviado;
private string _falhaMotivo = string.Empty;
private string _assunto = string.Empty;
private string _corpoEmail = string.Empty;
private string _destinatario = string.Empty;
private Guid _reclamacaoComentarioDocumentoAnexoId = Guid.Empty;
/// <summary>
/// SmartDate(true) treats an empty date as the minimum date value. The Date and Text properties
/// below expose the same field as a DateTime and as text.
/// </summary>
private SmartDate _ultimaTentativaDataHora = new SmartDate(true);
private SmartDate _incluidoDataHora = new SmartDate(true);
 #endregion

 #region Properties -------------------------------------------------------

 #region Id
 [System.ComponentModel.DataObjectField(true, false)]
 [PrimaryKey]
  public Guid Id
  {
	get { return _id; }
	protected set { SetValue(value, ref _id, "Id"); }
  }
 #endregion

 #region ReclamacaoId
  public Guid ReclamacaoId
  {
	get { return _reclamacaoId; }
	set { SetValue(value, ref _reclamacaoId, "ReclamacaoId"); }
  }
 #endregion

 #region Enviado
  public bool Enviado
  {
	get { return _enviado; }
	set { SetValue(value, ref _enviado, "Enviado"); }
  }
 #endregion

 #region FalhaMotivo
 [StringMaxLength(255)]
  public string FalhaMotivo
  {
	get { return _falhaMotivo; }
	set { SetValue(value, ref _falhaMotivo, true, "FalhaMotivo"); }
  }
 #endregion

 #region Assunto
 [StringMaxLength(255)]
  public string Assunto
  {
	get { return _assunto; }
	set { SetValue(value, ref _assunto, true, "Assunto"); }
  }
 #endregion

 #region CorpoEmail
  public string CorpoEmail
  {
	get { return _corpoEmail; }
	set { SetValue(value, ref _corpoEmail, true, "CorpoEmail"); }
  }
 #endregion

 #region Destinatario
 [StringMaxLength(255)]
  public string Destinatario
  {
	get { return _destinatario; }
	set { SetValue(value, ref _destinatario, true, "Destinatario"); }
  }
 #endregion

 #region ReclamacaoComentarioDocumentoAnexoId
  public Guid ReclamacaoComentarioDocumentoAnexoId
  {
	get { return _reclamacaoComentarioDocumentoAnexoId; }
	set { SetValue(value, ref _reclamacaoComentarioDocumentoAnexoId, "ReclamacaoComentarioDocumentoAnexoId"); }
  }
 #endregion

 #region UltimaTentativaDataHora
  public DateTime UltimaTentativaDataHora
  {
	  get { return _ultimaTentativaDataHora.Date; }
	  set { SetValue(value, ref _ultimaTentativaDataHora, "UltimaTentativaDataHora"); }
  }

  /// <summary>
  /// Text view of the same field as UltimaTentativaDataHora. Ignore keeps it out of the connector
  /// mapping, so the column is not mapped twice.
  /// </summary>
  [CoreLibrary.Connector.Ignore]
  public string UltimaTentativaDataHoraString
  {
	  get { return _ultimaTentativaDataHora.Text; }
	  set { SetValue(value, ref _ultimaTentativaDataHora, "UltimaTentativaDataHoraString"); }
  } 
 #endregion

 #region IncluidoDataHora
  [GetOnly]
  public DateTime IncluidoDataHora
  {
	  get { return _incluidoDataHora.Date; }
	  set { SetValue(value, ref _incluidoDataHora, "IncluidoDataHora"); }
  }

  [CoreLibrary.Connector.Ignore]
  public string IncluidoDataHoraString
  {
	  get { return _incluidoDataHora.Text; }
	  set { SetValue(value, ref _incluidoDataHora, "IncluidoDataHoraString"); }
  } 
 #endregion

 
 #endregion
        #region Méotodos essenciais
         protected ReclamacaoPendenteEnvio() { /* Force the use of the Factory */ }

         protected override object GetIdValue()
         {
            return _id;
         }
         #endregion

        #region Connector -------------------------------------------------------

        /// <summary>
        /// Each call returns a new connector built on the principal connection settings.
        /// </summary>
        public override CytatorSqlConnector GetConnector()
        {
             return new CytatorSqlConnector(CoreDatabase.PrincipalConnections);
        }

        #endregion

        #region Exceptions --------------------------------------------------------

        /// <summary>
        /// SQL Server reports number 50000 for a RAISERROR that carries message text, so those
        /// errors surface as validation failures holding the procedure's message. Any other
        /// database error is rethrown as it came.
        /// </summary>
        protected override void CheckDataBaseRules(CheckDatabaseRulesEventArgs e)
        {
            if (e.Exception.Number == 50000)
            {
                throw new DatabaseValidationException(e.Exception.Message);
            }
            else
            {
                throw e.Exception;
            }
        }

        #endregion

        #region Métodos customizados

        /// <summary>
        /// Returns at most 1000 unsent records ordered by UltimaTentativaDataHora. The filter and
        /// its parameter values come from ReclamacaoPendenteEnvioPesquisa with Enviado set to
        /// false, and TrySelect reports any failure in the returned Mensagem.
        /// </summary>
        public static Mensagem TryGetUltimosNaoEnviados(out List<ReclamacaoPendenteEnvio> businessObject)
        {
            //ordenar pela ultima tentativa para ver sempre o últimos... esquema de fila
            QueryOptions options = new QueryOptions { Top = 1000, OrderBy = "UltimaTentativaDataHora" };

            ReclamacaoPendenteEnvioPesquisa pesquisa = ReclamacaoPendenteEnvioPesquisa.New();
            pesquisa.Enviado = false;
            string filters; List<object> parameters;
            pesquisa.GetFilter(out filters, out parameters);

            return TrySelect(out businessObject, options, filters, parameters.ToArray());
        }

        #endregion
    }
}
