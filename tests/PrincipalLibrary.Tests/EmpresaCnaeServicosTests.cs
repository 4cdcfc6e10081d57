/*
 * Database tests for the services listed under a company CNAE. They cover the
 * save/load/change/delete round trip, validation, and the unique index on CNAE, code and
 * description. They also cover the two city-specific lookups, the value lists used by forms and
 * NFS-e, and the search filter with its paged view list. Salvo builds a service, and NovoCnae
 * builds its parent CNAE through the Cnaes and Unidades helpers, each in a fresh organizational
 * unit, so each test works on its own rows.
 */
using System;
using System.Linq;
using Xunit;

namespace PrincipalLibrary.Tests.EmpresaCnaeServicos
{
    using Mensagens;
    using PrincipalLibrary.Tests.EmpresaCnae;
    using PrincipalLibrary.Tests.UnidadesOrganizacionais;
    using PrincipalLibrary.UnidadesOrganizacionais.EmpresaCnae;
    using PrincipalLibrary.UnidadesOrganizacionais.EmpresaCnaeServicos;

    [Collection("Database")]
    public class EmpresaCnaeServicoTests
    {
        /// <summary>
        /// Saves a service with every field the validation requires. RetemPCC and RetemIR are left
        /// at their defaults.
        /// </summary>
        private static EmpresaCnaeServico Salvo(Guid cnaeId, string codigo, string descricao, string item, decimal aliquota, bool ativo = true)
        {
            var servico = EmpresaCnaeServico.New();
            servico.CnaeId = cnaeId;
            servico.Codigo = codigo;
            servico.Descricao = descricao;
            servico.ItemListaServico = item;
            servico.Aliquota = aliquota;
            servico.Ativo = ativo;
            return servico.Save();
        }

        /// <summary>
        /// The random suffix keeps each description distinct, since CNAE code, description and unit
        /// form a unique index; 6201501 is the default code.
        /// </summary>
        private static EmpresaCnae NovoCnae(Guid unidadeId, int codigo = 6201501)
        {
            return Cnaes.Salvo(unidadeId, codigo, "CNAE " + Unidades.Sufixo());
        }

        [Fact]
        public void SalvarCarregarAlterarExcluir()
        {
            var cnae = NovoCnae(Unidades.Salva(Unidades.NovoGrupo()).Id);
            var servico = Salvo(cnae.Id, "0107", "Suporte técnico", "1.07", 0.05m);

            var lido = EmpresaCnaeServico.Get(servico.Id);
            Assert.Equal(cnae.Id, lido.CnaeId);
            Assert.Equal("1.07", lido.ItemListaServico);
            Assert.Equal(0.05m, lido.Aliquota);
            // A new service is expected to come back with RetemPCC and RetemIR set to true, even
            // though Salvo never sets them.
            Assert.True(lido.RetemPCC && lido.RetemIR && lido.Ativo);
            lido.Aliquota = 0.02m;
            lido.RetemIR = false;
            lido.DescricaoSubItem = "Suporte remoto";
            lido.Save();
            lido = EmpresaCnaeServico.Get(servico.Id);
            Assert.Equal(0.02m, lido.Aliquota);
            Assert.False(lido.RetemIR);
            Assert.Equal("Suporte remoto", lido.DescricaoSubItem);
            // ObterNome returns the Descricao, and an empty string once the row is gone.
            Assert.Equal("Suporte técnico", EmpresaCnaeServico.ObterNome(servico.Id));

            Assert.Equal(1, EmpresaCnaeServico.Delete(servico.Id));
            Assert.False(EmpresaCnaeServico.TryGet(servico.Id, out lido).Sucesso);
            Assert.Equal("", EmpresaCnaeServico.ObterNome(servico.Id));
        }

