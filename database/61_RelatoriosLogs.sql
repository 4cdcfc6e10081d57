USE Principal
GO
CREATE TABLE dbo.Principal_RelatorioLog (
	Id uniqueidentifier NOT NULL,
	Servico nvarchar(50) NOT NULL,
	Solicitacao datetime NULL,
	UsuarioLogin nvarchar(30) NOT NULL,
	Resposta datetime NULL,
	TempoProcessamento float NOT NULL CONSTRAINT DF_Principal_RelatorioLog_TempoProcessamento DEFAULT (0),
	Descricao nvarchar(max) NULL,
	TipoServico nvarchar(30) NULL,
	Parametros nvarchar(max) NULL,
	IpSolicitante nvarchar(45) NULL,
	CONSTRAINT PK_Principal_RelatorioLog PRIMARY KEY (Id)
)
GO
CREATE VIEW dbo.Principal_RelatorioLog_View AS
SELECT Id, Servico, Solicitacao, UsuarioLogin, Resposta, TempoProcessamento, Descricao, TipoServico, Parametros, IpSolicitante
FROM dbo.Principal_RelatorioLog
GO
CREATE PROCEDURE dbo.Principal_RelatorioLog_Get
	@Id uniqueidentifier
AS
BEGIN
	SET NOCOUNT ON
	SELECT Id, Servico, Solicitacao, UsuarioLogin, Resposta, TempoProcessamento, Descricao, TipoServico, Parametros, IpSolicitante
	FROM dbo.Principal_RelatorioLog WHERE Id = @Id
END
GO
CREATE PROCEDURE dbo.Principal_RelatorioLog_Add
	@Id uniqueidentifier,
	@Servico nvarchar(50),
	@Solicitacao datetime = NULL,
	@UsuarioLogin nvarchar(30),
	@Resposta datetime = NULL,
	@TempoProcessamento float = 0,
	@Descricao nvarchar(max) = NULL,
	@TipoServico nvarchar(30) = NULL,
	@Parametros nvarchar(max) = NULL,
	@IpSolicitante nvarchar(45) = NULL
AS
BEGIN
	INSERT INTO dbo.Principal_RelatorioLog (Id, Servico, Solicitacao, UsuarioLogin, Resposta, TempoProcessamento, Descricao, TipoServico, Parametros, IpSolicitante)
	VALUES (@Id, @Servico, @Solicitacao, @UsuarioLogin, @Resposta, @TempoProcessamento, @Descricao, @TipoServico, @Parametros, @IpSolicitante)
END
GO
CREATE PROCEDURE dbo.Principal_RelatorioLog_Update
	@Id uniqueidentifier,
	@Servico nvarchar(50),
	@Solicitacao datetime = NULL,
	@UsuarioLogin nvarchar(30),
	@Resposta datetime = NULL,
	@TempoProcessamento float = 0,
	@Descricao nvarchar(max) = NULL,
	@TipoServico nvarchar(30) = NULL,
	@Parametros nvarchar(max) = NULL,
	@IpSolicitante nvarchar(45) = NULL
AS
BEGIN
	UPDATE dbo.Principal_RelatorioLog SET Servico = @Servico, Solicitacao = @Solicitacao, UsuarioLogin = @UsuarioLogin, Resposta = @Resposta,
		TempoProcessamento = @TempoProcessamento, Descricao = @Descricao, TipoServico = @TipoServico, Parametros = @Parametros,
		IpSolicitante = @IpSolicitante
	WHERE Id = @Id
END
GO
CREATE PROCEDURE dbo.Principal_RelatorioLog_Delete
	@Id uniqueidentifier
AS
BEGIN
	DELETE FROM dbo.Principal_RelatorioLog WHERE Id = @Id
END
GO
