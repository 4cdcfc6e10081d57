using System;
using System.Security.Principal;
using Csla;
using Csla.Security;
using CoreLibrary;

namespace PrincipalLibrary.Security
{
    /// <summary>
    /// Principal that wraps a PrincipalIdentity and copies its user, group, company and unit ids
    /// into properties of its own. The values are taken once when it is built.
    /// </summary>
    [Serializable]
    public class Principal : BusinessPrincipalBase, IAutenticacaoInfo
    {
        public String Login { get; private set; }
        public Guid GrupoId { get; private set; }
        public Guid UsuarioId { get; private set; }
        public Guid EmpresaId { get; private set; }
        public Guid OrgaoId { get; private set; }

        protected Principal(PrincipalIdentity identity)
            : base(identity)
        {
            GrupoId = identity.GrupoGerencialId;
            UsuarioId = identity.UsuarioId;
            Login = identity.Name;
            EmpresaId = identity.EmpresaId;
            OrgaoId = identity.OrgaoId;
        }

        /// <summary>
        /// Realiza a autenticação do usuário
        /// </summary>
        /// <param name="username">O nome do usuário</param>
        /// <param name="password">A senha do usuário</param>
        /// <returns>Confirmação</returns>
        public static bool RealizarLogin(string username, string password)
        {
            // The current user is replaced only on success. A failed login leaves whatever
            // principal was already set in place.
            PrincipalIdentity identity = PrincipalIdentity.GetIdentity(username, password);
            if (identity.IsAuthenticated)
            {
                ApplicationContext.User = new Principal(identity);
            }
            return identity.IsAuthenticated;
        }

        /// <summary>
        /// Renova as permissões do usuário
        /// </summary>
        /// <param name="username">O nome do usuário</param>
        /// <param name="password">A senha do usuário</param>
        /// <returns>Confirmação</returns>
        public static bool RenovarPermissoes(string username, string password)
        {
            // On renewal the password goes to the database without being encoded again. The caller
            // passes the value that is already stored.
            PrincipalIdentity identity = PrincipalIdentity.RenovarPermissoes(username, password);
            if (identity.IsAuthenticated)
            {
                ApplicationContext.User = new Principal(identity);
            }
            return identity.IsAuthenticated;
        }

        /// <summary>
        /// Realiza o logout do usuário
        /// </summary>
        public static void Logout()
        {
            // An unauthenticated principal is set here, not null. This keeps UserIdentity and
            // IsInRole working after logout.
            ApplicationContext.User = new Principal(PrincipalIdentity.UnautheticatedIdentity());
        }

        /// <summary>
        /// Retorna se a idenidade está inserida em alguma role
        /// </summary>
        /// <returns>Confirmação</returns>
        public override bool IsInRole(string role)
        {
            // Administrators pass every role check. See PrincipalIdentity.IsInRole.
            return ((PrincipalIdentity)Identity).IsInRole(role);
        }

        /// <summary>
        /// A identidade do usuário
        /// </summary>
        public static PrincipalIdentity UserIdentity
        {
            get
            {
                // This throws InvalidCastException if ApplicationContext.User holds any principal
                // type whose Identity is not a PrincipalIdentity.
                return ((PrincipalIdentity)ApplicationContext.User.Identity);
            }
        }

        /// <summary>
        /// Returns Guid.Empty for every principal.
        /// </summary>
        public Guid Id
        {
            get { return Guid.Empty; }
        }

        public Guid PerfilId
        {
            get { return Guid.Empty; }
        }
    }
}
