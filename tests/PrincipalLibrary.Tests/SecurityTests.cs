/*
 * Tests Principal's login, permission renewal, administrator roles and logout. Dados.Entrar leaves
 * an authenticated Principal for the created user in ApplicationContext.User.
 * Principal.UserIdentity reports on that current user, so each assert reads the state left by the
 * last login, renewal or logout.
 */
using System;
using Csla;
using Otimiza;
using PrincipalLibrary.Autenticacoes;
using PrincipalLibrary.Contatos;
using PrincipalLibrary.Security;
using PrincipalLibrary.Usuarios;
using Xunit;

namespace PrincipalLibrary.Tests.Security
{
    [Collection("Database")]
    public class SecurityTests
    {
        [Fact]
        public void RealizarLogin_ComSenhaCertaAutenticaOUsuarioNoGrupoDaEmpresa()
        {
            var usuario = Dados.Entrar("certa123");

            var principal = Assert.IsType<Principal>(ApplicationContext.User);
            Assert.True(principal.Identity.IsAuthenticated);
            Assert.Equal(usuario.Id, principal.UsuarioId);
            Assert.Equal(usuario.Id, Principal.UserIdentity.UsuarioId);
            Assert.StartsWith("login", principal.Login);
            Assert.False(Principal.UserIdentity.IsAdministrador);

            // A group is created, and a company contact in that group is linked to the login's
            // authentication record. Logging in again then yields the company's group as GrupoId.
            var grupo = GruposGerenciais.Grupos.Novo();
            var empresa = Contato.New(grupo.Id);
            empresa.CpfCnpj = Dados.NovoCnpj();
            empresa.NomeRazaoSocial = "Empresa do login";
            empresa = empresa.Save();
            var autenticacao = Autenticacao.Get(AutenticacaoViewListInfo.GetId("Login = '" + principal.Login + "'"));
            autenticacao.EmpresaId = empresa.Id;
            autenticacao.Save();
            Assert.True(Principal.RealizarLogin(principal.Login, "certa123"));
            Assert.Equal(grupo.Id, ((Principal)ApplicationContext.User).GrupoId);
        }

        [Fact]
        public void RealizarLogin_RecusaSenhaErradaLoginInexistenteEUsuarioBloqueado()
        {
            var usuario = Dados.Entrar("certa123");
            string login = Principal.UserIdentity.Name;
            // Logging out first means the unauthenticated state checked below comes from the
            // failed attempts, not from the earlier login.
            Principal.Logout();

            Assert.False(Principal.RealizarLogin(login, "errada123"));
            Assert.False(Principal.RealizarLogin("ninguem" + Guid.NewGuid().ToString("N"), "certa123"));
            Assert.False(ApplicationContext.User.Identity.IsAuthenticated);

            usuario = Usuario.Get(usuario.Id);
            // A blocked user is refused even with the right password.
            usuario.Bloqueado = true;
            usuario.MotivoBloqueio = "Desligado";
            usuario.Save();
            Assert.False(Principal.RealizarLogin(login, "certa123"));
        }

        [Fact]
        public void RenovarPermissoes_TrazAsPermissoesDoPerfilComoPapeis()
        {
            Guid perfil = Guid.NewGuid(), instancia = Guid.NewGuid();
            Dados.Entrar("senha123", perfilId: perfil);
            string login = Principal.UserIdentity.Name;
            // A new profile has no permission rows yet, so the identity holds no roles.
            Assert.False(Principal.UserIdentity.ContainsRoles);

            // A permission with no instance becomes a role under its own name. One with an
            // instance becomes the name, an underscore and the instance id, and the bare name is
            // not granted.
            Banco.Executar("Principal", "INSERT INTO dbo.Principal_PerfisPermissoes (PerfilId, Permissao) VALUES (@p0, @p1)", perfil, "ContatoGet");
            Banco.Executar("Principal", "INSERT INTO dbo.Principal_PerfisPermissoes (PerfilId, Permissao, InstanciaId) VALUES (@p0, @p1, @p2)",
                perfil, "Financeiro_UnidadeOrganizacionalGet", instancia);
            // The inserted rows have no effect until permissions are renewed.
            Assert.False(ApplicationContext.User.IsInRole("ContatoGet"));

            // RenovarPermissoes expects the encoded password. Passing the plain password fails, as
            // the last assert shows.
            Assert.True(Principal.RenovarPermissoes(login, Cryptography.EncodePassword("senha123")));
            var user = ApplicationContext.User;
            Assert.True(user.IsInRole("ContatoGet"));
            Assert.True(user.IsInRole("Financeiro_UnidadeOrganizacionalGet_" + instancia));
            Assert.False(user.IsInRole("Financeiro_UnidadeOrganizacionalGet"));
            Assert.False(user.IsInRole("ContatoDelete"));
            Assert.Equal(2, Principal.UserIdentity.Roles.Length);
            // The ticket form joins the roles with "|".
            Assert.Contains("|", Principal.UserIdentity.TicketRoles);

            Assert.False(Principal.RenovarPermissoes(login, "senha123"));
        }

        [Fact]
        public void IsInRole_AdministradorPassaEmQualquerPapel()
        {
            Dados.Entrar(administrador: true);

            Assert.True(Principal.UserIdentity.IsAdministrador);
            Assert.False(Principal.UserIdentity.ContainsRoles);
            // An administrator passes any role check even though no roles were loaded.
            Assert.True(ApplicationContext.User.IsInRole("Financeiro_ContatoDelete"));
        }

        [Fact]
        public void Logout_DeixaUmUsuarioNaoAutenticadoESemPapeis()
        {
            Dados.Entrar(administrador: true);

            Principal.Logout();

            var principal = Assert.IsType<Principal>(ApplicationContext.User);
            Assert.False(principal.Identity.IsAuthenticated);
            Assert.False(principal.IsInRole("Financeiro_ContatoDelete"));
            // After logout, the identity carries an empty user id and an empty login.
            Assert.Equal(Guid.Empty, Principal.UserIdentity.UsuarioId);
            Assert.Equal(string.Empty, principal.Login);
        }
    }
}
