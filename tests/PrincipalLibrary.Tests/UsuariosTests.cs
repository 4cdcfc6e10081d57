/*
 * Tests users: saving, reading, updating and deleting them, field rules and limits, the unique CPF
 * message, the paged view list, and password changes checked by logging in again. Novo builds an
 * unsaved user with the required fields filled, and tests save it through Save or TrySave. The
 * password tests log in with Dados.Entrar and then call Principal.RealizarLogin to show which
 * password is in force.
 */
using System;
using System.Linq;
using PrincipalLibrary.Security;
using PrincipalLibrary.Usuarios;
using Xunit;

namespace PrincipalLibrary.Tests.Usuarios
{
    [Collection("Database")]
    public class UsuariosTests
    {
        /// <summary>
        /// The name gets 8 hex characters of a new Guid, so users from different runs do not clash.
        /// </summary>
        private static Usuario Novo(string nome = null)
        {
            var usuario = Usuario.New();
            usuario.Nome = nome ?? "Usuário " + Guid.NewGuid().ToString("N").Substring(0, 8);
            usuario.Funcao = "Analista";
            usuario.Cpf = Dados.NovoCpf();
            return usuario;
        }

        [Fact]
        public void Usuario_IncluiLeAlteraEExclui()
        {
            var usuario = Novo();
            usuario.Email = "ana@exemplo.com.br";
            usuario.TelefoneDDD = "11";
            usuario.Telefone = "912345678";
            usuario.DataNascimento = new DateTime(1980, 5, 17);
            // TrySave takes the user by ref so that the saved copy, with its Id, replaces the
            // local one.
            Assert.True(Usuario.TrySave(ref usuario).Sucesso);

            var lido = Usuario.Get(usuario.Id);
            Assert.True(lido.HasData);
            // Ativo reads true although it was never set, which is its default.
            Assert.Equal(new object[] { usuario.Nome, "Analista", "ana@exemplo.com.br", usuario.Cpf, "11", "912345678", new DateTime(1980, 5, 17), true },
                new object[] { lido.Nome, lido.Funcao, lido.Email, lido.Cpf, lido.TelefoneDDD, lido.Telefone, lido.DataNascimento, lido.Ativo });

            lido.Funcao = "Gerente";
            lido.Save();
            Assert.Equal("Gerente", Usuario.Get(usuario.Id).Funcao);

            // Delete returns 1 for the row it removed. After that TryGet fails, and a second
            // Delete returns 0.
            Assert.Equal(1, Usuario.Delete(usuario.Id));
            Assert.False(Usuario.TryGet(usuario.Id, out lido).Sucesso);
            Assert.Equal(0, Usuario.Delete(usuario.Id));
        }

        [Fact]
        public void Usuario_RegrasRecusamObrigatoriosTamanhosEBloqueioSemMotivo()
        {
            var usuario = Usuario.New();
            var mensagem = Usuario.TrySave(ref usuario);
            Assert.False(mensagem.Sucesso);
            // Each missing required field is named in quotes in the message.
            Assert.Contains("'Nome'", mensagem.Texto);
            Assert.Contains("'Função'", mensagem.Texto);
            Assert.Contains("'Cpf'", mensagem.Texto);

            // Each value is one character over its limit: 256 over 255, 51 over 50, 15 over 14 and
            // 65 over 64. The message names each limit.
            usuario.Nome = new string('n', 256);
            usuario.Funcao = new string('f', 51);
            usuario.Cpf = new string('1', 15);
            usuario.Email = new string('e', 65);
            mensagem = Usuario.TrySave(ref usuario);
            foreach (string limite in new[] { "255", "50", "14", "64" })
                Assert.Contains(limite + " caracteres", mensagem.Texto);

            usuario = Novo();
            // A blocked user without a reason is refused, and the same user saves once
            // MotivoBloqueio is set.
            usuario.Bloqueado = true;
            Assert.Contains("motivo de bloqueio", Usuario.TrySave(ref usuario).Texto);
            usuario.MotivoBloqueio = "Desligado";
            Assert.True(Usuario.TrySave(ref usuario).Sucesso);

            var lido = Usuario.Get(usuario.Id);
            Assert.True(lido.Bloqueado);
            // AtivoString reads "Não" for this blocked user, whose Ativo was left at its default.
            Assert.Equal("Não", lido.AtivoString);
            Assert.Equal("Desligado", lido.MotivoBloqueio);
        }

