USE RestWSLog
GO
CREATE TABLE dbo.RestWebServiceLog (
	Id uniqueidentifier NOT NULL,
	ServidorNome nvarchar(255) NULL,
	ServidorAplicacaoNome nvarchar(255) NULL,
	ServidorAplicacaoVersao nvarchar(50) NULL,
	ClienteIp nvarchar(50) NULL,
	AutenticacaoId uniqueidentifier NULL,
	ClienteId uniqueidentifier NULL,
	AutenticacaoLogin nvarchar(255) NULL,
	ClienteAplicacaoNome nvarchar(255) NULL,
	ClienteAplicacaoVersao nvarchar(50) NULL,
	ClienteEstacaoNome nvarchar(255) NULL,
	ClienteVersaoSO nvarchar(255) NULL,
	SolicitacaoDataHora datetime NULL,
	RespostaDataHora datetime NULL,
	TempoProcessamento float NOT NULL CONSTRAINT DF_RestWebServiceLog_TempoProcessamento DEFAULT (0),
	RetornoCodigo int NOT NULL CONSTRAINT DF_RestWebServiceLog_RetornoCodigo DEFAULT (0),
	RetornoDescricao nvarchar(max) NULL,
	ErroCodigo int NOT NULL CONSTRAINT DF_RestWebServiceLog_ErroCodigo DEFAULT (0),
	ErroDescricao nvarchar(max) NULL,
	ErroStackTrace nvarchar(max) NULL,
	HttpCabecalhoSolicitacao nvarchar(max) NULL,
	HttpMensagemSolicitacao nvarchar(max) NULL,
	HttpCabecalhoResposta nvarchar(max) NULL,
	HttpMensagemResposta nvarchar(max) NULL,
	HttpUrlSolicitacao nvarchar(max) NULL,
	ConteudoSolicitacaoTamanho bigint NOT NULL CONSTRAINT DF_RestWebServiceLog_ConteudoSolicitacaoTamanho DEFAULT (0),
	ConteudoRespostaTamanho bigint NOT NULL CONSTRAINT DF_RestWebServiceLog_ConteudoRespostaTamanho DEFAULT (0),
	VerboHTTP nvarchar(10) NULL,
	MetodoWeb nvarchar(255) NULL,
	Provedor nvarchar(255) NULL,
	ProvedorMetodoWeb nvarchar(255) NULL,
	ProvedorMensagemSolicitacao nvarchar(max) NULL,
	ProvedorMensagemResposta nvarchar(max) NULL,
	ProvedorConteudoSolicitacaoTamanho bigint NOT NULL CONSTRAINT DF_RestWebServiceLog_ProvedorConteudoSolicitacaoTamanho DEFAULT (0),
	ProvedorConteudoRespostaTamanho bigint NOT NULL CONSTRAINT DF_RestWebServiceLog_ProvedorConteudoRespostaTamanho DEFAULT (0),
	ProvedorUrlSolicitacao nvarchar(max) NULL,
	ProvedorVerboHTTP nvarchar(10) NULL,
	TempoProcessamentoRemoto float NOT NULL CONSTRAINT DF_RestWebServiceLog_TempoProcessamentoRemoto DEFAULT (0),
	Placa nvarchar(20) NULL,
	CONSTRAINT PK_RestWebServiceLog PRIMARY KEY (Id)
)
GO
CREATE INDEX IX_RestWebServiceLog_SolicitacaoDataHora ON dbo.RestWebServiceLog (SolicitacaoDataHora)
GO
CREATE VIEW dbo.RestWebServiceLog_View AS
SELECT w.Id, w.ServidorNome, w.ServidorAplicacaoNome, w.ServidorAplicacaoVersao, w.ClienteIp, w.AutenticacaoId, w.ClienteId,
	w.AutenticacaoLogin, w.ClienteAplicacaoNome, w.ClienteAplicacaoVersao, w.ClienteEstacaoNome, w.ClienteVersaoSO,
	w.SolicitacaoDataHora, w.RespostaDataHora, w.TempoProcessamento, w.RetornoCodigo, w.RetornoDescricao, w.ErroCodigo,
	w.ErroDescricao, w.ErroStackTrace, w.HttpMensagemSolicitacao, w.HttpMensagemResposta, w.HttpUrlSolicitacao,
	w.ConteudoSolicitacaoTamanho, w.ConteudoRespostaTamanho, w.VerboHTTP, w.MetodoWeb, w.Provedor, w.ProvedorMetodoWeb,
	w.ProvedorMensagemSolicitacao, w.ProvedorMensagemResposta, w.ProvedorConteudoSolicitacaoTamanho,
	w.ProvedorConteudoRespostaTamanho, w.ProvedorUrlSolicitacao, w.ProvedorVerboHTTP, w.TempoProcessamentoRemoto,
	a.Login, c.CPF_CNPJ, c.Nome_RazaoSocial, u.Cpf, u.Nome, c.UF,
	CAST(CASE WHEN LEN(ISNULL(w.ErroStackTrace, '')) > 0 THEN 1 ELSE 0 END AS bit) AS ExisteErroStackTrace
