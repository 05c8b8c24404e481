namespace Obrotro.DeliveryServices.ResourcesCommon.Configuration
{
    using System.Configuration;

    /// <summary>
    /// Configuration section of the resources service (obrotro.deliveryservices/resourcesService):
    /// how the store presents and launches its resources.
    /// </summary>
    public class ResourcesServiceSection : ConfigurationSection
    {
        private const string StoreLockedDownName = "storeLockedDown";
        private const string SubstituteDesktopImageName = "substituteDesktopImage";
        private const string AnonymousStoreName = "anonymousStore";
        private const string AllowSessionReconnectName = "allowSessionReconnect";

        /// <summary>A locked-down store makes every resource mandatory.</summary>
        [ConfigurationProperty(StoreLockedDownName, IsRequired = false, DefaultValue = false)]
        public bool StoreLockedDown
        {
            get { return (bool)this[StoreLockedDownName]; }
            set { this[StoreLockedDownName] = value; }
        }

        /// <summary>Whether desktops are shown with the desktop image in place of their own icon.</summary>
        [ConfigurationProperty(SubstituteDesktopImageName, IsRequired = false, DefaultValue = false)]
        public bool SubstituteDesktopImage
        {
            get { return (bool)this[SubstituteDesktopImageName]; }
            set { this[SubstituteDesktopImageName] = value; }
        }

        /// <summary>Whether the store serves users who do not sign on.</summary>
        [ConfigurationProperty(AnonymousStoreName, IsRequired = false, DefaultValue = false)]
        public bool AnonymousStore
        {
            get { return (bool)this[AnonymousStoreName]; }
            set { this[AnonymousStoreName] = value; }
        }

        /// <summary>Whether users may reconnect to their sessions; allowed unless set off.</summary>
        [ConfigurationProperty(AllowSessionReconnectName, IsRequired = false, DefaultValue = true)]
        public bool AllowSessionReconnect
        {
            get { return (bool)this[AllowSessionReconnectName]; }
            set { this[AllowSessionReconnectName] = value; }
        }
    }
}
