/*
 * Carries a single settable Status property of type SessionResultStatus.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Models.SessionResult
{
    public class SessionResult
    {
        public SessionResultStatus Status { get; set; }
    }
}
