USE Principal
GO
CREATE TABLE dbo.Principal_Contatos (
	Id uniqueidentifier NOT NULL,
	Principal_GrupoGerencialId uniqueidentifier NOT NULL,
	CPF_CNPJ nvarchar(18) NOT NULL,
	Nome_RazaoSocial nvarchar(255) NOT NULL,
	NomeFantasia nvarchar(255) NULL,
	Situacao nvarchar(50) NULL,
	ContatoTipo uniqueidentifier NULL,
	DocumentoTipo nvarchar(50) NULL,
	DocumentoNumero nvarchar(50) NULL,
	InscricaoEstadual nvarchar(50) NULL,
	InscricaoMunicipal nvarchar(50) NULL,
	CEP nvarchar(9) NULL,
	Logradouro nvarchar(72) NULL,
	Numero nvarchar(10) NULL,
	Complemento nvarchar(72) NULL,
	Bairro nvarchar(72) NULL,
	Municipio nvarchar(72) NULL,
	UF nvarchar(2) NULL,
	ContatoNome nvarchar(72) NULL,
	CargoContato nvarchar(50) NULL,
	Telefone1Tipo uniqueidentifier NULL,
	Telefone1DDD nvarchar(3) NULL,
	Telefone1 nvarchar(20) NULL,
	Telefone2Tipo uniqueidentifier NULL,
	Telefone2DDD nvarchar(3) NULL,
	Telefone2 nvarchar(20) NULL,
	Telefone3Tipo uniqueidentifier NULL,
	Telefone3DDD nvarchar(3) NULL,
	Telefone3 nvarchar(20) NULL,
	Radio nvarchar(50) NULL,
	Email nvarchar(255) NULL,
	Site nvarchar(255) NULL,
	CEPCobranca nvarchar(9) NULL,
	LogradouroCobranca nvarchar(72) NULL,
	NumeroCobranca nvarchar(50) NULL,
	ComplementoCobranca nvarchar(72) NULL,
	BairroCobranca nvarchar(72) NULL,
	MunicipioCobranca nvarchar(72) NULL,
	UFCobranca nvarchar(2) NULL,
	ContatoCobranca nvarchar(72) NULL,
	CargoContatoCobranca nvarchar(50) NULL,
	Telefone1CobrancaTipo uniqueidentifier NULL,
	Telefone1CobrancaDDD nvarchar(3) NULL,
	Telefone1Cobranca nvarchar(20) NULL,
	Telefone2CobrancaTipo uniqueidentifier NULL,
	Telefone2CobrancaDDD nvarchar(3) NULL,
	Telefone2Cobranca nvarchar(20) NULL,
	Telefone3CobrancaTipo uniqueidentifier NULL,
	Telefone3CobrancaDDD nvarchar(3) NULL,
	Telefone3Cobranca nvarchar(20) NULL,
	RadioCobranca nvarchar(50) NULL,
	EmailCobranca nvarchar(255) NULL,
	Ativo bit NOT NULL CONSTRAINT DF_Principal_Contatos_Ativo DEFAULT (1),
	MatrizFilial bit NOT NULL CONSTRAINT DF_Principal_Contatos_MatrizFilial DEFAULT (0),
	Observacoes nvarchar(max) NULL,
	Leasing bit NOT NULL CONSTRAINT DF_Principal_Contatos_Leasing DEFAULT (0),
	NomeReferencia nvarchar(255) NULL,
	UltimaAlteracaoDataHora datetime NULL,
	UltimaAlteracaoUsuario nvarchar(50) NULL,
	EntradaDataHora datetime NULL,
	EntradaUsuario nvarchar(50) NULL,
	NomeIdentificacaoRapida nvarchar(50) NULL,
	DocumentoOrgaoExpedidor nvarchar(50) NULL,
	DocumentoOrgaoUF nvarchar(2) NULL,
	DataNascimento datetime NULL,
	RegistroVersao rowversion NOT NULL,
	CONSTRAINT PK_Principal_Contatos PRIMARY KEY (Id),
	CONSTRAINT FK_Principal_Contatos_Principal_GruposGerenciais FOREIGN KEY (Principal_GrupoGerencialId) REFERENCES dbo.Principal_GruposGerenciais (Id)
)
GO
CREATE INDEX IX_Principal_Contatos_CPF_CNPJ ON dbo.Principal_Contatos (CPF_CNPJ)
GO
CREATE VIEW dbo.Principal_Contatos_View AS
SELECT
	c.Id, c.Principal_GrupoGerencialId, g.Nome AS GrupoGerencialNome, c.CPF_CNPJ, c.Nome_RazaoSocial, c.NomeFantasia,
	c.Situacao, c.ContatoTipo, ct.Descricao AS ContatoTipoDescricao, c.DocumentoTipo, c.DocumentoNumero, c.InscricaoEstadual,
	c.InscricaoMunicipal, c.CEP, c.Logradouro, c.Numero, c.Complemento, c.Bairro,
	c.Municipio, c.UF, c.ContatoNome, c.CargoContato, c.Telefone1Tipo, c.Telefone1DDD,
	c.Telefone1, c.Telefone2Tipo, c.Telefone2DDD, c.Telefone2, c.Telefone3Tipo, c.Telefone3DDD,
	c.Telefone3, c.Radio, c.Email, c.Site, c.CEPCobranca, c.LogradouroCobranca,
	c.NumeroCobranca, c.ComplementoCobranca, c.BairroCobranca, c.MunicipioCobranca, c.UFCobranca, c.ContatoCobranca,
	c.CargoContatoCobranca, c.Telefone1CobrancaTipo, c.Telefone1CobrancaDDD, c.Telefone1Cobranca, c.Telefone2CobrancaTipo, c.Telefone2CobrancaDDD,
	c.Telefone2Cobranca, c.Telefone3CobrancaTipo, c.Telefone3CobrancaDDD, c.Telefone3Cobranca, c.RadioCobranca, c.EmailCobranca,
	c.Ativo, c.MatrizFilial, c.Observacoes, c.Leasing, c.NomeReferencia, c.RegistroVersao,
	c.UltimaAlteracaoDataHora, c.UltimaAlteracaoUsuario, c.EntradaDataHora, c.EntradaUsuario, c.NomeIdentificacaoRapida, c.DocumentoOrgaoExpedidor,
	c.DocumentoOrgaoUF, c.DataNascimento
