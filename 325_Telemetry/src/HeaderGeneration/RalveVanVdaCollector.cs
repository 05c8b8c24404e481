using System;
using System.ComponentModel.Composition;

namespace Telemetry.HeaderGeneration
{
    /// <summary>
    /// Detects the Virtual Delivery Agent role and names it in the XD.Role header.
    /// </summary>
    [Export(typeof(IHeaderProvider))]
    public class RalveVanVdaCollector : UpgradeCodeDetection
    {
        // The agent's upgrade codes are not held in this code base, so none is checked yet.
        protected override Guid[] UpgradeCodes
        {
            get { return new Guid[0]; }
        }

        public override void PopulateHeader(Header header, PackageContext context)
        {
            header.Add("XD.Role", "VDA");
        }
    }
}
