/*
 * Tests the authentication record and its read-only view against the database: saving, reading
 * back, editing, uniqueness rules, filtered and paged listing, deleting, and use as the logged-in
 * user. The helpers NovoUsuario and Nova build rows with random names and logins, so tests that
 * share one database don't collide. The view joins in the user's name and CPF and the company
 * contact's CPF/CNPJ and name. The last test sets a view row as ApplicationContext.User and
 * expects a later save to record that login in the history table. It logs out in a finally block
 * so the identity doesn't carry over into other tests.
 */
using System;
using System.Linq;
using Csla;
using Mensagens;
using PrincipalLibrary.Autenticacoes;
using PrincipalLibrary.Contatos;
using PrincipalLibrary.Security;
using PrincipalLibrary.Usuarios;
using Xunit;

namespace PrincipalLibrary.Tests.Autenticacoes
{
    /// <summary>
    /// The "Database" collection makes xUnit run these tests one at a time, together with the other
    /// classes in that collection, instead of in parallel, because they share tables and set the
    /// application user.
    /// </summary>
    [Collection("Database")]
    public class AutenticacoesTests
    {
        /// <summary>
        /// The name ends in 8 hex digits of a fresh GUID. Callers use the object returned by Save,
        /// which is where they read the Id from.
        /// </summary>
        private static Usuario NovoUsuario()
        {
            var usuario = Usuario.New();
            usuario.Nome = "Usuário " + Guid.NewGuid().ToString("N").Substring(0, 8);
            usuario.Funcao = "Operador";
            usuario.Cpf = Dados.NovoCpf();
            return usuario.Save();
        }

        /// <summary>
        /// Builds the record without saving it. The login is "aut" plus 16 hex digits, 19
        /// characters in all, well under the 50-character limit tested below. The password goes
        /// through both AlterarSenha and AlterarConfirmarSenha because the rules refuse a
        /// confirmation that differs.
        /// </summary>
        private static Autenticacao Nova(Guid usuarioId, Guid empresaId, string senha = "senha123")
        {
            var autenticacao = Autenticacao.New();
            autenticacao.EmpresaId = empresaId;
            autenticacao.UsuarioId = usuarioId;
            autenticacao.Login = "aut" + Guid.NewGuid().ToString("N").Substring(0, 16);
            autenticacao.AlterarSenha(senha);
            autenticacao.AlterarConfirmarSenha(senha);
            return autenticacao;
        }

        [Fact]
        public void Autenticacao_IncluiLeAlteraEExclui()
        {
            var usuario = NovoUsuario();
            // The company id is a random GUID with no contact row behind it, and the save is still
            // expected to succeed.
            var autenticacao = Nova(usuario.Id, Guid.NewGuid()).Save();

            var lida = Autenticacao.Get(autenticacao.Id);
            Assert.True(lida.HasData);
            Assert.Equal(autenticacao.Login, lida.Login);
            Assert.Equal(usuario.Id, lida.UsuarioId);
            // The read-back exposes the user's CPF in the same form as CpfFormatado. The view at
            // 125 instead returns the raw Cpf.
            Assert.Equal(usuario.CpfFormatado, lida.UsuarioCpf);
            Assert.True(lida.IsValid);

            lida.Login = autenticacao.Login + "b";
            lida.AlterarSenha("outra456");
            lida.AlterarConfirmarSenha("outra456");
            lida.Save();
            // The view shows the new login and the password exactly as typed. The editable object
            // read fresh must not return that typed text as its Senha.
            var info = AutenticacaoViewListInfo.GetById(autenticacao.Id).Single();
            Assert.Equal(autenticacao.Login + "b", info.Login);
            Assert.Equal("outra456", info.Senha);
            Assert.NotEqual("outra456", Autenticacao.Get(autenticacao.Id).Senha);

            // Delete returns the number of rows affected. TryGet then reports failure through
            // Sucesso instead of throwing.
            Assert.Equal(1, Autenticacao.Delete(autenticacao.Id));
            Assert.False(Autenticacao.TryGet(autenticacao.Id, out lida).Sucesso);
        }

        [Fact]
        public void Autenticacao_RegrasRecusamLoginESenhaVaziosLoginLongoEConfirmacaoDiferente()
        {
            var autenticacao = Autenticacao.New();
            // An empty new record fails, and the message names both 'Login' and 'Senha' in quotes.
            var mensagem = Autenticacao.TrySave(ref autenticacao);
            Assert.False(mensagem.Sucesso);
            Assert.Contains("'Login'", mensagem.Texto);
            Assert.Contains("'Senha'", mensagem.Texto);

            // 51 characters is one over the 50-character limit.
            autenticacao.Login = new string('l', 51);
            autenticacao.AlterarSenha("senha123");
            autenticacao.AlterarConfirmarSenha("outra123");
            mensagem = Autenticacao.TrySave(ref autenticacao);
            Assert.Contains("50 caracteres", mensagem.Texto);
            Assert.Contains("A confirmação da senha não está igual a senha", mensagem.Texto);
            // Once a password is set, the required-Senha message goes away and only the mismatch
            // message remains.
            Assert.DoesNotContain("'Senha'", mensagem.Texto);
        }

