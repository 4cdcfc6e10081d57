/*
 * Tests organizational units: saving and reading back, optimistic concurrency, unique and foreign
 * key messages, the registration rules, lookups by CPF/CNPJ and by name, and lists filtered by the
 * logged-in user's permissions. The Unidades helpers build and save groups and units through the
 * library, with new names and CNPJs each time. Tests that log in clear
 * Csla.ApplicationContext.User in a finally block so that later tests do not run as that user.
 */
using System;
using System.Linq;
using Xunit;

namespace PrincipalLibrary.Tests.UnidadesOrganizacionais
{
    using Mensagens;
    using PrincipalLibrary.GruposGerenciais;
    using PrincipalLibrary.UnidadesOrganizacionais;
    using PrincipalLibrary.UnidadesOrganizacionais.EmpresaCnae;

    /// <summary>Groups and units saved through the library, for the tests of the units and of what hangs on them.</summary>
    internal static class Unidades
    {
        /// <summary>
        /// Takes the first 10 hex characters of a new Guid, so names differ from one run to the
        /// next.
        /// </summary>
        public static string Sufixo() { return Guid.NewGuid().ToString("N").Substring(0, 10); }

        public static Guid NovoGrupo()
        {
            var grupo = GrupoGerencial.New();
            grupo.Nome = "Grupo " + Sufixo();
            grupo.NomeIdentificacaoRapida = grupo.Nome;
            return grupo.Save().Id;
        }

        /// <summary>
        /// Returns an unsaved unit with a new CNPJ and a fixed São Paulo address, which fills every
        /// required field in RegrasDoCadastro. Callers change fields before saving.
        /// </summary>
        public static UnidadeOrganizacional Nova(Guid grupoGerencialId, string razaoSocial = null)
        {
            var unidade = UnidadeOrganizacional.New(grupoGerencialId);
            unidade.NomeRazaoSocial = razaoSocial ?? "Empresa " + Sufixo();
            unidade.NomeIdentificacaoRapida = unidade.NomeRazaoSocial;
            unidade.CpfCnpj = Dados.NovoCnpj();
            unidade.Cep = "01310-100";
            unidade.Logradouro = "Avenida Paulista";
            unidade.Numero = "1000";
            unidade.Bairro = "Bela Vista";
            unidade.Municipio = "São Paulo";
            unidade.Uf = "SP";
            return unidade;
        }

        public static UnidadeOrganizacional Salva(Guid grupoGerencialId, string razaoSocial = null)
        {
            return Nova(grupoGerencialId, razaoSocial).Save();
        }
    }

    [Collection("Database")]
    public class UnidadeOrganizacionalTests
    {
        [Fact]
        public void SalvarCarregarAlterarExcluir()
        {
            // The unit is saved with an SMTP password, a phone with a space, a three-byte logo and
            // SSL turned on.
            Guid grupo = Unidades.NovoGrupo();
            var unidade = Unidades.Nova(grupo);
            unidade.NomeFantasia = "Fantasia";
            unidade.Senha = "senha-smtp";
            unidade.Telefone1 = "3333 4444";
            unidade.Logomarca = new byte[] { 1, 2, 3 };
            unidade.EmailSSL = true;
            unidade = unidade.Save();
            Assert.NotNull(unidade.RegistroVersao);
            // The Senha column does not hold the text that was given, yet Get returns
            // "senha-smtp", so the value is changed on save and restored on read.
            Assert.NotEqual("senha-smtp", Banco.Executar("Principal", "SELECT Senha FROM dbo.Principal_UnidadesOrganizacionais WHERE Id = @p0", unidade.Id));

            var lida = UnidadeOrganizacional.Get(unidade.Id);
            Assert.Equal("senha-smtp", lida.Senha);
            Assert.Equal(unidade.CpfCnpj, lida.CpfCnpj);
            Assert.Equal("Avenida Paulista", lida.Logradouro);
            // The phone given as "3333 4444" is read back as "3333-4444".
            Assert.Equal("3333-4444", lida.Telefone1);
            Assert.Equal(new byte[] { 1, 2, 3 }, lida.Logomarca);
            Assert.True(lida.EmailSSL);
            // PessoaJuridica is true because CpfCnpj holds a CNPJ.
            Assert.True(lida.PessoaJuridica);
            Assert.Equal(GrupoGerencial.ObterNome(grupo), lida.GrupoGerencial);
            Assert.Equal(unidade.RegistroVersao, lida.RegistroVersao);

            // RegistroVersao changes on every save. The old value is kept to show that it differs
            // after the update.
            byte[] versao = lida.RegistroVersao;
            lida.NomeFantasia = "Outra";
            lida = lida.Save();
            Assert.NotEqual(versao, lida.RegistroVersao);
            Assert.Equal("Outra", UnidadeOrganizacional.Get(unidade.Id).NomeFantasia);
            // A Senha written directly in plain text is returned as it stands by Get.
            Banco.Executar("Principal", "UPDATE dbo.Principal_UnidadesOrganizacionais SET Senha = @p0 WHERE Id = @p1", "senha-antiga", unidade.Id);
            Assert.Equal("senha-antiga", UnidadeOrganizacional.Get(unidade.Id).Senha);

            // Delete returns the count of removed rows, and TryGet then fails for that id.
            Assert.Equal(1, UnidadeOrganizacional.Delete(unidade.Id));
            Assert.False(UnidadeOrganizacional.TryGet(unidade.Id, out lida).Sucesso);
        }

