USE Principal
GO
CREATE TABLE dbo.Principal_Autenticacoes (
	Id uniqueidentifier NOT NULL,
	EmpresaId uniqueidentifier NOT NULL,
	UsuarioId uniqueidentifier NULL,
	PerfilId uniqueidentifier NULL,
	Login nvarchar(50) NOT NULL,
	Senha nvarchar(255) NOT NULL,
	CONSTRAINT PK_Principal_Autenticacoes PRIMARY KEY (Id),
	CONSTRAINT IX_Principal_Autenticacoes_EmpresaId_UsuarioId UNIQUE (EmpresaId, UsuarioId),
	CONSTRAINT IX_Principal_Autenticacoes_Login UNIQUE (Login)
)
GO
CREATE VIEW dbo.Principal_Autenticacoes_View AS
SELECT a.Id, a.EmpresaId, c.CPF_CNPJ AS EmpresaCpfCnpj, c.Nome_RazaoSocial AS EmpresaNomeRazaoSocial, a.UsuarioId,
	u.Nome AS UsuarioNome, a.PerfilId, a.Login, u.Cpf AS UsuarioCpf, a.Senha
FROM dbo.Principal_Autenticacoes a
LEFT JOIN dbo.Principal_Contatos c ON c.Id = a.EmpresaId
LEFT JOIN dbo.Principal_Usuarios u ON u.Id = a.UsuarioId
GO
CREATE PROCEDURE dbo.Principal_Autenticacoes_Get
	@Id uniqueidentifier
AS
BEGIN
	SET NOCOUNT ON
	SELECT Id, EmpresaId, UsuarioId, PerfilId, Login, Senha FROM dbo.Principal_Autenticacoes WHERE Id = @Id
END
GO
CREATE PROCEDURE dbo.Principal_Autenticacoes_Add
	@Id uniqueidentifier,
	@EmpresaId uniqueidentifier,
	@UsuarioId uniqueidentifier = NULL,
	@PerfilId uniqueidentifier = NULL,
	@Login nvarchar(50),
	@Senha nvarchar(255)
AS
BEGIN
	IF ISNULL(LTRIM(RTRIM(@Login)), N'') = N''
	BEGIN
		RAISERROR('LoginNaoInformado', 16, 1)
		RETURN
	END
	IF ISNULL(@Senha, N'') = N''
	BEGIN
		RAISERROR('SenhaNaoInformada', 16, 1)
		RETURN
	END
	INSERT INTO dbo.Principal_Autenticacoes (Id, EmpresaId, UsuarioId, PerfilId, Login, Senha)
	VALUES (@Id, @EmpresaId, @UsuarioId, @PerfilId, @Login, @Senha)
END
GO
CREATE PROCEDURE dbo.Principal_Autenticacoes_Update
	@Id uniqueidentifier,
	@EmpresaId uniqueidentifier,
	@UsuarioId uniqueidentifier = NULL,
	@PerfilId uniqueidentifier = NULL,
	@Login nvarchar(50),
	@Senha nvarchar(255)
AS
BEGIN
	IF ISNULL(LTRIM(RTRIM(@Login)), N'') = N''
	BEGIN
		RAISERROR('LoginNaoInformado', 16, 1)
		RETURN
	END
	IF ISNULL(@Senha, N'') = N''
	BEGIN
		RAISERROR('SenhaNaoInformada', 16, 1)
		RETURN
	END
	UPDATE dbo.Principal_Autenticacoes SET EmpresaId = @EmpresaId, UsuarioId = @UsuarioId, PerfilId = @PerfilId, Login = @Login, Senha = @Senha
	WHERE Id = @Id
END
GO
CREATE PROCEDURE dbo.Principal_Autenticacoes_Delete
	@Id uniqueidentifier
AS
BEGIN
	DELETE FROM dbo.Principal_Autenticacoes WHERE Id = @Id
END
GO
