USE Principal
GO
CREATE TABLE dbo.Principal_UnidadesOrganizacionais (
	Id uniqueidentifier NOT NULL,
	NomeFantasia nvarchar(100) NULL,
	NomeRazaoSocial nvarchar(100) NOT NULL,
	CpfCnpj nvarchar(18) NOT NULL,
	InscricaoEstadual nvarchar(15) NULL,
	InscricaoMunicipal nvarchar(15) NULL,
	CEP nvarchar(9) NULL,
	Logradouro nvarchar(72) NULL,
	Numero nvarchar(10) NULL,
	Complemento nvarchar(60) NULL,
	Bairro nvarchar(60) NULL,
	Municipio nvarchar(72) NULL,
	UF nvarchar(2) NULL,
	Telefone1 nvarchar(20) NULL,
	Telefone1DDD nvarchar(3) NULL,
	Telefone1Tipo uniqueidentifier NULL,
	Telefone2 nvarchar(20) NULL,
	Telefone2DDD nvarchar(3) NULL,
	Telefone2Tipo uniqueidentifier NULL,
	Telefone3 nvarchar(20) NULL,
	Telefone3DDD nvarchar(3) NULL,
	Telefone3Tipo uniqueidentifier NULL,
	Email nvarchar(255) NULL,
	Site nvarchar(255) NULL,
	Ativo bit NOT NULL CONSTRAINT DF_Principal_UnidadesOrganizacionais_Ativo DEFAULT (1),
	NomeEnvio nvarchar(72) NULL,
	EnderecoEmail nvarchar(72) NULL,
	Usuario nvarchar(72) NULL,
	Senha nvarchar(512) NULL,
	ServidorSMTP nvarchar(72) NULL,
	PortaSMTP nvarchar(8) NULL,
	Observacoes nvarchar(max) NULL,
	GrupoGerencialId uniqueidentifier NOT NULL,
	ContatoCargo nvarchar(50) NULL,
	ContatoNome nvarchar(72) NULL,
	DataCadastro datetime NULL,
	NomeIdentificacaoRapida nvarchar(100) NULL,
	LoginEmpresarial nvarchar(255) NULL,
	SenhaEmpresarial nvarchar(255) NULL,
	Logomarca varbinary(max) NULL,
	EmailSSL bit NOT NULL CONSTRAINT DF_Principal_UnidadesOrganizacionais_EmailSSL DEFAULT (0),
	EmpresaPadraoLogin bit NOT NULL CONSTRAINT DF_Principal_UnidadesOrganizacionais_EmpresaPadraoLogin DEFAULT (0),
	RegistroVersao rowversion NOT NULL,
	CONSTRAINT PK_Principal_UnidadesOrganizacionais PRIMARY KEY (Id),
	CONSTRAINT IX_Principal_UnidadesOrganizacionais_CpfCnpj UNIQUE (CpfCnpj),
	CONSTRAINT FK_Principal_UnidadesOrganizacionais_Principal_GruposGerenciais FOREIGN KEY (GrupoGerencialId) REFERENCES dbo.Principal_GruposGerenciais (Id)
)
GO
CREATE VIEW dbo.Principal_UnidadesOrganizacionais_View AS
SELECT
	u.Id, u.NomeFantasia, u.NomeRazaoSocial, u.CpfCnpj, u.InscricaoEstadual, u.InscricaoMunicipal, u.CEP,
		u.Logradouro, u.Numero, u.Complemento, u.Bairro, u.Municipio, u.UF,
		u.Telefone1, u.Telefone1DDD, u.Telefone1Tipo, u.Telefone2, u.Telefone2DDD, u.Telefone2Tipo,
		u.Telefone3, u.Telefone3DDD, u.Telefone3Tipo, u.Email, u.Site, u.Ativo,
		u.NomeEnvio, u.EnderecoEmail, u.Usuario, u.Senha, u.ServidorSMTP, u.PortaSMTP,
		u.Observacoes, u.ContatoCargo, u.ContatoNome, u.DataCadastro, u.NomeIdentificacaoRapida, u.LoginEmpresarial,
		u.SenhaEmpresarial, u.Logomarca, u.EmailSSL, u.EmpresaPadraoLogin,
	u.GrupoGerencialId, g.Nome AS GrupoGerencialNome
