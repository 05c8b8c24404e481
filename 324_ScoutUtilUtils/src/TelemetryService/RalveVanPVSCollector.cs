using System;
using Telemetry;
using Telemetry.HeaderGeneration;

namespace ScoutUtil.Utils.TelemetryService
{
    /// <summary>
    /// Detects the Provisioning Services role, beside the controller, VDA and StoreFront
    /// collectors of the telemetry library, and names it in the XD.Role header.
    /// </summary>
    public class RalveVanPVSCollector : UpgradeCodeDetection
    {
        // As for the controller, the role's upgrade codes are not held in this code base.
        protected override Guid[] UpgradeCodes
        {
            get { return new Guid[0]; }
        }

        public override void PopulateHeader(Header header, PackageContext context)
        {
            header.Add("XD.Role", "PVS");
        }
    }
}
