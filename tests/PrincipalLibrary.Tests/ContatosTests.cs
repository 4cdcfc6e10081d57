/*
 * Tests the contact business object and its list views against the database: saving with field
 * normalisation, optimistic concurrency through RegistroVersao, validation rules, foreign-key
 * refusals turned into messages, lookups by document, and many search variants. Each test
 * constructor calls Grupos.Operador(). Saved rows are expected to record "operador" as their entry
 * and last-change user. Cenario builds one group holding two active contacts and one inactive
 * contact, plus a namesake in a second group. It tags every name with a unique mark so searches
 * find only these rows. That scenario is built once through Lazy and shared, read-only, by the
 * view tests.
 */
using System;
using System.Linq;
using Mensagens;
using Otimiza;
using PrincipalLibrary.Contatos;
using PrincipalLibrary.ContatosTipos;
using PrincipalLibrary.Tests.GruposGerenciais;
using Xunit;

namespace PrincipalLibrary.Tests.Contatos
{
    [Collection("Database")]
    public class ContatosTests
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so this runs before each one.
        /// </summary>
        public ContatosTests() { Grupos.Operador(); }

        /// <summary>
        /// The optional ajuste callback sets extra fields before Save. The saved object that Save
        /// returns is what gets handed back.
        /// </summary>
        private static Contato Novo(Guid grupo, string cpfCnpj, string nome, Action<Contato> ajuste = null)
        {
            var contato = Contato.New(grupo);
            contato.CpfCnpj = cpfCnpj;
            contato.NomeRazaoSocial = nome;
            ajuste?.Invoke(contato);
            return contato.Save();
        }

        [Fact]
        public void Save_InsertsAndUpdatesCarryingRegistroVersao()
        {
            var grupo = Grupos.Novo();
            var tipo = ContatoTipo.New();
            tipo.Codigo = "PF";
            tipo.Descricao = Grupos.Unico("Pessoa");
            tipo = tipo.Save();
            var cpf = Dados.NovoCpf();
            var contato = Contato.New(grupo.Id);
            Assert.Equal(grupo.Id, contato.Principal_GrupoGerencialId);
            contato.CpfCnpj = cpf;
            // The surrounding spaces are expected to be trimmed on save.
            contato.NomeRazaoSocial = "  João da Silva ";
            contato.ContatoTipo = tipo.Id;
            // The parentheses are dropped from the area code, and the nine-digit phone comes back
            // with a hyphen after its fifth digit.
            contato.Telefone1DDD = "(11)";
            contato.Telefone1 = "912345678";
            contato.DataNascimento = new DateTime(1980, 5, 1);
            // With a CPF this flag is saved as false, but the CNPJ contact at 417 keeps it true.
            contato.MatrizFilial = true;
            Assert.True(Contato.TrySave(ref contato).Sucesso);
            // The save fills RegistroVersao. Every later update changes it, and 403 and 415 check
            // that a fresh read returns the current value.
            Assert.NotNull(contato.RegistroVersao);
            Assert.False(contato.MatrizFilial);

            var lido = Contato.Get(contato.Id);
            Assert.Equal(new[] { cpf, "João da Silva", grupo.Nome, tipo.Descricao, "11", "91234-5678", "operador", "operador" },
                new[] { lido.CpfCnpj, lido.NomeRazaoSocial, lido.GrupoGerencialNome, lido.ContatoTipoString, lido.Telefone1DDD, lido.Telefone1, lido.EntradaUsuario, lido.UltimaAlteracaoUsuario });
            Assert.Equal(new DateTime(1980, 5, 1), lido.DataNascimento);
            Assert.Equal(contato.RegistroVersao, lido.RegistroVersao);
            Assert.False(lido.MatrizFilial);
            Assert.True(lido.Ativo);

            lido.Email = "joao@exemplo.com";
            lido = lido.Save();
            Assert.NotEqual(contato.RegistroVersao, lido.RegistroVersao);
            lido.Ativo = false;
            lido = lido.Save();
            var relido = Contato.Get(contato.Id);
            Assert.Equal("joao@exemplo.com", relido.Email);
            Assert.False(relido.Ativo);
            Assert.Equal(lido.RegistroVersao, relido.RegistroVersao);

            var empresa = Novo(grupo.Id, Dados.NovoCnpj(), "Empresa", c => c.MatrizFilial = true);
            Assert.True(Contato.Get(empresa.Id).MatrizFilial);
        }