FROM dbo.Principal_UnidadesOrganizacionais u
LEFT JOIN dbo.Principal_GruposGerenciais g ON g.Id = u.GrupoGerencialId
GO
CREATE PROCEDURE dbo.Principal_UnidadesOrganizacionais_Get
	@Id uniqueidentifier
AS
BEGIN
	SET NOCOUNT ON
	SELECT Id, NomeFantasia, NomeRazaoSocial, CpfCnpj, InscricaoEstadual, InscricaoMunicipal, CEP,
		Logradouro, Numero, Complemento, Bairro, Municipio, UF,
		Telefone1, Telefone1DDD, Telefone1Tipo, Telefone2, Telefone2DDD, Telefone2Tipo,
		Telefone3, Telefone3DDD, Telefone3Tipo, Email, Site, Ativo,
		NomeEnvio, EnderecoEmail, Usuario, Senha, ServidorSMTP, PortaSMTP,
		Observacoes, GrupoGerencialId, ContatoCargo, ContatoNome, DataCadastro, NomeIdentificacaoRapida,
		LoginEmpresarial, SenhaEmpresarial, Logomarca, EmailSSL, EmpresaPadraoLogin,
		RegistroVersao
	FROM dbo.Principal_UnidadesOrganizacionais WHERE Id = @Id
END
GO
CREATE PROCEDURE dbo.Principal_UnidadesOrganizacionais_Add
	@Id uniqueidentifier,
	@NomeFantasia nvarchar(100) = NULL,
	@NomeRazaoSocial nvarchar(100),
	@CpfCnpj nvarchar(18),
	@InscricaoEstadual nvarchar(15) = NULL,
	@InscricaoMunicipal nvarchar(15) = NULL,
	@CEP nvarchar(9) = NULL,
	@Logradouro nvarchar(72) = NULL,
	@Numero nvarchar(10) = NULL,
	@Complemento nvarchar(60) = NULL,
	@Bairro nvarchar(60) = NULL,
	@Municipio nvarchar(72) = NULL,
	@UF nvarchar(2) = NULL,
	@Telefone1 nvarchar(20) = NULL,
	@Telefone1DDD nvarchar(3) = NULL,
	@Telefone1Tipo uniqueidentifier = NULL,
	@Telefone2 nvarchar(20) = NULL,
	@Telefone2DDD nvarchar(3) = NULL,
	@Telefone2Tipo uniqueidentifier = NULL,
	@Telefone3 nvarchar(20) = NULL,
	@Telefone3DDD nvarchar(3) = NULL,
	@Telefone3Tipo uniqueidentifier = NULL,
	@Email nvarchar(255) = NULL,
	@Site nvarchar(255) = NULL,
	@Ativo bit = 1,
	@NomeEnvio nvarchar(72) = NULL,
	@EnderecoEmail nvarchar(72) = NULL,
	@Usuario nvarchar(72) = NULL,
	@Senha nvarchar(512) = NULL,
	@ServidorSMTP nvarchar(72) = NULL,
	@PortaSMTP nvarchar(8) = NULL,
	@Observacoes nvarchar(max) = NULL,
	@GrupoGerencialId uniqueidentifier,
	@ContatoCargo nvarchar(50) = NULL,
	@ContatoNome nvarchar(72) = NULL,
	@DataCadastro datetime = NULL,
	@NomeIdentificacaoRapida nvarchar(100) = NULL,
	@LoginEmpresarial nvarchar(255) = NULL,
	@SenhaEmpresarial nvarchar(255) = NULL,
	@Logomarca varbinary(max) = NULL,
	@EmailSSL bit = 0,
	@EmpresaPadraoLogin bit = 0,
	@NewRegistroVersao varbinary(8) = NULL OUTPUT
