/*
 * Database tests for the change history. Saving or deleting a group writes one row per changed
 * property, and LogCustomInfo writes a single entry. A record's history comes newest first, and
 * the search filter drives counts, pages and server selection. Nothing is logged without a login
 * or with the update log switched off. Tests sign in through Dados.Entrar before reading Login.
 * Rows may appear after a delay, so HistoricoDe polls until the expected count is reached.
 */
using System;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using CoreLibrary;
using Csla;
using OtimizaCsla.HistoryLogging;
using PrincipalLibrary.GruposGerenciais;
using PrincipalLibrary.Historicos;
using Xunit;

namespace PrincipalLibrary.Tests.Historicos
{
    [Collection("Database")]
    public class HistoricosTests
    {
        /// <summary>
        /// The cast throws if the current principal is not an IAutenticacaoInfo, so this is only
        /// read after Dados.Entrar.
        /// </summary>
        private static string Login => ((IAutenticacaoInfo)ApplicationContext.User).Login;

        /// <summary>Saves a new group: two changed properties, or six with the responsible person's data.</summary>
        private static GrupoGerencial NovoGrupo(bool completo)
        {
            var grupo = GrupoGerencial.New();
            grupo.Nome = "Grupo " + Guid.NewGuid().ToString("N");
            grupo.NomeIdentificacaoRapida = "G";
            if (completo)
            {
                grupo.Observacao = "obs";
                grupo.ResponsavelNome = "Ana";
                grupo.ResponsavelTelefoneDDD = "65";
                grupo.ResponsavelTelefone = "99998888";
            }
            return grupo.Save();
        }

        /// <summary>The history of a record once it has at least the expected rows (the bulk copy runs in the background).</summary>
        private static HistoricoViewListInfo HistoricoDe(Guid id, int esperado)
        {
            // Polls up to 100 times with 100 ms pauses, about ten seconds, then returns whatever
            // rows exist, even if fewer than expected.
            for (int i = 0; i < 100 && HistoricoViewListInfo.GetCount($"Identificador = '{id}'") < esperado; i++)
                Thread.Sleep(100);
            return HistoricoViewListInfo.GetByIdentificador(id);
        }

        [Fact]
        public void SaveAndDeleteWriteOneRowPerChangedProperty()
        {
            Dados.Entrar();
            var grupo = NovoGrupo(true);
            // The full group sets six properties, so six creation rows are awaited.
            var criacao = HistoricoDe(grupo.Id, 6);
            Assert.Equal(6, criacao.Count);
            Assert.All(criacao, h => Assert.Equal((OperationTypes.Create, Login, "GrupoGerencial", ""), (h.Operacao, h.Usuario, h.Objeto, h.ValorAnterior)));
            var responsavel = criacao.Single(h => h.PropriedadeNome == "ResponsavelNome");
            // CampoNome holds a display label, "Responsável" for ResponsavelNome.
            Assert.Equal(("Responsável", "Ana"), (responsavel.CampoNome, responsavel.ValorAtual));

            grupo = GrupoGerencial.Get(grupo.Id);
            var nome = grupo.Nome;
            grupo.Nome = nome + " novo";
            grupo = grupo.Save();
            // Only Nome changed, so a single Update row is expected.
            var alteracao = HistoricoViewListInfo.GetByIdentificador(grupo.Id).Single(h => h.Operacao == OperationTypes.Update);
            Assert.Equal(("Nome", nome, nome + " novo"), (alteracao.PropriedadeNome, alteracao.ValorAnterior, alteracao.ValorAtual));

            grupo.Delete();
            grupo.Save();
            // 13 rows are awaited: six for the creation, one for the update and six for the
            // deletion, which leaves ValorAtual empty.
            var exclusao = HistoricoDe(grupo.Id, 13).Where(h => h.Operacao == OperationTypes.Delete).ToList();
            Assert.Equal(6, exclusao.Count);
            Assert.All(exclusao, h => Assert.Equal("", h.ValorAtual));
            Assert.Equal(nome + " novo", exclusao.Single(h => h.PropriedadeNome == "Nome").ValorAnterior);
        }

        [Fact]
        public void LogCustomInfoWritesOneEntry()
        {
            Dados.Entrar();
            var grupo = NovoGrupo(false);
            grupo.LogCustomInfo(OperationTypes.Information, "antes", "depois");
            var info = HistoricoViewListInfo.GetByIdentificador(grupo.Id).Single(h => h.Operacao == OperationTypes.Information);
            Assert.Equal(("antes", "depois", Login, ""), (info.ValorAnterior, info.ValorAtual, info.Usuario, info.PropriedadeNome));
        }