        [Fact]
        public void Save_WithAStaleRegistroVersao_IsRefused()
        {
            var contato = Novo(Grupos.Novo().Id, Dados.NovoCpf(), "Concorrente");
            var primeiro = Contato.Get(contato.Id);
            // Both copies carry the same version. After the first copy saves, the second copy's
            // version is stale.
            var segundo = Contato.Get(contato.Id);
            primeiro.Email = "primeiro@exemplo.com";
            primeiro.Save();
            segundo.Email = "segundo@exemplo.com";
            var mensagem = Contato.TrySave(ref segundo);
            Assert.False(mensagem.Sucesso);
            Assert.Contains("alterado ou excluído por outro usuário", mensagem.Texto);
            // The refused save leaves the first writer's value in place.
            Assert.Equal("primeiro@exemplo.com", Contato.Get(contato.Id).Email);
        }

        [Fact]
        public void Rules_CheckDocumentNameRegistrationBirthDateAndLengths()
        {
            var contato = Contato.New(Grupos.Novo().Id);
            Assert.False(contato.IsValid);
            // This CPF fails the document rule. The '*', tomorrow's birth date and the
            // three-letter UF each break their own rule, and the name is still missing.
            contato.CpfCnpj = "123.456.789-00";
            contato.InscricaoMunicipal = "12*34";
            contato.DataNascimento = DateTime.Today.AddDays(1);
            contato.UF = "SPX";
            var mensagem = Contato.TrySave(ref contato);
            Assert.False(mensagem.Sucesso);
            foreach (var texto in new[] { "O CPF/CNPJ informado não é válido", "Nome Razão Social", "Não é permitido caracteres especiais!", "A data de nascimento não pode ser superior", "'UF'" })
                Assert.Contains(texto, mensagem.Texto);
            // Five broken rules, one per line, so the text splits into exactly 5 parts.
            Assert.Equal(5, contato.BrokenRulesCollection.ToString().Split('\n').Length);

            // A formatted CNPJ is exactly 18 characters, so 19 is one over the limit.
            contato.CpfCnpj = new string('1', 19);
            Assert.Contains("CPF/CNPJ não pode ter mais de 18 caracteres", contato.BrokenRulesCollection.ToString());
            contato.CpfCnpj = MaskedString.RenderMask(Dados.NovoCnpj(), "##.###.###/####-##");
            contato.NomeRazaoSocial = "Empresa";
            // Dots and hyphens are allowed in the registration, unlike the '*' used above.
            contato.InscricaoMunicipal = "12.345-6";
            // Today is the boundary and is accepted; only later dates are refused.
            contato.DataNascimento = DateTime.Today;
            contato.UF = "SP";
            Assert.True(contato.IsValid);
        }

        [Fact]
        public void Save_WithAnUnknownGroup_IsRefusedWithTheGroupMessage()
        {
            // A random group id has no row, so the foreign-key failure comes back as the group
            // constraint's message instead of an exception.
            var contato = Contato.New(Guid.NewGuid());
            contato.CpfCnpj = Dados.NovoCpf();
            contato.NomeRazaoSocial = "Sem grupo";
            var mensagem = Contato.TrySave(ref contato);
            Assert.False(mensagem.Sucesso);
            Assert.Contains(MensagemRestricao.FK_Principal_GruposGerenciai_Principal_Contatos, mensagem.Texto);
        }

