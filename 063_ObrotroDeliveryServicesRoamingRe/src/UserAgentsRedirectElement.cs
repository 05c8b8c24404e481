/*
 * Maps a user agent redirect between configuration and the UserAgentsRedirect model. A redirectUrl
 * attribute holds the target URL as a string, and a required userAgents child collection holds the
 * agents. The collection converts its own part, and this element adds the URL.
 */
using System;
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.StoreFront.Model.Roaming;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    public class UserAgentsRedirectElement : ConfigurationElement, IConfigManagement
    {
        private const string RedirectUrlAttributeName = "redirectUrl";
        private const string UserAgentsElementName = "userAgents";
        private const string UriSchemeHttp = "http";
        private const string UriSchemeHttps = "https";

        [ConfigurationProperty(RedirectUrlAttributeName, IsRequired = true, DefaultValue = "")]
        [UriValidator(new[] {UriSchemeHttp, UriSchemeHttps}, AllowMissing = true, AllowQuery = false,
            AllowFragment = false)]
        public string RedirectUrl
        {
            get { return base[RedirectUrlAttributeName] as string; }
            set { base[RedirectUrlAttributeName] = value; }
        }

        [ConfigurationProperty(UserAgentsElementName, IsRequired = true)]
        public UserAgentRedirectElementCollection UserAgents
        {
            get { return (UserAgentRedirectElementCollection) base[UserAgentsElementName]; }
            set { base[UserAgentsElementName] = value; }
        }

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
                throw new ArgumentNullException("configurationObject");
            var uaRedirect = configurationObject as UserAgentsRedirect;
            if (uaRedirect == null)
                throw new NullReferenceException("UserAgentsRedirect");

            // The model's Uri is stored as its AbsoluteUri string, and a null Uri stores null.
            RedirectUrl = uaRedirect.RedirectUrl != null ? uaRedirect.RedirectUrl.AbsoluteUri : null;
            // The whole UserAgentsRedirect object is passed on, and the collection reads its own
            // part from it.
            UserAgents.Set(uaRedirect);
        }

        public IConfigObject Get()
        {
            var obj = (UserAgentsRedirect) UserAgents.Get();
            // The collection creates the model object first, and the URL is set on it afterwards.
            // An empty or null attribute, including the empty default, gives a null RedirectUrl; a
            // relative string would make the Uri constructor throw UriFormatException.
            obj.RedirectUrl = !String.IsNullOrEmpty(RedirectUrl) ? new Uri(RedirectUrl) : null;
            return obj;
        }
    }
}
