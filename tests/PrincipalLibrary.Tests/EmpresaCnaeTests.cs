/*
 * Database tests for the CNAE codes registered per organizational unit, plus the Cnaes helper that
 * other test files also use to create them. They cover the round trip with a lookup by code and
 * unit, validation, the unique index and the foreign key to the unit. They also cover the value
 * lists for forms and NFS-e, and the search filter with its paged view list.
 */
using System;
using System.Linq;
using Xunit;

namespace PrincipalLibrary.Tests.EmpresaCnae
{
    using Mensagens;
    using PrincipalLibrary.Tests.UnidadesOrganizacionais;
    using PrincipalLibrary.UnidadesOrganizacionais.EmpresaCnae;

    internal static class Cnaes
    {
        /// <summary>
        /// Saves an EmpresaCnae with the fields validation requires and returns the saved object,
        /// whose Id callers use as a foreign key.
        /// </summary>
        public static EmpresaCnae Salvo(Guid unidadeId, int codigo, string descricao, bool ativo = true)
        {
            var cnae = EmpresaCnae.New();
            cnae.UnidadeOrganizacionalId = unidadeId;
            cnae.CodigoCnae = codigo;
            cnae.CodigoCnaeDescricao = descricao;
            cnae.Ativo = ativo;
            return cnae.Save();
        }
    }

    [Collection("Database")]
    public class EmpresaCnaeTests
    {
        [Fact]
        public void SalvarCarregarAlterarExcluirEAcharPeloCodigo()
        {
            Guid unidade = Unidades.Salva(Unidades.NovoGrupo()).Id;
            // The padded description is expected back trimmed, as the ObterNome check below shows.
            var cnae = Cnaes.Salvo(unidade, 6201501, "  Desenvolvimento de programas ");

            var lido = EmpresaCnae.Get(cnae.Id);
            Assert.Equal(6201501, lido.CodigoCnae);
            Assert.Equal(unidade, lido.UnidadeOrganizacionalId);
            Assert.Equal("Desenvolvimento de programas", EmpresaCnae.ObterNome(cnae.Id));
            Assert.True(lido.Ativo);
            lido.Ativo = false;
            lido.Save();
            Assert.False(EmpresaCnae.Get(cnae.Id).Ativo);

            // The lookup still finds the CNAE after it was made inactive. An unknown code succeeds
            // with a null result.
            Assert.True(EmpresaCnae.TryGetByCodigoEUnidadeOrganizacional(unidade, 6201501, out EmpresaCnae achado).Sucesso);
            Assert.Equal(cnae.Id, achado.Id);
            Assert.True(EmpresaCnae.TryGetByCodigoEUnidadeOrganizacional(unidade, 1, out achado).Sucesso);
            Assert.Null(achado);

            Assert.Equal(1, EmpresaCnae.Delete(cnae.Id));
            Assert.False(EmpresaCnae.TryGet(cnae.Id, out lido).Sucesso);
            Assert.Equal("", EmpresaCnae.ObterNome(cnae.Id));
        }

        [Fact]
        public void CnaeInvalidoRepetidoOuSemUnidadeNaoESalvo()
        {
            var invalido = EmpresaCnae.New();
            // CodigoCnae is left at zero and the description is only spaces, so both fields are
            // reported.
            invalido.CodigoCnaeDescricao = "   ";
            var mensagem = EmpresaCnae.TrySave(ref invalido);
            Assert.False(mensagem.Sucesso);
            Assert.Contains("'Código CNAE'", mensagem.Texto);
            Assert.Contains("'Código CNAE Descrição'", mensagem.Texto);

            Guid unidade = Unidades.Salva(Unidades.NovoGrupo()).Id;
            Cnaes.Salvo(unidade, 4751201, "Comércio de informática");
            var repetido = EmpresaCnae.New();
            repetido.UnidadeOrganizacionalId = unidade;
            repetido.CodigoCnae = 4751201;
            repetido.CodigoCnaeDescricao = "Comércio de informática";
            mensagem = EmpresaCnae.TrySave(ref repetido);
            Assert.Contains(MensagemRestricao.IX_Financeiro_EmpresaCnae_CodigoCnae_CodigoCnaeDescricao_UnidadeOrganizacionalId, mensagem.Texto);

            // An unknown unit Guid removes the duplicate, so the save now fails on the foreign key
            // to the units table instead.
            repetido.UnidadeOrganizacionalId = Guid.NewGuid();
            mensagem = EmpresaCnae.TrySave(ref repetido);
            Assert.Contains(MensagemRestricao.FK_Principal_UnidadesOrganizacionais_Financeiro_EmpresaCnae, mensagem.Texto);
        }

