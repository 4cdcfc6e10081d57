/*
 * Tests report logs end to end: saving, loading, updating and deleting, validation and
 * duplicate-key messages, GeraLog's timing, and the search's day and hour filters. Each test uses
 * a fresh login from NovoUsuario, so filters on UsuarioLogin see only that test's rows. Novo fills
 * every required field and sets the response three seconds after the request.
 */
using System;
using System.Linq;
using PrincipalLibrary.RelatoriosLogs;
using Xunit;

namespace PrincipalLibrary.Tests.RelatoriosLogs
{
    [Collection("Database")]
    public class RelatoriosLogsTests
    {
        /// <summary>
        /// "u" plus 12 hex digits gives 13 characters, within the 30-character login limit checked
        /// below.
        /// </summary>
        private static string NovoUsuario() => "u" + Guid.NewGuid().ToString("N").Substring(0, 12);

        private static RelatorioLog Novo(string usuario, DateTime solicitacao)
        {
            var log = RelatorioLog.New();
            log.Servico = "Boletos";
            log.TipoServico = "Relatorio";
            log.Descricao = "Relatório de boletos";
            log.Parametros = "mes=12";
            log.UsuarioLogin = usuario;
            log.IpSolicitante = "10.0.0.1";
            log.Solicitacao = solicitacao;
            log.Resposta = solicitacao.AddSeconds(3);
            log.TempoProcessamento = 3.25;
            return log;
        }

        [Fact]
        public void SaveLoadUpdateAndDeleteAReportLog()
        {
            var usuario = NovoUsuario();
            var log = Novo(usuario, new DateTime(2024, 5, 10, 8, 30, 0)).Save();

            var lido = RelatorioLog.Get(log.Id);
            Assert.True(lido.HasData);
            Assert.Equal(("Boletos", usuario, new DateTime(2024, 5, 10, 8, 30, 0), new DateTime(2024, 5, 10, 8, 30, 3), 3.25, "mes=12", "10.0.0.1"),
                (lido.Servico, lido.UsuarioLogin, lido.Solicitacao, lido.Resposta, lido.TempoProcessamento, lido.Parametros, lido.IpSolicitante));

            lido.Descricao = "Outro";
            // An empty IP is accepted on update.
            lido.IpSolicitante = "";
            var mensagem = RelatorioLog.TrySave(ref lido);
            Assert.True(mensagem.Sucesso, mensagem.Texto);
            lido = RelatorioLog.Get(log.Id);
            Assert.Equal(("Outro", ""), (lido.Descricao, lido.IpSolicitante));

            Assert.Equal(1, RelatorioLog.Delete(log.Id));
            Assert.Equal("Registro não encontrado: RelatorioLog.", RelatorioLog.TryGet(log.Id, out _).Texto);
        }

        [Fact]
        public void BrokenRulesAndTakenKeyAreReported()
        {
            var log = RelatorioLog.New();
            // 31 characters is one over the 30-character limit.
            log.UsuarioLogin = new string('u', 31);
            // This address is 46 characters, one over the 45-character limit.
            log.IpSolicitante = "ffff:ffff:ffff:ffff:ffff:ffff:255.255.255.2555";
            var mensagem = RelatorioLog.TrySave(ref log);
            foreach (var texto in new[] { "'Servico' é obrigatório", "'Descricao' é obrigatório", "'TipoServico' é obrigatório", "'Parametros' é obrigatório",
                "'UsuarioLogin' não pode ter mais de 30", "'IpSolicitante' não pode ter mais de 45" })
                Assert.Contains(texto, mensagem.Texto);

            var repetido = Novo(NovoUsuario(), DateTime.Now);
            // A row is inserted under repetido's Id, so its save fails only on the primary key.
            Banco.Executar("Principal", "INSERT INTO dbo.Principal_RelatorioLog (Id, Servico, UsuarioLogin) VALUES (@p0, 'Outro', 'outro')", repetido.Id);
            Assert.Equal($"A chave primária '{repetido.Id}' já existe no sistema.", RelatorioLog.TrySave(ref repetido).Texto);
        }