        [Fact]
        public void VersaoAntigaCpfCnpjRepetidoGrupoInexistenteEExclusaoComCnaeSaoRecusados()
        {
            // Two copies are loaded with the same RegistroVersao. After the first saves, the
            // second still carries the old version, so its save is refused with the
            // changed-by-another-user message.
            Guid grupo = Unidades.NovoGrupo();
            var unidade = Unidades.Salva(grupo);
            var primeira = UnidadeOrganizacional.Get(unidade.Id);
            var segunda = UnidadeOrganizacional.Get(unidade.Id);
            primeira.NomeFantasia = "Primeira";
            primeira.Save();
            segunda.NomeFantasia = "Segunda";
            var mensagem = UnidadeOrganizacional.TrySave(ref segunda);
            Assert.False(mensagem.Sucesso);
            Assert.Contains("alterada ou excluída por outro usuário", mensagem.Texto);

            // A new unit with an existing CpfCnpj is refused through the unique index message,
            // which is formatted with the repeated number.
            var repetida = Unidades.Nova(grupo);
            repetida.CpfCnpj = unidade.CpfCnpj;
            mensagem = UnidadeOrganizacional.TrySave(ref repetida);
            Assert.Contains(string.Format(MensagemRestricao.IX_Principal_UnidadesOrganizacionais_CpfCnpj, unidade.CpfCnpj), mensagem.Texto);

            // A random group id passes the rules but fails on the foreign key to the groups.
            var semGrupo = Unidades.Nova(Guid.NewGuid());
            mensagem = UnidadeOrganizacional.TrySave(ref semGrupo);
            Assert.Contains(MensagemRestricao.FK_Principal_Principal_GruposGerenciais_UnidadesOrganizacionais, mensagem.Texto);

            // An EmpresaCnae row pointing at the unit blocks its deletion through that table's
            // foreign key.
            var cnae = EmpresaCnae.New();
            cnae.UnidadeOrganizacionalId = unidade.Id;
            cnae.CodigoCnae = 6201501;
            cnae.CodigoCnaeDescricao = "Desenvolvimento de programas";
            cnae.Save();
            mensagem = UnidadeOrganizacional.TryDelete(unidade.Id);
            Assert.Contains(MensagemRestricao.FK_Financeiro_EmpresaCnae_Principal_UnidadesOrganizacionais, mensagem.Texto);
        }

