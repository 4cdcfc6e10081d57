/*
 * Loads a user's identity and permission list from the Principal_Usuarios_Autenticar stored
 * procedure and exposes them as an IIdentity. The internal factories GetIdentity and
 * RenovarPermissoes both build a Criteria and go through DataPortal.Fetch into DataPortal_Fetch.
 * They differ only in the flag that decides whether the password is encoded before it is sent.
 * DataPortal_Fetch fills the private fields from the first result set and the role list from the
 * second, and IsInRole, Roles and TicketRoles then read that list. UnautheticatedIdentity returns
 * a fresh instance whose defaults mean not authenticated, empty name and no roles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Security.Principal;
using Otimiza;
using OtimizaCsla;
using Csla;
using Csla.Data;
using Csla.Security;
using CoreLibrary;

namespace PrincipalLibrary.Security
{
    [Serializable]
    public class PrincipalIdentity : ReadOnlyBase<PrincipalIdentity>, IIdentity
    {
        /// <summary>
        /// Role names filled by DataPortal_Fetch; each entry is either a bare permission or a
        /// permission joined to an instance id with an underscore.
        /// </summary>
        protected List<string> _roles = new List<string>();

        private bool _isAuthenticated;
        private bool _isAdministrador;
        private String _name = string.Empty;
        private System.Guid _usuarioId = Guid.Empty;
        private System.Guid _grupoGerencialId = Guid.Empty;
        private System.Guid _empresaId = Guid.Empty;
        private System.Guid _orgaoId = Guid.Empty;

        public bool IsAuthenticated
        {
            get
            {
                return _isAuthenticated;
            }
            protected set
            {
                _isAuthenticated = value;
            }
        }

        public String Name
        {
            get
            {
                return _name;
            }
            protected set
            {
                _name = value;
            }
        }

        public Guid UsuarioId
        {
            get
            {
                return _usuarioId;
            }
            protected set
            {
                _usuarioId = value;
            }
        }

        public Guid GrupoGerencialId
        {
            get
            {
                return _grupoGerencialId;
            }
            protected set
            {
                _grupoGerencialId = value;
            }
        }

        public bool IsAdministrador
        {
            get
            {
                return _isAdministrador;
            }
            protected set
            {
                _isAdministrador = value;
            }
        }

        public Guid EmpresaId
        {
            get
            {
                return _empresaId;
            }
            protected set
            {
                _empresaId = value;
            }
        }

        public Guid OrgaoId
        {
            get
            {
                return _orgaoId;
            }
            protected set
            {
                _orgaoId = value;
            }
        }

        /// <summary>
        /// Returns a new array copied from the list, so callers changing it do not change the
        /// identity's roles.
        /// </summary>
        public String[] Roles
        {
            get
            {
                return _roles.ToArray();
            }
        }

        /// <summary>
        /// Joins the roles with '|' separators: for roles A and B the loop builds "A|B|" and the
        /// trailing bar is cut to give "A|B". With no roles the result is an empty string.
        /// </summary>
        public string TicketRoles
        {
            get
            {
                string roles = string.Empty;
                foreach (string item in _roles)
                {
                    roles += item + "|";
                }

                if(roles.EndsWith("|"))
                {
                    roles = roles.Substring(0, roles.Length - 1);
                }

                return roles;
            }
        }

        public string AuthenticationType
        {
            get
            {
                return "Csla";
            }
        }

        /// <summary>
        /// The user name, not UsuarioId, is what identifies this object to the CSLA base class.
        /// </summary>
        protected override object GetIdValue()
        {
            return this._name;
        }

        /// <summary>
        /// An administrator passes every role check whatever the list holds; otherwise the role
        /// text must match an entry exactly, including any _InstanciaId suffix.
        /// </summary>
        internal bool IsInRole(string role)
        {
            return (_isAdministrador || _roles.Contains(role));
        }

        public bool ContainsRoles
        {
            get
            {
                return (_roles.Count > 0);
            }
        }

        /// <summary>
        /// Normal login: the flag false makes DataPortal_Fetch encode the password before sending
        /// it.
        /// </summary>
        internal static PrincipalIdentity GetIdentity(string username, string password)
        {
            return DataPortal.Fetch<PrincipalIdentity>(new Criteria(username, password, false));
        }

        /// <summary>
        /// The flag true makes DataPortal_Fetch send the password to the procedure unchanged.
        /// </summary>
        internal static PrincipalIdentity RenovarPermissoes(string username, string password)
        {
            return DataPortal.Fetch<PrincipalIdentity>(new Criteria(username, password, true));
        }

        internal static PrincipalIdentity UnautheticatedIdentity()
        {
            return new PrincipalIdentity();
        }

        /// <summary>
        /// Protected, so outside code gets instances through the static factories rather than
        /// through new.
        /// </summary>
        protected PrincipalIdentity() 
        { 
        }

        #region Fetch
        protected virtual void DataPortal_Fetch(Criteria criteria)
        {
            using (CytatorSqlConnection cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
            {
                try
                {
                    cn.Open();
                }
                catch (Exception ex)
                {
                    // Connection failures surface as DatabaseConnectionException rather than as a
                    // failed login, because this throw sits outside the catch around the reader.
                    throw new DatabaseConnectionException(cn.SqlConnection, ex);
                }

                using (CytatorSqlCommand cm = cn.CreateCommand())
                {
                    cm.CommandText = "Principal_Usuarios_Autenticar";
                    cm.CommandType = CommandType.StoredProcedure;
                    cm.Parameters.AddWithValue("@Login", criteria.UserName);
                    // With RenovarPermissao the password goes to @Senha as given; otherwise it
                    // goes through Cryptography.EncodePassword first, so the two paths expect
                    // differently prepared input.
                    if (criteria.RenovarPermissao)
                    {
                        cm.Parameters.AddWithValue("@Senha", criteria.Password);
                    }
                    else
                    {
                        cm.Parameters.AddWithValue("@Senha", Cryptography.EncodePassword(criteria.Password));
                    }

                    try
                    {
                        using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                        {
                            // A row in the first result set means the login and password matched;
                            // only then are the name, user id, group id and administrator flag
                            // set.
                            if (dr.Read())
                            {
                                _name = criteria.UserName;
                                _usuarioId = dr.GetGuid("Id");
                                _grupoGerencialId = dr.GetGuid("GrupoGerencialId");
                                _isAuthenticated = true;
                                _isAdministrador = dr.GetBoolean("Administrador");
                            }
                            else
                            {
                                // No matching user leaves the identity unauthenticated with an
                                // empty name and empty ids, and clears the roles.
                                _name = string.Empty;
                                _usuarioId = Guid.Empty;
                                _grupoGerencialId = Guid.Empty;
                                _isAuthenticated = false;
                                _isAdministrador = false;
                                _roles.Clear();
                            }


                            // Permissions come from a second result set. It is read even when the
                            // first result set had no row, so any rows it holds are added to an
                            // unauthenticated identity too.
                            if (dr.NextResult())
                            {
                                while (dr.Read())
                                {
                                    string str = dr.GetString("Permissao");
                                    // When column 1 of the row is not null the role is the
                                    // permission joined to the InstanciaId, so permission X with
                                    // instance G becomes "X_G"; otherwise the bare permission name
                                    // is stored.
                                    if (!dr.IsDBNull(1))
                                    {
                                        _roles.Add(string.Format("{0}_{1}", str, dr.GetGuid("InstanciaId").ToString()));
                                    }
                                    else
                                    {
                                        _roles.Add(str);
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                        // Any failure while executing or reading marks the identity
                        // unauthenticated instead of throwing; fields and roles already read
                        // before the failure stay as they were.
                        _isAuthenticated = false;
                    }
                }
            }
        }
        #endregion

        #region Classes para realização do Fetch

        /// <summary>
        /// Carries the login, password and renewal flag from the factories to DataPortal_Fetch.
        /// </summary>
        protected class Criteria
        {
            private string _username = string.Empty;
            private string _password = string.Empty;
            private string _sessaoId = string.Empty;
            private bool _renovarPermissao;

            public string UserName
            {
                get
                {
                    return _username;
                }
            }

            public string Password
            {
                get
                {
                    return _password;
                }
            }

            public bool RenovarPermissao
            {
                get
                {
                    return _renovarPermissao;
                }
            }

            public string SessaoId
            {
                get
                {
                    return _sessaoId;
                }
            }
                        
            public Criteria(string username, string password, bool renovarPermissao)
            {
                _username = username;
                _password = password;
                _renovarPermissao = renovarPermissao;
            }

            /// <summary>
            /// Also records a session id, which is exposed through SessaoId.
            /// </summary>
            public Criteria(string username, string password, bool renovarPermissao, string sessaoId)
            {
                _username = username;
                _password = password;
                _renovarPermissao = renovarPermissao;
                _sessaoId = sessaoId;
            }
        } 
        #endregion
    }
}
