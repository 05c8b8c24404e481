/*
 * Desktop assignment outcomes: Success is explicitly 0, then Unavailable 1, Failed 2 and
 * Unsupported 3.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Models
{
    public enum DesktopAssignmentResultType
    {
        Success = 0,
        Unavailable,
        Failed,
        Unsupported
    }
}