        [Fact]
        public void GeraLogRecordsTheElapsedSeconds()
        {
            var usuario = NovoUsuario();
            // The start time is set two seconds in the past. GeraLog records "Log" as the
            // description and the seconds elapsed up to its own call, so the stored time falls
            // between 2 and 3.
            RelatorioLog.GeraLog("mes=12", "Boletos", DateTime.Now.AddSeconds(-2), "10.0.0.2", "Relatorio", usuario);
            var log = RelatorioLogViewListInfo.Get($"UsuarioLogin = '{usuario}'").Single();
            Assert.Equal(("Log", "Boletos", "mes=12", "10.0.0.2", "Relatorio"), (log.Descricao, log.Servico, log.Parametros, log.IpSolicitante, log.TipoServico));
            Assert.InRange(log.TempoProcessamento, 2, 3);
            // An IPv6 address is stored unchanged. The "6" suffix gives this call its own login,
            // so it can be found alone.
            RelatorioLog.GeraLog("mes=12", "Boletos", DateTime.Now, "fe80::1ff:fe23:4567:890a", "Relatorio", usuario + "6");
            Assert.Equal("fe80::1ff:fe23:4567:890a", RelatorioLogViewListInfo.Get($"UsuarioLogin = '{usuario}6'").Single().IpSolicitante);
            var inicio = new DateTime(2024, 5, 10, 10, 0, 0);
            // 923456000 ticks is 92.3456 seconds, which comes back as the float 92.346.
            Assert.Equal(92.346f, RelatorioLog.ConverterToFloat(inicio, inicio.AddTicks(923456000)));
        }

        [Fact]
        public void SearchByDayAndHoursFeedsListCountAndId()
        {
            // Dates below are written with the "d" format while this culture scope is active, so
            // the search reads them back the same way.
            using var cultura = new CulturaBrasileira();
            var usuario = NovoUsuario();
            var dia = new DateTime(2024, 3, 15);
            var manha = Novo(usuario, dia.AddHours(10)).Save();
            var tarde = Novo(usuario, dia.AddHours(15)).Save();
            var outroDia = Novo(usuario, dia.AddDays(1).AddHours(10)).Save();
            // Builds a search limited to this login and to the given day. The hour bounds are set
            // only when given.
            RelatorioLogPesquisa Pesquisa(string horaInicial, string horaFinal)
            {
                var p = RelatorioLogPesquisa.New();
                p.UsuarioLogin = usuario;
                p.SolicitacaoDataHoraDe = dia.ToString("d");
                if (horaInicial != null) p.HoraInicial = horaInicial;
                if (horaFinal != null) p.HoraFinal = horaFinal;
                return p;
            }

            // Only the 10:00 and 15:00 logs fall on the day, and the next day's log is left out.
            var filtro = Pesquisa(null, null).GetFilter();
            Assert.Equal(2, RelatorioLogViewListInfo.GetCount(filtro));
            // Sorted newest first (15:00, then 10:00), a page starting at the second row holds
            // only the morning log. TotalRowCount still reports both.
            var pagina = RelatorioLogViewListInfo.Get(filtro, "Solicitacao DESC", 2, 3);
            Assert.Equal(manha.Id, pagina.Single().Id);
            Assert.Equal(2, pagina.TotalRowCount);
            Assert.Single(RelatorioLogViewListInfo.Get(filtro, "", 2, 3));

            // A start hour of 12:00 keeps only the 15:00 log, and GetId returns its Id.
            filtro = Pesquisa("12:00:00", null).GetFilter();
            Assert.Equal(tarde.Id, RelatorioLogViewListInfo.GetId(filtro));
            Assert.Equal(1, RelatorioLogViewListInfo.GetCount(filtro));
            // An end hour of 12:00 keeps only the 10:00 log.
            Assert.Equal(manha.Id, RelatorioLogViewListInfo.Get(Pesquisa(null, "12:00:00").GetFilter()).Single().Id);
            Assert.Equal(15, RelatorioLogViewListInfo.GetById(tarde.Id).Single().Solicitacao.Hour);

            var porData = RelatorioLogPesquisa.New();
            porData.UsuarioLogin = usuario;
            // Setting both date bounds to the same day selects that whole day.
            porData.SolicitacaoDe = porData.SolicitacaoAte = dia.AddDays(1).ToString("d");
            Assert.Equal(outroDia.Id, RelatorioLogViewListInfo.Get(porData.GetFilter(), "").Single().Id);
        }
    }
}
