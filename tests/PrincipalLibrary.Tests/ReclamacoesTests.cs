/*
 * Tests complaint records and their outgoing e-mail queue against the database. The tests cover
 * numbering, load, update, delete, validation messages, reporting of duplicate numbers and keys,
 * and queue search filters. Nova builds a complaint that passes validation. Enfileirar saves one
 * queue item. Selecionar turns a search object into a filter and parameters and runs the base
 * select with them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CoreLibrary.Connector;
using OtimizaCoreSF;
using PrincipalLibrary.Reclamacoes;
using Xunit;

namespace PrincipalLibrary.Tests.Reclamacoes
{
    [Collection("Database")]
    public class ReclamacoesTests
    {
        /// <summary>Selects through the base's select with the search's filter and parameters, as the sending service does.</summary>
        private static Mensagem Selecionar(ReclamacaoPendenteEnvioPesquisa pesquisa, out List<ReclamacaoPendenteEnvio> lista)
        {
            // GetFilter returns the WHERE text and its parameter list separately. Ordering by
            // Assunto makes "Aviso 1" come before "Aviso 2" in the asserts.
            pesquisa.GetFilter(out var filtro, out var parametros);
            return ReclamacaoPendenteEnvio.TrySelect(out lista, new QueryOptions { OrderBy = "Assunto" }, filtro, parametros.ToArray());
        }

        private static Reclamacao Nova()
        {
            var r = Reclamacao.New();
            // Code "1" reads back as the Reclamacao type and the Aberto situation. Situation "2"
            // reads back as Concluido.
            r.TipoCodigo = "1";
            r.SituacaoCodigo = "1";
            r.Assunto = "Atendimento";
            r.Reclamante = "Maria";
            r.ReclamanteTelefoneDDD = "65";
            r.ReclamanteTelefone = "99998888";
            // A freshly generated CPF is used so the CPF/CNPJ validation passes.
            r.ReclamanteCpfCnpj = Dados.NovoCpf();
            r.UsuarioCriacaoLogin = "atendente";
            r.UsuarioCriacaoNome = "Atendente";
            return r;
        }

        private static ReclamacaoPendenteEnvio Enfileirar(Guid reclamacaoId, string assunto, string destinatario, bool enviado, Guid anexo)
        {
            var email = ReclamacaoPendenteEnvio.New();
            email.ReclamacaoId = reclamacaoId;
            email.Assunto = assunto;
            email.Destinatario = destinatario;
            email.CorpoEmail = "Recebemos sua reclamação.";
            email.Enviado = enviado;
            email.ReclamacaoComentarioDocumentoAnexoId = anexo;
            // Save returns the number of rows written, which is 1 for a new item.
            Assert.Equal(1, email.Save());
            return email;
        }

        [Fact]
        public void SaveNumbersLoadsUpdatesAndDeletesAComplaint()
        {
            var r = Nova().Save();
            // The short number is the number modulo one million, a slash, then the current year.
            // For example, Numero 2000123 gives "123/" followed by the year.
            Assert.Equal($"{r.Numero % 1000000}/{DateTime.Today.Year}", r.NumeroAbreviado);
            // The next complaint saved gets the following number. This assumes nothing else saves
            // a complaint in between.
            Assert.Equal(r.Numero + 1, Nova().Save().Numero);

            var lida = Reclamacao.Get(r.Id);
            Assert.True(lida.HasData);
            Assert.Equal((r.Numero, r.NumeroAbreviado, ReclamacaoTipoEnum.Reclamacao, ReclamacaoSituacaoEnum.Aberto, r.ReclamanteCpfCnpj, "99998888"),
                (lida.Numero, lida.NumeroAbreviado, lida.Tipo, lida.Situacao, lida.ReclamanteCpfCnpj, lida.ReclamanteTelefone));
            Assert.Equal(DateTime.Today, lida.IncluidoDataHora.Date);

            lida.SituacaoCodigo = "2";
            // An empty subject is accepted on update.
            lida.Assunto = "";
            // TrySave replaces the variable through ref with the saved object and returns a
            // message instead of throwing.
            var mensagem = Reclamacao.TrySave(ref lida);
            Assert.True(mensagem.Sucesso, mensagem.Texto);
            lida = Reclamacao.Get(r.Id);
            Assert.Equal((ReclamacaoSituacaoEnum.Concluido, "", r.Numero), (lida.Situacao, lida.Assunto, lida.Numero));

            Assert.Equal(1, Reclamacao.Delete(r.Id));
            // A second delete finds nothing and returns 0.
            Assert.Equal(0, Reclamacao.Delete(r.Id));
            Assert.Equal("Registro não encontrado: Reclamacao.", Reclamacao.TryGet(r.Id, out _).Texto);
        }

        [Fact]
        public void BrokenRulesKeepAnInvalidComplaintFromBeingSaved()
        {
            var r = Reclamacao.New();
            r.ReclamanteCpfCnpj = "111.444.777-00";
            // A four-character DDD exceeds the three-character limit. Asking to e-mail the
            // complainant with no address set adds the "Insira um email" rule.
            r.ReclamanteTelefoneDDD = "0065";
            r.EnviarEmailReclamante = true;
            var mensagem = Reclamacao.TrySave(ref r);
            Assert.False(mensagem.Sucesso);
            foreach (var texto in new[] { "'TipoCodigo' é obrigatório", "'SituacaoCodigo' é obrigatório", "'Usuário Criação Login' é obrigatório",
                "'Usuário Criação Nome' é obrigatório", "'Reclamante Telefone DDD' não pode ter mais de 3", "CPF/CNPJ informado não é válido", "Insira um email para envio." })
                Assert.Contains(texto, mensagem.Texto);
            r.ReclamanteEmail = "maria@exemplo.com";
            // Setting the address re-runs the rule at once, so the broken-rule list changes
            // without a save.
            Assert.DoesNotContain("Insira um email", r.BrokenRulesCollection.ToString());
        }

        [Fact]
        public void TakenNumberAndTakenKeyAreReported()
        {
            var r = Nova().Save();
            // A row is planted with the next number, so the first save of outra collides and is
            // reported. The retry then takes a new number. For example, with r at 50, the planted
            // row holds 51 and outra ends at 52.
            Banco.Executar("Principal", "INSERT INTO dbo.SAC_Reclamacoes (Id, Numero, NumeroAbreviado, Tipo, Situacao) VALUES (@p0, @p1, 'importada', '1', '1')",
                Guid.NewGuid(), r.Numero + 1);
            var outra = Nova();
            Assert.StartsWith("Já existe uma reclamação cadastrada com o número", Reclamacao.TrySave(ref outra).Texto);
            Assert.True(Reclamacao.TrySave(ref outra).Sucesso);
            Assert.Equal(r.Numero + 2, outra.Numero);

            var repetida = Nova();
            // The planted row reuses repetida's Id with a negated number, so only the primary key
            // collides, not the number.
            Banco.Executar("Principal", "INSERT INTO dbo.SAC_Reclamacoes (Id, Numero, NumeroAbreviado, Tipo, Situacao) VALUES (@p0, @p1, 'importada', '1', '1')",
                repetida.Id, -r.Numero);
            Assert.Equal($"A chave primária '{repetida.Id}' já existe no sistema.", Reclamacao.TrySave(ref repetida).Texto);
        }

        [Fact]
        public void EmailQueueItemIsAddedLoadedUpdatedAndDeleted()
        {
            var r = Nova().Save();
            var email = Enfileirar(r.Id, "Reclamação " + r.NumeroAbreviado, "maria@exemplo.com", false, Guid.Empty);

            var lido = ReclamacaoPendenteEnvio.Get(email.Id);
            Assert.True(lido.HasData);
            Assert.Equal((r.Id, "maria@exemplo.com", false, DateTime.Today), (lido.ReclamacaoId, lido.Destinatario, lido.Enviado, lido.IncluidoDataHora.Date));
            // The unsent list includes the new item while Enviado is false and drops it once it is
            // saved as sent.
            Assert.True(ReclamacaoPendenteEnvio.TryGetUltimosNaoEnviados(out var fila).Sucesso);
            Assert.Contains(fila, e => e.Id == email.Id);

            lido.Enviado = true;
            lido.UltimaTentativaDataHora = DateTime.Now;
            Assert.Equal(1, lido.Save());
            ReclamacaoPendenteEnvio.TryGetUltimosNaoEnviados(out fila);
            Assert.DoesNotContain(fila, e => e.Id == email.Id);
            Assert.True(ReclamacaoPendenteEnvio.Get(email.Id).Enviado);

            // Delete only marks the item. The following Save performs the deletion and returns 1.
            lido.Delete();
            Assert.Equal(1, lido.Save());
            Assert.False(ReclamacaoPendenteEnvio.Get(email.Id).HasData);
        }

        [Fact]
        public void QueueSearchFilterSelectsByItsParameters()
        {
            var r = Nova().Save();
            var anexo = Guid.NewGuid();
            var comAnexo = Enfileirar(r.Id, "Aviso 1", "maria@exemplo.com", false, anexo);
            var semAnexo = Enfileirar(r.Id, "Aviso 2", "jose@exemplo.com", false, Guid.Empty);
            Enfileirar(r.Id, "Aviso 3", "maria@exemplo.com", true, Guid.Empty);

            var pesquisa = ReclamacaoPendenteEnvioPesquisa.New();
            pesquisa.ReclamacaoId = r.Id;
            // Enviado false leaves out "Aviso 3". ReclamacaoId leaves out items from other
            // complaints.
            pesquisa.Enviado = false;
            // The date goes in as text in the current culture's short date format.
            pesquisa.IncluidoDataHoraDe = DateTime.Today.ToString("d");
            pesquisa.GenericFilter = "aviso";
            Assert.True(Selecionar(pesquisa, out var lista).Sucesso);
            Assert.Equal(new[] { comAnexo.Id, semAnexo.Id }, lista.Select(e => e.Id));

            // The recipient value works as a LIKE pattern, so "jose@%" keeps only the second item.
            pesquisa.Destinatario = "jose@%";
            Selecionar(pesquisa, out lista);
            Assert.Equal(semAnexo.Id, lista.Single().Id);

            // An empty recipient drops that condition. The attachment id then narrows the result
            // to the item saved with it.
            pesquisa.Destinatario = "";
            pesquisa.ArquivoAnexoId = anexo;
            Selecionar(pesquisa, out lista);
            Assert.Equal(comAnexo.Id, lista.Single().Id);
        }
    }
}
