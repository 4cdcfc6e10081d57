/*
 * Holds a fixed snapshot of one organizational unit's identity and NFS-e settings. Every value
 * except the certificate is set once through the constructor and exposed read-only. PadraoTalberia
 * derives a flag from the stored standard name, and the selected digital certificate is the only
 * value callers can replace later.
 */
using System;

namespace PrincipalLibrary.UnidadesOrganizacionais
{
    public class UnidadeOrganizacionalInfo
    {
        #region Fields

        private Guid _id;
        private string _nome;
        private string _cpfCnpj;
        private bool _emiteNfse;
        private bool _nfseConfigurada;
        private int _codigoIbge;
        private string _padraoNfse;
        
        /// <summary>
        /// The constructor does not set the certificate, so it stays null until a caller assigns
        /// one through CertificadoDigitalSelecionado.
        /// </summary>
        System.Security.Cryptography.X509Certificates.X509Certificate2 _certificadoDigitalSelecionado;

        #endregion

        #region Properties

        public Guid Id
        {
            get { return _id; }
        }

        public string Nome
        {
            get { return _nome; }
        }

        public string CpfCnpj
        {
            get { return _cpfCnpj; }
        }

        public bool EmiteNfse
        {
            get { return _emiteNfse; }
        }

        public bool nfseConfigurada
        {
            get { return _nfseConfigurada; }
        }

        public int CodigoIbge
        {
            get { return _codigoIbge; }
        }

        public string PadraoNfse
        {
            get { return _padraoNfse; }
        }

        public bool PadraoTalberia
        {
            // The comparison uses the current culture and ignores case, so "Talberia", "talberia"
            // or "TALBERIA" give true and "Outro" gives false.
            get { return _padraoNfse.Equals("Talberia", StringComparison.CurrentCultureIgnoreCase); }
        }

        public System.Security.Cryptography.X509Certificates.X509Certificate2 CertificadoDigitalSelecionado
        {
            get { return _certificadoDigitalSelecionado; }
            set { _certificadoDigitalSelecionado = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Copies each argument straight into its field with no checks, and nothing afterwards
        /// changes these values.
        /// </summary>
        public UnidadeOrganizacionalInfo(Guid id, string nome, string cpfCnpj, bool emiteNfse, bool nfseConfigurada, int codigoIbge, string padraoNfse)
        {
            _id = id;
            _nome = nome;
            _cpfCnpj = cpfCnpj;
            _emiteNfse = emiteNfse;
            _nfseConfigurada = nfseConfigurada;
            _codigoIbge = codigoIbge;
            _padraoNfse = padraoNfse;
        }
        
        #endregion
    }
}
