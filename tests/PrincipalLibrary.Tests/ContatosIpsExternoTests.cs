/*
 * Tests the read-only view of a contact's external IP addresses. The rows are written with direct
 * SQL instead of through a business object. Enderecos inserts three addresses for a fresh contact,
 * one hour apart, plus a decoy row for another contact that shares the second address. The tests
 * then check sorting, row-range paging, counting, finding a single id, and lookup by id and by
 * contact.
 */
using System;
using System.Linq;
using PrincipalLibrary.ContatosIpsExterno;
using Xunit;

namespace PrincipalLibrary.Tests.ContatosIpsExterno
{
    [Collection("Database")]
    public class ContatosIpsExternoTests
    {
        private static Guid Inserir(Guid contato, string ip, DateTime incluido)
        {
            var id = Guid.NewGuid();
            Banco.Executar("Principal", "INSERT INTO dbo.Principal_ContatosIPsExterno (Id, ContatoId, IP, IncluidoDataHora) VALUES (@p0, @p1, @p2, @p3)", id, contato, ip, incluido);
            return id;
        }

        /// <summary>
        /// A fixed whole-minute timestamp, so the value read back can be compared exactly.
        /// </summary>
        private static readonly DateTime Quando = new DateTime(2024, 3, 15, 10, 30, 0);

        /// <summary>Three addresses of a new contact, an hour apart, and one of another contact.</summary>
        private static Guid[] Enderecos(out Guid contato)
        {
            contato = Guid.NewGuid();
            var ids = new Guid[3];
            for (int i = 0; i < 3; i++)
                ids[i] = Inserir(contato, "203.0.113." + (i + 1), Quando.AddHours(i));
            // The decoy shares the second address, so any lookup by address has to include the
            // contact condition to return a single row.
            Inserir(Guid.NewGuid(), "203.0.113.2", Quando);
            return ids;
        }

        [Fact]
        public void ViewList_ListsSortedAndPaged()
        {
            var ids = Enderecos(out var contato);
            var filtro = string.Format("ContatoId = '{0}'", contato);
            // The final parts are single digits, so a descending text sort on IP reverses the
            // insertion order.
            Assert.True(ContatosIPsExternoViewListInfo.TryGet(filtro, "IP DESC", out var lista).Sucesso);
            Assert.Equal(ids.Reverse(), lista.Select(x => x.Id));
            // Rows 2..3 in time order are the second and third inserts. TotalRowCount still counts
            // all 3.
            Assert.True(ContatosIPsExternoViewListInfo.TryGet(filtro, "IncluidoDataHora", 2, 3, out lista).Sucesso);
            Assert.Equal(ids.Skip(1), lista.Select(x => x.Id));
            Assert.Equal(3, lista.TotalRowCount);
            Assert.Equal(2, ContatosIPsExternoViewListInfo.Get(filtro, "", 2, 3).Count);
            // A contact with no rows gives an empty list, not an error.
            Assert.Empty(ContatosIPsExternoViewListInfo.Get(string.Format("ContatoId = '{0}'", Guid.NewGuid())));
        }

        [Fact]
        public void ViewList_CountsAndFindsByIdAndContact()
        {
            var ids = Enderecos(out var contato);
            var filtro = string.Format("ContatoId = '{0}'", contato);
            Assert.True(ContatosIPsExternoViewListInfo.TryGetCount(filtro, out var total).Sucesso);
            Assert.Equal(3, total);
            // The contact condition excludes the decoy, so only ids[1] matches the second address.
            Assert.Equal(ids[1], ContatosIPsExternoViewListInfo.GetId(filtro + " AND IP = '203.0.113.2'"));

            Assert.True(ContatosIPsExternoViewListInfo.TryGetById(ids[0], out var lista).Sucesso);
            var ip = lista.Single();
            Assert.Equal(contato, ip.ContatoId);
            Assert.Equal("203.0.113.1", ip.IP);
            Assert.Equal(Quando, ip.IncluidoDataHora);
            Assert.True(ContatosIPsExternoViewListInfo.TryGetByContatoId(contato, out lista).Sucesso);
            // Both sides are sorted first because this lookup's order is not being tested.
            Assert.Equal(ids.OrderBy(x => x), lista.Select(x => x.Id).OrderBy(x => x));
        }
    }
}
