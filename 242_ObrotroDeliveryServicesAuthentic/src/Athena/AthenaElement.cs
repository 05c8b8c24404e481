/*
 * Binds the Athena configuration element, with its discovery URL, auth domain and nested client
 * element, to runtime AthenaSettings and to the AthenaAuthentication management model. The
 * discovery URL is held as a string in configuration and converted through the UriUtilities
 * extensions, which map empty to null and null back to empty. The nested client element does its
 * own conversion, so building settings or a model walks down into AthenaClientElement.
 */
using System;
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.StoreFront.Model.Authentication.Athena;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Configuration.Athena
{
    public class AthenaElement : ConfigurationElement, IConfigManagement
    {
        private const string DiscoveryAttributeName = "discovery";
        private const string AuthDomainAttributeName = "authDomain";
        private const string ClientElementName = "client";
        private const string UriSchemeHttp = "http";
        private const string UriSchemeHttps = "https";


        [ConfigurationProperty(DiscoveryAttributeName, IsRequired = true)]
        [UriValidator(new[] {UriSchemeHttp, UriSchemeHttps}, AllowQuery = false, AllowFragment = false, AllowMissing = true)]
        public string DiscoveryUrl
        {
            get { return (string)this[DiscoveryAttributeName]; }
            set { this[DiscoveryAttributeName] = value; }
        }

        [ConfigurationProperty(AuthDomainAttributeName, IsRequired = true)]
        public string AuthDomain
        {
            get { return (string)this[AuthDomainAttributeName]; }
            set { this[AuthDomainAttributeName] = value; }
        }

        [ConfigurationProperty(ClientElementName, IsRequired = true)]
        public AthenaClientElement Client
        {
            get { return (AthenaClientElement)this[ClientElementName]; }
            set { this[ClientElementName] = value; }
        }

        /// <summary>
        /// ToUri throws UriFormatException when DiscoveryUrl is neither empty nor a valid absolute
        /// URI; an empty value yields a null DiscoveryEndpoint, which AthenaSettings.IsValid then
        /// reports as invalid.
        /// </summary>
        public AthenaSettings BuildAthenaSettings()
        {
            return new AthenaSettings
                       {
                           DiscoveryEndpoint = DiscoveryUrl.ToUri(), 
                           AuthDomain = AuthDomain,
                           ClientSettings = Client.BuildAthenaClientSettings()
                       };
        }

        /// <summary>
        /// The auth domain and discovery URL are written before Client.Set runs, so a null
        /// model.Client throws only after those two attributes have already changed.
        /// </summary>
        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }
            var model = configurationObject as AthenaAuthentication;
            if (model == null)
            {
                throw new NullReferenceException("athena");
            }
            AuthDomain = model.AuthDomain;
            DiscoveryUrl = model.Discovery.FromUri();
            Client.Set(model.Client);
        }

        public IConfigObject Get()
        {
            return new AthenaAuthentication
                       {
                           AuthDomain = AuthDomain,
                           Discovery = DiscoveryUrl.ToUri(),
                           Client = (AthenaClient)Client.Get()
                       };
        }
    }

    public static class UriUtilities
    {
        public static Uri ToUri(this string uriString)
        {
            return string.IsNullOrEmpty(uriString) ? null : new Uri(uriString);
        }

        public static string FromUri(this Uri uri)
        {
            // A null Uri becomes "", so Set with no discovery endpoint stores an empty attribute
            // and Get turns it back into null.
            return uri == null ? string.Empty : uri.ToString();
        }
    }
}
