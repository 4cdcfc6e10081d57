USE Principal
GO
CREATE TABLE dbo.Financeiro_EmpresaCnae (
	Id uniqueidentifier NOT NULL,
	CodigoCnae int NOT NULL,
	UnidadeOrganizacionalId uniqueidentifier NOT NULL,
	CodigoCnaeDescricao nvarchar(255) NOT NULL,
	Ativo bit NOT NULL CONSTRAINT DF_Financeiro_EmpresaCnae_Ativo DEFAULT (1),
	CONSTRAINT PK_Financeiro_EmpresaCnae PRIMARY KEY (Id),
	CONSTRAINT IX_Financeiro_EmpresaCnae_CodigoCnae_CodigoCnaeDescricao_UnidadeOrganizacionalId UNIQUE (CodigoCnae, CodigoCnaeDescricao, UnidadeOrganizacionalId),
	CONSTRAINT FK_Principal_UnidadesOrganizacionais_Financeiro_EmpresaCnae FOREIGN KEY (UnidadeOrganizacionalId) REFERENCES dbo.Principal_UnidadesOrganizacionais (Id)
)
GO
CREATE VIEW dbo.Financeiro_EmpresaCnae_View AS
SELECT Id, CodigoCnae, UnidadeOrganizacionalId, CodigoCnaeDescricao, Ativo
FROM dbo.Financeiro_EmpresaCnae
GO
CREATE PROCEDURE dbo.Financeiro_EmpresaCnae_Get
	@Id uniqueidentifier
AS
BEGIN
	SET NOCOUNT ON
	SELECT Id, CodigoCnae, UnidadeOrganizacionalId, CodigoCnaeDescricao, Ativo FROM dbo.Financeiro_EmpresaCnae WHERE Id = @Id
END
GO
CREATE PROCEDURE dbo.Financeiro_EmpresaCnae_Add
	@Id uniqueidentifier,
	@CodigoCnae int,
	@UnidadeOrganizacionalId uniqueidentifier,
	@CodigoCnaeDescricao nvarchar(255),
	@Ativo bit = 1
AS
BEGIN
	INSERT INTO dbo.Financeiro_EmpresaCnae (Id, CodigoCnae, UnidadeOrganizacionalId, CodigoCnaeDescricao, Ativo)
	VALUES (@Id, @CodigoCnae, @UnidadeOrganizacionalId, @CodigoCnaeDescricao, @Ativo)
END
GO
CREATE PROCEDURE dbo.Financeiro_EmpresaCnae_Update
	@Id uniqueidentifier,
	@CodigoCnae int,
	@UnidadeOrganizacionalId uniqueidentifier,
	@CodigoCnaeDescricao nvarchar(255),
	@Ativo bit = 1
AS
BEGIN
	UPDATE dbo.Financeiro_EmpresaCnae SET CodigoCnae = @CodigoCnae, UnidadeOrganizacionalId = @UnidadeOrganizacionalId,
		CodigoCnaeDescricao = @CodigoCnaeDescricao, Ativo = @Ativo
	WHERE Id = @Id
END
GO
CREATE PROCEDURE dbo.Financeiro_EmpresaCnae_Delete
	@Id uniqueidentifier
AS
BEGIN
	DELETE FROM dbo.Financeiro_EmpresaCnae WHERE Id = @Id
END
GO
CREATE PROCEDURE dbo.Financeiro_EmpresaCnae_GetListValue
AS
BEGIN
	SET NOCOUNT ON
	SELECT Id, UnidadeOrganizacionalId, Ativo, CodigoCnae, CodigoCnaeDescricao
	FROM dbo.Financeiro_EmpresaCnae ORDER BY CodigoCnaeDescricao
END
GO
