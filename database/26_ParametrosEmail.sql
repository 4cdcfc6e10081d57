USE Principal
GO
CREATE TABLE dbo.Principal_ParametrosEmail (
	Id uniqueidentifier NOT NULL,
	EmailDestinatarioPadrao nvarchar(255) NULL,
	EmailRemetente nvarchar(255) NULL,
	NomeUsuario nvarchar(255) NULL,
	Senha nvarchar(255) NULL,
	ServidorSmtp nvarchar(255) NULL,
	Porta int NOT NULL CONSTRAINT DF_Principal_ParametrosEmail_Porta DEFAULT (25),
	EnableSsl bit NOT NULL CONSTRAINT DF_Principal_ParametrosEmail_EnableSsl DEFAULT (0),
	CriadoDataHora datetime NOT NULL CONSTRAINT DF_Principal_ParametrosEmail_CriadoDataHora DEFAULT (GETDATE()),
	CONSTRAINT PK_Principal_ParametrosEmail PRIMARY KEY (Id)
)
GO
CREATE PROCEDURE dbo.Principal_ParametrosEmail_Get
AS
BEGIN
	SET NOCOUNT ON
	SELECT TOP 1 Id, EmailDestinatarioPadrao, EmailRemetente, NomeUsuario, Senha, ServidorSmtp, Porta, EnableSsl, CriadoDataHora
	FROM dbo.Principal_ParametrosEmail ORDER BY CriadoDataHora DESC
END
GO
