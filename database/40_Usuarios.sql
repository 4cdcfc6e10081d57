USE Principal
GO
CREATE TABLE dbo.Principal_Usuarios (
	Id uniqueidentifier NOT NULL,
	Nome nvarchar(255) NOT NULL,
	Funcao nvarchar(50) NULL,
	Email nvarchar(64) NULL,
	Descricao nvarchar(255) NULL,
	DataCriacao datetime NULL,
	UltimaVisita datetime NULL,
	Ativo bit NOT NULL CONSTRAINT DF_Principal_Usuarios_Ativo DEFAULT (1),
	Cpf nvarchar(14) NOT NULL,
	DataNascimento datetime NULL,
	MotivoBloqueio nvarchar(50) NULL,
	UltimaAlteracaoDataHora datetime NULL,
	TelefoneDDD nvarchar(3) NULL,
	Telefone nvarchar(20) NULL,
	Senha nvarchar(255) NULL,
	Administrador bit NOT NULL CONSTRAINT DF_Principal_Usuarios_Administrador DEFAULT (0),
	CONSTRAINT PK_Principal_Usuarios PRIMARY KEY (Id),
	CONSTRAINT IX_Principal_Usuarios_Cpf UNIQUE (Cpf)
)
GO
CREATE VIEW dbo.Principal_Usuarios_View AS
SELECT Id, Nome, Funcao, Email, Descricao, DataCriacao, UltimaVisita, Ativo, Cpf, DataNascimento, MotivoBloqueio,
	UltimaAlteracaoDataHora, TelefoneDDD, Telefone
FROM dbo.Principal_Usuarios
GO
CREATE PROCEDURE dbo.Principal_Usuarios_Get
	@Id uniqueidentifier
AS
BEGIN
	SET NOCOUNT ON
	SELECT * FROM dbo.Principal_Usuarios_View WHERE Id = @Id
END
GO
CREATE PROCEDURE dbo.Principal_Usuarios_Add
	@Id uniqueidentifier,
	@Nome nvarchar(255),
	@Funcao nvarchar(50) = NULL,
	@Email nvarchar(64) = NULL,
	@Descricao nvarchar(255) = NULL,
	@DataCriacao datetime = NULL,
	@UltimaVisita datetime = NULL,
	@Ativo bit = 1,
	@Cpf nvarchar(14),
	@DataNascimento datetime = NULL,
	@MotivoBloqueio nvarchar(50) = NULL,
	@UltimaAlteracaoDataHora datetime = NULL,
	@TelefoneDDD nvarchar(3) = NULL,
	@Telefone nvarchar(20) = NULL
AS
BEGIN
	INSERT INTO dbo.Principal_Usuarios (Id, Nome, Funcao, Email, Descricao, DataCriacao, UltimaVisita, Ativo, Cpf, DataNascimento,
		MotivoBloqueio, UltimaAlteracaoDataHora, TelefoneDDD, Telefone)
	VALUES (@Id, @Nome, @Funcao, @Email, @Descricao, @DataCriacao, @UltimaVisita, @Ativo, @Cpf, @DataNascimento,
		@MotivoBloqueio, @UltimaAlteracaoDataHora, @TelefoneDDD, @Telefone)
END
GO
CREATE PROCEDURE dbo.Principal_Usuarios_Update
	@Id uniqueidentifier,
	@Nome nvarchar(255),
	@Funcao nvarchar(50) = NULL,
	@Email nvarchar(64) = NULL,
	@Descricao nvarchar(255) = NULL,
	@DataCriacao datetime = NULL,
	@UltimaVisita datetime = NULL,
	@Ativo bit = 1,
	@Cpf nvarchar(14),
	@DataNascimento datetime = NULL,
	@MotivoBloqueio nvarchar(50) = NULL,
	@UltimaAlteracaoDataHora datetime = NULL,
	@TelefoneDDD nvarchar(3) = NULL,
	@Telefone nvarchar(20) = NULL
AS
BEGIN
	UPDATE dbo.Principal_Usuarios SET Nome = @Nome, Funcao = @Funcao, Email = @Email, Descricao = @Descricao, DataCriacao = @DataCriacao,
		UltimaVisita = @UltimaVisita, Ativo = @Ativo, Cpf = @Cpf, DataNascimento = @DataNascimento, MotivoBloqueio = @MotivoBloqueio,
		UltimaAlteracaoDataHora = @UltimaAlteracaoDataHora, TelefoneDDD = @TelefoneDDD, Telefone = @Telefone
	WHERE Id = @Id
END
GO
CREATE PROCEDURE dbo.Principal_Usuarios_Delete
	@Id uniqueidentifier
AS
BEGIN
	DELETE FROM dbo.Principal_Usuarios WHERE Id = @Id
END
GO
CREATE PROCEDURE dbo.Principal_Usuarios_AlterarSenha
	@UsuarioId uniqueidentifier,
	@SenhaAtual nvarchar(255),
	@NovaSenha nvarchar(255)
AS
BEGIN
	SET NOCOUNT ON
	IF NOT EXISTS (SELECT Id FROM dbo.Principal_Usuarios WHERE Id = @UsuarioId)
	BEGIN
		RAISERROR('Usuário não encontrado.', 16, 1)
		RETURN
	END
	IF EXISTS (SELECT Id FROM dbo.Principal_Usuarios WHERE Id = @UsuarioId AND Senha IS NOT NULL AND Senha <> @SenhaAtual)
	BEGIN
		RAISERROR('A senha atual não confere.', 16, 1)
		RETURN
	END
	UPDATE dbo.Principal_Usuarios SET Senha = @NovaSenha WHERE Id = @UsuarioId
END
GO
