using Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.Controllers;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.Forms;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.IdentityService;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Conversations;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Forms;
using Obrotro.DeliveryServices.Authentication.Forms.Engine.Interfaces;
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using static Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements.Label;
using Obrotro.DeliveryServices.Authentication.Forms.Template.RequirementAPI;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.Conversation
{
    /// <summary>
    /// Cloud Athena Conversation specialization.
    /// </summary>
    public class CloudAthenaConversation : CloudWebViewConversation
    {
        /// <summary>
        /// Checked non-null at construction; GetInitialForm reads its configuration state.
        /// </summary>
        private readonly AthenaOidcManager _athenaManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="CloudAthenaConversation" /> class.
        /// </summary>
        /// <param name="templateEngine">The template engine.</param>
        /// <param name="identityService">The IdP/Identity service through which authentication can be performed.</param>
        /// <param name="athenaManager">An object for handling interactions with the Athena OpenID Connect service.</param>
        /// <param name="cultures">The cultures.</param>
        /// <exception cref="System.ArgumentNullException">athenaManager</exception>
        public CloudAthenaConversation(FormsTemplateEngine templateEngine, IIdentityService identityService, AthenaOidcManager athenaManager,
            IEnumerable<CultureInfo> cultures)
            : base(templateEngine, identityService, cultures)
        {
            if (athenaManager == null) throw new ArgumentNullException("athenaManager");
            _athenaManager = athenaManager;
        }

        /// <summary>
        /// Gets the name of the controller.
        /// </summary>
        /// <returns></returns>
        protected override string GetControllerName()
        {
            // Must match the relying party controller's route name, so that Start builds the web
            // view address this conversation's form is served from.
            return CloudOidcRelyingPartyController.ControllerName;
        }

        /// <summary>
        /// Gets the initial form.
        /// </summary>
        /// <returns></returns>
        protected override IForm GetInitialForm()
        {
            // Without code-flow configuration, a localised error form is shown instead of starting
            // the OpenID Connect web view.
            return !_athenaManager.IsConfiguredForCodeFlow
                ? new FailureMessageForm(TemplateEngine, Cultures, new[]
                {
                    new FormsMessage
                    {
                        MessageType = LabelType.error,
                        LocalisationKey = "CloudForms:AthenaOidcServiceNotConfigured"
                    }
                }, Endpoint, CancelEndpoint)
                : new CloudAthenaForm(TemplateEngine, Cultures, IdentityService, _athenaManager, WebViewStartAddress, Endpoint, CancelEndpoint);
        }
    }
}
