/*
 * Database tests for the additional descriptions tied to an organizational unit. They cover a
 * round trip of save, load, change and delete, the required-field rules, and the per-unit lookups,
 * search filter and paged view list. Records are built by Salva, which derives each Descricao from
 * its Condicao, and units come from the shared Unidades helper.
 */
using System;
using System.Linq;
using Xunit;

namespace PrincipalLibrary.Tests.DescricoesAdicionais
{
    using PrincipalLibrary.Tests.UnidadesOrganizacionais;
    using PrincipalLibrary.UnidadesOrganizacionais.DescricoesAdicionais;

    [Collection("Database")]
    public class DescricoesAdicionaisTests
    {
        /// <summary>
        /// Saves a record whose Descricao is "Texto de " plus the condition, so the texts asserted
        /// later can be predicted. It returns the saved object, whose ID the tests use.
        /// </summary>
        private static DescricoesAdicionais Salva(Guid unidadeId, int ordem, string condicao, bool ativo = true)
        {
            var descricao = DescricoesAdicionais.New();
            descricao.Financeiro_UnidadesOrganizacionaisId = unidadeId;
            descricao.Ordem = ordem;
            descricao.Condicao = condicao;
            descricao.Descricao = "Texto de " + condicao;
            descricao.Ativo = ativo;
            return descricao.Save();
        }

        [Fact]
        public void SalvarCarregarAlterarExcluir()
        {
            var descricao = Salva(Guid.Empty, 3, "Sem unidade");
            // An empty unit Guid is expected to be written as NULL in the unit column and, below,
            // to be read back as Guid.Empty.
            Assert.Equal(DBNull.Value, Banco.Executar("Principal", "SELECT Principal_UnidadesOrganizacionaisId FROM dbo.Fiscal_NfseDescricoesAdicionais WHERE ID = @p0", descricao.ID));

            var lida = DescricoesAdicionais.Get(descricao.ID);
            Assert.Equal(3, lida.Ordem);
            Assert.Equal("Texto de Sem unidade", lida.Descricao);
            Assert.Equal(Guid.Empty, lida.Financeiro_UnidadesOrganizacionaisId);
            Guid unidade = Unidades.Salva(Unidades.NovoGrupo()).Id;
            lida.Financeiro_UnidadesOrganizacionaisId = unidade;
            lida.Ativo = false;
            lida.Save();
            lida = DescricoesAdicionais.Get(descricao.ID);
            Assert.Equal(unidade, lida.Financeiro_UnidadesOrganizacionaisId);
            Assert.False(lida.Ativo);

            // Delete returns the affected row count. Afterwards TryGet reports failure rather than
            // throwing.
            Assert.Equal(1, DescricoesAdicionais.Delete(descricao.ID));
            Assert.False(DescricoesAdicionais.TryGet(descricao.ID, out lida).Sucesso);
        }

        [Fact]
        public void CondicaoEDescricaoSaoObrigatorias()
        {
            var descricao = DescricoesAdicionais.New();
            // Whitespace alone counts as missing, and Descricao is left unset, so both rule
            // messages must appear in the one failure text.
            descricao.Condicao = "   ";
            var mensagem = DescricoesAdicionais.TrySave(ref descricao);
            Assert.False(mensagem.Sucesso);
            Assert.Contains("'Condição'", mensagem.Texto);
            Assert.Contains("'Descrição'", mensagem.Texto);
        }

        [Fact]
        public void DescricoesDaUnidadePesquisaEConsultas()
        {
            Guid unidade = Unidades.Salva(Unidades.NovoGrupo()).Id;
            var segunda = Salva(unidade, 2, "Segunda");
            // primeira is saved after segunda and is inactive, yet the unit lookup below still
            // expects it: it is the record with the lowest Ordem.
            var primeira = Salva(unidade, 1, "Primeira", ativo: false);
            var terceira = Salva(unidade, 3, "Terceira");

            Assert.True(DescricoesAdicionais.TryGetPorUnOrganizacional(unidade, out DescricoesAdicionais porUnidade).Sucesso);
            Assert.Equal(primeira.ID, porUnidade.ID);
            // An unknown unit is not an error: the call succeeds and leaves the result null.
            Assert.True(DescricoesAdicionais.TryGetPorUnOrganizacional(Guid.NewGuid(), out porUnidade).Sucesso);
            Assert.Null(porUnidade);

            DescricoesAdicionaisViewListInfo.TryGetByUnidadeOrganizacionalId(unidade, out DescricoesAdicionaisViewListInfo lista);
            Assert.Equal(new[] { primeira.ID, segunda.ID, terceira.ID }, lista.Select(d => d.ID));
            // Only active records are expected here, so the inactive primeira drops out.
            Assert.True(DescricoesAdicionaisViewListInfo.TryGetByDescricoesAdicionaisAtiva(unidade, out lista).Sucesso);
            Assert.Equal(new[] { segunda.ID, terceira.ID }, lista.Select(d => d.ID));

            var pesquisa = DescricoesAdicionaisPesquisa.New();
            pesquisa.Financeiro_UnidadesOrganizacionaisId = unidade;
            pesquisa.GenericFilter = "Texto";
            string filtro = pesquisa.GetFilter();
            // With Ordem DESC the three matches sort terceira, segunda, primeira. The arguments 2
            // and 3 pick rows 2 to 3, giving segunda and primeira, while TotalRowCount still
            // counts all three.
            var pagina = DescricoesAdicionaisViewListInfo.Get(filtro, "Ordem DESC", 2, 3);
            Assert.Equal(new[] { segunda.ID, primeira.ID }, pagina.Select(d => d.ID));
            Assert.Equal(3, pagina.TotalRowCount);
            Assert.Equal(2, DescricoesAdicionaisViewListInfo.Get(filtro, "", 2, 3).Count);
            Assert.Equal(3, DescricoesAdicionaisViewListInfo.GetCount(filtro));
            // GetID takes a raw SQL filter on the view's column names and returns the ID of the
            // matching row.
            Assert.Equal(terceira.ID, DescricoesAdicionaisViewListInfo.GetID(string.Format("Principal_UnidadesOrganizacionaisId = '{0}' AND Ordem = 3", unidade)));
            Assert.Equal("Segunda", DescricoesAdicionaisViewListInfo.GetByID(segunda.ID).Single().Condicao);
        }
    }
}
