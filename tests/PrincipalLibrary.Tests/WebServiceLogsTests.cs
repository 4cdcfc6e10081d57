/*
 * Database-backed xUnit tests for web service log entries: saving and reading them back, refusing
 * updates and deletes, counting and paging through the database named for a date, filtering a
 * search by day and hour, and purging. Each test isolates its rows by giving them a fresh
 * MetodoWeb value from NovoMetodo, and creates them through Novo. The "Database" collection keeps
 * these tests from running in parallel with others in that collection.
 */
using System;
using System.Linq;
using CoreLibrary;
using Csla;
using PrincipalLibrary.Autenticacoes;
using PrincipalLibrary.WebServiceLogs;
using Xunit;

namespace PrincipalLibrary.Tests.WebServiceLogs
{
    [Collection("Database")]
    public class WebServiceLogsTests
    {
        /// <summary>
        /// "Metodo" plus the first 12 hex digits of a new GUID, so a MetodoWeb filter matches only
        /// rows the current test wrote.
        /// </summary>
        private static string NovoMetodo() => "Metodo" + Guid.NewGuid().ToString("N").Substring(0, 12);

        /// <summary>
        /// Fixed field values, with the response one second after the request; the object returned
        /// by Save is returned because the tests read its Id. Without autenticacaoId the entry gets
        /// Guid.Empty.
        /// </summary>
        private static WebServiceLog Novo(string metodo, DateTime solicitacao, Guid autenticacaoId = default(Guid))
        {
            var log = WebServiceLog.New();
            log.ServidorNome = "srv01";
            log.ClienteIp = "10.1.1.1";
            log.AutenticacaoId = autenticacaoId;
            log.MetodoWeb = metodo;
            log.VerboHTTP = "POST";
            log.SolicitacaoDataHora = solicitacao;
            log.RespostaDataHora = solicitacao.AddSeconds(1);
            log.TempoProcessamento = 1000;
            log.RetornoCodigo = 200;
            log.HttpCabecalhoSolicitacao = "Accept: */*";
            log.HttpMensagemSolicitacao = "<pedido/>";
            log.HttpMensagemResposta = "<resposta/>";
            return log.Save();
        }

        [Fact]
        public void SaveWritesAnEntryThatGetAndTheNamedDatabaseShow()
        {
            Dados.Entrar();
            // The current user must implement IAutenticacaoInfo for this cast to succeed; its
            // login is compared against the list item later.
            var login = ((IAutenticacaoInfo)ApplicationContext.User).Login;
            Assert.True(AutenticacaoViewListInfo.TryGetByLogin(login, out var autenticacoes).Sucesso);
            var metodo = NovoMetodo();
            // Linking the entry to the first authentication of that login is what makes item.Login
            // equal login below.
            var log = Novo(metodo, DateTime.Now, autenticacoes[0].Id);

            var banco = WebServiceLogViewListInfo.GetNomeBanco(log.SolicitacaoDataHora);
            Assert.Equal("RestWSLog", banco);
            // Both the id and the request time are passed to Get.
            var lido = WebServiceLog.Get(log.Id, log.SolicitacaoDataHora);
            Assert.True(lido.HasData);
            Assert.Equal(("Accept: */*", "<pedido/>", "<resposta/>"), (lido.HttpCabecalhoSolicitacao, lido.HttpMensagemSolicitacao, lido.HttpMensagemResposta));
            // Single also checks that exactly one row carries the unique method name.
            var item = WebServiceLogViewListInfo.Get(banco, $"MetodoWeb = '{metodo}'", "").Single();
            Assert.Equal((log.Id, "srv01", 200, 1000.0, login), (item.Id, item.ServidorNome, item.RetornoCodigo, item.TempoProcessamento, item.Login));
        }

        [Fact]
        public void OneEntryIsNeverUpdatedNorDeleted()
        {
            var log = Novo(NovoMetodo(), DateTime.Now);
            // The change is only there so that Save has something to write; an existing entry must
            // reject it.
            log.RetornoCodigo = 500;
            Assert.Throws<NotSupportedException>(() => log.Save());
            Assert.Throws<NotSupportedException>(() => WebServiceLog.Delete(log.Id));
        }