        [Fact]
        public void Delete_RemovesTheRowAndReturnsRowsAffected()
        {
            var contato = Novo(Grupos.Novo().Id, Dados.NovoCpf(), "Apagar");
            Assert.Equal(1, Contato.Delete(contato.Id));
            Assert.False(Contato.TryGet(contato.Id, out var lido).Sucesso);
            Assert.False(lido.HasData);
            // ObterNome returns an empty string for an id with no row.
            Assert.Equal("", Contato.ObterNome(contato.Id));
        }

        [Fact]
        public void Delete_OfAContactInUse_IsRefusedWithTheMessageOfItsUser()
        {
            // A table of another system, made here so that its constraint refuses the delete.
            Banco.Executar("Principal", "CREATE TABLE dbo.Financeiro_PagamentosPeriodicos (Id uniqueidentifier NOT NULL, ContatoId uniqueidentifier NOT NULL, " +
                "CONSTRAINT FK_Financeiro_PagamentosPeriodicos_Principal_Contatos FOREIGN KEY (ContatoId) REFERENCES dbo.Principal_Contatos (Id))");
            var pagador = Novo(Grupos.Novo().Id, Dados.NovoCpf(), "Pagador");
            Banco.Executar("Principal", "INSERT INTO dbo.Financeiro_PagamentosPeriodicos (Id, ContatoId) VALUES (@p0, @p1)", Guid.NewGuid(), pagador.Id);

            // The delete is refused because the other table still references the contact. The
            // message is the one mapped to that table's constraint.
            var mensagem = Contato.TryDelete(pagador.Id);
            Assert.False(mensagem.Sucesso);
            Assert.Contains(MensagemRestricao.FK_Financeiro_PagamentosPeriodicos_Principal_Contatos, mensagem.Texto);
            Assert.DoesNotContain("Contratos", mensagem.Texto);
            Assert.True(Contato.Get(pagador.Id).HasData);
        }

        [Fact]
        public void FindByCpfCnpj_AndObterNome()
        {
            var cpf = Dados.NovoCpf();
            var contato = Novo(Grupos.Novo().Id, cpf, "Localizado");
            Assert.True(Contato.ObterPorCpfCnpj(cpf, out var achado));
            Assert.Equal(contato.Id, achado.Id);
            // BuscarPorCpfCnpj is an instance method that returns the match, or null when nothing
            // matches (511). ObterPorCpfCnpj reports the same through a bool and an out parameter.
            Assert.Equal(contato.Id, Contato.New().BuscarPorCpfCnpj(cpf).Id);
            // The name takes the form document, space-hyphen-space, then the name.
            Assert.Equal(cpf + " - Localizado", Contato.ObterNome(contato.Id));

            var ausente = Dados.NovoCpf();
            Assert.False(Contato.ObterPorCpfCnpj(ausente, out achado));
            Assert.Null(achado);
            Assert.Null(Contato.New().BuscarPorCpfCnpj(ausente));
        }

        [Fact]
        public void DefinirContaTipo_SetsTypeAndNameAndMarksTheContactForSaving()
        {
            var tipo = ContatoTipo.New();
            tipo.Codigo = "FO";
            tipo.Descricao = Grupos.Unico("Fornecedor");
            tipo = tipo.Save();
            var contato = Novo(Grupos.Novo().Id, Dados.NovoCpf(), "Tipado");
            // Sets the type id and its name together. The plain Save afterwards is expected to
            // store the type.
            contato.DefinirContaTipo(tipo.Id, tipo.Descricao);
            Assert.Equal((tipo.Id, tipo.Descricao), (contato.ContatoTipo, contato.ContatoTipoString));
            contato.Save();
            Assert.Equal(tipo.Id, Contato.Get(contato.Id).ContatoTipo);
        }

