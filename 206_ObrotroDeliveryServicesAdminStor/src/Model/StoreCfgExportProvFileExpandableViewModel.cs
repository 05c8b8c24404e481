using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.ExpandableMessageBox;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.Stores.Properties;

namespace Obrotro.DeliveryServices.Admin.Stores.Model
{
    /// <summary>
    /// What the export of a store's provisioning file holds, as the confirmation box lists it: the
    /// store and its remote access, then (expanded) the gateways and the beacons.
    /// </summary>
    public class StoreCfgExportProvFileExpandableViewModel : ExpandableMessageBoxContentViewModelBase
    {
        public StoreCfgExportProvFileExpandableViewModel(StoreSiteSummary storeSiteSummary, string defaultGateway, List<string> otherGateways,
            List<BeaconDTO> internalBeacons, List<BeaconDTO> externalBeacons, string accessLevel = null)
        {
            Store = storeSiteSummary.IISSiteDetails.FriendlyName;
            Access = accessLevel ?? string.Empty;
            var gateways = new List<string>();
            if (defaultGateway != null)
            {
                gateways.Add(defaultGateway);
            }

            if (otherGateways != null)
            {
                gateways.AddRange(otherGateways);
            }

            DefaultGateway = string.Join(", ", gateways);
            InternalBeacons = JoinAddresses(internalBeacons);
            ExternalBeacons = JoinAddresses(externalBeacons);
        }

        public string Store { get; private set; }

        public string Access { get; private set; }

        [ResourceDisplayName("StoreCfgExportProvFileExpandableViewModel_DefaultGateway")]
        public string DefaultGateway { get; private set; }

        [ResourceDisplayName("StoreCfgExportProvFileExpandableViewModel_InternalBeacons")]
        public string InternalBeacons { get; private set; }

        [ResourceDisplayName("StoreCfgExportProvFileExpandableViewModel_ExternalBeacons")]
        public string ExternalBeacons { get; private set; }

        public override IList<string> FixedContentPropertyNames
        {
            get { return new[] { "Store", "Access" }; }
        }

        public override IList<string> ExpandableContentPropertyNames
        {
            get { return new[] { "DefaultGateway", "InternalBeacons", "ExternalBeacons" }; }
        }

        private static string JoinAddresses(IEnumerable<BeaconDTO> beacons)
        {
            return beacons == null ? string.Empty : string.Join(", ", beacons.Select(b => b.Address));
        }

        private sealed class ResourceDisplayNameAttribute : DisplayNameAttribute
        {
            public ResourceDisplayNameAttribute(string resourceKey)
                : base(resourceKey)
            {
            }

            public override string DisplayName
            {
                get { return Resources.ResourceManager.GetString(DisplayNameValue) ?? DisplayNameValue; }
            }
        }
    }
}