AS
BEGIN
	INSERT INTO dbo.Principal_UnidadesOrganizacionais (Id, NomeFantasia, NomeRazaoSocial, CpfCnpj, InscricaoEstadual, InscricaoMunicipal, CEP,
		Logradouro, Numero, Complemento, Bairro, Municipio, UF,
		Telefone1, Telefone1DDD, Telefone1Tipo, Telefone2, Telefone2DDD, Telefone2Tipo,
		Telefone3, Telefone3DDD, Telefone3Tipo, Email, Site, Ativo,
		NomeEnvio, EnderecoEmail, Usuario, Senha, ServidorSMTP, PortaSMTP,
		Observacoes, GrupoGerencialId, ContatoCargo, ContatoNome, DataCadastro, NomeIdentificacaoRapida,
		LoginEmpresarial, SenhaEmpresarial, Logomarca, EmailSSL, EmpresaPadraoLogin)
	VALUES (@Id, @NomeFantasia, @NomeRazaoSocial, @CpfCnpj, @InscricaoEstadual, @InscricaoMunicipal, @CEP,
		@Logradouro, @Numero, @Complemento, @Bairro, @Municipio, @UF,
		@Telefone1, @Telefone1DDD, @Telefone1Tipo, @Telefone2, @Telefone2DDD, @Telefone2Tipo,
		@Telefone3, @Telefone3DDD, @Telefone3Tipo, @Email, @Site, @Ativo,
		@NomeEnvio, @EnderecoEmail, @Usuario, @Senha, @ServidorSMTP, @PortaSMTP,
		@Observacoes, @GrupoGerencialId, @ContatoCargo, @ContatoNome, @DataCadastro, @NomeIdentificacaoRapida,
		@LoginEmpresarial, @SenhaEmpresarial, @Logomarca, @EmailSSL, @EmpresaPadraoLogin)
	SELECT @NewRegistroVersao = RegistroVersao FROM dbo.Principal_UnidadesOrganizacionais WHERE Id = @Id
END
GO
CREATE PROCEDURE dbo.Principal_UnidadesOrganizacionais_Update
	@Id uniqueidentifier,
	@NomeFantasia nvarchar(100) = NULL,
	@NomeRazaoSocial nvarchar(100),
	@CpfCnpj nvarchar(18),
	@InscricaoEstadual nvarchar(15) = NULL,
	@InscricaoMunicipal nvarchar(15) = NULL,
	@CEP nvarchar(9) = NULL,
	@Logradouro nvarchar(72) = NULL,
	@Numero nvarchar(10) = NULL,
	@Complemento nvarchar(60) = NULL,
	@Bairro nvarchar(60) = NULL,
	@Municipio nvarchar(72) = NULL,
	@UF nvarchar(2) = NULL,
	@Telefone1 nvarchar(20) = NULL,
	@Telefone1DDD nvarchar(3) = NULL,
	@Telefone1Tipo uniqueidentifier = NULL,
	@Telefone2 nvarchar(20) = NULL,
	@Telefone2DDD nvarchar(3) = NULL,
	@Telefone2Tipo uniqueidentifier = NULL,
	@Telefone3 nvarchar(20) = NULL,
	@Telefone3DDD nvarchar(3) = NULL,
	@Telefone3Tipo uniqueidentifier = NULL,
	@Email nvarchar(255) = NULL,
	@Site nvarchar(255) = NULL,
	@Ativo bit = 1,
	@NomeEnvio nvarchar(72) = NULL,
	@EnderecoEmail nvarchar(72) = NULL,
	@Usuario nvarchar(72) = NULL,
	@Senha nvarchar(512) = NULL,
	@ServidorSMTP nvarchar(72) = NULL,
	@PortaSMTP nvarchar(8) = NULL,
	@Observacoes nvarchar(max) = NULL,
	@GrupoGerencialId uniqueidentifier,
	@ContatoCargo nvarchar(50) = NULL,
	@ContatoNome nvarchar(72) = NULL,
	@DataCadastro datetime = NULL,
	@NomeIdentificacaoRapida nvarchar(100) = NULL,
	@LoginEmpresarial nvarchar(255) = NULL,
	@SenhaEmpresarial nvarchar(255) = NULL,
	@Logomarca varbinary(max) = NULL,
	@EmailSSL bit = 0,
	@EmpresaPadraoLogin bit = 0,
	@RegistroVersao varbinary(8) = NULL,
	@NewRegistroVersao varbinary(8) = NULL OUTPUT