        [Fact]
        public void RegrasDoCadastro()
        {
            // An empty unit reports every required-field rule in one message.
            var vazia = UnidadeOrganizacional.New();
            var mensagem = UnidadeOrganizacional.TrySave(ref vazia);
            Assert.False(mensagem.Sucesso);
            foreach (string regra in new[] { "Informe o Grupo Gerencial", "CNPJ/CPF é requerido!", "CEP é obrigatório", "Logradouro é obrigatório",
                "Número é obrigatório", "Bairro é obrigatório", "Município é obrigatório", "UF é obrigatório" })
                Assert.Contains(regra, mensagem.Texto);

            // The random group does not matter here, because these lines only read broken rules
            // and nothing is saved.
            var unidade = Unidades.Nova(Guid.NewGuid());
            unidade.InscricaoEstadual = "123456";
            unidade.InscricaoMunicipal = "98#76";
            // "1234-567" has seven digits, so the CEP rule breaks.
            unidade.Cep = "1234-567";
            // 1700 is before 01/01/1753, the earliest day of SQL Server's datetime type, so the
            // date rule breaks.
            unidade.DataCadastro = new DateTime(1700, 1, 1);
            string quebradas = unidade.BrokenRulesCollection.ToString();
            Assert.Contains("Não é permitido caracteres especiais!", quebradas);
            Assert.Contains("CEP é obrigatório", quebradas);
            Assert.Contains("A data de cadastro deve ser maior que 01/01/1753", quebradas);

            // By the check-digit sums used in Dados, the digits that follow 111111111 are 1 and 1,
            // so the ending 12 does not pass.
            unidade.CpfCnpj = "111.111.111-12";
            Assert.Contains("O CPF/CNPJ informado não é válido", unidade.BrokenRulesCollection.ToString());

            // A CPF makes the unit a natural person: the registrations are cleared.
            unidade.CpfCnpj = Dados.NovoCpf();
            // Eight digits with no hyphen are accepted as a CEP.
            unidade.Cep = "12345678";
            unidade.DataCadastro = DateTime.Today;
            // With a CPF the unit is no longer a legal entity, and both registrations read back
            // empty. The unit is valid although its group does not exist, because only the
            // database checks that.
            Assert.False(unidade.PessoaJuridica);
            Assert.Equal("", unidade.InscricaoEstadual + unidade.InscricaoMunicipal);
            Assert.True(unidade.IsValid, unidade.BrokenRulesCollection.ToString());
        }

        [Fact]
        public void ObterPorCpfCnpjENomes()
        {
            var unidade = Unidades.Salva(Unidades.NovoGrupo());
            // ObterPorCpfCnpj returns true and the unit when the number is found. For an unknown
            // number it returns false and sets the out value to null.
            Assert.True(UnidadeOrganizacional.ObterPorCpfCnpj(unidade.CpfCnpj, out UnidadeOrganizacional achada));
            Assert.Equal(unidade.Id, achada.Id);
            Assert.False(UnidadeOrganizacional.ObterPorCpfCnpj(Dados.NovoCnpj(), out achada));
            Assert.Null(achada);

            // ObterNome falls back to the corporate name while there is no trade name, and
            // ObterNomeFantasia then gives "". Once a trade name is saved, both return it. An
            // unknown id gives "".
            Assert.Equal(unidade.NomeRazaoSocial, UnidadeOrganizacional.ObterNome(unidade.Id));
            Assert.Equal("", UnidadeOrganizacional.ObterNomeFantasia(unidade.Id));
            unidade.NomeFantasia = "Fantasia " + Unidades.Sufixo();
            unidade.Save();
            Assert.Equal(unidade.NomeFantasia, UnidadeOrganizacional.ObterNome(unidade.Id));
            Assert.Equal(unidade.NomeFantasia, UnidadeOrganizacional.ObterNomeFantasia(unidade.Id));
            Assert.Equal("", UnidadeOrganizacional.ObterNome(Guid.NewGuid()));
        }