        [Fact]
        public void Autenticacao_LoginRepetidoEUsuarioRepetidoNaEmpresaSaoRecusados()
        {
            var usuario = NovoUsuario();
            var empresa = Guid.NewGuid();
            var existente = Nova(usuario.Id, empresa).Save();

            // Using Guid.Empty as the user and a new company means only the login collides with
            // the existing row.
            var mesmoLogin = Nova(Guid.Empty, Guid.NewGuid());
            mesmoLogin.Login = existente.Login;
            Assert.Equal(MensagemRestricao.AutenticacaoLoginJaCadastrado, Autenticacao.TrySave(ref mesmoLogin).Texto);

            // Same user and same company as the existing row, but a fresh login, so only the
            // user-per-company rule can refuse it.
            var mesmoUsuario = Nova(usuario.Id, empresa);
            Assert.Equal(MensagemRestricao.AutenticacaoUsuarioJaCadastrada, Autenticacao.TrySave(ref mesmoUsuario).Texto);

            // The same user in a different company is accepted, so the user rule applies per
            // company.
            var outraEmpresa = Nova(usuario.Id, Guid.NewGuid());
            Assert.True(Autenticacao.TrySave(ref outraEmpresa).Sucesso);
        }

        [Fact]
        public void AutenticacaoViewListInfo_ListaContaEBuscaPorIdLoginUsuarioEEmpresa()
        {
            var usuario = NovoUsuario();
            // A real contact acts as the company so that the view can join in its CPF/CNPJ and
            // name.
            var contato = Contato.New(GruposGerenciais.Grupos.Novo().Id);
            contato.CpfCnpj = Dados.NovoCnpj();
            contato.NomeRazaoSocial = "Empresa " + Guid.NewGuid().ToString("N").Substring(0, 8);
            contato = contato.Save();
            var empresa = contato.Id;
            var doUsuario = Nova(usuario.Id, empresa).Save();
            Assert.Equal(contato.NomeRazaoSocial, Autenticacao.Get(doUsuario.Id).EmpresaNomeRazaoSocial);
            var daEmpresa = Nova(Guid.Empty, empresa, "empresa1").Save();
            // The filter is raw condition text with the GUID quoted. It matches exactly the two
            // records made in this test.
            string filtro = "EmpresaId = '" + empresa + "'";

            Assert.Equal(2, AutenticacaoViewListInfo.GetCount(filtro));
            // The expected logins are sorted ordinally. For "aut" followed by lowercase hex
            // digits, this agrees with the view's Login order.
            Assert.Equal(new[] { doUsuario.Login, daEmpresa.Login }.OrderBy(l => l, StringComparer.Ordinal),
                AutenticacaoViewListInfo.Get(filtro, "Login").Select(a => a.Login));
            // The two numbers are the first and last row positions, 1-based and inclusive. Rows
            // 2..2 of 2 gives one row, while TotalRowCount still reports all 2 matches.
            var pagina = AutenticacaoViewListInfo.Get(filtro, "Login", 2, 2);
            Assert.Single(pagina);
            Assert.Equal(2, pagina.TotalRowCount);
            Assert.Single(AutenticacaoViewListInfo.Get(filtro, "", 2, 2));
            // The extra condition leaves one match, the record with a user, and GetId returns its
            // Id.
            Assert.Equal(doUsuario.Id, AutenticacaoViewListInfo.GetId(filtro + " AND UsuarioId IS NOT NULL"));

            AutenticacaoViewListInfo lista;
            Assert.True(AutenticacaoViewListInfo.TryGetByLogin(doUsuario.Login, out lista).Sucesso);
            var info = lista.Single();
            Assert.Equal(new object[] { doUsuario.Id, usuario.Id, usuario.Nome, usuario.Cpf, empresa, contato.CpfCnpj, contato.NomeRazaoSocial, "senha123" },
                new object[] { info.Id, info.UsuarioId, info.UsuarioNome, info.UsuarioCpf, info.EmpresaId, info.EmpresaCpfCnpj, info.EmpresaNomeRazaoSocial, info.Senha });

            Assert.True(AutenticacaoViewListInfo.TryGetByUsuarioIdEmpresaId(usuario.Id, empresa, out lista).Sucesso);
            Assert.Equal(doUsuario.Id, lista.Single().Id);

            // Looking up by the company id is expected to return only the record without a user,
            // not the one tied to a user.
            Assert.True(AutenticacaoViewListInfo.TryGetAutenticacaoEmpresaById(empresa, out lista).Sucesso);
            Assert.Equal(daEmpresa.Id, lista.Single().Id);
            Assert.Equal("empresa1", lista.Single().Senha);

            Assert.True(AutenticacaoViewListInfo.TryGetById(daEmpresa.Id, out lista).Sucesso);
            Assert.Equal(Guid.Empty, lista.Single().UsuarioId);
        }

        [Fact]
        public void AutenticacaoViewChildInfo_ServeDeUsuarioLogadoEAssinaOHistorico()
        {
            var usuario = NovoUsuario();
            var autenticacao = Nova(usuario.Id, Guid.NewGuid()).Save();
            var info = AutenticacaoViewListInfo.GetById(autenticacao.Id).Single();

            // The view row serves as the principal. Its identity is authenticated, its name is the
            // login, and it doesn't hold the role checked below.
            ApplicationContext.User = info;
            try
            {
                Assert.True(ApplicationContext.User.Identity.IsAuthenticated);
                Assert.Equal(autenticacao.Login, ApplicationContext.User.Identity.Name);
                Assert.False(ApplicationContext.User.IsInRole("Financeiro_ContatoGet"));

                // The user is reloaded before editing, so this save runs under the principal set
                // above.
                usuario = Usuario.Get(usuario.Id);
                usuario.Funcao = "Supervisor";
                usuario.Save();
                // The history lives in the "Historico" database. The row is found by the user's id
                // and new value, and its Usuario column must hold the login.
                Assert.Equal(autenticacao.Login, Banco.Executar("Historico",
                    "SELECT Usuario FROM dbo.Historicos WHERE Identificador = @p0 AND ValorAtual = @p1", usuario.Id, "Supervisor"));
            }
            finally
            {
                // Runs even when an assertion fails, so later tests don't run as this user.
                Principal.Logout();
            }
        }
    }
}
