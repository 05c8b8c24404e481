using Obrotro.DeliveryServices.Authentication.Cloud.Forms.Forms;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.IdentityService;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Conversations;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Forms;
using Obrotro.DeliveryServices.Authentication.Forms.Engine.Interfaces;
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using static Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements.Label;
using Obrotro.DeliveryServices.Authentication.Forms.Template.RequirementAPI;
using Obrotro.DeliveryServices.Authentication.Saml20;
using Obrotro.DeliveryServices.Authentication.Saml20.Configuration.IdentityProvider;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.Conversation
{
    /// <summary>
    /// Conversation that signs a user in through a SAML identity provider in a web view. If the
    /// provider has no single sign-on address, it shows an error form instead.
    /// </summary>
    public class CloudSamlConversation : CloudWebViewConversation
    {
        #region Fields

        private readonly SamlManager _samlManager;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="CloudSamlConversation" /> class.
        /// </summary>
        /// <param name="templateEngine">The template engine.</param>
        /// <param name="identityService">The IdP/Identity service through which authentication can be performed.</param>
        /// <param name="samlManager">An object for handling interactions with a SAML IdP.</param>
        /// <param name="cultures">The cultures.</param>
        /// <exception cref="System.ArgumentNullException">samlManager</exception>
        public CloudSamlConversation(FormsTemplateEngine templateEngine, IIdentityService identityService, SamlManager samlManager,
            IEnumerable<CultureInfo> cultures)
            : base(templateEngine, identityService, cultures)
        {
            // The SAML settings are read when the first form is built, so the manager must exist
            // from construction onward.
            if (samlManager == null) throw new ArgumentNullException("samlManager");
            _samlManager = samlManager;
        }

        #endregion

        /// <summary>
        /// This name builds the web view start address in the base class Start, so it must match
        /// the controller that serves the SAML web view.
        /// </summary>
        protected override string GetControllerName()
        {
            return "CloudServiceProvider";
        }

        protected override IForm GetInitialForm()
        {
            // The check runs each time the initial form is built. A provider with missing settings
            // gives a localised error form, not a SAML form that would fail later.
            return !IdentityProviderHasBeenConfiguredForSso(_samlManager.Settings.IdentityProvider)
                ? new FailureMessageForm(TemplateEngine, Cultures, new[]
                {
                    new FormsMessage
                    {
                        MessageType = LabelType.error,
                        LocalisationKey = "CloudForms:SamlErrorIdPNotConfigured"
                    }
                }, Endpoint, CancelEndpoint)
                : new CloudSamlForm(TemplateEngine, Cultures, IdentityService, _samlManager, WebViewStartAddress, Endpoint, CancelEndpoint);
        }

        /// <summary>
        /// A simple check to see if there has been valid SAML IdP configuration.
        /// </summary>
        /// <param name="identityProvider">The identity provider.</param>
        /// <returns>True if the required fields are there.</returns>
        private static bool IdentityProviderHasBeenConfiguredForSso(IdentityProviderSettings identityProvider)
        {
            // All three levels must be present, because CloudSamlForm needs the single sign-on
            // address to send the user to the provider.
            return (identityProvider != null && identityProvider.SingleSignOnService != null &&
                    identityProvider.SingleSignOnService.Address != null);
        }
    }
}