        [Fact]
        public void ListValue_ListsTheGroupsContactsAsCpfAndName()
        {
            var grupo = Grupos.Novo().Id;
            var b = Novo(grupo, Dados.NovoCpf(), "Bruna");
            var a = Novo(grupo, Dados.NovoCnpj(), "Alberto");
            Novo(Grupos.Novo().Id, Dados.NovoCpf(), "Outro grupo");

            var lista = ContatoListValue.Get(grupo);
            // Alberto comes before Bruna even though it was saved second, so the list is ordered
            // by name. The contact in the other group is left out.
            Assert.Equal(new[] { a.Id, b.Id }, lista.Select(x => x.Key));
            Assert.Equal(a.CpfCnpj + " - Alberto", lista[0].Value);
            // Passing the empty string puts a blank first entry with key Guid.Empty ahead of the
            // group's contacts.
            lista = ContatoListValue.Get("", grupo);
            Assert.Equal(new[] { Guid.Empty, a.Id, b.Id }, lista.Select(x => x.Key));
        }

        /// <summary>One group with an active driver (masked CPF), an active company (masked CNPJ) and an inactive person, plus a namesake in another group.</summary>
        private sealed class Cenario
        {
            /// <summary>
            /// Two fresh groups, so the scenario's rows are the only contacts in each.
            /// </summary>
            public readonly Guid Grupo = Grupos.Novo().Id, OutroGrupo = Grupos.Novo().Id;
            /// <summary>
            /// The unique mark ends every name, so filtering on it finds the four scenario contacts
            /// and nothing else. Ana and Bruno share the CEP.
            /// </summary>
            public readonly string Marca = Grupos.Unico("Cen"), Cep = "01310-100";
            public readonly Contato Ana, Bruno, Carla, Outro;

            public Cenario()
            {
                // Ana has an active, masked CPF and a quick-identification name of the mark plus
                // "A".
                Ana = Novo(Grupo, MaskedString.RenderMask(Dados.NovoCpf(), "###.###.###-##"), "Ana " + Marca, c => { c.Cep = Cep; c.NomeIdentificacaoRapida = Marca + "A"; });
                // Bruno has a masked CNPJ and is the only contact with a fantasy name.
                Bruno = Novo(Grupo, MaskedString.RenderMask(Dados.NovoCnpj(), "##.###.###/####-##"), "Bruno " + Marca, c => { c.Cep = Cep; c.NomeFantasia = "Fantasia " + Marca; });
                // Carla is inactive and her CPF is left unmasked.
                Carla = Novo(Grupo, Dados.NovoCpf(), "Carla " + Marca, c => c.Ativo = false);
                // Outro sits in the other group, so group-restricted queries must leave it out.
                Outro = Novo(OutroGrupo, Dados.NovoCpf(), "Outro " + Marca);
            }

            /// <summary>
            /// Filters only on the name mark, with no group, so on its own it matches all four
            /// contacts.
            /// </summary>
            public ContatoPesquisa Pesquisa()
            {
                var pesquisa = ContatoPesquisa.New();
                pesquisa.Nome_RazaoSocial = Marca;
                return pesquisa;
            }
        }

        /// <summary>
        /// Built on first use and then shared by every test in this class that reads it. The tests
        /// only read the scenario, so sharing it is enough.
        /// </summary>
        private static readonly Lazy<Cenario> Comum = new Lazy<Cenario>(() => new Cenario());

        private static Guid[] Ids(ContatoViewListInfo lista) { return lista.Select(x => x.Id).ToArray(); }

