using System.Xml;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;

namespace Obrotro.DeliveryServices.RoamingFeature.Installer.AccountsUpgrade
{
    /// <summary>
    /// Details of all services impacted through upgrade
    /// Base class which pulls out common properties of Store, Roaming and Authetication Service
    /// Contains the old service config file which is used later on for upgrade purposes.
    /// </summary>
    public class ServiceDetails
    {
        /// <summary>
        /// Gets or sets the old configuration document of the service
        /// </summary>
        /// <value>
        /// The old configuration.
        /// </value>
        public XmlDocument OldConfig { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the service base URL.
        /// </summary>
        /// <value>
        /// The service base URL.
        /// </value>
        public string ServiceBaseUrl { get; set; }
    }

    /// <summary>
    /// Store Service Details
    /// </summary>
    /// <seealso cref="Obrotro.DeliveryServices.RoamingFeature.Installer.AccountsUpgrade.ServiceDetails" />
    public class StoreDetails : ServiceDetails
    {
        /// <summary>
        /// Gets or sets the reference / unique id of the Store.
        /// In 12.1, it used to be the store name, as the store name should be unique even for SF.
        /// Now it has been changed to service ref, which already existed in 12.1, but is a new guid which refer's to the Account.
        /// Folder name is based upon the service reference instead of store name. Only done for accounts
        /// </summary>
        /// <value>
        /// The service reference.
        /// </value>
        public string ServiceRef { get; set; }
    }

    /// <summary>
    /// Auth Service Details
    /// </summary>
    /// <seealso cref="Obrotro.DeliveryServices.RoamingFeature.Installer.AccountsUpgrade.ServiceDetails" />
    public class AuthDetails : ServiceDetails
    {

    }
}
