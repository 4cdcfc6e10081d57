/*
 * Database tests for management groups. They cover saving with trimmed names and empty optional
 * fields stored as NULL, deletion, and its refusal while a contact or phone type uses the group.
 * They also cover the validation rules, name lookup, the value list with a placeholder, and the
 * search filter with its view list. The Grupos helper supplies unique names and saved groups, and
 * each test first installs a plain principal through Operador. Contar checks the stored row
 * directly in SQL, where the object would hide NULLs.
 */
using System;
using System.Linq;
using System.Security.Principal;
using Csla;
using Mensagens;
using PrincipalLibrary.Contatos;
using PrincipalLibrary.GruposGerenciais;
using PrincipalLibrary.TiposTelefones;
using Xunit;

namespace PrincipalLibrary.Tests.GruposGerenciais
{
    /// <summary>Unique names and saved groups for the tests of groups, phone types and contacts.</summary>
    internal static class Grupos
    {
        /// <summary>
        /// Appends the first ten hex characters of a new Guid, so names do not collide across tests
        /// or runs.
        /// </summary>
        public static string Unico(string prefixo) { return prefixo + " " + Guid.NewGuid().ToString("N").Substring(0, 10); }

        /// <summary>
        /// NomeIdentificacaoRapida is required too, so it always gets a unique short value.
        /// </summary>
        public static GrupoGerencial Novo(string nome = null)
        {
            var grupo = GrupoGerencial.New();
            grupo.Nome = nome ?? Unico("Grupo");
            grupo.NomeIdentificacaoRapida = Unico("G");
            return grupo.Save();
        }

        /// <summary>A plain principal, so saves stamp its name and write no history.</summary>
        public static void Operador() { ApplicationContext.User = new GenericPrincipal(new GenericIdentity("operador"), new string[0]); }
    }

    [Collection("Database")]
    public class GruposGerenciaisTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this runs before each one.
        /// </summary>
        public GruposGerenciaisTests() { Grupos.Operador(); }

        private static object Contar(string where, Guid id)
        {
            return Banco.Executar("Principal", "SELECT COUNT(*) FROM dbo.Principal_GruposGerenciais WHERE Id = @p0 AND " + where, id);
        }

        [Fact]
        public void Save_InsertsAndUpdates_EmptyOptionalsStoredAsNull()
        {
            var nome = Grupos.Unico("Grupo");
            var grupo = GrupoGerencial.New();
            grupo.Nome = "  " + nome + " ";
            grupo.NomeIdentificacaoRapida = "GR";
            grupo.ResponsavelNome = "Maria";
            grupo.ResponsavelTelefoneDDD = "11";
            grupo.ResponsavelTelefone = "912345678";
            grupo = grupo.Save();

            var lido = GrupoGerencial.Get(grupo.Id);
            // Nome comes back without its surrounding spaces, and the unset Observacao reads as an
            // empty string.
            Assert.Equal(new[] { nome, "GR", "Maria", "11", "912345678", "" },
                new[] { lido.Nome, lido.NomeIdentificacaoRapida, lido.ResponsavelNome, lido.ResponsavelTelefoneDDD, lido.ResponsavelTelefone, lido.Observacao });
            // In the table that same unset Observacao is NULL.
            Assert.Equal(1, Contar("Observacao IS NULL AND ResponsavelNome = 'Maria'", grupo.Id));

            lido.Observacao = "Matriz";
            lido.ResponsavelNome = "";
            Assert.True(GrupoGerencial.TrySave(ref lido).Sucesso);
            lido = GrupoGerencial.Get(grupo.Id);
            Assert.Equal("Matriz", lido.Observacao);
            Assert.Equal("", lido.ResponsavelNome);
            // Clearing ResponsavelNome to "" likewise stores NULL.
            Assert.Equal(1, Contar("Observacao = 'Matriz' AND ResponsavelNome IS NULL", grupo.Id));
        }

        [Fact]
        public void Delete_RemovesTheRowAndReturnsRowsAffected()
        {
            var grupo = Grupos.Novo();
            Assert.Equal(1, GrupoGerencial.Delete(grupo.Id));
            Assert.Throws<RowNotFoundException>(() => GrupoGerencial.Get(grupo.Id));
            // A second delete of the same Id affects no rows and returns 0 instead of throwing.
            Assert.Equal(0, GrupoGerencial.Delete(grupo.Id));
        }

        [Fact]
        public void Delete_OfAGroupInUse_IsRefusedWithTheMessageOfItsUser()
        {
            var doContato = Grupos.Novo();
            var contato = Contato.New(doContato.Id);
            contato.CpfCnpj = Dados.NovoCpf();
            contato.NomeRazaoSocial = "Contato do grupo";
            contato.Save();
            var doTipo = Grupos.Novo();
            var tipo = TipoTelefone.New(doTipo.Id);
            tipo.Nome = "Celular";
            tipo.Save();

            // The contact keeps doContato in use and the phone type keeps doTipo in use. Each
            // refusal carries the message of the foreign key that blocked it.
            var mensagem = GrupoGerencial.TryDelete(doContato.Id);
            Assert.False(mensagem.Sucesso);
            Assert.Contains(MensagemRestricao.FK_Principal_Contatos_Principal_GruposGerenciais, mensagem.Texto);
            mensagem = GrupoGerencial.TryDelete(doTipo.Id);
            Assert.Contains(MensagemRestricao.FK_Principal_TiposTelefone_Principal_GruposGerenciais, mensagem.Texto);
            // The refused delete leaves the group in place.
            Assert.Equal(doTipo.Nome, GrupoGerencial.Get(doTipo.Id).Nome);
        }

