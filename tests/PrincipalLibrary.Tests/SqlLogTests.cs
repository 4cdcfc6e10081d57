/*
 * Checks the search over the SQL command log: filtering by application, by a day range with an
 * hour window, by the presence of a call stack, and by free text. The rows are inserted with plain
 * SQL through Banco, because the library only reads this log. They are then read back through
 * SqlLogPesquisa's filter and SqlLogInfo.TrySelect. Each run uses a new application name, so rows
 * left by earlier runs never match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CoreLibrary.Connector;
using OtimizaCoreSF;
using PrincipalLibrary.SqlLog;
using Xunit;

namespace PrincipalLibrary.Tests.SqlLog
{
    /// <summary>
    /// xUnit does not run test classes in the same collection in parallel with one another, so the
    /// tests that share the database take turns.
    /// </summary>
    [Collection("Database")]
    public class SqlLogTests
    {
        /// <summary>Selects through the base's select with the search's filter and parameters, as the log viewer does.</summary>
        private static Mensagem Selecionar(SqlLogPesquisa pesquisa, out List<SqlLogInfo> lista)
        {
            // The filter text and its parameter list come out of the search together, so they
            // always agree on the parameter names.
            pesquisa.GetFilter(out var filtro, out var parametros);
            // Ordering by request time makes the list order fixed, which the sequence assertions
            // depend on.
            return SqlLogInfo.TrySelect(out lista, new QueryOptions { OrderBy = "SolicitacaoDataHora" }, filtro, parametros.ToArray());
        }

        /// <summary>The command log is written by the data layer of other programs, not by this library.</summary>
        private static void Registrar(string aplicacao, DateTime solicitacao, string pilha)
        {
            // Banco.Executar binds the arguments as @p0 to @p6 in order. The other columns get
            // fixed values: 250 ms between request and response, 0.25 processing time, 1 row, data
            // returned, 2048 bytes and 2 switches.
            Banco.Executar("SqlLog", "INSERT INTO dbo.SqlLog (Id, SolicitacaoDataHora, RespostaDataHora, TempoProcessamento, NumeroRegistrosAfetados, RetornouDados, "
                + "BytesEnviados, ComandoTipo, ComandoSql, NomeAplicacao, PilhaExecucao, NumeroChaveamentos, ConnectionId) "
                + "VALUES (@p0, @p1, @p2, @p3, 1, 1, 2048, 'Text', 'SELECT 1', @p4, @p5, 2, @p6)",
                Guid.NewGuid(), solicitacao, solicitacao.AddMilliseconds(250), 0.25f, aplicacao, pilha, Guid.NewGuid());
        }

        [Fact]
        public void SearchReadsTheLogBetweenTwoDaysAndHours()
        {
            // The day texts below are written with "d" under pt-BR, as dd/MM/yyyy, which is the
            // form the search parses. Disposing the object restores the previous culture.
            using var cultura = new CulturaBrasileira();
            var aplicacao = "App" + Guid.NewGuid().ToString("N").Substring(0, 12);
            // There are four rows: 08:00 and 10:00 on the first day, and 10:00 and 22:00 two days
            // later. Only the two 10:00 rows fall inside the 09:00–12:00 window.
            var dia = new DateTime(2024, 6, 3);
            Registrar(aplicacao, dia.AddHours(8), "at A.B()");
            Registrar(aplicacao, dia.AddHours(10), "");
            Registrar(aplicacao, dia.AddDays(2).AddHours(10), "at A.B()");
            Registrar(aplicacao, dia.AddDays(2).AddHours(22), "");

            var pesquisa = new SqlLogPesquisa
            {
                NomeAplicacao = aplicacao,
                SolicitacaoDataHoraDe = dia.ToString("d"),
                SolicitacaoDataHoraAte = dia.AddDays(2).ToString("d"),
                HoraInicial = "09:00:00",
                HoraFinal = "12:00:00"
            };
            Assert.True(Selecionar(pesquisa, out var lista).Sucesso);
            Assert.Equal(new[] { dia.AddHours(10), dia.AddDays(2).AddHours(10) }, lista.Select(l => l.SolicitacaoDataHora));
            var log = lista[1];
            // The fixed values written by Registrar come back unchanged. PossuiPilhaExecucaoBool
            // is true here because this row was given stack text.
            Assert.Equal((0.25f, 1, true, 2048L, "SELECT 1", (byte)2, true), (log.TempoProcessamento, log.NumeroRegistrosAfetados, log.RetornouDados,
                log.BytesEnviados, log.ComandoSql, log.NumeroChaveamentos, log.PossuiPilhaExecucaoBool));

            // Of the two rows in the window, only the second day's has a non-empty stack, so it is
            // the single result.
            pesquisa.SomenteComPilha = true;
            Selecionar(pesquisa, out lista);
            Assert.Equal(dia.AddDays(2).AddHours(10), lista.Single().SolicitacaoDataHora);
            pesquisa.SomenteComPilha = false;
            // No text in the inserted rows contains "outra", so the list is empty even though the
            // other criteria still match.
            pesquisa.GenericFilter = "outra";
            Selecionar(pesquisa, out lista);
            Assert.Empty(lista);
        }
    }
}