FROM dbo.RestWebServiceLog w
LEFT JOIN Principal.dbo.Principal_Autenticacoes a ON a.Id = w.AutenticacaoId
LEFT JOIN Principal.dbo.Principal_Contatos c ON c.Id = w.ClienteId
LEFT JOIN Principal.dbo.Principal_Usuarios u ON u.Id = a.UsuarioId
GO
CREATE PROCEDURE dbo.Storage_WebServiceLog_ObterNomeBanco
	@DataHora datetime = NULL,
	@DatabaseName varchar(50) = NULL OUTPUT
AS
BEGIN
	SET NOCOUNT ON
	SET @DatabaseName = DB_NAME()
END
GO
CREATE PROCEDURE dbo.Storage_WebServiceLog_Get
	@Id uniqueidentifier,
	@DataHoraReferencia datetime = NULL
AS
BEGIN
	SET NOCOUNT ON
	SELECT RetornoDescricao, ErroDescricao, ErroStackTrace, HttpUrlSolicitacao, HttpCabecalhoSolicitacao, HttpMensagemSolicitacao,
		HttpCabecalhoResposta, HttpMensagemResposta, ProvedorUrlSolicitacao, ProvedorMensagemSolicitacao, ProvedorMensagemResposta
	FROM dbo.RestWebServiceLog WHERE Id = @Id
END
GO
CREATE PROCEDURE dbo.Storage_WebServiceLog_Add
	@Id uniqueidentifier,
	@ServidorNome nvarchar(255) = NULL,
	@ServidorAplicacaoNome nvarchar(255) = NULL,
	@ServidorAplicacaoVersao nvarchar(50) = NULL,
	@ClienteIp nvarchar(50) = NULL,
	@AutenticacaoId uniqueidentifier = NULL,
	@ClienteId uniqueidentifier = NULL,
	@AutenticacaoLogin nvarchar(255) = NULL,
	@ClienteAplicacaoNome nvarchar(255) = NULL,
	@ClienteAplicacaoVersao nvarchar(50) = NULL,
	@ClienteEstacaoNome nvarchar(255) = NULL,
	@ClienteVersaoSO nvarchar(255) = NULL,
	@SolicitacaoDataHora datetime = NULL,
	@RespostaDataHora datetime = NULL,
	@TempoProcessamento float = 0,
	@RetornoCodigo int = 0,
	@RetornoDescricao nvarchar(max) = NULL,
	@ErroCodigo int = 0,
	@ErroDescricao nvarchar(max) = NULL,
	@ErroStackTrace nvarchar(max) = NULL,
	@HttpCabecalhoSolicitacao nvarchar(max) = NULL,
	@HttpMensagemSolicitacao nvarchar(max) = NULL,
	@HttpCabecalhoResposta nvarchar(max) = NULL,
	@HttpMensagemResposta nvarchar(max) = NULL,
	@HttpUrlSolicitacao nvarchar(max) = NULL,
	@ConteudoSolicitacaoTamanho bigint = 0,
	@ConteudoRespostaTamanho bigint = 0,
	@VerboHTTP nvarchar(10) = NULL,
	@MetodoWeb nvarchar(255) = NULL,
	@Provedor nvarchar(255) = NULL,
	@ProvedorMetodoWeb nvarchar(255) = NULL,
	@ProvedorMensagemSolicitacao nvarchar(max) = NULL,
	@ProvedorMensagemResposta nvarchar(max) = NULL,
	@ProvedorConteudoSolicitacaoTamanho bigint = 0,
	@ProvedorConteudoRespostaTamanho bigint = 0,
	@ProvedorUrlSolicitacao nvarchar(max) = NULL,
	@ProvedorVerboHTTP nvarchar(10) = NULL,
	@TempoProcessamentoRemoto float = 0,
	@Placa nvarchar(20) = NULL