FROM dbo.Principal_Contatos c
LEFT JOIN dbo.Principal_GruposGerenciais g ON g.Id = c.Principal_GrupoGerencialId
LEFT JOIN dbo.Principal_ContatosTipos ct ON ct.Id = c.ContatoTipo
GO
CREATE PROCEDURE dbo.Principal_Contatos_Get
	@Id uniqueidentifier
AS
BEGIN
	SET NOCOUNT ON
	SELECT * FROM dbo.Principal_Contatos_View WHERE Id = @Id
END
GO
CREATE PROCEDURE dbo.Principal_Contatos_Add
	@Id uniqueidentifier,
	@Principal_GrupoGerencialId uniqueidentifier,
	@CPF_CNPJ nvarchar(18),
	@Nome_RazaoSocial nvarchar(255),
	@NomeFantasia nvarchar(255) = NULL,
	@Situacao nvarchar(50) = NULL,
	@ContatoTipo uniqueidentifier = NULL,
	@DocumentoTipo nvarchar(50) = NULL,
	@DocumentoNumero nvarchar(50) = NULL,
	@InscricaoEstadual nvarchar(50) = NULL,
	@InscricaoMunicipal nvarchar(50) = NULL,
	@CEP nvarchar(9) = NULL,
	@Logradouro nvarchar(72) = NULL,
	@Numero nvarchar(10) = NULL,
	@Complemento nvarchar(72) = NULL,
	@Bairro nvarchar(72) = NULL,
	@Municipio nvarchar(72) = NULL,
	@UF nvarchar(2) = NULL,
	@ContatoNome nvarchar(72) = NULL,
	@CargoContato nvarchar(50) = NULL,
	@Telefone1Tipo uniqueidentifier = NULL,
	@Telefone1DDD nvarchar(3) = NULL,
	@Telefone1 nvarchar(20) = NULL,
	@Telefone2Tipo uniqueidentifier = NULL,
	@Telefone2DDD nvarchar(3) = NULL,
	@Telefone2 nvarchar(20) = NULL,
	@Telefone3Tipo uniqueidentifier = NULL,
	@Telefone3DDD nvarchar(3) = NULL,
	@Telefone3 nvarchar(20) = NULL,
	@Radio nvarchar(50) = NULL,
	@Email nvarchar(255) = NULL,
	@Site nvarchar(255) = NULL,
	@CEPCobranca nvarchar(9) = NULL,
	@LogradouroCobranca nvarchar(72) = NULL,
	@NumeroCobranca nvarchar(50) = NULL,
	@ComplementoCobranca nvarchar(72) = NULL,
	@BairroCobranca nvarchar(72) = NULL,
	@MunicipioCobranca nvarchar(72) = NULL,
	@UFCobranca nvarchar(2) = NULL,
	@ContatoCobranca nvarchar(72) = NULL,
	@CargoContatoCobranca nvarchar(50) = NULL,
	@Telefone1CobrancaTipo uniqueidentifier = NULL,
	@Telefone1CobrancaDDD nvarchar(3) = NULL,
	@Telefone1Cobranca nvarchar(20) = NULL,
	@Telefone2CobrancaTipo uniqueidentifier = NULL,
	@Telefone2CobrancaDDD nvarchar(3) = NULL,
	@Telefone2Cobranca nvarchar(20) = NULL,
	@Telefone3CobrancaTipo uniqueidentifier = NULL,
	@Telefone3CobrancaDDD nvarchar(3) = NULL,
	@Telefone3Cobranca nvarchar(20) = NULL,
	@RadioCobranca nvarchar(50) = NULL,
	@EmailCobranca nvarchar(255) = NULL,
	@Ativo bit = 1,
	@MatrizFilial bit = 0,
	@Observacoes nvarchar(max) = NULL,
	@Leasing bit = 0,
	@NomeReferencia nvarchar(255) = NULL,
	@UltimaAlteracaoDataHora datetime = NULL,
	@UltimaAlteracaoUsuario nvarchar(50) = NULL,
	@EntradaDataHora datetime = NULL,
	@EntradaUsuario nvarchar(50) = NULL,
	@NomeIdentificacaoRapida nvarchar(50) = NULL,
	@DocumentoOrgaoExpedidor nvarchar(50) = NULL,
	@DocumentoOrgaoUF nvarchar(2) = NULL,
	@DataNascimento datetime = NULL,
	@NewRegistroVersao varbinary(8) = NULL OUTPUT