        [Fact]
        public void ServicoInvalidoOuRepetidoNaoESalvo()
        {
            var invalido = EmpresaCnaeServico.New();
            invalido.Descricao = "Serviço";
            // Each of the three fields is invalid: there is no Codigo, the item list value is
            // "123456", and the Aliquota is negative. All three names must appear in the single
            // message.
            invalido.ItemListaServico = "123456";
            invalido.Aliquota = -1;
            var mensagem = EmpresaCnaeServico.TrySave(ref invalido);
            Assert.False(mensagem.Sucesso);
            foreach (string campo in new[] { "'Codigo'", "'ItemListaServico'", "'Aliquota'" })
                Assert.Contains(campo, mensagem.Texto);

            var cnae = NovoCnae(Unidades.Salva(Unidades.NovoGrupo()).Id);
            Salvo(cnae.Id, "0101", "Análise de sistemas", "1.01", 0.02m);
            var repetido = EmpresaCnaeServico.New();
            repetido.CnaeId = cnae.Id;
            repetido.Codigo = "0101";
            repetido.Descricao = "Análise de sistemas";
            repetido.ItemListaServico = "1.01";
            mensagem = EmpresaCnaeServico.TrySave(ref repetido);
            // This service has the same CNAE, code and description as the saved one, so the save
            // fails on the unique index, reported through its MensagemRestricao text.
            Assert.Contains(MensagemRestricao.IX_Financeiro_EmpresaCnaeServicos_CnaeId_Codigo_Descricao, mensagem.Texto);
        }

        [Fact]
        public void BuscasDeCuiabaEBeloHorizonte()
        {
            Guid unidade = Unidades.Salva(Unidades.NovoGrupo()).Id;
            var cnae = NovoCnae(unidade);
            var suporte = Salvo(cnae.Id, "0107", "Suporte", "1.07", 0.05m);
            var licenca = Salvo(cnae.Id, "0105", "Licença", "1.05", 0.05m);

            // The Cuiabá lookup matches the given value against either the item list ("1.05" finds
            // licenca) or the code ("0107" finds suporte). No match still succeeds, with a null
            // result.
            Assert.True(EmpresaCnaeServico.TryGetByCnaeIdeCodigoCuiaba(cnae.Id, "1.05", out EmpresaCnaeServico achado).Sucesso);
            Assert.Equal(licenca.Id, achado.Id);
            EmpresaCnaeServico.TryGetByCnaeIdeCodigoCuiaba(cnae.Id, "0107", out achado);
            Assert.Equal(suporte.Id, achado.Id);
            Assert.True(EmpresaCnaeServico.TryGetByCnaeIdeCodigoCuiaba(cnae.Id, "9.99", out achado).Sucesso);
            Assert.Null(achado);

            // Belo Horizonte: the code and item must match and the service's CNAE must still exist.
            string codigo = "BH" + Unidades.Sufixo();
            var cnaeExcluido = NovoCnae(unidade, 7490104);
            Salvo(cnaeExcluido.Id, codigo, "Órfão", "1.03", 0.02m);
            EmpresaCnae.Delete(cnaeExcluido.Id);
            var valido = Salvo(cnae.Id, codigo, "Válido", "1.03", 0.02m);
            // The code carries a random suffix, so only the two services saved above can match it,
            // and the one under the deleted CNAE must be skipped.
            Assert.True(EmpresaCnaeServico.TryGetByCnaeIdeCodigoBH(codigo, "1.03", out achado).Sucesso);
            Assert.Equal(valido.Id, achado.Id);
        }