        [Fact]
        public void Rules_RequireTrimmedNamesAndLimitLengths()
        {
            var grupo = GrupoGerencial.New();
            // A blank Nome and an unset NomeIdentificacaoRapida both break the required rules.
            grupo.Nome = "   ";
            var mensagem = GrupoGerencial.TrySave(ref grupo);
            Assert.False(mensagem.Sucesso);
            Assert.Contains("'Nome'", mensagem.Texto);
            Assert.Contains("Nome Identificação Rápida", mensagem.Texto);

            grupo.Nome = new string('n', 256);
            grupo.NomeIdentificacaoRapida = new string('r', 51);
            grupo.ResponsavelNome = new string('m', 255);
            grupo.ResponsavelTelefoneDDD = "0119";
            grupo.ResponsavelTelefone = "9123456789";
            // Four rules break: Nome over 255 characters, the quick name over 50, a four-digit DDD
            // and a ten-digit phone. The 255-character ResponsavelNome passes.
            Assert.Equal(4, grupo.BrokenRulesCollection.ToString().Split('\n').Length);

            grupo.Nome = Grupos.Unico("Grupo");
            grupo.NomeIdentificacaoRapida = "R";
            grupo.ResponsavelTelefoneDDD = "011";
            grupo.ResponsavelTelefone = "912345678";
            Assert.True(grupo.IsValid);
        }

        [Fact]
        public void ObterNome_GivesTheNameOrEmpty()
        {
            var grupo = Grupos.Novo();
            Assert.Equal(grupo.Nome, GrupoGerencial.ObterNome(grupo.Id));
            // Guid.Empty and an unknown Id both give an empty string rather than an error.
            Assert.Equal("", GrupoGerencial.ObterNome(Guid.Empty));
            Assert.Equal("", GrupoGerencial.ObterNome(Guid.NewGuid()));
        }

        [Fact]
        public void ListValue_ListsGroupsWithOptionalPlaceholder()
        {
            var grupo = Grupos.Novo();
            var lista = GrupoGerencialListValue.Get();
            Assert.Equal(grupo.Nome, lista.Single(x => x.Key == grupo.Id).Value);
            Assert.True(GrupoGerencialListValue.TryGet("Todos", out var comInicial).Sucesso);
            Assert.Equal(Guid.Empty, comInicial[0].Key);
            Assert.Equal("Todos", comInicial[0].Value);
            Assert.Equal(lista.Count + 1, comInicial.Count);
        }

        [Fact]
        public void ViewList_FiltersSortsPagesCountsAndFindsIds()
        {
            // The unique mark makes the three groups below the only matches for the Nome filter.
            var marca = Grupos.Unico("Lista");
            var a = Grupos.Novo(marca + " A");
            var b = Grupos.Novo(marca + " B");
            var c = Grupos.Novo(marca + " C");
            var pesquisa = GrupoGerencialPesquisa.New();
            pesquisa.Nome = marca;

            Assert.True(GrupoGerencialViewListInfo.TryGet(pesquisa, "Nome DESC", out var lista).Sucesso);
            Assert.Equal(new[] { c.Id, b.Id, a.Id }, lista.Select(x => x.Id));
            // Sorted by Nome the matches are a, b, c. The arguments 2 and 3 take rows 2 to 3,
            // giving b and c, while TotalRowCount stays 3.
            Assert.True(GrupoGerencialViewListInfo.TryGet(pesquisa, "Nome", 2, 3, out lista).Sucesso);
            Assert.Equal(new[] { b.Id, c.Id }, lista.Select(x => x.Id));
            Assert.Equal(3, lista.TotalRowCount);
            Assert.Equal(2, GrupoGerencialViewListInfo.Get(pesquisa.GetFilter(), "", 2, 3).Count);
            Assert.True(GrupoGerencialViewListInfo.TryGetCount(pesquisa, out var total).Sucesso);
            Assert.Equal(3, total);

            var generica = GrupoGerencialPesquisa.New();
            generica.GenericFilter = marca;
            Assert.Equal(3, GrupoGerencialViewListInfo.GetCount(generica.GetFilter()));
            // The apostrophe in the name checks that a quote inside the search text still gives a
            // filter matching exactly this group.
            var d = Grupos.Novo(marca + " D'Oeste");
            generica.GenericFilter = d.Nome;
            Assert.Equal(1, GrupoGerencialViewListInfo.GetCount(generica.GetFilter()));
            Assert.Equal(d.Id, GrupoGerencialViewListInfo.GetId(generica.GetFilter()));
            pesquisa.Nome = marca + " B";
            Assert.Equal(b.Id, GrupoGerencialViewListInfo.GetId(pesquisa.GetFilter()));
            Assert.True(GrupoGerencialViewListInfo.TryGetById(c.Id, out lista).Sucesso);
            Assert.Equal(c.NomeIdentificacaoRapida, lista.Single().NomeIdentificacaoRapida);
        }
    }
}
