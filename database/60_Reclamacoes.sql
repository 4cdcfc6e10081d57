USE Principal
GO
CREATE TABLE dbo.SAC_Reclamacoes (
	Id uniqueidentifier NOT NULL,
	ContatoId uniqueidentifier NULL,
	Numero bigint NOT NULL,
	NumeroAbreviado nvarchar(50) NOT NULL,
	Tipo nvarchar(2) NOT NULL,
	ReclamacaoDataHora datetime NULL,
	Assunto nvarchar(255) NULL,
	Reclamante nvarchar(72) NULL,
	ReclamanteTelefoneDDD nvarchar(3) NULL,
	ReclamanteTelefone nvarchar(20) NULL,
	ReclamanteEmail nvarchar(255) NULL,
	ApelacaoReferencia nvarchar(50) NULL,
	EnviarEmailReclamante bit NOT NULL CONSTRAINT DF_SAC_Reclamacoes_EnviarEmailReclamante DEFAULT (0),
	UsuarioCriacaoLogin nvarchar(50) NULL,
	UsuarioCriacaoNome nvarchar(255) NULL,
	Situacao nvarchar(2) NOT NULL,
	IncluidoDataHora datetime NOT NULL CONSTRAINT DF_SAC_Reclamacoes_IncluidoDataHora DEFAULT (GETDATE()),
	UltimaAlteracaoDataHora datetime NOT NULL CONSTRAINT DF_SAC_Reclamacoes_UltimaAlteracaoDataHora DEFAULT (GETDATE()),
	ReclamanteCpfCnpj nvarchar(18) NULL,
	Inspecao bit NOT NULL CONSTRAINT DF_SAC_Reclamacoes_Inspecao DEFAULT (0),
	CONSTRAINT PK_SAC_Reclamacoes PRIMARY KEY (Id),
	CONSTRAINT IX_SAC_Reclamacoes_Numero UNIQUE (Numero)
)
GO
CREATE TABLE dbo.SAC_ReclamacoesNumeracao (
	Ano int NOT NULL,
	UltimoNumero bigint NOT NULL,
	CONSTRAINT PK_SAC_ReclamacoesNumeracao PRIMARY KEY (Ano)
)
GO
CREATE PROCEDURE dbo.SAC_Reclamacoes_Get
	@Id uniqueidentifier
AS
BEGIN
	SET NOCOUNT ON
	SELECT Id, ContatoId, Numero, NumeroAbreviado, Tipo, ReclamacaoDataHora, Assunto, Reclamante, ReclamanteTelefoneDDD,
		ReclamanteTelefone, ReclamanteEmail, ApelacaoReferencia, EnviarEmailReclamante, UsuarioCriacaoLogin, UsuarioCriacaoNome,
		Situacao, IncluidoDataHora, UltimaAlteracaoDataHora, ReclamanteCpfCnpj, Inspecao
	FROM dbo.SAC_Reclamacoes WHERE Id = @Id
END
GO
CREATE PROCEDURE dbo.SAC_Reclamacoes_Add
	@Id uniqueidentifier,
	@ContatoId uniqueidentifier = NULL,
	@Numero bigint = NULL OUTPUT,
	@NumeroAbreviado varchar(50) = NULL OUTPUT,
	@Tipo nvarchar(2),
	@ReclamacaoDataHora datetime = NULL,
	@Assunto nvarchar(255) = NULL,
	@Reclamante nvarchar(72) = NULL,
	@ReclamanteTelefoneDDD nvarchar(3) = NULL,
	@ReclamanteTelefone nvarchar(20) = NULL,
	@ReclamanteEmail nvarchar(255) = NULL,
	@ApelacaoReferencia nvarchar(50) = NULL,
	@EnviarEmailReclamante bit = 0,
	@UsuarioCriacaoLogin nvarchar(50) = NULL,
	@UsuarioCriacaoNome nvarchar(255) = NULL,
	@Situacao nvarchar(2),
	@ReclamanteCpfCnpj nvarchar(18) = NULL,
	@Inspecao bit = 0
