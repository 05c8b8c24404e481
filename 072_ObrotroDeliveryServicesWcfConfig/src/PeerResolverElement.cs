/*
 * Holds a peer resolver's configuration, made of a resolver mode and a nested client endpoint
 * element, and converts it to and from the Resolver settings object. ResolverSettings combines the
 * mode with the nested element's client endpoint into a ResolverSettingsBase on first access and
 * caches it. Later Set calls therefore do not change what ResolverSettings returns.
 */
using System;
using System.Configuration;
using System.ServiceModel.PeerResolvers;
using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;
using Obrotro.StoreFront.Model.WindowsServices.Common;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.Wcf.Configuration
{
    /// <summary>
    /// This class implements PeerResolver configuration element.
    /// </summary>
    public class PeerResolverElement : ConfigurationElement, IConfigManagement
    {
        public const string ResolverModePropertyName = "mode";

        public const string ClientEndpointPropertyName = "clientEndpoint";

        private IResolverSettings resolverSettings;
        /// <summary>
        /// Defaults to Pnrp when the attribute is absent.
        /// </summary>
        [ConfigurationProperty(ResolverModePropertyName, IsRequired = false, DefaultValue = PeerResolverMode.Pnrp)]
        public virtual PeerResolverMode Mode
        {
            get { return (PeerResolverMode)this[ResolverModePropertyName]; }
            set { this[ResolverModePropertyName] = value; }
        }

        /// <summary>
        /// Wraps configuration file element.
        /// </summary>
        [ConfigurationProperty(ClientEndpointPropertyName, IsRequired = false)]
        public virtual ClientEndpointElement ClientEndpointSettings
        {
            get { return (ClientEndpointElement)this[ClientEndpointPropertyName]; }
            set { this[ClientEndpointPropertyName] = value; }
        }

        /// <summary>
        /// The first read also builds the nested client endpoint, which can look up its certificate
        /// and throw ConfigurationErrorsException if the certificate is not found.
        /// </summary>
        public virtual IResolverSettings ResolverSettings
        {
            get
            {
                return resolverSettings ?? (resolverSettings = new ResolverSettingsBase
                {
                    Mode = Mode,
                    ClientEndpoint = ClientEndpointSettings.ClientEndpoint
                });
            }
        }

        /// <summary>
        /// Accepts only a Resolver settings object; null throws ArgumentNullException, and an
        /// object of any other type also throws.
        /// </summary>
        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }
            Resolver peerResolverSettings = configurationObject as Resolver;
            if (peerResolverSettings == null)
            {
                throw new NullReferenceException("Resolver");
            }
            Mode = peerResolverSettings.Mode;
            // The nested element's Set copies the endpoint and throws if the resolver's client
            // endpoint is null.
            ClientEndpointSettings.Set(peerResolverSettings.ClientEndpoint);
        }

        public IConfigObject Get()
        {
            Resolver peerResolverSettings = new Resolver();
            peerResolverSettings.Mode = Mode;
            // The nested Get always returns a ClientEndpoint, so this cast holds.
            peerResolverSettings.ClientEndpoint = (ClientEndpoint)ClientEndpointSettings.Get();
            return peerResolverSettings;
        }
    }
}