        [Fact]
        public void Usuario_CpfRepetidoERecusadoPeloIndiceUnico()
        {
            var primeiro = Novo().Save();
            var segundo = Novo();
            segundo.Cpf = primeiro.Cpf;

            var mensagem = Usuario.TrySave(ref segundo);

            // The unique CPF index gives exactly this text, with the repeated CPF filled in.
            Assert.Equal(string.Format("O CPF '{0}' já existe no sistema.", primeiro.Cpf), mensagem.Texto);
        }

        [Fact]
        public void UsuarioViewListInfo_ListaContaPaginaEBuscaPorId()
        {
            string prefixo = "Lista " + Guid.NewGuid().ToString("N").Substring(0, 8);
            var ids = Enumerable.Range(1, 3).Select(i => Novo(prefixo + " " + i).Save().Id).ToList();
            // The unique prefix makes this raw LIKE filter match only the three users saved just
            // above.
            string filtro = "Nome LIKE '" + prefixo + "%'";

            // Names ending in 1, 2 and 3 sort in the same order as the saved ids.
            Assert.Equal(ids, UsuarioViewListInfo.Get(filtro, "Nome").Select(u => u.Id));
            Assert.Equal(3, UsuarioViewListInfo.GetCount(filtro));
            // Descending gives 3, 2, 1, and rows 2 to 3 of that are users 2 and 1. TotalRowCount
            // still counts all 3.
            var pagina = UsuarioViewListInfo.Get(filtro, "Nome DESC", 2, 3);
            Assert.Equal(new[] { ids[1], ids[0] }, pagina.Select(u => u.Id));
            Assert.Equal(3, pagina.TotalRowCount);
            Assert.Equal(2, UsuarioViewListInfo.Get(filtro, "", 2, 3).Count);
            // The extra LIKE '% 3' narrows the filter to the third user, whose id GetId returns.
            Assert.Equal(ids[2], UsuarioViewListInfo.GetId(filtro + " AND Nome LIKE '% 3'"));

            UsuarioViewListInfo porId;
            Assert.True(UsuarioViewListInfo.TryGetById(ids[1], out porId).Sucesso);
            Assert.Equal(prefixo + " 2", porId.Single().Nome);
            // A filter naming an unknown column makes TryGet report failure instead of throwing.
            Assert.False(UsuarioViewListInfo.TryGet("ColunaInexistente = 1", out porId).Sucesso);
        }

        [Fact]
        public void UsuarioAlterarSenha_TrocaASenhaInformandoAAtual()
        {
            // Dados.Entrar logs in with "primeira1", so UserIdentity.Name holds the login it
            // created.
            var usuario = Dados.Entrar("primeira1");
            string login = Principal.UserIdentity.Name;
            var senha = UsuarioAlterarSenha.New(usuario.Id);
            senha.SenhaAtual = "primeira1";
            senha.NovaSenha = senha.NovaSenhaConfirmacao = "segunda2";
            Assert.True(UsuarioAlterarSenha.TrySave(ref senha).Sucesso);

            // After the change the old password fails and the new one works.
            Assert.False(Principal.RealizarLogin(login, "primeira1"));
            Assert.True(Principal.RealizarLogin(login, "segunda2"));
        }

        [Fact]
        public void UsuarioAlterarSenha_RecusaConfirmacaoDiferenteESenhaAtualErrada()
        {
            var usuario = Dados.Entrar("certa123");
            string login = Principal.UserIdentity.Name;
            var senha = UsuarioAlterarSenha.New(usuario.Id);
            senha.SenhaAtual = "errada123";
            senha.NovaSenha = "nova1234";
            senha.NovaSenhaConfirmacao = "outra123";
            // The mismatched confirmation is reported while the current password is also wrong.
            Assert.Contains("não conferem", UsuarioAlterarSenha.TrySave(ref senha).Texto);

            senha.NovaSenhaConfirmacao = "nova1234";
            // With the confirmation fixed, the message starts with the wrong-current-password
            // text. The old password still logs in, so nothing was changed.
            var mensagem = UsuarioAlterarSenha.TrySave(ref senha);

            Assert.StartsWith("A senha atual não confere.", mensagem.Texto);
            Assert.True(Principal.RealizarLogin(login, "certa123"));
        }
    }
}
