USE Principal
GO
CREATE TABLE dbo.Financeiro_EmpresaCnaeServicos (
	Id uniqueidentifier NOT NULL,
	CnaeId uniqueidentifier NOT NULL,
	Codigo nvarchar(20) NOT NULL,
	Descricao nvarchar(300) NOT NULL,
	ItemListaServico nvarchar(5) NOT NULL,
	DescricaoSubItem nvarchar(300) NULL,
	Aliquota decimal(18,4) NOT NULL CONSTRAINT DF_Financeiro_EmpresaCnaeServicos_Aliquota DEFAULT (0),
	Ativo bit NOT NULL CONSTRAINT DF_Financeiro_EmpresaCnaeServicos_Ativo DEFAULT (1),
	RetemPCC bit NOT NULL CONSTRAINT DF_Financeiro_EmpresaCnaeServicos_RetemPCC DEFAULT (0),
	RetemIR bit NOT NULL CONSTRAINT DF_Financeiro_EmpresaCnaeServicos_RetemIR DEFAULT (0),
	CONSTRAINT PK_Financeiro_EmpresaCnaeServicos PRIMARY KEY (Id),
	CONSTRAINT IX_Financeiro_EmpresaCnaeServicos_CnaeId_Codigo_Descricao UNIQUE (CnaeId, Codigo, Descricao)
)
GO
CREATE VIEW dbo.Financeiro_EmpresaCnaeServicos_View AS
SELECT s.Id, s.CnaeId, s.Codigo, c.CodigoCnaeDescricao, s.Descricao, s.ItemListaServico, s.DescricaoSubItem,
	s.Aliquota, s.Ativo, s.RetemPCC, s.RetemIR, c.UnidadeOrganizacionalId
FROM dbo.Financeiro_EmpresaCnaeServicos s
LEFT JOIN dbo.Financeiro_EmpresaCnae c ON c.Id = s.CnaeId
GO
CREATE PROCEDURE dbo.Financeiro_EmpresaCnaeServicos_Get
	@Id uniqueidentifier
AS
BEGIN
	SET NOCOUNT ON
	SELECT Id, CnaeId, Codigo, Descricao, ItemListaServico, DescricaoSubItem, Aliquota, Ativo, RetemPCC, RetemIR
	FROM dbo.Financeiro_EmpresaCnaeServicos WHERE Id = @Id
END
GO
CREATE PROCEDURE dbo.Financeiro_EmpresaCnaeServicos_Add
	@Id uniqueidentifier,
	@CnaeId uniqueidentifier,
	@Codigo nvarchar(20),
	@Descricao nvarchar(300),
	@ItemListaServico nvarchar(5),
	@DescricaoSubItem nvarchar(300) = NULL,
	@Aliquota decimal(18,4) = 0,
	@Ativo bit = 1,
	@RetemPCC bit = 0,
	@RetemIR bit = 0
AS
BEGIN
	INSERT INTO dbo.Financeiro_EmpresaCnaeServicos (Id, CnaeId, Codigo, Descricao, ItemListaServico, DescricaoSubItem, Aliquota, Ativo, RetemPCC, RetemIR)
	VALUES (@Id, @CnaeId, @Codigo, @Descricao, @ItemListaServico, @DescricaoSubItem, @Aliquota, @Ativo, @RetemPCC, @RetemIR)
END
GO
CREATE PROCEDURE dbo.Financeiro_EmpresaCnaeServicos_Update
	@Id uniqueidentifier,
	@CnaeId uniqueidentifier,
	@Codigo nvarchar(20),
	@Descricao nvarchar(300),
	@ItemListaServico nvarchar(5),
	@DescricaoSubItem nvarchar(300) = NULL,
	@Aliquota decimal(18,4) = 0,
	@Ativo bit = 1,
	@RetemPCC bit = 0,
	@RetemIR bit = 0
AS
BEGIN
	UPDATE dbo.Financeiro_EmpresaCnaeServicos SET CnaeId = @CnaeId, Codigo = @Codigo, Descricao = @Descricao, ItemListaServico = @ItemListaServico,
		DescricaoSubItem = @DescricaoSubItem, Aliquota = @Aliquota, Ativo = @Ativo, RetemPCC = @RetemPCC, RetemIR = @RetemIR
	WHERE Id = @Id
END
GO
CREATE PROCEDURE dbo.Financeiro_EmpresaCnaeServicos_Delete
	@Id uniqueidentifier
AS
BEGIN
	DELETE FROM dbo.Financeiro_EmpresaCnaeServicos WHERE Id = @Id
END
GO
CREATE PROCEDURE dbo.Financeiro_EmpresaCnaeServicos_GetListValue
AS
BEGIN
	SET NOCOUNT ON
	SELECT Id, CnaeId, Ativo, Descricao, Codigo, Aliquota
	FROM dbo.Financeiro_EmpresaCnaeServicos ORDER BY Descricao
END
GO
