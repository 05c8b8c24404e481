/*
 * Maps the samlForms configuration section, with its saml, webView and routeTable child elements,
 * to and from runtime objects. BuildSamlFormsSettings produces the settings used at run time,
 * while Get and Set convert the section to and from a SamlFormsAuthentication for configuration
 * management. Get and Set both find the route named StartSamlFormsAuthentication and read or write
 * its claimsFactoryName and conversationFactory defaults, so the two factory names are stored in
 * route defaults rather than in the saml element.
 */
namespace Obrotro.DeliveryServices.Authentication.Saml20.Forms.Configuration
{
    using Obrotro.DeliveryServices.Authentication.FormsProtocol.Configuration.WebView;
    using Obrotro.DeliveryServices.Security.Certificates.Interfaces;
    using Obrotro.DeliveryServices.Web.Route.Configuration;
    using System;
    using System.Configuration;
    using Obrotro.DeliveryServices.Authentication.Saml20.Configuration;
    using System.Linq;
    using Obrotro.DeliveryServices.Web.Route.Configuration.Interfaces;
    using Obrotro.StoreFront.Model.Authentication;
    using Obrotro.StoreFrontConfiguration.Interfaces;
    using Obrotro.StoreFront.Model.Authentication.SAML20;

    public class SamlFormsSection : ConfigurationSection, IRouteTableElementProvider, IAuthenticationSettingsSection, IConfigManagementSection, IConfigManagement
    {
        public const string RouteTableElementName = "routeTable";
        public const string SamlElementName = "saml";
        public const string WebViewElementName = "webView";

        public string SectionName { get { return SectionInformation.Name; } }

        [ConfigurationProperty(SamlElementName, IsKey = false)]
        public SamlElement Saml
        {
            get { return base[SamlElementName] as SamlElement; }
            set { base[SamlElementName] = value; }
        }

        [ConfigurationProperty(WebViewElementName, IsKey = false)]
        public WebViewElement WebView
        {
            get { return base[WebViewElementName] as WebViewElement; }
            set { base[WebViewElementName] = value; }
        }

        [ConfigurationProperty(RouteTableElementName, IsKey = false)]
        public RouteTableElement RouteTable
        {
            get { return base[RouteTableElementName] as RouteTableElement; }
            set { base[RouteTableElementName] = value; }
        }

        public SamlFormsSettings BuildSamlFormsSettings(ICertificateManager certificateManager)
        {
            // The certificate manager goes only to the saml element's build step; the web view
            // settings are taken as the element holds them.
            var settings = new SamlFormsSettings
                               {
                                   SamlSettings = Saml.BuildSamlSettings(certificateManager),
                                   WebViewSettings = WebView.WebViewSettings
                               };
            return settings;
        }

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }
            // Only a SamlFormsAuthentication is accepted; any other IConfigObject type ends in a
            // NullReferenceException naming the expected type.
            var samlFormsAuthentication = configurationObject as SamlFormsAuthentication;
            if (samlFormsAuthentication == null)
            {
                throw new NullReferenceException("SamlFormsAuthentication");
            }

            // Factory names are written into the start route's defaults, the same place Get reads
            // them from.
            var startRoute = GetStartRoute();
            var defConversationFactory = GetConversationFactory(startRoute);
            defConversationFactory.Value = samlFormsAuthentication.ConversationFactoryName;
            var defClaimsFactory = GetClaimsFactory(startRoute);
            defClaimsFactory.Value = samlFormsAuthentication.ClaimsFactoryName;

            // Each child element copies in its own part of the object.
            Saml.Set(samlFormsAuthentication.SamlSettings);
            WebView.Set(samlFormsAuthentication.WebViewSettings);
        }

        public IConfigObject Get()
        {
            var startRoute = GetStartRoute();

            var configurationObject =
                new SamlFormsAuthentication
                    {
                       ClaimsFactoryName = GetClaimsFactory(startRoute).Value,
                       ConversationFactoryName = GetConversationFactory(startRoute).Value,
                       SamlSettings = (Saml)Saml.Get(),
                       WebViewSettings = (WebView)WebView.Get()
                    };

            return configurationObject;
        }

       
        private RouteElement GetStartRoute()
        {
            // When no route has this name, First throws InvalidOperationException rather than
            // returning null. The name match ignores case under the current culture.
            return RouteTable.Routes.Entries().First(route => route.Name.Equals("StartSamlFormsAuthentication", StringComparison.CurrentCultureIgnoreCase));
        }
        
        /// <summary>
        /// Finds the start route's default whose Param is claimsFactoryName, ignoring case; a null
        /// route gives null, and a missing default makes First throw.
        /// </summary>
        private static DefaultElement GetClaimsFactory(RouteElement startRoute)
        {
            if (null == startRoute)
            {
                return null;
            }
            return startRoute.Defaults.Entries().First(
               defs => defs.Param.Equals("claimsFactoryName", StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// Same lookup as GetClaimsFactory, but the parameter is conversationFactory, without the
        /// Name suffix the claims parameter has.
        /// </summary>
        private static DefaultElement GetConversationFactory(RouteElement startRoute)
        {
            if (null == startRoute)
            {
                return null;
            }
            return startRoute.Defaults.Entries().First(
               defs => defs.Param.Equals("conversationFactory", StringComparison.CurrentCultureIgnoreCase));
        }
    }
}