        [Fact]
        public void ListCountAndIdReadTheNamedDatabase()
        {
            var metodo = NovoMetodo();
            var agora = DateTime.Now;
            // Request times are now, now-1min and now-2min, so ids is already newest first, the
            // order "SolicitacaoDataHora DESC" returns.
            var ids = Enumerable.Range(0, 3).Select(i => Novo(metodo, agora.AddMinutes(-i)).Id).ToList();
            var banco = WebServiceLogViewListInfo.GetNomeBanco(agora);
            var filtro = $"MetodoWeb = '{metodo}'";

            Assert.Equal(3, WebServiceLogViewListInfo.GetCount(banco, filtro, CoreDatabase.RestWSLogConnections[0]));
            // 2 and 3 act as 1-based first and last rows: rows 2..3 are ids[1] and ids[2], while
            // TotalRowCount still reports all 3 matches.
            var pagina = WebServiceLogViewListInfo.Get(banco, filtro, "SolicitacaoDataHora DESC", 2, 3, "");
            Assert.Equal(ids.Skip(1), pagina.Select(x => x.Id));
            Assert.Equal(3, pagina.TotalRowCount);
            Assert.Equal(2, WebServiceLogViewListInfo.Get(banco, filtro, "", 2, 3, "").Count);
            Banco.ComSegundoServidor("RestWSLog", () => Assert.Equal(new[] { ids[1], ids[1] },
                WebServiceLogViewListInfo.Get(banco, filtro, "SolicitacaoDataHora DESC", 3, 4, "TODOS").Select(x => x.Id)));
            Assert.Equal(ids[0], WebServiceLogViewListInfo.Get(banco, filtro, "SolicitacaoDataHora DESC", 1, 1, "").Single().Id);
            // GetId is only required to return one of the matching ids, not a particular one.
            Assert.Contains(WebServiceLogViewListInfo.GetId(banco, filtro), ids);
            Assert.True(WebServiceLogViewListInfo.TryGet(banco, filtro, "TODOS", out var todos).Sucesso);
            Assert.Equal(3, todos.Count);
            Assert.Equal(ids[2], WebServiceLogViewListInfo.GetById(banco, ids[2]).Single().Id);
        }

        [Fact]
        public void SearchByDayAndHoursFiltersTheList()
        {
            // Disposed at the end of the test; the "d" date string below is written in that
            // culture.
            using var cultura = new CulturaBrasileira();
            var metodo = NovoMetodo();
            // Entries at 09:00 and 16:00 on the day and 09:00 the next day; the day filter must
            // keep the first two.
            var dia = new DateTime(2024, 7, 1);
            Novo(metodo, dia.AddHours(9));
            var tarde = Novo(metodo, dia.AddHours(16));
            Novo(metodo, dia.AddDays(1).AddHours(9));

            var pesquisa = WebServiceLogPesquisa.New();
            pesquisa.MetodoWeb = metodo;
            pesquisa.SolicitacaoDataHoraDe = dia.ToString("d");
            var banco = WebServiceLogViewListInfo.GetNomeBanco(pesquisa.DataSolicitacao);
            Assert.Equal(2, WebServiceLogViewListInfo.GetCount(banco, pesquisa.GetFilter(), CoreDatabase.RestWSLogConnections[0]));
            // A 12:00:00 start hour leaves only the 16:00 entry.
            pesquisa.HoraInicial = "12:00:00";
            Assert.Equal(tarde.Id, WebServiceLogViewListInfo.Get(banco, pesquisa.GetFilter(), "").Single().Id);
        }

        [Fact]
        public void PurgeDropsTheMessagesOrEveryEntry()
        {
            var log = Novo(NovoMetodo(), DateTime.Now);
            // Passing true clears the request and response bodies but keeps the header, as the
            // assertion on the re-read entry shows; at least the entry just saved is affected.
            Assert.True(WebServiceLog.TryDelete(true, out var linhas).Sucesso);
            Assert.True(linhas >= 1);
            var lido = WebServiceLog.Get(log.Id, log.SolicitacaoDataHora);
            Assert.Equal(("", "", "Accept: */*"), (lido.HttpMensagemSolicitacao, lido.HttpMensagemResposta, lido.HttpCabecalhoSolicitacao));

            var banco = WebServiceLogViewListInfo.GetNomeBanco(DateTime.Now);
            var existentes = WebServiceLogViewListInfo.GetCount(banco, "", CoreDatabase.RestWSLogConnections[0]);
            // Passing false removes every entry, so the reported row count must equal the count
            // taken just before, and the table is empty afterwards.
            Assert.True(WebServiceLog.TryDelete(false, out linhas).Sucesso);
            Assert.Equal(existentes, linhas);
            Assert.Equal(0, WebServiceLogViewListInfo.GetCount(banco, "", CoreDatabase.RestWSLogConnections[0]));
        }
    }
}
