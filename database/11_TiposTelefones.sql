USE Principal
GO
CREATE TABLE dbo.Principal_TiposTelefone (
	Id uniqueidentifier NOT NULL,
	Principal_GruposGerenciaisId uniqueidentifier NOT NULL,
	Nome nvarchar(50) NOT NULL,
	Ativo bit NOT NULL CONSTRAINT DF_Principal_TiposTelefone_Ativo DEFAULT (1),
	CONSTRAINT PK_Principal_TiposTelefone PRIMARY KEY (Id),
	CONSTRAINT IX_Principal_TiposTelefone_Nome UNIQUE (Principal_GruposGerenciaisId, Nome),
	CONSTRAINT FK_Principal_TiposTelefone_Principal_GruposGerenciais FOREIGN KEY (Principal_GruposGerenciaisId) REFERENCES dbo.Principal_GruposGerenciais (Id)
)
GO
CREATE VIEW dbo.Principal_TiposTelefone_View AS
SELECT t.Id, t.Principal_GruposGerenciaisId, t.Nome, g.Nome AS Principal_GruposGerencialNome, t.Ativo
FROM dbo.Principal_TiposTelefone t
LEFT JOIN dbo.Principal_GruposGerenciais g ON g.Id = t.Principal_GruposGerenciaisId
GO
CREATE PROCEDURE dbo.Principal_TiposTelefone_Get
	@Id uniqueidentifier
AS
BEGIN
	SET NOCOUNT ON
	SELECT Id, Principal_GruposGerenciaisId, Nome, Ativo FROM dbo.Principal_TiposTelefone WHERE Id = @Id
END
GO
CREATE PROCEDURE dbo.Principal_TiposTelefone_Add
	@Id uniqueidentifier,
	@Principal_GruposGerenciaisId uniqueidentifier,
	@Nome nvarchar(50),
	@Ativo bit = 1
AS
BEGIN
	INSERT INTO dbo.Principal_TiposTelefone (Id, Principal_GruposGerenciaisId, Nome, Ativo)
	VALUES (@Id, @Principal_GruposGerenciaisId, @Nome, @Ativo)
END
GO
CREATE PROCEDURE dbo.Principal_TiposTelefone_Update
	@Id uniqueidentifier,
	@Principal_GruposGerenciaisId uniqueidentifier,
	@Nome nvarchar(50),
	@Ativo bit = 1
AS
BEGIN
	UPDATE dbo.Principal_TiposTelefone SET Principal_GruposGerenciaisId = @Principal_GruposGerenciaisId, Nome = @Nome, Ativo = @Ativo
	WHERE Id = @Id
END
GO
CREATE PROCEDURE dbo.Principal_TiposTelefone_Delete
	@Id uniqueidentifier
AS
BEGIN
	DELETE FROM dbo.Principal_TiposTelefone WHERE Id = @Id
END
GO
CREATE PROCEDURE dbo.Principal_TiposTelefone_GetList_Value
	@Principal_GruposGerenciaisId uniqueidentifier
AS
BEGIN
	SET NOCOUNT ON
	SELECT Id, Nome, Ativo FROM dbo.Principal_TiposTelefone
	WHERE Principal_GruposGerenciaisId = @Principal_GruposGerenciaisId
	ORDER BY Nome
END
GO