        [Fact]
        public void ViewList_ListsTheGroupSortedPagedActiveAndByStatus()
        {
            var c = Comum.Value;
            var filtro = c.Pesquisa().GetFilter();
            // The group listing includes inactive Carla and leaves out Outro.
            Assert.Equal(new[] { c.Carla.Id, c.Bruno.Id, c.Ana.Id }, Ids(ContatoViewListInfo.Get(filtro, "Nome_RazaoSocial DESC", c.Grupo)));
            // In name order the rows are Ana, Bruno, Carla. Rows 2..3 are Bruno and Carla, and
            // TotalRowCount stays 3.
            var lista = ContatoViewListInfo.Get(filtro, "Nome_RazaoSocial", 2, 3, c.Grupo);
            Assert.Equal(new[] { c.Bruno.Id, c.Carla.Id }, Ids(lista));
            Assert.Equal(c.Bruno.NomeFantasia, lista.Single(x => x.Id == c.Bruno.Id).NomeFantasia);
            Assert.Equal(3, lista.TotalRowCount);
            // In descending order the rows are Carla, Bruno, Ana, so rows 1..2 are Carla and
            // Bruno.
            Assert.Equal(new[] { c.Carla.Id, c.Bruno.Id }, Ids(ContatoViewListInfo.Get(filtro, "Nome_RazaoSocial DESC", 1, 2, c.Grupo)));
            Assert.Equal(2, ContatoViewListInfo.Get(filtro, "", 2, 3, c.Grupo).Count);
            Assert.Equal(3, ContatoViewListInfo.Get(c.Grupo).Count(x => x.NomeRazaoSocial.EndsWith(c.Marca)));
            // The bool sort key puts false before true, so Ana comes first no matter what order
            // the database returns.
            Assert.Equal(new[] { c.Ana.Id, c.Bruno.Id }, Ids(ContatoViewListInfo.GetAtivos(c.Grupo)).OrderBy(x => x == c.Bruno.Id));
            // Passing false lists only the inactive contacts.
            Assert.Equal(new[] { c.Carla.Id }, Ids(ContatoViewListInfo.Get(c.Grupo, false)));
        }

        [Fact]
        public void ViewList_CountsAndFindsIds()
        {
            var c = Comum.Value;
            var pesquisa = c.Pesquisa();
            // No group filter here, so the count of 4 includes Outro.
            Assert.Equal(4, ContatoViewListInfo.GetCount(pesquisa.GetFilter()));
            pesquisa.Principal_GrupoGerencialId = c.Grupo;
            // "0" selects inactive contacts; combined with the group, only Carla matches.
            pesquisa.Ativo = "0";
            Assert.True(ContatoViewListInfo.TryGetCount(pesquisa.GetFilter(), out var total).Sucesso);
            Assert.Equal(1, total);
            Assert.True(ContatoViewListInfo.TryGetById(pesquisa.GetFilter(), out Guid id).Sucesso);
            Assert.Equal(c.Carla.Id, id);
            // Filtering on today's short date still finds Carla, who was saved today. Yesterday's
            // date at 601 finds nothing.
            pesquisa.EntradaDataHora = DateTime.Today.ToString("d");
            Assert.Equal(c.Carla.Id, ContatoViewListInfo.GetId(pesquisa.GetFilter()));
            pesquisa.EntradaDataHora = DateTime.Today.AddDays(-1).ToString("d");
            Assert.Equal(0, ContatoViewListInfo.GetCount(pesquisa.GetFilter()));
            // This overload takes a contact id and returns a list, unlike the filter overload at
            // 597, which gives back one Guid.
            Assert.True(ContatoViewListInfo.TryGetById(c.Ana.Id, out var lista).Sucesso);
            Assert.Equal(c.Ana.CpfCnpj, lista.Single().CpfCnpj);
        }

        [Fact]
        public void ViewList_FindsByCpfCnpjCepAndQuickName()
        {
            var c = Comum.Value;
            Assert.Equal(new[] { c.Ana.Id }, Ids(ContatoViewListInfo.GetByCpfCnpj(c.Ana.CpfCnpj)));
            Assert.True(ContatoViewListInfo.TryGetByCpfCnpj(c.Outro.CpfCnpj, out var lista).Sucesso);
            Assert.Equal(c.OutroGrupo, lista.Single().Principal_GrupoGerencialId);
            // With a group given, the document lookup is limited to that group, so the other group
            // finds nothing at 615.
            Assert.Single(ContatoViewListInfo.GetByCpfCnpj(c.Grupo, c.Bruno.CpfCnpj));
            Assert.Empty(ContatoViewListInfo.GetByCpfCnpj(c.OutroGrupo, c.Bruno.CpfCnpj));
            // The Where keeps Ana and Bruno, and the bool sort puts Ana first. Carla has no CEP.
            Assert.Equal(new[] { c.Ana.Id, c.Bruno.Id }, Ids(ContatoViewListInfo.GetByCep(c.Cep, c.Grupo)).Where(x => x == c.Ana.Id || x == c.Bruno.Id).OrderBy(x => x == c.Bruno.Id));
            Assert.True(ContatoViewListInfo.TryGetByNomeIdentificacaoRapida(c.Marca + "A", out lista).Sucesso);
            Assert.Equal(new[] { c.Ana.Id }, Ids(lista));
        }

