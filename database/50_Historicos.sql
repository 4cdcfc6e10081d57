USE Historico
GO
CREATE TABLE dbo.Historicos (
	Id uniqueidentifier NOT NULL,
	Principal_GruposGerenciais_Id uniqueidentifier NULL,
	Objeto nvarchar(255) NULL,
	Identificador uniqueidentifier NULL,
	RegistroDataHora datetime NULL,
	Operacao nvarchar(50) NULL,
	Usuario nvarchar(255) NULL,
	PropriedadeNome nvarchar(255) NULL,
	CampoNome nvarchar(255) NULL,
	ValorAnterior nvarchar(4000) NULL,
	ValorAtual nvarchar(4000) NULL,
	VersaoAplicacao nvarchar(15) NULL,
	EmpresaId uniqueidentifier NULL,
	OrgaoId uniqueidentifier NULL,
	CONSTRAINT PK_Historicos PRIMARY KEY (Id)
)
GO
CREATE INDEX IX_Historicos_Identificador ON dbo.Historicos (Identificador)
GO
CREATE VIEW dbo.Historico_View AS
SELECT Id, Principal_GruposGerenciais_Id, Objeto, Identificador, RegistroDataHora, Operacao, Usuario, PropriedadeNome, CampoNome,
	ValorAnterior, ValorAtual, VersaoAplicacao, EmpresaId, OrgaoId
FROM dbo.Historicos
GO
CREATE PROCEDURE dbo.Historicos_Add
	@Id uniqueidentifier,
	@Principal_GruposGerenciais_Id uniqueidentifier = NULL,
	@Objeto nvarchar(255) = NULL,
	@Identificador uniqueidentifier = NULL,
	@RegistroDataHora datetime = NULL,
	@Operacao nvarchar(50) = NULL,
	@Usuario nvarchar(255) = NULL,
	@PropriedadeNome nvarchar(255) = NULL,
	@CampoNome nvarchar(255) = NULL,
	@ValorAnterior nvarchar(4000) = NULL,
	@ValorAtual nvarchar(4000) = NULL,
	@VersaoAplicacao nvarchar(15) = NULL,
	@EmpresaId uniqueidentifier = NULL,
	@OrgaoId uniqueidentifier = NULL
AS
BEGIN
	INSERT INTO dbo.Historicos (Id, Principal_GruposGerenciais_Id, Objeto, Identificador, RegistroDataHora, Operacao, Usuario, PropriedadeNome,
		CampoNome, ValorAnterior, ValorAtual, VersaoAplicacao, EmpresaId, OrgaoId)
	VALUES (@Id, @Principal_GruposGerenciais_Id, @Objeto, @Identificador, ISNULL(@RegistroDataHora, GETDATE()), @Operacao, @Usuario, @PropriedadeNome,
		@CampoNome, @ValorAnterior, @ValorAtual, @VersaoAplicacao, @EmpresaId, @OrgaoId)
END
GO
CREATE PROCEDURE dbo.Historicos_Delete
	@Id uniqueidentifier
AS
BEGIN
	DELETE FROM dbo.Historicos WHERE Id = @Id
END
GO
USE Principal
GO
CREATE VIEW dbo.Historico_View AS
SELECT Id, Principal_GruposGerenciais_Id, Objeto, Identificador, RegistroDataHora, Operacao, Usuario, PropriedadeNome, CampoNome,
	ValorAnterior, ValorAtual, VersaoAplicacao, EmpresaId, OrgaoId
FROM Historico.dbo.Historicos
GO
