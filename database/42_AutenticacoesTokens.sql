USE Principal
GO
CREATE TABLE dbo.Principal_AutenticacoesTokens (
	Id uniqueidentifier NOT NULL,
	AutenticacaoId uniqueidentifier NULL,
	EmpresaId uniqueidentifier NULL,
	Login nvarchar(50) NOT NULL,
	PerfilId uniqueidentifier NULL,
	ExpiracaoDataHora datetime NOT NULL,
	IncluidoDataHora datetime NOT NULL,
	UltimaAlteracaoDataHora datetime NOT NULL,
	Token nvarchar(max) NULL,
	CONSTRAINT PK_Principal_AutenticacoesTokens PRIMARY KEY (Id)
)
GO
CREATE VIEW dbo.Principal_AutenticacoesTokens_View AS
SELECT Id, AutenticacaoId, EmpresaId, Login, PerfilId, ExpiracaoDataHora, IncluidoDataHora, UltimaAlteracaoDataHora, Token
FROM dbo.Principal_AutenticacoesTokens
GO
CREATE PROCEDURE dbo.Principal_AutenticacoesTokens_Get
	@Id uniqueidentifier
AS
BEGIN
	SET NOCOUNT ON
	SELECT * FROM dbo.Principal_AutenticacoesTokens_View WHERE Id = @Id
END
GO
CREATE PROCEDURE dbo.Principal_AutenticacoesTokens_Add
	@Id uniqueidentifier,
	@AutenticacaoId uniqueidentifier = NULL,
	@EmpresaId uniqueidentifier = NULL,
	@Login nvarchar(50),
	@PerfilId uniqueidentifier = NULL,
	@ExpiracaoDataHora datetime,
	@IncluidoDataHora datetime,
	@UltimaAlteracaoDataHora datetime,
	@Token nvarchar(max) = NULL
AS
BEGIN
	INSERT INTO dbo.Principal_AutenticacoesTokens (Id, AutenticacaoId, EmpresaId, Login, PerfilId, ExpiracaoDataHora, IncluidoDataHora, UltimaAlteracaoDataHora, Token)
	VALUES (@Id, @AutenticacaoId, @EmpresaId, @Login, @PerfilId, @ExpiracaoDataHora, @IncluidoDataHora, @UltimaAlteracaoDataHora, @Token)
END
GO
CREATE PROCEDURE dbo.Principal_AutenticacoesTokens_Update
	@Id uniqueidentifier,
	@AutenticacaoId uniqueidentifier = NULL,
	@EmpresaId uniqueidentifier = NULL,
	@Login nvarchar(50),
	@PerfilId uniqueidentifier = NULL,
	@ExpiracaoDataHora datetime,
	@IncluidoDataHora datetime,
	@UltimaAlteracaoDataHora datetime,
	@Token nvarchar(max) = NULL
AS
BEGIN
	UPDATE dbo.Principal_AutenticacoesTokens SET AutenticacaoId = @AutenticacaoId, EmpresaId = @EmpresaId, Login = @Login, PerfilId = @PerfilId,
		ExpiracaoDataHora = @ExpiracaoDataHora, IncluidoDataHora = @IncluidoDataHora, UltimaAlteracaoDataHora = @UltimaAlteracaoDataHora, Token = @Token
	WHERE Id = @Id
END
GO
CREATE PROCEDURE dbo.Principal_AutenticacoesTokens_Delete
	@Id uniqueidentifier
AS
BEGIN
	DELETE FROM dbo.Principal_AutenticacoesTokens WHERE Id = @Id
END
GO
