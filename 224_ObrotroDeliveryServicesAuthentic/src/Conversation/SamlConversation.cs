namespace Obrotro.DeliveryServices.Authentication.Saml20.Forms.Conversation
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Globalization;
    using System.Web;

    using Obrotro.DeliveryServices.Authentication.Saml20.Configuration.IdentityProvider;
    using Obrotro.DeliveryServices.Authentication.Saml20.Forms.Controllers;
    using Obrotro.DeliveryServices.Authentication.Saml20.Forms.Forms;
    using Obrotro.DeliveryServices.Authentication.FormsProtocol.Conversations;
    using Obrotro.DeliveryServices.Authentication.FormsProtocol.Forms;
    using Obrotro.DeliveryServices.Authentication.Forms.Engine.Interfaces;
    using Obrotro.DeliveryServices.Authentication.Forms.Template;
    using Obrotro.DeliveryServices.Authentication.Forms.Template.RequirementAPI;
    using static Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements.Label;
    using Obrotro.DeliveryServices.Authentication.Kerberos;
    using Obrotro.DeliveryServices.Security.Authentication;

    /// <summary>
    /// Class calls to build the conversation between client-server
    /// </summary>
    public class SamlConversation : FormsConversationBase
    {
        /// <summary>
        /// The request and processing of the webview.
        /// </summary>
        private Uri WebViewStartAddress { get; set; }

        /// <summary>
        /// Authenticator.
        /// </summary>
        private readonly IKerberosAuthenticator KerberosAuthenticator;

        /// <summary>
        /// SAML Manager.
        /// </summary>
        private readonly SamlManager SamlManager;

        /// <summary>
        /// Initializes a new instance of the SamlConversation class
        /// </summary>
        /// <param name="templateEngine">pre-instance of a Template Engine</param>
        /// <param name="kerberosAuthenticator">kerberos authenticator.</param>
        /// <param name="samlManager">Saml manager.</param>
        /// <param name="cultures">The cultures in which are supported by this module.</param>
        public SamlConversation(FormsTemplateEngine templateEngine, IKerberosAuthenticator kerberosAuthenticator, SamlManager samlManager, IEnumerable<CultureInfo> cultures)
            : base(
                templateEngine,
                cultures,
                SamlForm.CredentialTypes,
                SamlForm.LabelTypes)
        {
            if (kerberosAuthenticator == null)
            {
                throw new ArgumentNullException(@"kerberosAuthenticator");
            }

            if (samlManager == null)
            {
                throw new ArgumentNullException(@"samlManager");
            }

            this.KerberosAuthenticator = kerberosAuthenticator;
            this.SamlManager = samlManager;
        }

        /// <summary>
        /// Start action for the conversation
        /// </summary>
        /// <param name="postbackUrl">URL to use for POSTing the results of a form</param>
        /// <param name="cancelUrl">URL that may be used to cancel the conversation</param>
        /// <returns>Result of the start</returns>
        public override FormResult Start(string postbackUrl, string cancelUrl, HttpContextBase httpContext)
        {
            // The web view address is taken from the current request before base.Start runs,
            // because base.Start is expected to call GetInitialForm, which passes this address to
            // SamlForm.
            this.WebViewStartAddress = ServiceProviderController.GetWebViewAddress(httpContext);

            return base.Start(postbackUrl, cancelUrl, httpContext);
        }

        /// <summary>
        /// Cancel action
        /// </summary>
        /// <returns>Result of the cancel</returns>
        public override FormResult Cancel(HttpContextBase httpContext)
        {
            // Cancel replaces the active form with a cancelled form instead of ending the
            // conversation. The caller then renders it through GetNextForm.
            this.CurrentForm = new CancelledForm(
                                   TemplateEngine,
                                   Cultures);

            return FormResult.Pending;
        }

        /// <summary>
        /// Get the next step in the authentication
        /// </summary>
        /// <returns>Form to be rendered, empty string if complete</returns>
        public override RenderedForm GetNextForm()
        {
            // A null CurrentForm means the conversation has already completed or never started, so
            // any further call is an invalid state.
            if (this.CurrentForm == null)
            {
                throw new ConversationInvalidStateException();
            }

            var renderedForm = this.CurrentForm.GetNextForm();

            if (renderedForm.Complete)
            {
                // The form is cleared on completion, so later calls throw and AuthenticationResult
                // returns null.
                this.CurrentForm = null;
            }

            return renderedForm;
        }

        /// <summary>
        /// Process the response from the browser and update the conversation,
        /// or if the authentication is complete, return that result.
        /// </summary>
        /// <param name="httpContext">HTTP context.</param>
        /// <param name="formData">Form data to process</param>
        /// <returns>FormResult of what to do next</returns>
        public override FormResult ProcessFormResponse(HttpContextBase httpContext, NameValueCollection formData)
        {
            if (this.CurrentForm == null)
            {
                throw new ConversationInvalidStateException();
            }

            return this.CurrentForm.ProcessFormResponse(httpContext, formData);
        }

        /// <summary>
        /// Authentication Result used to delegate this to current form.
        /// </summary>
        public override AuthenticationResult AuthenticationResult
        {
            get
            {
                // The result comes from the active form, so after completion or while a failure
                // form is shown, it is null.
                return this.CurrentForm is IAuthenticationResultHolder
                    ? (this.CurrentForm as IAuthenticationResultHolder).AuthenticationResult
                    : null;
            }
            // The setter does nothing on purpose, because the base class must not override the
            // value taken from the form.
            protected set
            {
            }
        }

        /// <summary>
        /// Return the starting point of the login page
        /// </summary>
        /// <returns>First form in the sequence</returns>
        protected override IForm GetInitialForm()
        {
            IForm initialForm;

            // If the identity provider has no SSO address, only an error form is shown and the
            // SAML form is never built.
            if (!IdentityProviderHasBeenConfiguredForSso(this.SamlManager.Settings.IdentityProvider))
            {
                // Default message label form
                initialForm = new FailureMessageForm(
                    TemplateEngine,
                    Cultures,
                    new[]
                        {
                            new FormsMessage
                                {
                                    MessageType = LabelType.error,
                                    LocalisationKey = @"SamlForms:SamlErrorIdPNotConfigured"
                                }
                        },
                    Endpoint,
                    CancelEndpoint);

                return initialForm;
            }

            initialForm = new SamlForm(
                TemplateEngine,
                Cultures,
                KerberosAuthenticator,
                SamlManager,
                WebViewStartAddress,
                Endpoint,
                CancelEndpoint);

            return initialForm;
        }

        /// <summary>
        /// Helper method used to check that the Identity Provider has been configured for Web SSO.
        /// </summary>
        /// <param name="identityProvider">The identity provider from the configuration</param>
        /// <returns> True if the Identity Provider has been configured for Web SSo, false if it has not.</returns>
        private static bool IdentityProviderHasBeenConfiguredForSso(IdentityProviderSettings identityProvider)
        {
            // All three levels must be present. A missing provider, service or address counts as
            // not configured.
            return identityProvider != null
                   && identityProvider.SingleSignOnService != null
                   && identityProvider.SingleSignOnService.Address != null;
        }
    }
}