AS
BEGIN
	INSERT INTO dbo.Principal_Contatos (
		Id, Principal_GrupoGerencialId, CPF_CNPJ, Nome_RazaoSocial, NomeFantasia, Situacao,
		ContatoTipo, DocumentoTipo, DocumentoNumero, InscricaoEstadual, InscricaoMunicipal, CEP,
		Logradouro, Numero, Complemento, Bairro, Municipio, UF,
		ContatoNome, CargoContato, Telefone1Tipo, Telefone1DDD, Telefone1, Telefone2Tipo,
		Telefone2DDD, Telefone2, Telefone3Tipo, Telefone3DDD, Telefone3, Radio,
		Email, Site, CEPCobranca, LogradouroCobranca, NumeroCobranca, ComplementoCobranca,
		BairroCobranca, MunicipioCobranca, UFCobranca, ContatoCobranca, CargoContatoCobranca, Telefone1CobrancaTipo,
		Telefone1CobrancaDDD, Telefone1Cobranca, Telefone2CobrancaTipo, Telefone2CobrancaDDD, Telefone2Cobranca, Telefone3CobrancaTipo,
		Telefone3CobrancaDDD, Telefone3Cobranca, RadioCobranca, EmailCobranca, Ativo, MatrizFilial,
		Observacoes, Leasing, NomeReferencia, UltimaAlteracaoDataHora, UltimaAlteracaoUsuario, EntradaDataHora,
		EntradaUsuario, NomeIdentificacaoRapida, DocumentoOrgaoExpedidor, DocumentoOrgaoUF, DataNascimento)
	VALUES (
		@Id, @Principal_GrupoGerencialId, @CPF_CNPJ, @Nome_RazaoSocial, @NomeFantasia, @Situacao,
		@ContatoTipo, @DocumentoTipo, @DocumentoNumero, @InscricaoEstadual, @InscricaoMunicipal, @CEP,
		@Logradouro, @Numero, @Complemento, @Bairro, @Municipio, @UF,
		@ContatoNome, @CargoContato, @Telefone1Tipo, @Telefone1DDD, @Telefone1, @Telefone2Tipo,
		@Telefone2DDD, @Telefone2, @Telefone3Tipo, @Telefone3DDD, @Telefone3, @Radio,
		@Email, @Site, @CEPCobranca, @LogradouroCobranca, @NumeroCobranca, @ComplementoCobranca,
		@BairroCobranca, @MunicipioCobranca, @UFCobranca, @ContatoCobranca, @CargoContatoCobranca, @Telefone1CobrancaTipo,
		@Telefone1CobrancaDDD, @Telefone1Cobranca, @Telefone2CobrancaTipo, @Telefone2CobrancaDDD, @Telefone2Cobranca, @Telefone3CobrancaTipo,
		@Telefone3CobrancaDDD, @Telefone3Cobranca, @RadioCobranca, @EmailCobranca, @Ativo, @MatrizFilial,
		@Observacoes, @Leasing, @NomeReferencia, @UltimaAlteracaoDataHora, @UltimaAlteracaoUsuario, @EntradaDataHora,
		@EntradaUsuario, @NomeIdentificacaoRapida, @DocumentoOrgaoExpedidor, @DocumentoOrgaoUF, @DataNascimento)
	SELECT @NewRegistroVersao = RegistroVersao FROM dbo.Principal_Contatos WHERE Id = @Id
