/*
 * Tests the authentication token record and its view: saving and reading back every field, editing
 * the expiry, deleting, validation messages, filtered and paged listing, and lookup by token id
 * plus login. Novo fills every id with a random GUID, and the saves succeed without other rows
 * behind those ids. Each token's expiry is a fixed base time shifted by whole hours, which makes
 * sort order predictable. The last test sets a looked-up token view as ApplicationContext.User,
 * expects its login in the history written by a later user save, and logs out in finally.
 */
using System;
using System.Linq;
using Csla;
using PrincipalLibrary.AutenticacoesTokens;
using PrincipalLibrary.Security;
using PrincipalLibrary.Usuarios;
using Xunit;

namespace PrincipalLibrary.Tests.AutenticacoesTokens
{
    [Collection("Database")]
    public class AutenticacoesTokensTests
    {
        /// <summary>
        /// Tomorrow at 08:00, computed once per run. The round-trip test compares it for exact
        /// equality.
        /// </summary>
        private static readonly DateTime Expiracao = DateTime.Today.AddDays(1).AddHours(8);

        /// <summary>
        /// Builds the token without saving it. Passing horas moves the expiry forward; for example,
        /// horas 2 gives tomorrow at 10:00.
        /// </summary>
        private static AutenticacaoToken Novo(string login, int horas = 0)
        {
            var token = AutenticacaoToken.New();
            token.Login = login;
            token.AutenticacaoId = Guid.NewGuid();
            token.EmpresaId = Guid.NewGuid();
            token.PerfilId = Guid.NewGuid();
            token.ExpiracaoDataHora = Expiracao.AddHours(horas);
            token.Token = "tk-" + Guid.NewGuid().ToString("N");
            return token;
        }

        /// <summary>
        /// "tok" plus 16 hex digits, 19 characters, within the 50-character login limit.
        /// </summary>
        private static string NovoLogin() { return "tok" + Guid.NewGuid().ToString("N").Substring(0, 16); }

        [Fact]
        public void AutenticacaoToken_IncluiLeAlteraEExclui()
        {
            var token = Novo(NovoLogin());
            Assert.True(AutenticacaoToken.TrySave(ref token).Sucesso);

            var lido = AutenticacaoToken.Get(token.Id);
            Assert.True(lido.HasData);
            Assert.Equal(new object[] { token.Login, token.AutenticacaoId, token.EmpresaId, token.PerfilId, Expiracao, token.Token },
                new object[] { lido.Login, lido.AutenticacaoId, lido.EmpresaId, lido.PerfilId, lido.ExpiracaoDataHora, lido.Token });

            lido.ExpiracaoDataHora = Expiracao.AddDays(7);
            lido.Save();
            Assert.Equal(Expiracao.AddDays(7), AutenticacaoToken.Get(token.Id).ExpiracaoDataHora);

            Assert.Equal(1, AutenticacaoToken.Delete(token.Id));
            Assert.False(AutenticacaoToken.TryGet(token.Id, out lido).Sucesso);
            // A second delete of the same id affects 0 rows and doesn't throw.
            Assert.Equal(0, AutenticacaoToken.Delete(token.Id));
        }

        [Fact]
        public void AutenticacaoToken_RegrasRecusamLoginVazioOuLongoEDataVazia()
        {
            var token = AutenticacaoToken.New();
            var mensagem = AutenticacaoToken.TrySave(ref token);
            Assert.False(mensagem.Sucesso);
            Assert.Contains("'Login'", mensagem.Texto);

            token.Login = new string('l', 51);
            // Blanking the string form of the expiry breaks a rule named after
            // ExpiracaoDataHoraString itself.
            token.ExpiracaoDataHoraString = string.Empty;
            mensagem = AutenticacaoToken.TrySave(ref token);
            Assert.Contains("50 caracteres", mensagem.Texto);
            Assert.Contains("'ExpiracaoDataHoraString'", mensagem.Texto);
        }

        [Fact]
        public void AutenticacaoTokenViewListInfo_ListaContaPaginaEValidaIdComLogin()
        {
            string login = NovoLogin();
            // Three tokens share one login, with expiries at +1, +2 and +3 hours, so ascending
            // expiry order is the same as creation order.
            var tokens = Enumerable.Range(1, 3).Select(i => Novo(login, i).Save()).ToList();
            string filtro = "Login = '" + login + "'";

            Assert.Equal(3, AutenticacaoTokenViewListInfo.GetCount(filtro));
            Assert.Equal(tokens.Select(t => t.Id), AutenticacaoTokenViewListInfo.Get(filtro, "ExpiracaoDataHora").Select(t => t.Id));
            // Descending order gives t3, t2, t1. Rows 2..3 of that order are t2 and t1, while
            // TotalRowCount stays 3.
            var pagina = AutenticacaoTokenViewListInfo.Get(filtro, "ExpiracaoDataHora DESC", 2, 3);
            Assert.Equal(new[] { tokens[1].Id, tokens[0].Id }, pagina.Select(t => t.Id));
            Assert.Equal(3, pagina.TotalRowCount);
            Assert.Equal(2, AutenticacaoTokenViewListInfo.Get(filtro, "", 2, 3).Count);
            Assert.Equal(tokens[2].Id, AutenticacaoTokenViewListInfo.GetId(filtro + " AND Token = '" + tokens[2].Token + "'"));
            Assert.Equal(tokens[1].Token, AutenticacaoTokenViewListInfo.GetById(tokens[1].Id).Single().Token);

            AutenticacaoTokenViewListInfo lista;
            // The lookup takes a token id and a login and matches only when both belong to the
            // same row.
            Assert.True(AutenticacaoTokenViewListInfo.TryGetByLogin(tokens[0].Id, login, out lista).Sucesso);
            Assert.Equal(tokens[0].Id, lista.Single().Id);
            // A login that doesn't match still reports success, but with an empty list, so callers
            // must check the count as well as Sucesso.
            Assert.True(AutenticacaoTokenViewListInfo.TryGetByLogin(tokens[0].Id, NovoLogin(), out lista).Sucesso);
            Assert.Empty(lista);
        }

        [Fact]
        public void AutenticacaoToken_ServeDeUsuarioLogadoEAssinaOHistorico()
        {
            // The user is saved only so it can be edited later under the token's identity.
            var usuario = Usuario.New();
            usuario.Nome = "Usuário do token";
            usuario.Funcao = "Integração";
            usuario.Cpf = Dados.NovoCpf();
            usuario = usuario.Save();
            string login = NovoLogin();
            var token = Novo(login).Save();
            AutenticacaoTokenViewListInfo lista;
            AutenticacaoTokenViewListInfo.TryGetByLogin(token.Id, login, out lista);

            ApplicationContext.User = lista.Single();
            try
            {
                Assert.True(ApplicationContext.User.Identity.IsAuthenticated);
                Assert.Equal(login, ApplicationContext.User.Identity.Name);
                // The token principal is authenticated, but it doesn't hold this role.
                Assert.False(ApplicationContext.User.IsInRole("AutenticacaoTokenGet"));

                usuario = Usuario.Get(usuario.Id);
                usuario.Funcao = "Robô";
                usuario.Save();
                Assert.Equal(login, Banco.Executar("Historico",
                    "SELECT Usuario FROM dbo.Historicos WHERE Identificador = @p0 AND ValorAtual = @p1", usuario.Id, "Robô"));
            }
            finally
            {
                // Runs even when an assertion fails, so later tests don't inherit the token user.
                Principal.Logout();
            }
        }
    }
}
