/*
 * Builds a read-only authentication record from a single data reader row and exposes that same
 * object as both the identity and the principal. The internal Get factory runs the constructor,
 * which reads every column through FetchObject, and the stored password is decrypted with a key
 * derived from the row's Id. The identity and principal members answer from the loaded login or
 * from fixed values, and no role is ever granted.
 */
using System;
using System.ComponentModel;
using System.Security.Principal;
using CoreLibrary;
using Csla;
using Csla.Data;
using Mensagens;
using Otimiza;

namespace PrincipalLibrary.Autenticacoes
{
    /// <summary>
    /// Classe para informação da view de autenticações
    /// Classe read-only (dados só de leitura)
    /// Permite apenas o resgate dos dados (consulta)
    /// </summary>
    [Serializable()]
    public class AutenticacaoViewChildInfo : ReadOnlyBase<AutenticacaoViewChildInfo>, IIdentity, IPrincipal, IAutenticacaoInfo, IPrincipalContextId
    {
        #region Business Methods

        #region Properties

        private Guid _id = Guid.Empty;
        [DataObjectField(true, false)]
        public Guid Id
        {
            get
            {
                return _id;
            }
        }

        private Guid _empresaId = Guid.Empty;
        public Guid EmpresaId
        {
            get
            {
                return _empresaId;
            }
        }

        private string _empresaCpfCnpj = string.Empty;
        public string EmpresaCpfCnpj
        {
            get
            {
                return _empresaCpfCnpj;
            }
        }

        private string _empresaNomeRazaoSocial = string.Empty;
        public string EmpresaNomeRazaoSocial
        {
            get
            {
                return _empresaNomeRazaoSocial;
            }
        }

        private Guid _usuarioId = Guid.Empty;
        public Guid UsuarioId
        {
            get
            {
                return _usuarioId;
            }
        }

        private string _usuarioNome = string.Empty;
        public string UsuarioNome
        {
            get
            {
                return _usuarioNome;
            }
        }

        private Guid _perfilId = Guid.Empty;
        public Guid PerfilId
        {
            get
            {
                return _perfilId;
            }
        }

        private string _login = string.Empty;
        public string Login
        {
            get
            {
                return _login;
            }
        }

        /// <summary>
        /// Holds the decrypted password, not the stored ciphertext; it stays empty when the stored
        /// value is null or empty.
        /// </summary>
        private string _senha = string.Empty;
        public string Senha
        {
            get
            {
                return _senha;
            }
        }

        private string _usuarioCpf = string.Empty;
        public string UsuarioCpf
        {
            get
            {
                return _usuarioCpf;
            }
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Supplies the row Id as the identity value used by the base class.
        /// </summary>
        protected override object GetIdValue()
        {
            return _id;
        }
        #endregion
        #endregion

        #region Factory Methods

        /// <summary>
        /// Método utilizado para o resgate do objeto de mapeamento
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        internal static AutenticacaoViewChildInfo Get(SafeDataReader dr)
        {
            // The caller must have already advanced the reader to the row to load; this factory
            // does not call Read.
            return new AutenticacaoViewChildInfo(dr);
        }
        #endregion

        #region [Data Protal Operations]
        /// <summary>
        /// Construtor da classe
        /// </summary>
        /// <param name="dr"></param>
        private AutenticacaoViewChildInfo(SafeDataReader dr)
        {
            Fetch(dr);
        }

        /// <summary>
        /// Método de resgate dos dados da classe
        /// </summary>
        /// <param name="dr">Dados do repositório</param>
        private void Fetch(SafeDataReader dr)
        {
            FetchObject(dr);
            FetchChildren(dr);
        }

        /// <summary>
        /// Método para resgate dos dados 
        /// </summary>
        /// <param name="dr">Dados do repositório</param>
        private void FetchObject(SafeDataReader dr)
        {
            try
            {
                // Id must be read first because the decryption key below is derived from it.
                _id = dr.GetGuid("Id");
                _empresaId = dr.GetGuid("EmpresaId");
                _empresaCpfCnpj = dr.GetString("EmpresaCpfCnpj");
                _empresaNomeRazaoSocial = dr.GetString("EmpresaNomeRazaoSocial");
                _usuarioId = dr.GetGuid("UsuarioId");
                _usuarioNome = dr.GetString("UsuarioNome");
                _perfilId = dr.GetGuid("PerfilId");
                _login = dr.GetString("Login");
                _usuarioCpf = dr.GetString("UsuarioCpf");
                // The inner catch replaces any decryption failure with a generic message, and the
                // outer catch then wraps that message in a DataReaderException, so callers see
                // only that wrapper type.
                try
                {
                    // A null or empty stored password skips decryption and leaves _senha empty.
                    var senhaCriptografada = dr.GetString("Senha");
                    // Autenticacao.AlterarSenha encrypts using the same ShortGuid-of-Id key, so a
                    // row only decrypts if its Id has not changed since its password was set.
                    if (!string.IsNullOrEmpty(senhaCriptografada))
                        _senha = CryptUtil.Descriptografar(ShortGuid.New(this._id).ToString(), senhaCriptografada);
                }
                catch
                {
                    throw new Exception("A chave de criptografia usada é inválida.");
                }
            }
            catch (Exception ex)
            {
                throw new DataReaderException(ex);
            }
        }

        /// <summary>
        /// Fetch Children
        /// </summary>
        /// <param name="dr"></param>
        private void FetchChildren(SafeDataReader dr)
        {
        }
        #endregion

        #region IIdentity Members

        public String Name
        {
            get
            {
                // The login is reported as the identity name.
                return _login;
            }
        }

        public String AuthenticationType
        {
            get { return "Csla"; }
        }

        /// <summary>
        /// Always returns true for every loaded instance; nothing here checks the password.
        /// </summary>
        public bool IsAuthenticated
        {
            get { return true; }
        }

        #endregion

        #region IPrincipal Members

        public IIdentity Identity
        {
            // Returns this same object, so the principal and the identity are one instance.
            get { return this; }
        }

        /// <summary>
        /// Returns false for every role name, including null or empty.
        /// </summary>
        public bool IsInRole(string role)
        {
            return false;
        }

        #endregion

        #region [Propriedades Customizadas]

        /// <summary>
        /// A fresh random value is generated for each instance unless a caller overwrites it
        /// through the setter.
        /// </summary>
        private Guid _contextId = Guid.NewGuid();
        /// <summary>
        /// Propriedade do usuário logado
        /// </summary>
        public Guid ContextId
        {
            get { return _contextId; }
            set { _contextId = value; }
        }

        public Guid GrupoId
        {
            // Always returns Guid.Empty; nothing is loaded for it.
            get { return Guid.Empty; }
        }

        public Guid OrgaoId
        {
            // Always returns Guid.Empty, like GrupoId.
            get { return Guid.Empty; }
        }
        #endregion
    }
}