END
GO
CREATE PROCEDURE dbo.Principal_Contatos_Update
	@Id uniqueidentifier,
	@Principal_GrupoGerencialId uniqueidentifier,
	@CPF_CNPJ nvarchar(18),
	@Nome_RazaoSocial nvarchar(255),
	@NomeFantasia nvarchar(255) = NULL,
	@Situacao nvarchar(50) = NULL,
	@ContatoTipo uniqueidentifier = NULL,
	@DocumentoTipo nvarchar(50) = NULL,
	@DocumentoNumero nvarchar(50) = NULL,
	@InscricaoEstadual nvarchar(50) = NULL,
	@InscricaoMunicipal nvarchar(50) = NULL,
	@CEP nvarchar(9) = NULL,
	@Logradouro nvarchar(72) = NULL,
	@Numero nvarchar(10) = NULL,
	@Complemento nvarchar(72) = NULL,
	@Bairro nvarchar(72) = NULL,
	@Municipio nvarchar(72) = NULL,
	@UF nvarchar(2) = NULL,
	@ContatoNome nvarchar(72) = NULL,
	@CargoContato nvarchar(50) = NULL,
	@Telefone1Tipo uniqueidentifier = NULL,
	@Telefone1DDD nvarchar(3) = NULL,
	@Telefone1 nvarchar(20) = NULL,
	@Telefone2Tipo uniqueidentifier = NULL,
	@Telefone2DDD nvarchar(3) = NULL,
	@Telefone2 nvarchar(20) = NULL,
	@Telefone3Tipo uniqueidentifier = NULL,
	@Telefone3DDD nvarchar(3) = NULL,
	@Telefone3 nvarchar(20) = NULL,
	@Radio nvarchar(50) = NULL,
	@Email nvarchar(255) = NULL,
	@Site nvarchar(255) = NULL,
	@CEPCobranca nvarchar(9) = NULL,
	@LogradouroCobranca nvarchar(72) = NULL,
	@NumeroCobranca nvarchar(50) = NULL,
	@ComplementoCobranca nvarchar(72) = NULL,
	@BairroCobranca nvarchar(72) = NULL,
	@MunicipioCobranca nvarchar(72) = NULL,
	@UFCobranca nvarchar(2) = NULL,
	@ContatoCobranca nvarchar(72) = NULL,
	@CargoContatoCobranca nvarchar(50) = NULL,
	@Telefone1CobrancaTipo uniqueidentifier = NULL,
	@Telefone1CobrancaDDD nvarchar(3) = NULL,
	@Telefone1Cobranca nvarchar(20) = NULL,
	@Telefone2CobrancaTipo uniqueidentifier = NULL,
	@Telefone2CobrancaDDD nvarchar(3) = NULL,
	@Telefone2Cobranca nvarchar(20) = NULL,
	@Telefone3CobrancaTipo uniqueidentifier = NULL,
	@Telefone3CobrancaDDD nvarchar(3) = NULL,
	@Telefone3Cobranca nvarchar(20) = NULL,
	@RadioCobranca nvarchar(50) = NULL,
	@EmailCobranca nvarchar(255) = NULL,
	@Ativo bit = 1,
	@MatrizFilial bit = 0,
	@Observacoes nvarchar(max) = NULL,
	@Leasing bit = 0,
	@NomeReferencia nvarchar(255) = NULL,
	@UltimaAlteracaoDataHora datetime = NULL,
	@UltimaAlteracaoUsuario nvarchar(50) = NULL,
	@EntradaDataHora datetime = NULL,
	@EntradaUsuario nvarchar(50) = NULL,
	@NomeIdentificacaoRapida nvarchar(50) = NULL,
	@DocumentoOrgaoExpedidor nvarchar(50) = NULL,
	@DocumentoOrgaoUF nvarchar(2) = NULL,
	@DataNascimento datetime = NULL,
	@RegistroVersao varbinary(8) = NULL,
	@NewRegistroVersao varbinary(8) = NULL OUTPUT
