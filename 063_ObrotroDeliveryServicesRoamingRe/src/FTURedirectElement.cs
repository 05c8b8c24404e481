/*
 * Describes one FTU redirect rule and converts it to and from an FtuRedirect model: a pattern
 * marked as the key and an optional http or https redirect URL. Set copies the pattern and turns
 * the Uri into its AbsoluteUri string. Get reverses this, producing a null Uri when the stored
 * string is null or empty.
 */
namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    using System;
    using System.Configuration;
    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.StoreFront.Model.Roaming;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    public class FTURedirectElement : ConfigurationElement, IConfigManagement
    {
        private const string PatternAttributeName = "pattern";
        private const string RedirectUrlAttributeName = "redirectUrl";
        private const string UriSchemeHttp = "http";
        private const string UriSchemeHttps = "https";

        [ConfigurationProperty(PatternAttributeName, IsRequired = true, IsKey = true, DefaultValue = "_")]
        public string Pattern
        {
            get { return this[PatternAttributeName] as string; }

            set { this[PatternAttributeName] = value; }
        }

        [ConfigurationProperty(RedirectUrlAttributeName, IsRequired = true, DefaultValue = "")]
        [UriValidator(new string[] {UriSchemeHttp, UriSchemeHttps}, AllowMissing = true, AllowQuery = false, AllowFragment = false)]
        public string RedirectUrl
        {
            get { return this[RedirectUrlAttributeName] as string; }

            set { this[RedirectUrlAttributeName] = value; }
        }

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            var redirect = configurationObject as FtuRedirect;
            if (redirect == null)
            {
                throw new NullReferenceException("FtuRedirect");
            }

            Pattern = redirect.Pattern;
            // A null Uri is written as null rather than as the empty default. Either way Get reads
            // it back as a null Uri, so a missing redirect round-trips as null.
            RedirectUrl = (redirect.RedirectUrl != null ? redirect.RedirectUrl.AbsoluteUri : null);
        }

        /// <summary>
        /// new Uri throws UriFormatException if the stored string is not an absolute URI, for
        /// instance a relative path written straight into the configuration.
        /// </summary>
        public IConfigObject Get()
        {
            return new FtuRedirect
                   {
                       Pattern = Pattern,
                       RedirectUrl = (!String.IsNullOrEmpty(RedirectUrl) ? new Uri(RedirectUrl) : null)
                   };
        }
    }
}
