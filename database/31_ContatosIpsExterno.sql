USE Principal
GO
CREATE TABLE dbo.Principal_ContatosIPsExterno (
	Id uniqueidentifier NOT NULL,
	ContatoId uniqueidentifier NOT NULL,
	IP nvarchar(50) NOT NULL,
	IncluidoDataHora datetime NULL CONSTRAINT DF_Principal_ContatosIPsExterno_IncluidoDataHora DEFAULT (GETDATE()),
	CONSTRAINT PK_Principal_ContatosIPsExterno PRIMARY KEY (Id)
)
GO
CREATE VIEW dbo.Principal_ContatosIPsExterno_View AS
SELECT Id, ContatoId, IP, IncluidoDataHora FROM dbo.Principal_ContatosIPsExterno
GO
