USE Principal
GO
CREATE TABLE dbo.Principal_ContatosTipos (
	Id uniqueidentifier NOT NULL,
	Codigo nvarchar(2) NULL,
	Descricao nvarchar(50) NULL,
	CONSTRAINT PK_Principal_ContatosTipos PRIMARY KEY (Id)
)
GO
CREATE PROCEDURE dbo.Principal_ContatosTipos_Get
	@Id uniqueidentifier
AS
BEGIN
	SET NOCOUNT ON
	SELECT Id, Codigo, Descricao FROM dbo.Principal_ContatosTipos WHERE Id = @Id
END
GO
CREATE PROCEDURE dbo.Principal_ContatosTipos_Add
	@Id uniqueidentifier,
	@Codigo nvarchar(2),
	@Descricao nvarchar(50)
AS
BEGIN
	INSERT INTO dbo.Principal_ContatosTipos (Id, Codigo, Descricao) VALUES (@Id, @Codigo, @Descricao)
END
GO
CREATE PROCEDURE dbo.Principal_ContatosTipos_Update
	@Id uniqueidentifier,
	@Codigo nvarchar(2),
	@Descricao nvarchar(50)
AS
BEGIN
	UPDATE dbo.Principal_ContatosTipos SET Codigo = @Codigo, Descricao = @Descricao WHERE Id = @Id
END
GO
CREATE PROCEDURE dbo.Principal_ContatosTipos_Delete
	@Id uniqueidentifier
AS
BEGIN
	DELETE FROM dbo.Principal_ContatosTipos WHERE Id = @Id
END
GO
CREATE PROCEDURE dbo.Principal_ContatosTipos_GetList
	@Filter nvarchar(max) = NULL,
	@Order nvarchar(max) = NULL
AS
BEGIN
	SET NOCOUNT ON
	DECLARE @sql nvarchar(max)
	SET @sql = N'SELECT Id, Codigo, Descricao FROM dbo.Principal_ContatosTipos'
	IF ISNULL(@Filter, N'') <> N''
		SET @sql = @sql + N' WHERE ' + @Filter
	IF ISNULL(@Order, N'') <> N''
		SET @sql = @sql + N' ORDER BY ' + @Order
	ELSE
		SET @sql = @sql + N' ORDER BY Descricao'
	EXEC sp_executesql @sql
END
GO
