using System;
using System.Configuration;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Configuration.WebView;
using Obrotro.DeliveryServices.Authentication.Saml20.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Security.Certificates.Interfaces;
using Obrotro.DeliveryServices.Web.Route.Configuration;
using Obrotro.DeliveryServices.Web.Route.Configuration.Interfaces;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.StoreFront.Model.Authentication;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Configuration
{
    using System.Linq;
    using Model;
    using Athena;

    /// <summary>
    /// Config file element for the CFA authentication method
    /// </summary>
    public class CloudAuthenticationSection : ConfigurationSection, IRouteTableElementProvider, IAuthenticationSettingsSection
    {
        /// <summary>
        /// The name of the authentication attribute
        /// </summary>
        public const string AuthenticationMethodAttribute = "authMethod";

        /// <summary>
        /// The name of the routeTable element
        /// </summary>
        public const string RouteTableElementName = "routeTable";

        /// <summary>
        /// The name of the identity service element
        /// </summary>
        public const string IdentityServiceElementName = "identityService";

        /// <summary>
        /// The name of the two factor element
        /// </summary>
        public const string TwoFactorElementName = "twoFactor";

        /// <summary>
        /// The name of the SAML element
        /// </summary>
        public const string SamlElementName = "saml";

        /// <summary>
        /// The name of the Athena element
        /// </summary>
        public const string OidcElementName = "oidc";

        /// <summary>
        /// The name of the web view element
        /// </summary>
        public const string WebViewElementName = "webView";

        /// <summary>
        /// The authentication method
        /// </summary>
        [ConfigurationProperty(AuthenticationMethodAttribute, IsRequired = true, DefaultValue = CloudAuthenticationSettings.AuthMethodUsernamePassword)]
        [AllowedStringsValidator(new[] {CloudAuthenticationSettings.AuthMethodUsernamePassword, CloudAuthenticationSettings.AuthMethodSaml, CloudAuthenticationSettings.AuthMethodAthena}, CaseSensitive = false)]
        public string AuthenticationMethod
        {
            // Allowed values are the three method constants of CloudAuthenticationSettings,
            // matched without regard to case, so the stored casing may differ from the constants.
            get { return (string)this[AuthenticationMethodAttribute]; }
            set { this[AuthenticationMethodAttribute] = value; }
        }

        /// <summary>
        /// The identity brokering service element
        /// </summary>
        [ConfigurationProperty(IdentityServiceElementName, IsKey = false)]
        public IdentityServiceElement IdentityService
        {
            // The configuration indexer supplies a default child element when the element is
            // absent from the file, so an omitted element still yields an object with default
            // values.
            get { return this[IdentityServiceElementName] as IdentityServiceElement; }
            set { this[IdentityServiceElementName] = value; }
        }

        /// <summary>
        /// The two factor element
        /// </summary>
        [ConfigurationProperty(TwoFactorElementName, IsKey = false)]
        public TwoFactorElement TwoFactor
        {
            get { return this[TwoFactorElementName] as TwoFactorElement; }
            set { this[TwoFactorElementName] = value; }
        }

        /// <summary>
        /// The SAML element
        /// </summary>
        [ConfigurationProperty(SamlElementName, IsKey = false)]
        public SamlElement Saml
        {
            get { return this[SamlElementName] as SamlElement; }
            set { this[SamlElementName] = value; }
        }

        /// <summary>
        /// The Athena element
        /// </summary>
        [ConfigurationProperty(OidcElementName, IsKey = false)]
        public AthenaElement Athena
        {
            get { return this[OidcElementName] as AthenaElement; }
            set { this[OidcElementName] = value; }
        }

        /// <summary>
        /// The WebView element
        /// </summary>
        [ConfigurationProperty(WebViewElementName, IsKey = false)]
        public WebViewElement WebView
        {
            get { return this[WebViewElementName] as WebViewElement; }
            set { this[WebViewElementName] = value; }
        }

        /// <summary>
        /// The route table element.
        /// </summary>
        [ConfigurationProperty(RouteTableElementName, IsKey = false)]
        public RouteTableElement RouteTable
        {
            get { return this[RouteTableElementName] as RouteTableElement; }
            set { this[RouteTableElementName] = value; }
        }

        /// <summary>
        /// Saml settings are built only when the method is saml, and Saml is null for the other
        /// methods. Athena settings are always built, so the oidc discovery value must parse
        /// whenever it is non-empty, even under usernamePassword.
        /// </summary>
        public CloudAuthenticationSettings BuildCloudAuthenticationSettings(ICertificateManager certificateManager)
        {
            var result = new CloudAuthenticationSettings
                                {
                                    AuthenticationMethod = AuthenticationMethod,
                                    IdentityService = IdentityService.IdentityServiceSettings,
                                    TwoFactor = TwoFactor.TwoFactorSettings,
                                    Saml = AuthenticationMethod.Equals(SamlElementName, StringComparison.OrdinalIgnoreCase) ? Saml.BuildSamlSettings(certificateManager) : null,
                                    Athena = Athena.BuildAthenaSettings(),
                                    WebViewSettings = WebView.WebViewSettings
                                };
            return result;

        }

        /// <summary>
        /// Setting values into the section from the management concrete object
        /// </summary>
        /// <param name="configurationObject">The configuration object.</param>
        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }
            var model = configurationObject as CloudAuthenticationModel;
            // A non-null object of another type is rejected with NullReferenceException naming the
            // section, not with an argument exception.
            if (model == null)
            {
                throw new NullReferenceException("CloudAuthentication");
            }
            // Values are written in order with no rollback. If a later sub-model is null or of the
            // wrong type, the properties already written stay changed.
            AuthenticationMethod = model.AuthenticationMethod;
            // The start route must exist in the route table. Otherwise First throws
            // InvalidOperationException after the method has already been written.
            var route = this.GetStartRoute();
            var claimsFactory = GetClaimsFactory(route);
            claimsFactory.Value = model.ClaimsFactoryName;
            var conversationFactory = GetConversationFactory(route);
            conversationFactory.Value = model.ConversationFactoryName;
            IdentityService.Set(model.IdentityService);
            TwoFactor.Set(model.TwoFactor);
            Saml.Set(model.Saml);
            Athena.Set(model.Athena);
            WebView.Set(model.WebView);
        }

        /// <summary>
        /// Gets the claims factory from start route.
        /// </summary>
        /// <param name="startRoute">The start route.</param>
        static DefaultElement GetClaimsFactory(RouteElement startRoute)
        {
            if (startRoute == null)
            {
                return null;
            }
            // Throws InvalidOperationException when the route has no default with this parameter
            // name. The match ignores case under the current culture.
            return startRoute.Defaults.Entries().First(defs => defs.Param.Equals("claimsFactoryName", StringComparison.CurrentCultureIgnoreCase));
        }
        /// <summary>
        /// Gets the Conversation factory from start route.
        /// </summary>
        /// <param name="startRoute">The start route.</param>
        static DefaultElement GetConversationFactory(RouteElement startRoute)
        {
            if (startRoute == null)
            {
                return null;
            }
            // Same lookup as the claims factory, keyed on conversationFactory.
            return startRoute.Defaults.Entries().First(defs => defs.Param.Equals("conversationFactory", StringComparison.CurrentCultureIgnoreCase));
        }

        RouteElement GetStartRoute()
        {
            // Route names are compared ignoring case under the current culture. When several names
            // differ only in case, the first match wins.
            return RouteTable.Routes.Entries().First(route => route.Name.Equals("StartCloudFormsAuthentication", StringComparison.CurrentCultureIgnoreCase));

        }

        /// <summary>
        /// Getting values from the section into the management concrete object.
        /// </summary>
        /// <returns>the configuration object</returns>
        public IConfigObject Get()
        {
            // The start route and both factory defaults must be present, since their Value is read
            // directly.
            var route = this.GetStartRoute();
            var result = new CloudAuthenticationModel
                             {
                                 AuthenticationMethod = AuthenticationMethod,
                                 ClaimsFactoryName = GetClaimsFactory(route).Value,
                                 ConversationFactoryName = GetConversationFactory(route).Value,
                                 IdentityService = (IdentityServiceModel)IdentityService.Get(),
                                 TwoFactor = (TwoFactorModel)TwoFactor.Get(),
                                 Saml = (Obrotro.StoreFront.Model.Authentication.SAML20.Saml)Saml.Get(),
                                 Athena = (Obrotro.StoreFront.Model.Authentication.Athena.AthenaAuthentication)Athena.Get(),
                                 WebView = (WebView)WebView.Get()
                             };
            return result;
        }

        public string SectionName
        {
            get
            {
                // This is the section's own name without its group path, for example cloudForms
                // for obrotro.deliveryservices/cloudForms.
                return SectionInformation.Name;
            }
        }
    }
}
