/*
 * Carries a single launch URL as a settable string property.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Models.SessionState
{
    public class LaunchIca
    {
        public string Url { get; set; }
    }
}
