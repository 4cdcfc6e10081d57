USE Principal
GO
CREATE TABLE dbo.Fiscal_NfseDescricoesAdicionais (
	ID uniqueidentifier NOT NULL,
	Ordem int NOT NULL CONSTRAINT DF_Fiscal_NfseDescricoesAdicionais_Ordem DEFAULT (0),
	Condicao nvarchar(255) NOT NULL,
	Descricao nvarchar(max) NOT NULL,
	Principal_UnidadesOrganizacionaisId uniqueidentifier NULL,
	Ativo bit NOT NULL CONSTRAINT DF_Fiscal_NfseDescricoesAdicionais_Ativo DEFAULT (1),
	CONSTRAINT PK_Fiscal_NfseDescricoesAdicionais PRIMARY KEY (ID)
)
GO
CREATE VIEW dbo.Fiscal_NfseDescricoesAdicionais_View AS
SELECT ID, Ordem, Condicao, Descricao, Principal_UnidadesOrganizacionaisId, Ativo
FROM dbo.Fiscal_NfseDescricoesAdicionais
GO
CREATE PROCEDURE dbo.Fiscal_NfseDescricoesAdicionais_Get
	@ID uniqueidentifier
AS
BEGIN
	SET NOCOUNT ON
	SELECT ID, Ordem, Condicao, Descricao, Principal_UnidadesOrganizacionaisId, Ativo
	FROM dbo.Fiscal_NfseDescricoesAdicionais WHERE ID = @ID
END
GO
CREATE PROCEDURE dbo.Fiscal_NfseDescricoesAdicionais_Add
	@ID uniqueidentifier,
	@Ordem int = 0,
	@Condicao nvarchar(255),
	@Descricao nvarchar(max),
	@Principal_UnidadesOrganizacionaisId uniqueidentifier = NULL,
	@Ativo bit = 1
AS
BEGIN
	INSERT INTO dbo.Fiscal_NfseDescricoesAdicionais (ID, Ordem, Condicao, Descricao, Principal_UnidadesOrganizacionaisId, Ativo)
	VALUES (@ID, @Ordem, @Condicao, @Descricao, @Principal_UnidadesOrganizacionaisId, @Ativo)
END
GO
CREATE PROCEDURE dbo.Fiscal_NfseDescricoesAdicionais_Update
	@ID uniqueidentifier,
	@Ordem int = 0,
	@Condicao nvarchar(255),
	@Descricao nvarchar(max),
	@Principal_UnidadesOrganizacionaisId uniqueidentifier = NULL,
	@Ativo bit = 1
AS
BEGIN
	UPDATE dbo.Fiscal_NfseDescricoesAdicionais SET Ordem = @Ordem, Condicao = @Condicao, Descricao = @Descricao,
		Principal_UnidadesOrganizacionaisId = @Principal_UnidadesOrganizacionaisId, Ativo = @Ativo
	WHERE ID = @ID
END
GO
CREATE PROCEDURE dbo.Fiscal_NfseDescricoesAdicionais_Delete
	@ID uniqueidentifier
AS
BEGIN
	DELETE FROM dbo.Fiscal_NfseDescricoesAdicionais WHERE ID = @ID
END
GO
