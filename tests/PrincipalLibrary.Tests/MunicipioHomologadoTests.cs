/*
 * Checks that homologated municipality rows written straight into the database can be read back
 * through the list-value and view-list readers. Municipios.Inserir adds one row per call, each
 * under a new code. Each test builds its names from a random GUID fragment, so its rows can be
 * picked out from rows left by other runs.
 */
using System;
using System.Linq;
using Xunit;

namespace PrincipalLibrary.Tests.MunicipioHomologado
{
    using PrincipalLibrary.MunicipioHomologado;

    /// <summary>Homologated municipalities are written only by other systems: plain INSERTs.</summary>
    internal static class Municipios
    {
        /// <summary>
        /// The seed is 9000000 plus a random offset below 900000, so separate runs against one
        /// database are unlikely to reuse codes. Each insert increments before use, so the first
        /// code handed out is one above the seed.
        /// </summary>
        private static int _proximo = 9000000 + new Random().Next(900000);

        public static int Inserir(string municipio, string uf, string padrao, string municipioTecnospeed)
        {
            // Interlocked.Increment gives each caller a distinct code even if inserts run at the
            // same time.
            int codIbge = System.Threading.Interlocked.Increment(ref _proximo);
            Banco.Executar("Principal", "INSERT INTO dbo.Fiscal_MunicipiosHomologados (CodIbge, Municipio, Uf, Padrao, MunicipioTecnospeed) VALUES (@p0, @p1, @p2, @p3, @p4)",
                codIbge, municipio, uf, padrao, municipioTecnospeed);
            return codIbge;
        }
    }

    /// <summary>
    /// xUnit shares one ServerFixture across every class in the "Database" collection and does not
    /// run those classes in parallel with each other.
    /// </summary>
    [Collection("Database")]
    public class MunicipioHomologadoTests
    {
        [Fact]
        public void ListaDeValoresCodigoIbgeMunicipioUf()
        {
            string nome = "Lista " + Guid.NewGuid().ToString("N").Substring(0, 8);
            int codIbge = Municipios.Inserir(nome, "MT", "GINFES", nome.ToUpper());

            var lista = MunicipioHomologadoListValue.Get("(todos)");
            // The text passed to Get comes back as the first entry, keyed 0, ahead of the real
            // municipalities.
            Assert.Equal(0, lista[0].Key);
            Assert.Equal("(todos)", lista[0].Value);
            // Each entry's text is the municipality name, a slash, then the state, e.g. "Lista
            // 1a2b3c4d/MT".
            Assert.Equal(nome + "/MT", lista.Single(i => i.Key == codIbge).Value);
            Assert.True(MunicipioHomologadoListValue.Get().ContainsKey(codIbge));
        }

        [Fact]
        public void ListaContagemEConsultas()
        {
            string nome = "Consulta " + Guid.NewGuid().ToString("N").Substring(0, 8);
            int a = Municipios.Inserir(nome + " A", "MG", "PRODABEL", "CONSULTA A");
            int b = Municipios.Inserir(nome + " B", "MG", "BETHA", null);
            int c = Municipios.Inserir(nome + " C", "SP", "DSF", nome + " TECNOSPEED");
            string filtro = string.Format("Municipio LIKE '{0}%'", nome);

            // The three matching rows sort C, B, A. Starting this page at the second row leaves B
            // and A. TotalRowCount still reports all three matches.
            var pagina = MunicipioHomologadoViewListInfo.Get(filtro, "Municipio DESC", 2, 3);
            Assert.Equal(new[] { b, a }, pagina.Select(m => m.CodIbge));
            Assert.Equal(3, pagina.TotalRowCount);
            Assert.Equal(2, MunicipioHomologadoViewListInfo.Get(filtro, "", 2, 3).Count);
            Assert.Equal(3, MunicipioHomologadoViewListInfo.GetCount(filtro));
            Assert.Equal(c, MunicipioHomologadoViewListInfo.GetCodIbge(string.Format("Municipio = '{0} C'", nome)));

            Assert.True(MunicipioHomologadoViewListInfo.TryGetByCodIbge(b, out MunicipioHomologadoViewListInfo lista).Sucesso);
            Assert.Equal("BETHA", lista.Single().Padrao);
            // A null MunicipioTecnospeed column comes back as an empty string.
            Assert.Equal("", lista.Single().MunicipioTecnospeed);
            // The name lookup matches on the Tecnospeed name here and on the plain Municipio name
            // below.
            MunicipioHomologadoViewListInfo.TryGetByMunicipio(nome + " TECNOSPEED", out lista);
            Assert.Equal(c, lista.Single().CodIbge);
            MunicipioHomologadoViewListInfo.TryGetByMunicipio(nome + " A", out lista);
            Assert.Equal(a, lista.Single().CodIbge);
        }
    }
}
