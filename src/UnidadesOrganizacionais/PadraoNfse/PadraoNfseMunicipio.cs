/*
 * Finds the NFS-e standard a municipality uses, looking it up by name or by IBGE code in the
 * homologated-municipality list and keeping the matches. ObterPadraoMunicipio turns the first
 * match's Padrao text into the PadraoMunicipio enum. The static predicates then classify an enum
 * value: whether observations may be added, whether sending is synchronous, whether a digital
 * certificate is used, and whether printing goes through a link.
 */
using OtimizaCoreSF;

namespace PrincipalLibrary.UnidadesOrganizacionais.PadraoNfse
{
    public class PadraoNfseMunicipio
    {
        /// <summary>
        /// Filled by either constructor and read later by ObterPadraoMunicipio. Only its first
        /// entry is used.
        /// </summary>
        private MunicipioHomologado.MunicipioHomologadoViewListInfo municipioList;
        
        public PadraoNfseMunicipio(string municipio)
        {
            MunicipioHomologado.MunicipioHomologadoViewListInfo.TryGetByMunicipio(municipio, out municipioList);
            // With no match, Municipio stays empty and ObterPadraoMunicipio returns none.
            if (municipioList.Count == 0)
                return;

            _municipio = municipioList[0].MunicipioTecnospeed;
        }

        public PadraoNfseMunicipio(int codigoMunicipio)
        {
            MunicipioHomologado.MunicipioHomologadoViewListInfo.TryGetByCodIbge(codigoMunicipio, out municipioList);
            if (municipioList.Count == 0)
                return;

            _municipio = municipioList[0].MunicipioTecnospeed;
        }

        private string _municipio = string.Empty;
        /// <summary>
        /// Setting this changes only the name. The standard still comes from the stored list.
        /// </summary>
        public string Municipio { get { return _municipio; } set { _municipio = value; }}

        public PadraoMunicipio ObterPadraoMunicipio()
        {
            if (municipioList.Count == 0)
                return PadraoMunicipio.none;

            // The match is exact and case-sensitive: "GINFES" gives GINFES (3), while "ginfes" or
            // any unlisted text falls to none. Every enum member except none has a case spelled
            // exactly like it, so a new member needs a matching case here.
            switch (municipioList[0].Padrao)
            {
                case "PRODABEL":
                    return PadraoMunicipio.PRODABEL;
                case "ISSONLINE":
                    return PadraoMunicipio.ISSONLINE;
                case "GINFES":
                    return PadraoMunicipio.GINFES;
                case "ISSNETONLINE":
                    return PadraoMunicipio.ISSNETONLINE;
                case "THEMA":
                    return PadraoMunicipio.THEMA;
                case "BETHA":
                    return PadraoMunicipio.BETHA;
                case "TINUS":
                    return PadraoMunicipio.TINUS;
                case "SIL":
                    return PadraoMunicipio.SIL;
                case "GOVBR":
                    return PadraoMunicipio.GOVBR;
                case "TIPLANPRODAM":
                    return PadraoMunicipio.TIPLANPRODAM;
                case "DSF":
                    return PadraoMunicipio.DSF;
                case "SIGISS":
                    return PadraoMunicipio.SIGISS;
                case "FIORILLI":
                    return PadraoMunicipio.FIORILLI;
                case "SIMPLISS":
                    return PadraoMunicipio.SIMPLISS;
                case "BAURU":
                    return PadraoMunicipio.BAURU;
                case "GEISWEB":
                    return PadraoMunicipio.GEISWEB;
                case "WEBISS20":
                    return PadraoMunicipio.WEBISS20;
                case "OSASCO":
                    return PadraoMunicipio.OSASCO;
                case "SATURNO":
                    return PadraoMunicipio.SATURNO;
                case "MODPUBLICA":
                    return PadraoMunicipio.MODPUBLICA;
                case "GOVERNA":
                    return PadraoMunicipio.GOVERNA;
                case "LONDRINA":
                    return PadraoMunicipio.LONDRINA;
                case "GOVBR20":
                    return PadraoMunicipio.GOVBR20;
                case "ABRASF22":
                    return PadraoMunicipio.ABRASF22;
                case "SAOJOSEDOSCAMPOS":
                    return PadraoMunicipio.SAOJOSEDOSCAMPOS;
                default:
                    return PadraoMunicipio.none;
            }
        }

        public static bool NfsePermiteInserirObservacoes(PadraoMunicipio padrao)
        {
            if (padrao == PadraoMunicipio.THEMA || padrao == PadraoMunicipio.SIL)
                return true;
            return false;
        }

        public static bool PadraoComEnvioSincrono(PadraoMunicipio padrao)
        {
            if (padrao == PadraoMunicipio.SIGISS
                || padrao == PadraoMunicipio.BAURU
                || padrao == PadraoMunicipio.FIORILLI
                || padrao == PadraoMunicipio.WEBISS20
                || padrao == PadraoMunicipio.OSASCO
                || padrao == PadraoMunicipio.SATURNO
                || padrao == PadraoMunicipio.MODPUBLICA
                || padrao == PadraoMunicipio.GOVERNA
                || padrao == PadraoMunicipio.LONDRINA
                || padrao == PadraoMunicipio.GOVBR20
                || padrao == PadraoMunicipio.ABRASF22)
                return true;

            return false;
        }
        
        /// <summary>
        /// Works by exclusion, so every value outside the three listed, including none, returns
        /// true.
        /// </summary>
        public static bool PadraoUtilizaCerficadoDigital(PadraoMunicipio padrao)
        {
            if (padrao == PadraoMunicipio.TINUS
                || padrao == PadraoMunicipio.SATURNO
                || padrao == PadraoMunicipio.LONDRINA)
                return false;

            return true;
        }

        public static bool PadraoUtilizaImpressaoPorLink(PadraoMunicipio padrao)
        {
            if (padrao == PadraoMunicipio.SIGISS
                || padrao == PadraoMunicipio.SATURNO
                || padrao == PadraoMunicipio.LONDRINA)
                return true;

            return false;
        }

        /// <summary>
        /// The numbers are set explicitly, so adding or reordering members does not change existing
        /// values.
        /// </summary>
        public enum PadraoMunicipio
        {
            none = 0,
            ISSONLINE = 1,
            ISSNETONLINE = 2,
            GINFES = 3,
            THEMA = 4,
            PRODABEL = 5,
            BETHA = 6,
            TINUS = 7,
            SIL = 8,
            GOVBR = 9,
            TIPLANPRODAM = 10,
            DSF = 11,
            SIGISS = 12,
            FIORILLI = 13,
            SIMPLISS = 14,
            BAURU = 15,
            GEISWEB = 16,
            WEBISS20 = 17,
            OSASCO = 18,
            SATURNO = 19,
            MODPUBLICA = 20,
            GOVERNA = 21,
            LONDRINA = 22,
            GOVBR20 = 23,
            ABRASF22 = 24,
            SAOJOSEDOSCAMPOS = 25
        }
    }
}
