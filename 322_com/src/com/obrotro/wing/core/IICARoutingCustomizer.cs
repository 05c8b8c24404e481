/*
 * Hooks for changing how a session is routed: each Modify method receives an address, gateway or
 * alternate-address flag and returns the value to use in its place, and the Record methods only
 * receive details to keep.
 */
using com.obrotro.wing.types;

namespace com.obrotro.wing.core
{
    public interface IICARoutingCustomizer
    {
        bool ModifyAlternateAddress(bool alternateAddress);

        ServiceAddress ModifyIcaAddress(ServiceAddress originalIcaAddress);
        ServiceAddress ModifyCgpAddress(ServiceAddress originalCgpAddress);

        GatewayState ModifyGateway(GatewayState gateway);

        void RecordOriginalIcaAddress(ServiceAddress originalIcaAddress);
        void RecordZone(string zoneUid, string zoneName);
    }

    /// <summary>
    /// Pass-through implementation: every Modify method returns its argument unchanged and both
    /// Record methods do nothing, so routing stays as it was.
    /// </summary>
    public class NullICARoutingCustomizer : IICARoutingCustomizer
    {
        public bool ModifyAlternateAddress(bool alternateAddress)
        {
            return alternateAddress;
        }
        public ServiceAddress ModifyIcaAddress(ServiceAddress originalIcaAddress)
        {
            return originalIcaAddress;
        }
        public ServiceAddress ModifyCgpAddress(ServiceAddress originalCgpAddress)
        {
            return originalCgpAddress;
        }
        public GatewayState ModifyGateway(GatewayState gateway)
        {
            return gateway;
        }

        public void RecordOriginalIcaAddress(ServiceAddress originalIcaAddress) { }
        public void RecordZone(string zoneUid, string zoneName) { }
    }
}