AS
BEGIN
	SET NOCOUNT ON
	DECLARE @Ano int = YEAR(GETDATE())
	DECLARE @Sequencial bigint
	IF NOT EXISTS (SELECT Ano FROM dbo.SAC_ReclamacoesNumeracao WHERE Ano = @Ano)
		INSERT INTO dbo.SAC_ReclamacoesNumeracao (Ano, UltimoNumero) VALUES (@Ano, 0)
	UPDATE dbo.SAC_ReclamacoesNumeracao SET UltimoNumero = UltimoNumero + 1 WHERE Ano = @Ano
	SELECT @Sequencial = UltimoNumero FROM dbo.SAC_ReclamacoesNumeracao WHERE Ano = @Ano
	SET @Numero = CAST(@Ano AS bigint) * 1000000 + @Sequencial
	SET @NumeroAbreviado = CAST(@Sequencial AS varchar(20)) + '/' + CAST(@Ano AS varchar(4))
	INSERT INTO dbo.SAC_Reclamacoes (Id, ContatoId, Numero, NumeroAbreviado, Tipo, ReclamacaoDataHora, Assunto, Reclamante,
		ReclamanteTelefoneDDD, ReclamanteTelefone, ReclamanteEmail, ApelacaoReferencia, EnviarEmailReclamante, UsuarioCriacaoLogin,
		UsuarioCriacaoNome, Situacao, IncluidoDataHora, UltimaAlteracaoDataHora, ReclamanteCpfCnpj, Inspecao)
	VALUES (@Id, @ContatoId, @Numero, @NumeroAbreviado, @Tipo, @ReclamacaoDataHora, @Assunto, @Reclamante,
		@ReclamanteTelefoneDDD, @ReclamanteTelefone, @ReclamanteEmail, @ApelacaoReferencia, @EnviarEmailReclamante, @UsuarioCriacaoLogin,
		@UsuarioCriacaoNome, @Situacao, GETDATE(), GETDATE(), @ReclamanteCpfCnpj, @Inspecao)
END
GO
CREATE PROCEDURE dbo.SAC_Reclamacoes_Update
	@Id uniqueidentifier,
	@ContatoId uniqueidentifier = NULL,
	@Tipo nvarchar(2),
	@ReclamacaoDataHora datetime = NULL,
	@Assunto nvarchar(255) = NULL,
	@Reclamante nvarchar(72) = NULL,
	@ReclamanteTelefoneDDD nvarchar(3) = NULL,
	@ReclamanteTelefone nvarchar(20) = NULL,
	@ReclamanteEmail nvarchar(255) = NULL,
	@ApelacaoReferencia nvarchar(50) = NULL,
	@EnviarEmailReclamante bit = 0,
	@UsuarioCriacaoLogin nvarchar(50) = NULL,
	@UsuarioCriacaoNome nvarchar(255) = NULL,
	@Situacao nvarchar(2),
	@ReclamanteCpfCnpj nvarchar(18) = NULL,
	@Inspecao bit = 0
AS
BEGIN
	UPDATE dbo.SAC_Reclamacoes SET ContatoId = @ContatoId, Tipo = @Tipo, ReclamacaoDataHora = @ReclamacaoDataHora, Assunto = @Assunto,
		Reclamante = @Reclamante, ReclamanteTelefoneDDD = @ReclamanteTelefoneDDD, ReclamanteTelefone = @ReclamanteTelefone,
		ReclamanteEmail = @ReclamanteEmail, ApelacaoReferencia = @ApelacaoReferencia, EnviarEmailReclamante = @EnviarEmailReclamante,
		UsuarioCriacaoLogin = @UsuarioCriacaoLogin, UsuarioCriacaoNome = @UsuarioCriacaoNome, Situacao = @Situacao,
		UltimaAlteracaoDataHora = GETDATE(), ReclamanteCpfCnpj = @ReclamanteCpfCnpj, Inspecao = @Inspecao
	WHERE Id = @Id
END
GO
CREATE PROCEDURE dbo.SAC_Reclamacoes_Delete
	@Id uniqueidentifier
AS
BEGIN
	DELETE FROM dbo.SAC_Reclamacoes WHERE Id = @Id
