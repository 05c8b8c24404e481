/*
 * Session result states; Failure is value 0 and so the default.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Models.SessionResult
{
    public enum SessionResultStatus
    {
        Failure,
        Partial,
        Success,
        InProgress,
        Empty,
    }
}