        [Fact]
        public void ViewList_AutocompleteSearches()
        {
            var c = Comum.Value;
            // Text made of the mark followed by " - 123" is still expected to match all three
            // group contacts, inactive Carla included.
            Assert.Equal(3, ContatoViewListInfo.GetByCpfCnpjNomeRazaoSocialOuNomeFantasia(c.Marca + " - 123", c.Grupo).Count);
            // Only Bruno has a fantasy name, so searching by it finds him alone.
            Assert.Equal(new[] { c.Bruno.Id }, Ids(ContatoViewListInfo.GetByCpfCnpjNomeRazaoSocialOuNomeFantasia("Fantasia " + c.Marca, c.Grupo)));
            Assert.Equal(3, ContatoViewListInfo.GetByCpfCnpjNomeRazaoSocialOuNomeFantasia(c.Carla.Id, c.Marca, 1, 10, c.Grupo).Count);
            var ativos = new[] { c.Ana.Id, c.Bruno.Id };
            // The active variant drops Carla, leaving Ana and Bruno.
            Assert.Equal(ativos, Ids(ContatoViewListInfo.GetAtivoByCpfCnpjNomeRazaoSocialOuNomeFantasia(Guid.Empty, c.Marca, 1, 10, c.Grupo)).OrderBy(x => x == c.Bruno.Id));
            // This search returns only the active contacts, unlike the one at 625.
            Assert.Equal(ativos, Ids(ContatoViewListInfo.GetByCpfCnpjNomeRazaoSocial(c.Grupo, c.Marca + " - x")));
            Assert.True(ContatoViewListInfo.TryGetByCpfCnpjNomeRazaoSocial(c.Grupo, c.Marca, 1, 10, out var lista).Sucesso);
            Assert.Equal(ativos, Ids(lista));
            Assert.Equal(ativos, Ids(ContatoViewListInfo.GetByDescricao(c.Grupo, c.Marca)));
            // With an empty id this call is only expected to succeed. Passing Ana's id at 635
            // narrows the result to her.
            Assert.True(ContatoViewListInfo.TryGetPorIdRazaoSocialAutoComplete(Guid.Empty, "An", "", 1, 10, c.Grupo, out lista).Sucesso);
            Assert.True(ContatoViewListInfo.TryGetPorIdRazaoSocialAutoComplete(c.Ana.Id, "An", "", 1, 10, c.Grupo, out lista).Sucesso);
            Assert.Equal(new[] { c.Ana.Id }, Ids(lista));
            // Sorting by Nome_RazaoSocial returns all three group contacts, inactive Carla
            // included, in name order.
            Assert.True(ContatoViewListInfo.TryGetPorIdRazaoSocialAutoComplete(Guid.Empty, c.Marca, "Nome_RazaoSocial", 1, 10, c.Grupo, out lista).Sucesso);
            Assert.Equal(new[] { c.Ana.Id, c.Bruno.Id, c.Carla.Id }, Ids(lista));
        }

        [Fact]
        public void ViewList_DriversAreActiveContactsWithAMaskedCpf()
        {
            var c = Comum.Value;
            // Only Ana is active and has a masked CPF. Bruno has a CNPJ, and Carla is inactive
            // with an unmasked CPF.
            Assert.Equal(new[] { c.Ana.Id }, Ids(ContatoViewListInfo.GetByCondutores(c.Grupo, c.Marca)));
        }
    }
}