AS
BEGIN
	IF NOT EXISTS (SELECT Id FROM dbo.Principal_UnidadesOrganizacionais WHERE Id = @Id AND (@RegistroVersao IS NULL OR RegistroVersao = @RegistroVersao))
	BEGIN
		RAISERROR('A unidade organizacional foi alterada ou excluída por outro usuário. Carregue o registro novamente.', 16, 1)
		RETURN
	END
	UPDATE dbo.Principal_UnidadesOrganizacionais SET
		NomeFantasia = @NomeFantasia, NomeRazaoSocial = @NomeRazaoSocial, CpfCnpj = @CpfCnpj, InscricaoEstadual = @InscricaoEstadual,
		InscricaoMunicipal = @InscricaoMunicipal, CEP = @CEP, Logradouro = @Logradouro, Numero = @Numero,
		Complemento = @Complemento, Bairro = @Bairro, Municipio = @Municipio, UF = @UF,
		Telefone1 = @Telefone1, Telefone1DDD = @Telefone1DDD, Telefone1Tipo = @Telefone1Tipo, Telefone2 = @Telefone2,
		Telefone2DDD = @Telefone2DDD, Telefone2Tipo = @Telefone2Tipo, Telefone3 = @Telefone3, Telefone3DDD = @Telefone3DDD,
		Telefone3Tipo = @Telefone3Tipo, Email = @Email, Site = @Site, Ativo = @Ativo,
		NomeEnvio = @NomeEnvio, EnderecoEmail = @EnderecoEmail, Usuario = @Usuario, Senha = @Senha,
		ServidorSMTP = @ServidorSMTP, PortaSMTP = @PortaSMTP, Observacoes = @Observacoes, GrupoGerencialId = @GrupoGerencialId,
		ContatoCargo = @ContatoCargo, ContatoNome = @ContatoNome, DataCadastro = @DataCadastro, NomeIdentificacaoRapida = @NomeIdentificacaoRapida,
		LoginEmpresarial = @LoginEmpresarial, SenhaEmpresarial = @SenhaEmpresarial, Logomarca = @Logomarca, EmailSSL = @EmailSSL,
		EmpresaPadraoLogin = @EmpresaPadraoLogin
	WHERE Id = @Id
	SELECT @NewRegistroVersao = RegistroVersao FROM dbo.Principal_UnidadesOrganizacionais WHERE Id = @Id
END
GO
CREATE PROCEDURE dbo.Principal_UnidadesOrganizacionais_Delete
	@Id uniqueidentifier
AS
BEGIN
	DELETE FROM dbo.Principal_UnidadesOrganizacionais WHERE Id = @Id
END
GO
CREATE PROCEDURE dbo.Principal_UnidadesOrganizacionais_GetListValue
AS
BEGIN
	SET NOCOUNT ON
	SELECT Id, GrupoGerencialId, Ativo, NomeIdentificacaoRapida, NomeFantasia, NomeRazaoSocial
	FROM dbo.Principal_UnidadesOrganizacionais ORDER BY NomeIdentificacaoRapida
END
GO
