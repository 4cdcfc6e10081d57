/*
 * Tests the phone types kept under a management group: saving, updating, inserting under a chosen
 * id, deleting, rule and database constraint messages, the dropdown list and the paged view list.
 * xUnit builds a new instance for each test, so the constructor runs before every test. Each test
 * creates its own groups with Grupos.Novo, so it reads only the types it saved itself.
 */
using System;
using System.Linq;
using Csla;
using Mensagens;
using PrincipalLibrary.Tests.GruposGerenciais;
using PrincipalLibrary.TiposTelefones;
using Xunit;

namespace PrincipalLibrary.Tests.TiposTelefones
{
    [Collection("Database")]
    public class TiposTelefonesTests
    {
        public TiposTelefonesTests() { Grupos.Operador(); }

        /// <summary>
        /// Saves a type with the given name and active flag, and returns the object that Save gives
        /// back, which carries the stored Id.
        /// </summary>
        private static TipoTelefone Novo(Guid grupo, string nome, bool ativo = true)
        {
            var tipo = TipoTelefone.New(grupo);
            tipo.Nome = nome;
            tipo.Ativo = ativo;
            return tipo.Save();
        }

        [Fact]
        public void Save_InsertsForTheGroupAndUpdates()
        {
            var grupo = Grupos.Novo();
            var tipo = TipoTelefone.New(grupo.Id);
            Assert.Equal(grupo.Id, tipo.Principal_GruposGerenciaisId);
            Assert.True(tipo.Ativo);
            // The padded name is read back as "Comercial", so saving trims Nome.
            tipo.Nome = " Comercial ";
            // TrySave takes the object by ref so that the saved copy, with its Id, replaces the
            // local one.
            Assert.True(TipoTelefone.TrySave(ref tipo).Sucesso);

            var lido = TipoTelefone.Get(tipo.Id);
            Assert.Equal("Comercial", lido.Nome);
            Assert.Equal(grupo.Id, lido.Principal_GruposGerenciaisId);
            lido.Ativo = false;
            lido.Nome = "Recado";
            lido.Save();
            lido = TipoTelefone.Get(tipo.Id);
            Assert.False(lido.Ativo);
            Assert.Equal("Recado", TipoTelefone.ObterNome(tipo.Id));
            // ObterNome gives the empty string for an id that has no row, here Guid.Empty.
            Assert.Equal("", TipoTelefone.ObterNome(Guid.Empty));
        }

        [Fact]
        public void InsereIdWebService_SavesUnderTheGivenId()
        {
            var id = Guid.NewGuid();
            var tipo = TipoTelefone.New(Grupos.Novo().Id);
            // The id set before the first save is the one the row is stored under, so Get(id)
            // finds it.
            tipo.InsereIdWebService(id);
            tipo.Nome = "Celular";
            tipo.Save();
            Assert.Equal("Celular", TipoTelefone.Get(id).Nome);
        }

        [Fact]
        public void Delete_RemovesTheRowAndReturnsRowsAffected()
        {
            var tipo = Novo(Grupos.Novo().Id, "Fax");
            // Delete returns the number of rows it removed, here 1.
            Assert.Equal(1, TipoTelefone.Delete(tipo.Id));
            Assert.Throws<RowNotFoundException>(() => TipoTelefone.Get(tipo.Id));
            Assert.Equal("", TipoTelefone.ObterNome(tipo.Id));
            // After the row is gone, Get throws RowNotFoundException and ObterNome gives "".
            // TryDelete of the missing id still reports success.
            Assert.True(TipoTelefone.TryDelete(tipo.Id).Sucesso);
        }

        [Fact]
        public void Save_RefusesMissingGroupLongOrDuplicateNameAndUnknownGroup()
        {
            // With no group and no name, both problems come back in one message.
            var semGrupo = TipoTelefone.New(Guid.Empty);
            var mensagem = TipoTelefone.TrySave(ref semGrupo);
            Assert.False(mensagem.Sucesso);
            Assert.Contains("O grupo gerencial não foi informado", mensagem.Texto);
            Assert.Contains("O campo 'Nome' é obrigatório", mensagem.Texto);
            semGrupo.Nome = new string('x', 51);
            // A 51-character name still leaves exactly two lines of broken rules: the missing
            // group and one about the name.
            Assert.Equal(2, semGrupo.BrokenRulesCollection.ToString().Split('\n').Length);

            var grupo = Grupos.Novo().Id;
            Novo(grupo, "Residencial");
            var repetido = TipoTelefone.New(grupo);
            repetido.Nome = "Residencial";
            mensagem = TipoTelefone.TrySave(ref repetido);
            Assert.False(mensagem.Sucesso);
            // The unique name index reports the repeated name through its formatted message.
            Assert.Contains(string.Format(MensagemRestricao.IX_Principal_TiposTelefone_Nome, "Residencial"), mensagem.Texto);
            // The same name saves under another group, so names are unique only within a group.
            Assert.Equal("Residencial", Novo(Grupos.Novo().Id, "Residencial").Nome);

            // A random group id passes the rules but fails on the foreign key to the groups.
            var grupoInexistente = TipoTelefone.New(Guid.NewGuid());
            grupoInexistente.Nome = "Outro";
            mensagem = TipoTelefone.TrySave(ref grupoInexistente);
            Assert.Contains(MensagemRestricao.FK_Principal_GruposGerenciais_Principal_TiposTelefone, mensagem.Texto);
        }

