USE SqlLog
GO
CREATE TABLE dbo.SqlLog (
	Id uniqueidentifier NOT NULL,
	SolicitacaoDataHora datetime NULL,
	RespostaDataHora datetime NULL,
	TempoProcessamento real NULL,
	TempoProcessamentoFormatado nvarchar(50) NULL,
	NumeroRegistrosAfetados int NULL,
	RetornouDados bit NULL,
	BytesEnviados bigint NULL,
	BytesEnviadosFormatado nvarchar(50) NULL,
	BytesRecebidos bigint NULL,
	BytesRecebidosFormatado nvarchar(50) NULL,
	TempoExecucao bigint NULL,
	TempoExecucaoFormatado nvarchar(50) NULL,
	ConnectionId uniqueidentifier NULL,
	Transacional bit NULL,
	ConnectionString nvarchar(1000) NULL,
	ComandoTipo nvarchar(20) NULL,
	ComandoSql nvarchar(max) NULL,
	ComandoParametros nvarchar(max) NULL,
	ComandoDeConsulta nvarchar(max) NULL,
	NumeroChaveamentos tinyint NULL,
	ChaveamentosMotivosCodigos nvarchar(255) NULL,
	PilhaExecucao nvarchar(max) NULL,
	NomeAplicacao nvarchar(255) NULL,
	LoginUsuarioLogado nvarchar(255) NULL,
	ObjetoNome nvarchar(255) NULL,
	ServidorNome nvarchar(255) NULL,
	WebServiceLogId uniqueidentifier NULL,
	ComandoSolicitacaoDataHora datetime NULL,
	ComandoRespostaDataHora datetime NULL,
	ComandoTempoExecucao int NULL,
	ComandoTempoExecucaoFormatado nvarchar(50) NULL,
	CONSTRAINT PK_SqlLog PRIMARY KEY (Id)
)
GO
CREATE VIEW dbo.SqlLog_View AS
SELECT Id, SolicitacaoDataHora, RespostaDataHora, TempoProcessamento, TempoProcessamentoFormatado, NumeroRegistrosAfetados,
	RetornouDados, BytesEnviados, BytesEnviadosFormatado, BytesRecebidos, BytesRecebidosFormatado, TempoExecucao,
	TempoExecucaoFormatado, ConnectionId, Transacional, ConnectionString, ComandoTipo, ComandoSql, ComandoParametros,
	ComandoDeConsulta, NumeroChaveamentos, ChaveamentosMotivosCodigos, PilhaExecucao, NomeAplicacao, LoginUsuarioLogado,
	ObjetoNome, ServidorNome, WebServiceLogId, ComandoSolicitacaoDataHora, ComandoRespostaDataHora, ComandoTempoExecucao,
	ComandoTempoExecucaoFormatado, CAST(LEN(ISNULL(PilhaExecucao, '')) AS bigint) AS PossuiPilhaExecucao
FROM dbo.SqlLog
GO
