USE Principal
GO
CREATE TABLE dbo.Principal_PerfisPermissoes (
	Id uniqueidentifier NOT NULL CONSTRAINT DF_Principal_PerfisPermissoes_Id DEFAULT (NEWID()),
	PerfilId uniqueidentifier NOT NULL,
	Permissao nvarchar(255) NOT NULL,
	InstanciaId uniqueidentifier NULL,
	CONSTRAINT PK_Principal_PerfisPermissoes PRIMARY KEY (Id)
)
GO
CREATE INDEX IX_Principal_PerfisPermissoes_PerfilId ON dbo.Principal_PerfisPermissoes (PerfilId)
GO
CREATE PROCEDURE dbo.Principal_Usuarios_Autenticar
	@Login nvarchar(50),
	@Senha nvarchar(255)
AS
BEGIN
	SET NOCOUNT ON
	DECLARE @UsuarioId uniqueidentifier
	DECLARE @PerfilId uniqueidentifier
	SELECT @UsuarioId = u.Id, @PerfilId = a.PerfilId
	FROM dbo.Principal_Autenticacoes a
	INNER JOIN dbo.Principal_Usuarios u ON u.Id = a.UsuarioId
	WHERE a.Login = @Login AND u.Senha = @Senha AND u.Ativo = 1
	SELECT u.Id, c.Principal_GrupoGerencialId AS GrupoGerencialId, u.Administrador
	FROM dbo.Principal_Autenticacoes a
	INNER JOIN dbo.Principal_Usuarios u ON u.Id = a.UsuarioId
	LEFT JOIN dbo.Principal_Contatos c ON c.Id = a.EmpresaId
	WHERE a.Login = @Login AND u.Id = @UsuarioId
	SELECT Permissao, InstanciaId FROM dbo.Principal_PerfisPermissoes WHERE PerfilId = @PerfilId
END
GO