        [Fact]
        public void ListasDeValoresDaUnidade()
        {
            Guid unidade = Unidades.Salva(Unidades.NovoGrupo()).Id;
            var software = Cnaes.Salvo(unidade, 6201501, "Software");
            var dados = Cnaes.Salvo(unidade, 6311900, "Dados", ativo: false);
            Cnaes.Salvo(Unidades.Salva(Unidades.NovoGrupo()).Id, 6202300, "Outra unidade");

            // Only the active CNAE of this unit is listed: dados is inactive, and the third CNAE
            // belongs to another unit.
            Assert.Equal(new[] { software.Id }, EmpresaCnaeListValue.Get(unidade).Select(i => i.Key));
            // Passing dados.Id includes it even though it is inactive. The placeholder gets
            // Guid.Empty as its key, and entries read "Descricao (CodigoCnae)", sorted by text.
            var lista = EmpresaCnaeListValue.Get("(nenhum)", unidade, dados.Id);
            Assert.Equal(new[] { "(nenhum)", "Dados (6311900)", "Software (6201501)" }, lista.Select(i => i.Value));
            Assert.Equal(Guid.Empty, lista[0].Key);

            // Keys are the CNAE codes, with 0 for the placeholder. 7490104 is not saved, so it is
            // appended with the text "Atual".
            var nfse = EmpresaCnaeListValueNfse.Get("", unidade, 7490104, "Atual");
            Assert.Equal(new[] { 0, 6201501, 7490104 }, nfse.Select(i => i.Key));
            Assert.Equal("Atual (7490104)", nfse[2].Value);
            // The inactive 6311900 passed as the current code still yields three entries: the
            // placeholder, Software and the current one.
            Assert.Equal(3, EmpresaCnaeListValueNfse.Get("", unidade, 6311900, "Dados").Count);
            Assert.Contains(software.Id, EmpresaCnaeListValue.Get().Select(i => i.Key));
            Assert.Contains(6201501, EmpresaCnaeListValueNfse.Get().Select(i => i.Key));
        }

        [Fact]
        public void PesquisaListaEConsultas()
        {
            Guid unidade = Unidades.Salva(Unidades.NovoGrupo()).Id;
            var a = Cnaes.Salvo(unidade, 1111111, "Atividade A");
            var b = Cnaes.Salvo(unidade, 2222222, "Atividade B");
            var c = Cnaes.Salvo(unidade, 3333333, "Atividade C");
            Cnaes.Salvo(unidade, 4444444, "Atividade D", ativo: false);

            var pesquisa = EmpresaCnaePesquisa.New();
            pesquisa.UnidadeOrganizacionalId = unidade;
            pesquisa.GenericFilter = "Atividade";
            string filtro = pesquisa.GetFilter();
            // The inactive "Atividade D" is left out of the search, so three match. By CodigoCnae
            // DESC they sort c, b, a, and rows 2 to 3 give b and a.
            var pagina = EmpresaCnaeViewListInfo.Get(filtro, "CodigoCnae DESC", 2, 3);
            Assert.Equal(new[] { b.Id, a.Id }, pagina.Select(x => x.Id));
            Assert.Equal(3, pagina.TotalRowCount);
            Assert.Equal(2, EmpresaCnaeViewListInfo.Get(filtro, "", 2, 3).Count);
            Assert.Equal(3, EmpresaCnaeViewListInfo.GetCount(filtro));

            Assert.Equal(c.Id, EmpresaCnaeViewListInfo.GetByCodigoCnae(3333333, unidade).Single().Id);
            Assert.True(EmpresaCnaeViewListInfo.TryGetByUnOrganizacionalId(unidade, out EmpresaCnaeViewListInfo daUnidade).Sucesso);
            // Unlike the search, this lookup includes the inactive CNAE, so the unit has four.
            Assert.Equal(4, daUnidade.Count);
            Assert.Equal(b.Id, EmpresaCnaeViewListInfo.GetId(string.Format("CodigoCnae = 2222222 AND UnidadeOrganizacionalId = '{0}'", unidade)));
            Assert.Equal("Atividade C", EmpresaCnaeViewListInfo.GetById(c.Id).Single().CodigoCnaeDescricao);
        }
    }
}
