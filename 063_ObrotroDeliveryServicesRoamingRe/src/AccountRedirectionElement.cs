/*
 * Holds an account's redirection settings and converts them to and from an AccountRedirection
 * model: a redirect URL attribute, nested FTU redirect rules and a user-agents redirect element.
 * Set pushes each part of the model down into the matching child element, which copies its own
 * part. Get asks each child for its model object and assembles a new AccountRedirection. URLs are
 * strings in configuration and Uri objects in the model.
 */
namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    using System;
    using System.Configuration;
    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.StoreFront.Model.Roaming;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    public class AccountRedirectionElement : ConfigurationElement, IConfigManagement
    {
        private const string RedirectUrlAttributeName = "redirectUrl";
        private const string FTURedirectsElementName = "ftuRedirects";
        private const string UserAgentsRedirectElementName = "userAgentsRedirect";
        private const string UriSchemeHttp = "http";
        private const string UriSchemeHttps = "https";

        [ConfigurationProperty(RedirectUrlAttributeName, IsRequired = true, DefaultValue = "")]
        [UriValidator(new string[] {UriSchemeHttp, UriSchemeHttps}, AllowMissing = true, AllowQuery = false, AllowFragment = false)]
        public string RedirectUrl
        {
            get { return (string)this[RedirectUrlAttributeName]; }

            set { this[RedirectUrlAttributeName] = value; }
        }

        [ConfigurationProperty(FTURedirectsElementName, IsRequired = true)]
        public FTURedirectElementCollection FTURedirects
        {
            get { return (FTURedirectElementCollection)this[FTURedirectsElementName]; }

            set { this[FTURedirectsElementName] = value; }
        }

        [ConfigurationProperty(UserAgentsRedirectElementName, IsRequired = true)]
        public UserAgentsRedirectElement UserAgentsRedirect
        {
            get { return (UserAgentsRedirectElement)this[UserAgentsRedirectElementName]; }

            set { this[UserAgentsRedirectElementName] = value; }
        }

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            var redirection = configurationObject as AccountRedirection;
            if (redirection == null)
            {
                throw new NullReferenceException("AccountRedirection");
            }

            // The Uri is stored as its AbsoluteUri string, and a null Uri is written as null
            // rather than the empty default. Get turns both null and empty back into a null Uri.
            RedirectUrl = (redirection.RedirectUrl != null ? redirection.RedirectUrl.AbsoluteUri : null);

            // FTURedirectElementCollection.Set throws ArgumentNullException when the model has no
            // FTU redirects, so the model needs that list present here, even if it is empty.
            FTURedirects.Set(redirection.FtuRedirects);
            UserAgentsRedirect.Set(redirection.UserAgentsRedirect);
        }

        public IConfigObject Get()
        {
            // new Uri throws UriFormatException on a string that is not an absolute URI, so Get
            // relies on RedirectUrl holding an absolute URI, as Set writes it.
            return new AccountRedirection
                   {
                       RedirectUrl = (!String.IsNullOrEmpty(RedirectUrl) ? new Uri(RedirectUrl) : null),
                       FtuRedirects = (FtuRedirects)FTURedirects.Get(),
                       UserAgentsRedirect = (UserAgentsRedirect)UserAgentsRedirect.Get()
                   };
        }
    }
}
