/*
 * Contract for snapshotting current field values and recording a deletion.
 */
namespace OtimizaCsla.Core
{
    public interface INoticeable
    {
        void StoreFields();
        void NotifyDeleted();
    }
}