END
GO
CREATE TABLE dbo.SAC_EmailPendenteEnvio (
	Id uniqueidentifier NOT NULL,
	ReclamacaoId uniqueidentifier NOT NULL,
	Enviado bit NOT NULL CONSTRAINT DF_SAC_EmailPendenteEnvio_Enviado DEFAULT (0),
	FalhaMotivo nvarchar(255) NULL,
	Assunto nvarchar(255) NULL,
	CorpoEmail nvarchar(max) NULL,
	Destinatario nvarchar(255) NULL,
	ReclamacaoComentarioDocumentoAnexoId uniqueidentifier NULL,
	UltimaTentativaDataHora datetime NULL,
	IncluidoDataHora datetime NOT NULL CONSTRAINT DF_SAC_EmailPendenteEnvio_IncluidoDataHora DEFAULT (GETDATE()),
	CONSTRAINT PK_SAC_EmailPendenteEnvio PRIMARY KEY (Id)
)
GO
CREATE VIEW dbo.SAC_EmailPendenteEnvio_View AS
SELECT Id, ReclamacaoId, Enviado, FalhaMotivo, Assunto, CorpoEmail, Destinatario, ReclamacaoComentarioDocumentoAnexoId,
	ReclamacaoComentarioDocumentoAnexoId AS ArquivoAnexoId, UltimaTentativaDataHora, IncluidoDataHora
FROM dbo.SAC_EmailPendenteEnvio
GO
CREATE PROCEDURE dbo.SAC_EmailPendenteEnvio_Get
	@Id uniqueidentifier
AS
BEGIN
	SET NOCOUNT ON
	SELECT Id, ReclamacaoId, Enviado, FalhaMotivo, Assunto, CorpoEmail, Destinatario, ReclamacaoComentarioDocumentoAnexoId,
		UltimaTentativaDataHora, IncluidoDataHora
	FROM dbo.SAC_EmailPendenteEnvio WHERE Id = @Id
END
GO
CREATE PROCEDURE dbo.SAC_EmailPendenteEnvio_Add
	@Id uniqueidentifier,
	@ReclamacaoId uniqueidentifier,
	@Enviado bit = 0,
	@FalhaMotivo nvarchar(255) = NULL,
	@Assunto nvarchar(255) = NULL,
	@CorpoEmail nvarchar(max) = NULL,
	@Destinatario nvarchar(255) = NULL,
	@ReclamacaoComentarioDocumentoAnexoId uniqueidentifier = NULL,
	@UltimaTentativaDataHora datetime = NULL
AS
BEGIN
	INSERT INTO dbo.SAC_EmailPendenteEnvio (Id, ReclamacaoId, Enviado, FalhaMotivo, Assunto, CorpoEmail, Destinatario,
		ReclamacaoComentarioDocumentoAnexoId, UltimaTentativaDataHora, IncluidoDataHora)
	VALUES (@Id, @ReclamacaoId, @Enviado, @FalhaMotivo, @Assunto, @CorpoEmail, @Destinatario,
		@ReclamacaoComentarioDocumentoAnexoId, @UltimaTentativaDataHora, GETDATE())
END
GO
CREATE PROCEDURE dbo.SAC_EmailPendenteEnvio_Update
	@Id uniqueidentifier,
	@ReclamacaoId uniqueidentifier,
	@Enviado bit = 0,
	@FalhaMotivo nvarchar(255) = NULL,
	@Assunto nvarchar(255) = NULL,
	@CorpoEmail nvarchar(max) = NULL,
	@Destinatario nvarchar(255) = NULL,
	@ReclamacaoComentarioDocumentoAnexoId uniqueidentifier = NULL,
	@UltimaTentativaDataHora datetime = NULL
AS
BEGIN
	UPDATE dbo.SAC_EmailPendenteEnvio SET ReclamacaoId = @ReclamacaoId, Enviado = @Enviado, FalhaMotivo = @FalhaMotivo, Assunto = @Assunto,
		CorpoEmail = @CorpoEmail, Destinatario = @Destinatario, ReclamacaoComentarioDocumentoAnexoId = @ReclamacaoComentarioDocumentoAnexoId,
		UltimaTentativaDataHora = @UltimaTentativaDataHora
	WHERE Id = @Id
END
GO
CREATE PROCEDURE dbo.SAC_EmailPendenteEnvio_Delete
	@Id uniqueidentifier
AS
BEGIN
	DELETE FROM dbo.SAC_EmailPendenteEnvio WHERE Id = @Id
END
GO