AS
BEGIN
	INSERT INTO dbo.RestWebServiceLog (Id, ServidorNome, ServidorAplicacaoNome, ServidorAplicacaoVersao, ClienteIp, AutenticacaoId, ClienteId,
		AutenticacaoLogin, ClienteAplicacaoNome, ClienteAplicacaoVersao, ClienteEstacaoNome, ClienteVersaoSO, SolicitacaoDataHora,
		RespostaDataHora, TempoProcessamento, RetornoCodigo, RetornoDescricao, ErroCodigo, ErroDescricao, ErroStackTrace,
		HttpCabecalhoSolicitacao, HttpMensagemSolicitacao, HttpCabecalhoResposta, HttpMensagemResposta, HttpUrlSolicitacao,
		ConteudoSolicitacaoTamanho, ConteudoRespostaTamanho, VerboHTTP, MetodoWeb, Provedor, ProvedorMetodoWeb,
		ProvedorMensagemSolicitacao, ProvedorMensagemResposta, ProvedorConteudoSolicitacaoTamanho, ProvedorConteudoRespostaTamanho,
		ProvedorUrlSolicitacao, ProvedorVerboHTTP, TempoProcessamentoRemoto, Placa)
	VALUES (@Id, @ServidorNome, @ServidorAplicacaoNome, @ServidorAplicacaoVersao, @ClienteIp, @AutenticacaoId, @ClienteId,
		@AutenticacaoLogin, @ClienteAplicacaoNome, @ClienteAplicacaoVersao, @ClienteEstacaoNome, @ClienteVersaoSO, @SolicitacaoDataHora,
		@RespostaDataHora, @TempoProcessamento, @RetornoCodigo, @RetornoDescricao, @ErroCodigo, @ErroDescricao, @ErroStackTrace,
		@HttpCabecalhoSolicitacao, @HttpMensagemSolicitacao, @HttpCabecalhoResposta, @HttpMensagemResposta, @HttpUrlSolicitacao,
		@ConteudoSolicitacaoTamanho, @ConteudoRespostaTamanho, @VerboHTTP, @MetodoWeb, @Provedor, @ProvedorMetodoWeb,
		@ProvedorMensagemSolicitacao, @ProvedorMensagemResposta, @ProvedorConteudoSolicitacaoTamanho, @ProvedorConteudoRespostaTamanho,
		@ProvedorUrlSolicitacao, @ProvedorVerboHTTP, @TempoProcessamentoRemoto, @Placa)
END
GO
CREATE PROCEDURE dbo.Storage_WebServiceLog_Delete
	@ExcluirSomenteXml bit = 0
AS
BEGIN
	IF @ExcluirSomenteXml = 1
		UPDATE dbo.RestWebServiceLog SET HttpMensagemSolicitacao = NULL, HttpMensagemResposta = NULL,
			ProvedorMensagemSolicitacao = NULL, ProvedorMensagemResposta = NULL
		WHERE HttpMensagemSolicitacao IS NOT NULL OR HttpMensagemResposta IS NOT NULL
			OR ProvedorMensagemSolicitacao IS NOT NULL OR ProvedorMensagemResposta IS NOT NULL
	ELSE
		DELETE FROM dbo.RestWebServiceLog
END
GO
