/*
 * Mutable holder of a client name and client address for desktop assignment.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Models.DesktopAssignment
{
    public class DesktopAssignmentSettings
    {
        public string ClientName { get; set; }
        public string ClientAddress { get; set; }
    }
}
