USE Principal
GO
CREATE TABLE dbo.Principal_GruposGerenciais (
	Id uniqueidentifier NOT NULL,
	Nome nvarchar(255) NOT NULL,
	Observacao nvarchar(max) NULL,
	ResponsavelNome nvarchar(255) NULL,
	ResponsavelTelefoneDDD nvarchar(3) NULL,
	ResponsavelTelefone nvarchar(9) NULL,
	NomeIdentificacaoRapida nvarchar(50) NOT NULL,
	CONSTRAINT PK_Principal_GruposGerenciais PRIMARY KEY (Id)
)
GO
CREATE VIEW dbo.Principal_GruposGerenciais_View AS
SELECT Id, Nome, Observacao, ResponsavelNome, ResponsavelTelefoneDDD, ResponsavelTelefone, NomeIdentificacaoRapida
FROM dbo.Principal_GruposGerenciais
GO
CREATE PROCEDURE dbo.Principal_GruposGerenciais_Get
	@Id uniqueidentifier
AS
BEGIN
	SET NOCOUNT ON
	SELECT Id, Nome, Observacao, ResponsavelNome, ResponsavelTelefoneDDD, ResponsavelTelefone, NomeIdentificacaoRapida
	FROM dbo.Principal_GruposGerenciais WHERE Id = @Id
END
GO
CREATE PROCEDURE dbo.Principal_GruposGerenciais_Add
	@Id uniqueidentifier,
	@Nome nvarchar(255),
	@Observacao nvarchar(max) = NULL,
	@ResponsavelNome nvarchar(255) = NULL,
	@ResponsavelTelefoneDDD nvarchar(3) = NULL,
	@ResponsavelTelefone nvarchar(9) = NULL,
	@NomeIdentificacaoRapida nvarchar(50)
AS
BEGIN
	INSERT INTO dbo.Principal_GruposGerenciais (Id, Nome, Observacao, ResponsavelNome, ResponsavelTelefoneDDD, ResponsavelTelefone, NomeIdentificacaoRapida)
	VALUES (@Id, @Nome, @Observacao, @ResponsavelNome, @ResponsavelTelefoneDDD, @ResponsavelTelefone, @NomeIdentificacaoRapida)
END
GO
CREATE PROCEDURE dbo.Principal_GruposGerenciais_Update
	@Id uniqueidentifier,
	@Nome nvarchar(255),
	@Observacao nvarchar(max) = NULL,
	@ResponsavelNome nvarchar(255) = NULL,
	@ResponsavelTelefoneDDD nvarchar(3) = NULL,
	@ResponsavelTelefone nvarchar(9) = NULL,
	@NomeIdentificacaoRapida nvarchar(50)
AS
BEGIN
	UPDATE dbo.Principal_GruposGerenciais SET Nome = @Nome, Observacao = @Observacao, ResponsavelNome = @ResponsavelNome,
		ResponsavelTelefoneDDD = @ResponsavelTelefoneDDD, ResponsavelTelefone = @ResponsavelTelefone, NomeIdentificacaoRapida = @NomeIdentificacaoRapida
	WHERE Id = @Id
END
GO
CREATE PROCEDURE dbo.Principal_GruposGerenciais_Delete
	@Id uniqueidentifier
AS
BEGIN
	DELETE FROM dbo.Principal_GruposGerenciais WHERE Id = @Id
END
GO
CREATE PROCEDURE dbo.Principal_GruposGerenciais_GetListValue
AS
BEGIN
	SET NOCOUNT ON
	SELECT Id, Nome FROM dbo.Principal_GruposGerenciais ORDER BY Nome
END
GO