        [Fact]
        public void HistoryOfOneRecordComesNewestFirst()
        {
            Dados.Entrar();
            var grupo = NovoGrupo(false);
            // The pause separates the timestamps, so the update sorts ahead of the two creation
            // rows.
            Thread.Sleep(50);
            grupo.Nome += " 2";
            grupo = grupo.Save();

            var lista = grupo.GetHistoryLogViewListInfo();
            // Two creation rows, for Nome and NomeIdentificacaoRapida, plus one update make three.
            Assert.Equal(3, lista.Count);
            Assert.Equal(OperationTypes.Update, lista[0].Operacao);
            var mensagem = Historico.TryGetByIdentificador(grupo.Id, out var historicos);
            Assert.True(mensagem.Sucesso, mensagem.Texto);
            Assert.Equal(OperationTypes.Update, historicos[0].OperacaoEnum);
            // Both lists are expected to hold the same rows, compared after sorting by Id.
            Assert.Equal(lista.Select(h => h.Id).OrderBy(x => x), historicos.Select(h => h.Id).OrderBy(x => x));
        }

        [Fact]
        public void SearchFilterFeedsListCountIdAndServers()
        {
            Dados.Entrar();
            NovoGrupo(false);
            var alterado = NovoGrupo(false);
            alterado.Nome += " x";
            alterado.Save();

            var pesquisa = HistoricoPesquisa.New(Guid.Empty);
            pesquisa.Usuario = Login;
            pesquisa.ObjetoArray = new[] { "GrupoGerencial", "Contato" };
            pesquisa.RegistroDataHoraDe = DateTime.Today.ToString("d");
            pesquisa.RegistroDataHoraAte = DateTime.Today.ToString("d");
            pesquisa.AmbienteEnum = AmbienteEnum.TALBERIA;
            // Two groups with two creation rows each, plus one update row, give 5. Rows 2 to 3 of
            // the page hold two of them.
            Assert.Equal(5, HistoricoViewListInfo.GetCount(pesquisa));
            var pagina = HistoricoViewListInfo.Get(pesquisa, "PropriedadeNome", 2, 3);
            Assert.Equal(2, pagina.Count);
            Assert.Equal(5, pagina.TotalRowCount);
            Assert.Equal(2, HistoricoViewListInfo.Get(pesquisa, "", 2, 3).Count);
            Banco.ComSegundoServidor("Historico", () => Assert.Equal(2, HistoricoViewListInfo.Get(pesquisa.GetFilter(), "PropriedadeNome", 3, 4, "TODOS").Count));

            pesquisa.Operacao = "Update";
            var id = HistoricoViewListInfo.GetId(pesquisa);
            Assert.Equal(alterado.Id, HistoricoViewListInfo.GetById(id).Single().Identificador);
            var filtro = pesquisa.GetFilter();
            Assert.Single(HistoricoViewListInfo.Get(filtro, "", 0, 0, "TODOS"));
            Assert.Single(HistoricoViewListInfo.Get(filtro, "", 0, 0, "127.0.0.1"));
            Assert.Empty(HistoricoViewListInfo.Get(filtro, "", 0, 0, "outro-servidor"));
            pesquisa.RegistroDataHoraDe = DateTime.Today.AddDays(1).ToString("d");
            // Moving the start date to tomorrow excludes today's rows.
            Assert.Equal(0, HistoricoViewListInfo.GetCount(pesquisa));
        }

        [Fact]
        public void NoHistoryWithoutAuthenticationDataOrWhenTheOperationIsSwitchedOff()
        {
            // An empty identity name gives no authentication data, so neither the save nor the
            // custom entry is expected to be logged.
            ApplicationContext.User = new GenericPrincipal(new GenericIdentity(""), new string[0]);
            var anonimo = NovoGrupo(false);
            anonimo.LogCustomInfo(OperationTypes.Information, "a", "b");

            Dados.Entrar();
            var grupo = NovoGrupo(false);
            grupo.LogarHistoricoOperacaoUpdate = false;
            grupo.Nome += " x";
            grupo.Save();

            Assert.Equal(0, HistoricoViewListInfo.GetCount($"Identificador = '{anonimo.Id}'"));
            // Only the two creation rows remain, as the update was saved with
            // LogarHistoricoOperacaoUpdate off.
            Assert.Equal(2, HistoricoViewListInfo.GetCount($"Identificador = '{grupo.Id}'"));
        }
    }
}
