/*
 * Contract for types that supply a HistoricoViewListInfo on request.
 */
namespace PrincipalLibrary.Historicos
{
    public interface IHistoryLogView
    {
        HistoricoViewListInfo GetHistoryLogViewListInfo();
    }
}