        [Fact]
        public void ListValue_HasActiveTypesPlusTheCurrentOne()
        {
            var grupo = Grupos.Novo().Id;
            var alfa = Novo(grupo, "Alfa");
            var beta = Novo(grupo, "Beta", false);
            var gama = Novo(grupo, "Gama");
            Novo(Grupos.Novo().Id, "Delta");

            // Get(grupo) lists only the active types of that group. Beta is inactive and Delta
            // belongs to another group, so the result is Alfa and Gama.
            Assert.Equal(new[] { alfa.Id, gama.Id }, TipoTelefoneTipoListValue.Get(grupo).Select(x => x.Key));
            // With a first-item text and a current id, the list starts with Guid.Empty under
            // "Selecione". It also keeps the inactive Beta because it is the current one, and
            // sorts by name.
            var lista = TipoTelefoneTipoListValue.Get("Selecione", beta.Id, grupo);
            Assert.Equal(new[] { Guid.Empty, alfa.Id, beta.Id, gama.Id }, lista.Select(x => x.Key));
            Assert.Equal(new[] { "Selecione", "Alfa", "Beta", "Gama" }, lista.Select(x => x.Value));
        }

        [Fact]
        public void ViewList_FiltersSortsPagesCountsAndFindsIds()
        {
            var grupo = Grupos.Novo();
            var marca = Grupos.Unico("Tipo");
            var a = Novo(grupo.Id, marca + " A");
            var b = Novo(grupo.Id, marca + " B", false);
            var c = Novo(grupo.Id, marca + " C");
            Novo(Grupos.Novo().Id, marca + " D");
            var pesquisa = TipoTelefonePesquisa.New(grupo.Id);

            Assert.True(TipoTelefoneViewListInfo.TryGet(pesquisa, "Nome DESC", out var lista, out var mensagem));
            // Ativo is left unset in the search, so the inactive B is listed too. "Nome DESC"
            // gives C, B, A.
            Assert.Equal(new[] { c.Id, b.Id, a.Id }, lista.Select(x => x.Id));
            Assert.Equal(grupo.Nome, lista[0].Principal_GruposGerencialNome);
            // The two numbers are the first and last row positions, counting from 1. In A, B, C,
            // rows 2 to 3 are B and C, while TotalRowCount still counts all 3 matches.
            lista = TipoTelefoneViewListInfo.Get(pesquisa, "Nome", 2, 3);
            Assert.Equal(new[] { b.Id, c.Id }, lista.Select(x => x.Id));
            Assert.Equal(3, lista.TotalRowCount);
            Assert.Equal(c.Id, lista.FindBy(c.Id).Id);
            // An empty sort text still returns the two rows of the 2–3 range.
            Assert.Equal(2, TipoTelefoneViewListInfo.Get(pesquisa, "", 2, 3).Count);
            Assert.True(TipoTelefoneViewListInfo.TryGetCount(pesquisa, out var total, out mensagem));
            Assert.Equal(3, total);

            // The Ativo filter is a text; "false" leaves only B, so GetId returns B's id.
            pesquisa.Ativo = "false";
            Assert.Equal(b.Id, TipoTelefoneViewListInfo.GetId(pesquisa));
            pesquisa.Ativo = "true";
            Assert.Equal(new[] { a.Id, c.Id }, TipoTelefoneViewListInfo.Get(pesquisa, "Nome").Select(x => x.Id));
            // The lookups by id and by name take no search, so they ignore the Ativo filter set
            // above.
            Assert.True(TipoTelefoneViewListInfo.TryGetById(c.Id, out lista, out mensagem));
            Assert.Equal(c.Nome, lista.Single().Nome);
            Assert.True(TipoTelefoneViewListInfo.TryGetByNome(b.Nome, out lista, out mensagem));
            Assert.False(lista.Single().Ativo);
        }
    }
}
