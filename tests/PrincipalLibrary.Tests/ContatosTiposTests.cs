/*
 * Tests the contact type record and its editable list: saving with a trimmed code, reading back,
 * name lookup, deleting, length rules, filtered and ordered listing with an optional blank first
 * item, and batch saves that insert, update and delete in one call. Each description is made
 * unique through Grupos.Unico, so filters built by Filtro find only this test's rows. The last
 * test adds a referencing table so a batch delete is refused with a SqlException, and it expects
 * nothing from that failed batch to persist.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using PrincipalLibrary.ContatosTipos;
using PrincipalLibrary.Tests.GruposGerenciais;
using Xunit;

namespace PrincipalLibrary.Tests.ContatosTipos
{
    [Collection("Database")]
    public class ContatosTiposTests
    {
        /// <summary>
        /// Runs before each test, since xUnit creates a new instance for every test.
        /// </summary>
        public ContatosTiposTests() { Grupos.Operador(); }

        private static ContatoTipo Novo(string codigo, string descricao)
        {
            var tipo = ContatoTipo.New();
            tipo.Codigo = codigo;
            tipo.Descricao = descricao;
            return tipo.Save();
        }

        /// <summary>
        /// Builds the filter text from a search object that holds only the description.
        /// </summary>
        private static string Filtro(string descricao)
        {
            var pesquisa = ContatoTipoPesquisa.New();
            pesquisa.Descricao = descricao;
            return pesquisa.GetFilter();
        }

        [Fact]
        public void Save_InsertsAndUpdates()
        {
            var descricao = Grupos.Unico("Cliente");
            var tipo = ContatoTipo.New();
            // The surrounding spaces are expected to be trimmed on save, so "CL" is read back.
            tipo.Codigo = " CL ";
            tipo.Descricao = descricao;
            Assert.True(ContatoTipo.TrySave(ref tipo).Sucesso);

            var lido = ContatoTipo.Get(tipo.Id);
            Assert.Equal("CL", lido.Codigo);
            Assert.Equal(descricao, lido.Descricao);
            lido.Descricao = descricao + " VIP";
            lido.Save();
            Assert.Equal(descricao + " VIP", ContatoTipo.ObterNome(tipo.Id));
            // Guid.Empty has no row, so the name comes back empty.
            Assert.Equal("", ContatoTipo.ObterNome(Guid.Empty));
        }

        [Fact]
        public void Delete_RemovesTheRowAndReturnsRowsAffected()
        {
            var tipo = Novo("FO", Grupos.Unico("Fornecedor"));
            Assert.Equal(1, ContatoTipo.Delete(tipo.Id));
            var mensagem = ContatoTipo.TryGet(tipo.Id, out var lido);
            Assert.False(mensagem.Sucesso);
            Assert.False(lido.HasData);
            Assert.Equal("", ContatoTipo.ObterNome(tipo.Id));
            // The row is already gone, so 0 rows are affected.
            Assert.Equal(0, ContatoTipo.Delete(tipo.Id));
        }

        [Fact]
        public void Rules_RequireCodeAndDescriptionWithinLimits()
        {
            var tipo = ContatoTipo.New();
            var mensagem = ContatoTipo.TrySave(ref tipo);
            Assert.False(mensagem.Sucesso);
            Assert.Contains("Código", mensagem.Texto);
            Assert.Contains("Descrição", mensagem.Texto);
            // "ABC" is over the code limit and 51 characters is over the 50-character description
            // limit, giving two broken rules and two lines. "AB" with 50 characters passes, so the
            // code limit is 2.
            tipo.Codigo = "ABC";
            tipo.Descricao = new string('d', 51);
            Assert.Equal(2, tipo.BrokenRulesCollection.ToString().Split('\n').Length);
            tipo.Codigo = "AB";
            tipo.Descricao = new string('d', 50);
            Assert.True(tipo.IsValid);
        }

        [Fact]
        public void List_GetsFilteredOrderedRowsWithOptionalBlankItem()
        {
            var marca = Grupos.Unico("Lista");
            var a = Novo("A1", marca + " Alfa");
            var b = Novo("B2", marca + " Beta");

            // The last argument turns off the blank item, leaving just the two rows in descending
            // code order.
            var lista = ContatoTipoList.Get(Filtro(marca), "Codigo DESC", false);
            Assert.Equal(new[] { b.Id, a.Id }, lista.Select(x => x.Id));
            // With the blank item, an entry with Guid.Empty comes first and the rows follow in
            // code order. That shift is why B2 sits at index 2.
            lista = ContatoTipoList.Get(Filtro(marca), true);
            Assert.Equal(new[] { Guid.Empty, a.Id, b.Id }, lista.Select(x => x.Id));
            Assert.Equal("B2", lista[2].Codigo);
            lista = ContatoTipoList.Get(true);
            Assert.Equal(Guid.Empty, lista[0].Id);
            Assert.Contains(lista, x => x.Id == b.Id);
            var pesquisa = ContatoTipoPesquisa.New();
            // The description contains an apostrophe. The filter is built twice, and the second
            // result must still match that single row.
            pesquisa.GenericFilter = Novo("D3", marca + " D'Ouro").Descricao;
            pesquisa.GetFilter();
            Assert.Equal("D3", ContatoTipoList.Get(pesquisa.GetFilter(), false).Single().Codigo);
        }

        [Fact]
        public void List_SaveAddsUpdatesAndRemoves()
        {
            var marca = Grupos.Unico("Lote");
            var nova = ContatoTipoList.New();
            foreach (var codigo in new[] { "F1", "S1" })
            {
                var tipo = ContatoTipo.New();
                tipo.Codigo = codigo;
                tipo.Descricao = marca + " " + codigo;
                nova.Add(tipo);
            }
            // A single Save on the new list inserts both items.
            nova.Save();

            var lista = ContatoTipoList.Get(Filtro(marca), false);
            Assert.Equal(new[] { "F1", "S1" }, lista.Select(x => x.Codigo));
            // The second item is kept in a variable so it can be checked after it has been
            // removed.
            var sai = lista[1];
            lista[0].Codigo = "F2";
            lista.Remove(sai);
            var novo = ContatoTipo.New();
            novo.Codigo = "N1";
            novo.Descricao = marca + " Novo";
            lista.Add(novo);
            // This one save updates F1 to F2, deletes S1 and inserts N1. The returned list
            // replaces the old one.
            lista = lista.Save();

            lista = ContatoTipoList.Get(Filtro(marca), false);
            Assert.Equal(new[] { "F2", "N1" }, lista.Select(x => x.Codigo));
            // The new item keeps the Id it was given before it was saved.
            Assert.Equal(novo.Id, lista[1].Id);
            Assert.False(ContatoTipo.TryGet(sai.Id, out _).Sucesso);

            // A table of another system that uses "N1", so that its delete is refused after that of "F2".
            Banco.Executar("Principal", "CREATE TABLE dbo.Comercial_Propostas (Id uniqueidentifier NOT NULL, ContatoTipoId uniqueidentifier NOT NULL, " +
                "CONSTRAINT FK_Comercial_Propostas_Principal_ContatosTipos FOREIGN KEY (ContatoTipoId) REFERENCES dbo.Principal_ContatosTipos (Id))");
            Banco.Executar("Principal", "INSERT INTO dbo.Comercial_Propostas (Id, ContatoTipoId) VALUES (@p0, @p1)", Guid.NewGuid(), novo.Id);
            // Both remaining items are removed: F2 first, then N1.
            lista.Remove(lista[0]);
            lista.Remove(lista[0]);
            // The referenced row makes the save throw a SqlException instead of returning a
            // message.
            Assert.Throws<SqlException>(() => lista.Save());
            // Both rows are still present, so the delete of F2 is not kept when the later delete
            // fails.
            Assert.Equal(new[] { "F2", "N1" }, ContatoTipoList.Get(Filtro(marca), false).Select(x => x.Codigo));
        }
    }
}