        [Fact]
        public void ListasMostramSoAsUnidadesPermitidasAoUsuario()
        {
            // The group holds an active permitted unit, an inactive permitted unit and an active
            // unit with no permission.
            Guid grupo = Unidades.NovoGrupo();
            var permitida = Unidades.Salva(grupo);
            var inativa = Unidades.Nova(grupo);
            inativa.Ativo = false;
            inativa = inativa.Save();
            var proibida = Unidades.Salva(grupo);
            try
            {
                var perfil = Guid.NewGuid();
                // The profile gets the get permission for the two permitted instances only, and
                // the user logs in with that profile.
                foreach (var unidade in new[] { permitida, inativa })
                    Banco.Executar("Principal", "INSERT INTO dbo.Principal_PerfisPermissoes (PerfilId, Permissao, InstanciaId) VALUES (@p0, @p1, @p2)",
                        perfil, UnidadeOrganizacional.STR_UnidadeOrganizacionalGet, unidade.Id);
                Dados.Entrar(perfilId: perfil);

                // The permission is per instance. Without an id CanGetObject is false, and the get
                // permission does not grant update.
                Assert.True(UnidadeOrganizacional.CanGetObject(permitida.Id));
                Assert.False(UnidadeOrganizacional.CanGetObject(proibida.Id));
                Assert.False(UnidadeOrganizacional.CanGetObject());
                Assert.False(UnidadeOrganizacional.CanUpdateObject(permitida.Id));

                // With true, only the active permitted unit follows the "(selecione)" entry at
                // Guid.Empty.
                var lista = UnidadeOrganizacionalListValue.Get("(selecione)", grupo, true);
                Assert.Equal(new[] { Guid.Empty, permitida.Id }, lista.Select(i => i.Key));
                Assert.Equal(new[] { "(selecione)", permitida.NomeIdentificacaoRapida }, lista.Select(i => i.Value));
                // With false, the list for the group has two entries.
                Assert.Equal(2, UnidadeOrganizacionalListValue.Get("", grupo, false).Count);
                // Get() leaves out the unit without permission, while Get(true) lists it as well.
                Assert.False(UnidadeOrganizacionalListValue.Get().ContainsKey(proibida.Id));
                Assert.True(UnidadeOrganizacionalListValue.Get(true).ContainsKey(proibida.Id));

                string filtro = string.Format("GrupoGerencialId = '{0}'", grupo);
                // The filter overload shows the 2 permitted units, and passing true shows all 3.
                Assert.Equal(2, UnidadeOrganizacionalViewListInfo.Get(filtro).Count);
                Assert.Equal(3, UnidadeOrganizacionalViewListInfo.Get(filtro, true).Count);
            }
            finally
            {
                Csla.ApplicationContext.User = null;
            }
        }

