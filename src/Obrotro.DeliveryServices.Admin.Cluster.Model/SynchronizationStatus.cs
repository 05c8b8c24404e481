// The admin cluster model's SynchronizationStatus. The business layer sets InSync,
// PartiallySynchronized and Failed; the console's views read the same values under the names
// Success/Completed, Partial and ErrorOccurred.
namespace Obrotro.DeliveryServices.Admin.Cluster.Model
{
    public enum SynchronizationStatus
    {
        NotStarted,
        InProgress,
        InSync,
        PartiallySynchronized,
        Failed,
        Offline,
        Success = InSync,
        Completed = InSync,
        Partial = PartiallySynchronized,
        ErrorOccurred = Failed
    }
}