        [Fact]
        public void ListasDeValoresDoCnae()
        {
            Guid unidade = Unidades.Salva(Unidades.NovoGrupo()).Id;
            var cnae = NovoCnae(unidade);
            var consultoria = Salvo(cnae.Id, "01", "Consultoria", "1.01", 5m);
            var auditoria = Salvo(cnae.Id, "02", "Auditoria", "1.02", 2m, ativo: false);
            Salvo(NovoCnae(unidade, 7490104).Id, "03", "De outro CNAE", "1.03", 1m);

            // The first entry is the placeholder, skipped here. The inactive auditoria and the
            // service of the other CNAE are left out.
            Assert.Equal(new[] { consultoria.Id }, EmpresaCnaeServicoListValue.Get("", cnae.Id).Skip(1).Select(i => i.Key));
            // Passing auditoria.Id includes it despite being inactive. Entries after the
            // placeholder sort by text and read "Descricao (Codigo) (Aliquota%)", with the rate at
            // four decimals, as 2 becomes 2.0000.
            var lista = EmpresaCnaeServicoListValue.Get("(nenhum)", cnae.Id, auditoria.Id);
            Assert.Equal(new[] { "(nenhum)", string.Format("Auditoria (02) ({0}%)", 2.0000m), string.Format("Consultoria (01) ({0}%)", 5.0000m) },
                lista.Select(i => i.Value));

            // Keys are service codes here. The current code "99" is added with its text "Atual",
            // and its rate 0.05 is shown times 100 with two decimals, as 5.00%. The inactive 02 is
            // absent.
            var nfse = EmpresaCnaeServicoListValueNfse.Get("", unidade, 6201501, "99", "Atual", 0.05m);
            Assert.Equal(new[] { "", "01", "99" }, nfse.Select(i => i.Key));
            Assert.Equal(string.Format("Atual (99) ({0:0.00}%)", 5m), nfse[2].Value);
            // The parameterless overloads take no CNAE and are expected to include the entries
            // saved here.
            Assert.Contains(consultoria.Id, EmpresaCnaeServicoListValue.Get().Select(i => i.Key));
            Assert.Contains("01", EmpresaCnaeServicoListValueNfse.Get().Select(i => i.Key));
        }

        [Fact]
        public void PesquisaListaEConsultas()
        {
            Guid unidade = Unidades.Salva(Unidades.NovoGrupo()).Id;
            var cnae = NovoCnae(unidade);
            var outroCnae = NovoCnae(unidade, 7490104);
            var a = Salvo(cnae.Id, "A1", "Serviço A", "1.01", 1m);
            var b = Salvo(cnae.Id, "B1", "Serviço B", "1.02", 1m);
            var c = Salvo(outroCnae.Id, "C1", "Serviço C", "1.03", 1m);

            var pesquisa = EmpresaCnaeServicoPesquisa.New();
            pesquisa.UnidadeOrganizacionalId = unidade;
            pesquisa.GenericFilter = "Serviço";
            string filtro = pesquisa.GetFilter();
            // The unit filter spans both CNAEs. Sorted by Descricao, rows 1 to 2 are a and b, and
            // TotalRowCount still counts c.
            var pagina = EmpresaCnaeServicoViewListInfo.Get(filtro, "Descricao", 1, 2);
            Assert.Equal(new[] { a.Id, b.Id }, pagina.Select(s => s.Id));
            Assert.Equal(3, pagina.TotalRowCount);
            Assert.Equal(3, EmpresaCnaeServicoViewListInfo.GetCount(filtro));

            Assert.Equal(b.Id, EmpresaCnaeServicoViewListInfo.GetByCnaeServico(cnae.Id, "B1").Single().Id);
            EmpresaCnaeServicoViewListInfo.TryGetByCnaeId(cnae.Id, out EmpresaCnaeServicoViewListInfo lista);
            Assert.Equal(2, lista.Count);
            Assert.True(EmpresaCnaeServicoViewListInfo.TryGetByUnidadeOrganizacionalId(unidade, out lista).Sucesso);
            Assert.Equal(new[] { a.Id, b.Id, c.Id }, lista.Select(s => s.Id));
            Assert.Equal(c.Id, EmpresaCnaeServicoViewListInfo.GetId(string.Format("Codigo = 'C1' AND UnidadeOrganizacionalId = '{0}'", unidade)));
            // Each view row carries the description of its own CNAE, here outroCnae's.
            Assert.Equal(outroCnae.CodigoCnaeDescricao, EmpresaCnaeServicoViewListInfo.GetById(c.Id).Single().CodigoCnaeDescricao);
        }
    }
}