AS
BEGIN
	IF NOT EXISTS (SELECT Id FROM dbo.Principal_Contatos WHERE Id = @Id AND (@RegistroVersao IS NULL OR RegistroVersao = @RegistroVersao))
	BEGIN
		RAISERROR('O contato foi alterado ou excluído por outro usuário. Carregue o registro novamente.', 16, 1)
		RETURN
	END
	UPDATE dbo.Principal_Contatos SET
		Principal_GrupoGerencialId = @Principal_GrupoGerencialId, CPF_CNPJ = @CPF_CNPJ, Nome_RazaoSocial = @Nome_RazaoSocial, NomeFantasia = @NomeFantasia,
		Situacao = @Situacao, ContatoTipo = @ContatoTipo, DocumentoTipo = @DocumentoTipo, DocumentoNumero = @DocumentoNumero,
		InscricaoEstadual = @InscricaoEstadual, InscricaoMunicipal = @InscricaoMunicipal, CEP = @CEP, Logradouro = @Logradouro,
		Numero = @Numero, Complemento = @Complemento, Bairro = @Bairro, Municipio = @Municipio,
		UF = @UF, ContatoNome = @ContatoNome, CargoContato = @CargoContato, Telefone1Tipo = @Telefone1Tipo,
		Telefone1DDD = @Telefone1DDD, Telefone1 = @Telefone1, Telefone2Tipo = @Telefone2Tipo, Telefone2DDD = @Telefone2DDD,
		Telefone2 = @Telefone2, Telefone3Tipo = @Telefone3Tipo, Telefone3DDD = @Telefone3DDD, Telefone3 = @Telefone3,
		Radio = @Radio, Email = @Email, Site = @Site, CEPCobranca = @CEPCobranca,
		LogradouroCobranca = @LogradouroCobranca, NumeroCobranca = @NumeroCobranca, ComplementoCobranca = @ComplementoCobranca, BairroCobranca = @BairroCobranca,
		MunicipioCobranca = @MunicipioCobranca, UFCobranca = @UFCobranca, ContatoCobranca = @ContatoCobranca, CargoContatoCobranca = @CargoContatoCobranca,
		Telefone1CobrancaTipo = @Telefone1CobrancaTipo, Telefone1CobrancaDDD = @Telefone1CobrancaDDD, Telefone1Cobranca = @Telefone1Cobranca, Telefone2CobrancaTipo = @Telefone2CobrancaTipo,
		Telefone2CobrancaDDD = @Telefone2CobrancaDDD, Telefone2Cobranca = @Telefone2Cobranca, Telefone3CobrancaTipo = @Telefone3CobrancaTipo, Telefone3CobrancaDDD = @Telefone3CobrancaDDD,
		Telefone3Cobranca = @Telefone3Cobranca, RadioCobranca = @RadioCobranca, EmailCobranca = @EmailCobranca, Ativo = @Ativo,
		MatrizFilial = @MatrizFilial, Observacoes = @Observacoes, Leasing = @Leasing, NomeReferencia = @NomeReferencia,
		UltimaAlteracaoDataHora = @UltimaAlteracaoDataHora, UltimaAlteracaoUsuario = @UltimaAlteracaoUsuario, EntradaDataHora = @EntradaDataHora, EntradaUsuario = @EntradaUsuario,
		NomeIdentificacaoRapida = @NomeIdentificacaoRapida, DocumentoOrgaoExpedidor = @DocumentoOrgaoExpedidor, DocumentoOrgaoUF = @DocumentoOrgaoUF, DataNascimento = @DataNascimento
	WHERE Id = @Id
	SELECT @NewRegistroVersao = RegistroVersao FROM dbo.Principal_Contatos WHERE Id = @Id
END
GO
CREATE PROCEDURE dbo.Principal_Contatos_Delete
	@Id uniqueidentifier
AS
BEGIN
	DELETE FROM dbo.Principal_Contatos WHERE Id = @Id
END
GO
CREATE PROCEDURE dbo.Principal_Contatos_GetListValue
	@Principal_GrupoGerencialId uniqueidentifier
AS
BEGIN
	SET NOCOUNT ON
	SELECT Id, CPF_CNPJ AS Cpf_Cnpj, Nome_RazaoSocial FROM dbo.Principal_Contatos
	WHERE Principal_GrupoGerencialId = @Principal_GrupoGerencialId
	ORDER BY Nome_RazaoSocial
END
GO
