/*
 * Checks PadraoNfseMunicipio in two ways. For every NFS-e standard except none, a municipality
 * stored under that standard's enum name resolves to the standard both by IBGE code and by name.
 * The static feature checks also agree, for every enum value, with the lists kept in the test.
 */
using System;
using System.Linq;
using Xunit;

namespace PrincipalLibrary.Tests.PadraoNfse
{
    using PrincipalLibrary.Tests.MunicipioHomologado;
    using PrincipalLibrary.UnidadesOrganizacionais.PadraoNfse;
    using Padrao = PrincipalLibrary.UnidadesOrganizacionais.PadraoNfse.PadraoNfseMunicipio.PadraoMunicipio;

    [Collection("Database")]
    public class PadraoNfseMunicipioTests
    {
        [Fact]
        public void PadraoDoMunicipioPeloNomeEPeloCodigoIbge()
        {
            string sufixo = Guid.NewGuid().ToString("N").Substring(0, 8);
            // none is skipped here because it is the result expected for unknown or unmatched
            // municipalities further down.
            foreach (Padrao padrao in Enum.GetValues(typeof(Padrao)).Cast<Padrao>().Where(p => p != Padrao.none))
            {
                string nome = padrao + " " + sufixo;
                // The standard is stored as its enum name. The "TS " prefix makes the Tecnospeed
                // name differ from the plain name, so the next asserts can show which column each
                // lookup uses.
                int codIbge = Municipios.Inserir(nome, "SP", padrao.ToString(), "TS " + nome);
                var porCodigo = new PadraoNfseMunicipio(codIbge);
                Assert.Equal(padrao, porCodigo.ObterPadraoMunicipio());
                // Municipio is filled from the Tecnospeed column, not from the plain name.
                Assert.Equal("TS " + nome, porCodigo.Municipio);
                Assert.Equal(padrao, new PadraoNfseMunicipio(nome).ObterPadraoMunicipio());
            }

            // A name with no row gives an empty Municipio and the none standard.
            var desconhecido = new PadraoNfseMunicipio("Desconhecido " + sufixo);
            Assert.Equal("", desconhecido.Municipio);
            Assert.Equal(Padrao.none, desconhecido.ObterPadraoMunicipio());
            // The text "ginfes" does not resolve to GINFES, so the stored standard must match the
            // enum name's letter case.
            Assert.Equal(Padrao.none, new PadraoNfseMunicipio(Municipios.Inserir("Minúsculo " + sufixo, "SP", "ginfes", null)).ObterPadraoMunicipio());
        }

        [Fact]
        public void RecursosDeCadaPadrao()
        {
            var observacoes = new[] { Padrao.THEMA, Padrao.SIL };
            // A standard in this list is expected to report synchronous sending, and any standard
            // left out must report the opposite.
            var sincronos = new[] { Padrao.SIGISS, Padrao.BAURU, Padrao.FIORILLI, Padrao.WEBISS20, Padrao.OSASCO, Padrao.SATURNO,
                Padrao.MODPUBLICA, Padrao.GOVERNA, Padrao.LONDRINA, Padrao.GOVBR20, Padrao.ABRASF22 };
            var semCertificado = new[] { Padrao.TINUS, Padrao.SATURNO, Padrao.LONDRINA };
            var impressaoPorLink = new[] { Padrao.SIGISS, Padrao.SATURNO, Padrao.LONDRINA };
            // The loop covers none as well, so none must answer false to every check except the
            // certificate check.
            foreach (Padrao padrao in Enum.GetValues(typeof(Padrao)))
            {
                Assert.Equal(observacoes.Contains(padrao), PadraoNfseMunicipio.NfsePermiteInserirObservacoes(padrao));
                Assert.Equal(sincronos.Contains(padrao), PadraoNfseMunicipio.PadraoComEnvioSincrono(padrao));
                // The certificate check is inverted: every value outside these three, none
                // included, is expected to use a digital certificate.
                Assert.Equal(!semCertificado.Contains(padrao), PadraoNfseMunicipio.PadraoUtilizaCerficadoDigital(padrao));
                Assert.Equal(impressaoPorLink.Contains(padrao), PadraoNfseMunicipio.PadraoUtilizaImpressaoPorLink(padrao));
            }
        }
    }
}
