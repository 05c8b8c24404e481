/*
 * Maps one optional URL attribute between the XML configuration section and a PnaRedirect object:
 * Set writes the object's Uri into the attribute as text, and Get parses that text into a new
 * PnaRedirect.
 */
using System;
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Web.Route.Configuration;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.PnaProtocol.Redirect.Configuration
{
    public class PnaRedirectSection : RouteSection, IConfigManagementSection
    {
        #region ConfigurationProperties

        public const string XmlConfigUrlAttribute = "xmlConfigUrl";

        /// <summary>
        /// The attribute may be absent; when present, the validator limits it to the http or https
        /// scheme.
        /// </summary>
        [ConfigurationProperty(XmlConfigUrlAttribute, IsRequired = false, IsKey = false)]
        [UriValidator(new[] { "http", "https" }, AllowMissing = true)]
        public string XmlConfigUrl
        {
            get { return this[XmlConfigUrlAttribute] as string; }
            set { this[XmlConfigUrlAttribute] = value; }
        }

        #endregion

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            // Any object that is not a PnaRedirect leaves this null and is rejected below.
            var authSettings = configurationObject as PnaRedirect;

            if (authSettings == null)
            {
                throw new NullReferenceException("PnaAuthentication");
            }

            // A null Uri clears the attribute; otherwise its absolute form is stored.
            XmlConfigUrl = authSettings.XmlConfigUrl != null ? authSettings.XmlConfigUrl.AbsoluteUri : null;
        }

        public IConfigObject Get()
        {
            // A null or empty attribute gives a null Uri.
            return new PnaRedirect
            {
                XmlConfigUrl = !string.IsNullOrEmpty(XmlConfigUrl) ? new Uri(XmlConfigUrl) : null
            };
        }

        public string SectionName { get { return SectionInformation.Name; } }
    }
}
