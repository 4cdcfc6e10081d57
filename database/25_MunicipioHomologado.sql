USE Principal
GO
CREATE TABLE dbo.Fiscal_MunicipiosHomologados (
	CodIbge int NOT NULL,
	Municipio nvarchar(100) NOT NULL,
	Uf nvarchar(2) NOT NULL,
	Padrao nvarchar(30) NULL,
	MunicipioTecnospeed nvarchar(100) NULL,
	CONSTRAINT PK_Fiscal_MunicipiosHomologados PRIMARY KEY (CodIbge)
)
GO
CREATE VIEW dbo.Fiscal_MunicipiosHomologados_View AS
SELECT CodIbge, Municipio, Uf, Padrao, MunicipioTecnospeed
FROM dbo.Fiscal_MunicipiosHomologados
GO
CREATE PROCEDURE dbo.Fiscal_MunicipiosHomologados_GetListValue
AS
BEGIN
	SET NOCOUNT ON
	SELECT CodIbge, Municipio, Uf FROM dbo.Fiscal_MunicipiosHomologados ORDER BY Municipio
END
GO
