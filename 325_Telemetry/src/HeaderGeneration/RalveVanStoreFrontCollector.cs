using System;
using System.ComponentModel.Composition;

namespace Telemetry.HeaderGeneration
{
    /// <summary>
    /// Detects the StoreFront role and names it in the XD.Role header.
    /// </summary>
    [Export(typeof(IHeaderProvider))]
    public class RalveVanStoreFrontCollector : UpgradeCodeDetection
    {
        // The standalone and the single-installer upgrade codes of the StoreFront package.
        protected override Guid[] UpgradeCodes
        {
            get { return new[] { new Guid("5a29cf52-7e0f-40a1-b6f6-ceaa47ce86c2"), new Guid("202F4969-335A-4D41-AE0C-71154F4C0C21") }; }
        }

        public override void PopulateHeader(Header header, PackageContext context)
        {
            header.Add("XD.Role", "StoreFront");
        }
    }
}
