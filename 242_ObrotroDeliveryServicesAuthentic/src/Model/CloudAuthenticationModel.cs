/*
 * Management model for the whole cloud authentication section: the selected method, the claims and
 * conversation factory names taken from the start route, and one sub-model per nested element.
 * Clone builds its copy from each sub-model's own Clone. IdentityServiceModel and TwoFactorModel
 * build new instances there, so edits to those parts of a copy leave the source unchanged.
 */
using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.StoreFront.Model.Authentication;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Configuration.Model
{
    using Obrotro.StoreFront.Model.Authentication.Athena;
    using Obrotro.StoreFront.Model.Authentication.SAML20;

    public class CloudAuthenticationModel : IAuthenticationSettingsObject
    {
        public string AuthenticationMethod { get; set; }
        /// <summary>
        /// ConversationFactoryName and ClaimsFactoryName mirror defaults on the
        /// StartCloudFormsAuthentication route rather than attributes of the section itself.
        /// </summary>
        public string ConversationFactoryName { get; set; }
        public string ClaimsFactoryName { get; set; }
        public IdentityServiceModel IdentityService { get; set; }
        public TwoFactorModel TwoFactor { get; set; }
        public WebView WebView { get; set; }
        public Saml Saml { get; set; }
        public AthenaAuthentication Athena { get; set; }

        /// <summary>
        /// Each sub-model is copied through its own Clone. IdentityService, TwoFactor, WebView, Saml
        /// and Athena must all be non-null, or this throws NullReferenceException.
        /// </summary>
        public IAuthenticationSettingsObject Clone()
        {
            return new CloudAuthenticationModel
                   {
                       AuthenticationMethod = AuthenticationMethod,
                       ClaimsFactoryName = ClaimsFactoryName,
                       ConversationFactoryName = ConversationFactoryName,
                       IdentityService = (IdentityServiceModel)IdentityService.Clone(),
                       TwoFactor = (TwoFactorModel)TwoFactor.Clone(),
                       WebView = (WebView)WebView.Clone(),
                       Saml = (Saml)Saml.Clone(),
                       Athena = (AthenaAuthentication)Athena.Clone()
                   };
        }
    }
}