        [Fact]
        public void PesquisaListaPaginaEConsultas()
        {
            Guid grupo = Unidades.NovoGrupo();
            string nome = "Pesquisa " + Unidades.Sufixo();
            var a = Unidades.Salva(grupo, nome + " A");
            var b = Unidades.Salva(grupo, nome + " B");
            var c = Unidades.Nova(grupo, nome + " C");
            c.Ativo = false;
            c.Observacoes = "Cliente desde 2001";
            c = c.Save();
            try
            {
                // Logs in as an administrator, a flag that Dados.Entrar sets through plain SQL.
                Dados.Entrar(administrador: true);
                var pesquisa = UnidadeOrganizacionalPesquisa.New();
                pesquisa.GrupoGerencialId = grupo;
                pesquisa.GenericFilter = nome;
                pesquisa.DataCadastroDe = DateTime.Today.ToString("d");
                pesquisa.DataCadastroAte = DateTime.Today.ToString("d");
                // The filter combines the group, the name text and a date range of today at both
                // ends, so all three new units match, the inactive one included.
                string filtro = pesquisa.GetFilter();

                // The numbers are the first and last row positions, counting from 1. Ascending,
                // rows 1–2 are A and B. Descending, the order is C, B, A, so rows 2–3 are B and A.
                // TotalRowCount stays 3.
                var pagina = UnidadeOrganizacionalViewListInfo.Get(filtro, "NomeRazaoSocial", 1, 2);
                Assert.Equal(new[] { a.Id, b.Id }, pagina.Select(u => u.Id));
                Assert.Equal(3, pagina.TotalRowCount);
                pagina = UnidadeOrganizacionalViewListInfo.Get(filtro, "NomeRazaoSocial DESC", 2, 3);
                Assert.Equal(new[] { b.Id, a.Id }, pagina.Select(u => u.Id));
                Assert.Equal(3, UnidadeOrganizacionalViewListInfo.GetCount(filtro));
                var porNotas = UnidadeOrganizacionalPesquisa.New();
                porNotas.GrupoGerencialId = grupo;
                // "desde" matches part of "Cliente desde 2001", so only C is found.
                porNotas.Observacoes = "desde";
                Assert.Equal(c.Id, UnidadeOrganizacionalViewListInfo.GetId(porNotas.GetFilter()));

                // Both calls count 2 for this group, leaving out the inactive C.
                Assert.Equal(2, UnidadeOrganizacionalViewListInfo.GetSomenteAtivas().Count(u => u.GrupoGerencialId == grupo));
                Assert.Equal(2, UnidadeOrganizacionalViewListInfo.GetByGrupoGerencial(grupo).Count);
                Assert.Equal(b.Id, UnidadeOrganizacionalViewListInfo.GetByNome(grupo, nome + " B").Single().Id);
                // The name search gives a single row for the 2–3 range, although three units share
                // the prefix.
                Assert.Single(UnidadeOrganizacionalViewListInfo.GetByNome(grupo, nome, 2, 3));
                Assert.Equal(b.Id, UnidadeOrganizacionalViewListInfo.GetByNomeExato(grupo, nome + " B").Single().Id);
                // The exact-name lookup needs the whole name, so the bare prefix finds nothing.
                Assert.Empty(UnidadeOrganizacionalViewListInfo.GetByNomeExato(grupo, nome));
                Assert.Equal(c.Id, UnidadeOrganizacionalViewListInfo.GetId(string.Format("CpfCnpj = '{0}'", c.CpfCnpj)));
                // With false as its second argument, GetById returns the inactive C, along with
                // its group's name.
                var porId = UnidadeOrganizacionalViewListInfo.GetById(c.Id, false).Single();
                Assert.False(porId.Ativo);
                Assert.Equal(GrupoGerencial.ObterNome(grupo), porId.GrupoGerencialNome);
            }
            finally
            {
                Csla.ApplicationContext.User = null;
            }
        }

        [Fact]
        public void IdDaUnidadePeloCnpj()
        {
            var unidade = Unidades.Salva(Unidades.NovoGrupo());
            // A known CNPJ gives success and the unit's id.
            Assert.True(UnidadeOrganizacionalViewListInfo.ObterUnidadeOrganizacionalId(unidade.CpfCnpj, out Guid id, true).Sucesso);
            Assert.Equal(unidade.Id, id);

            // An unknown CNPJ fails with exactly the FalhaAoCarregarPrestadorLote text and sets
            // the id to Guid.Empty.
            var mensagem = UnidadeOrganizacionalViewListInfo.ObterUnidadeOrganizacionalId(Dados.NovoCnpj(), out id, true);
            Assert.False(mensagem.Sucesso);
            Assert.Equal(MensagemErro.FalhaAoCarregarPrestadorLote, mensagem.Texto);
            Assert.Equal(Guid.Empty, id);
        }

        [Fact]
        public void PadraoNfseDaUnidade()
        {
            Assert.Equal(new[] { "Talberia", "Outro" }, UnidadeOrganizacionalPadraoNfseListValue.Get().Select(i => i.Key));
            // "TALBERIA" in capitals still sets PadraoTalberia, so the check does not depend on
            // case. "Outro" does not set it.
            Assert.True(new UnidadeOrganizacionalInfo(Guid.NewGuid(), "Empresa", Dados.NovoCnpj(), true, true, 3550308, "TALBERIA").PadraoTalberia);
            Assert.False(new UnidadeOrganizacionalInfo(Guid.NewGuid(), "Empresa", Dados.NovoCnpj(), true, true, 3550308, "Outro").PadraoTalberia);
        }
    }
}
