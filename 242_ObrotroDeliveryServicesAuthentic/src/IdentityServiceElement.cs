/*
 * Binds the optional identity and ticketing service URLs of the configuration section to runtime
 * IdentityServiceSettings and to the IdentityServiceModel used by management code. Both attributes
 * stay strings, with no Uri conversion, and default to empty when absent. The
 * IdentityServiceSettings property and Get each return a new object per call, so callers get a
 * snapshot of the current values.
 */
using System;
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Configuration
{
    /// <summary>
    /// Class delineating the identity service element
    /// </summary>
    public class IdentityServiceElement : ConfigurationElement, IConfigManagement
    {
        /// <summary>
        /// The validators on both URL attributes list only this scheme.
        /// </summary>
        private const string UriSchemeHttps = "https";
        private const string IdentityUrlPropertyName = "url";
        private const string TicketingUrlPropertyName = "ticketingUrl";

        /// <summary>
        /// The URI for the identity service.
        /// </summary>
        [ConfigurationProperty(IdentityUrlPropertyName, IsRequired = false, DefaultValue = "")]
        [UriValidator(new[] { UriSchemeHttps }, AllowQuery = false, AllowFragment = false, AllowMissing = true)]
        public string IdentityServiceUrl
        {
            get { return (string)this[IdentityUrlPropertyName]; }
            set { this[IdentityUrlPropertyName] = value; }
        }

        /// <summary>
        /// The URI for the ticketing service.
        /// </summary>
        [ConfigurationProperty(TicketingUrlPropertyName, IsRequired = false, DefaultValue = "")]
        [UriValidator(new[] { UriSchemeHttps }, AllowQuery = false, AllowFragment = false, AllowMissing = true)]
        public string TicketingServiceUrl
        {
            get { return (string)this[TicketingUrlPropertyName]; }
            set { this[TicketingUrlPropertyName] = value; }
        }

        /// <summary>
        /// Maps IdentityServiceUrl to Location and TicketingServiceUrl to TicketingServiceLocation;
        /// an omitted attribute comes through as an empty string rather than null.
        /// </summary>
        public IdentityServiceSettings IdentityServiceSettings
        {
            get { return new IdentityServiceSettings { Location = IdentityServiceUrl, TicketingServiceLocation = TicketingServiceUrl }; }
        }

        #region IConfigManagement membership
        /// <summary>
        /// Accepts only an IdentityServiceModel; null throws ArgumentNullException and any other
        /// type throws NullReferenceException, otherwise both URLs are overwritten, including with
        /// empty values from the model.
        /// </summary>
        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }
            var model = configurationObject as Model.IdentityServiceModel;
            if (model == null)
            {
                throw new NullReferenceException("identityService");
            }
            IdentityServiceUrl = model.Location;
            TicketingServiceUrl = model.TicketingServiceLocation;
        }

        public IConfigObject Get()
        {
            return new Model.IdentityServiceModel
                       {
                           Location = IdentityServiceUrl,
                           TicketingServiceLocation = TicketingServiceUrl
                       };
        }
        #endregion

    }
}
