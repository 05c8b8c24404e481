using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Interfaces;
using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Conversations.Factories;
using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Forms;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Diagnostics;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Forms;
using Obrotro.DeliveryServices.Authentication.Forms.Engine.Interfaces;
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Specializations;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Web.Route.Configuration;

namespace Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Conversations
{
    /// <summary>
    /// SelfServiceAccountManagementConversation class.
    /// This class represents the self-service account management conversation.
    /// </summary>
    public class SelfServiceAccountManagementConversation : ExplicitConversation
    {
        #region Private variables
        private readonly IClaimsPrincipal UserPrincipal;
        #endregion Private variables

        #region Private properties

        /// <summary>
        /// A shortcut to the forms protocol diagnostics tracer.
        /// </summary>
        private static Obrotro.DeliveryServices.Diagnostics.Tracer FormsProtocolTracer
        {
            get
            {
                return Authentication.FormsProtocol.Diagnostics.TraceHelper.Tracer;
            }
        }
        #endregion Private properties

        #region ClientHttpsHeaderName

        /// <summary>
        /// The name of a client header to indicate whether the client request is served via https.
        /// </summary>
        private const string ClientHttpsHeaderName = "X-Obrotro-IsUsingHTTPS";
        #endregion ClientHttpsHeaderName

        #region IsUsingHttps

        /// <summary>
        /// Determine if the request is serve via https.
        /// </summary>
        /// <param name="httpContext">http context.</param>
        /// <returns>is using https or not.</returns>
        private static bool IsUsingHttps(HttpContextBase httpContext)
        {
            if (httpContext == null || httpContext.Request == null)
            {
                return false;
            }

            var routingSettings = ServiceLocation.GetInstanceOrDefault<RoutingSettings>();
            if (routingSettings == null)
            {
                return false;
            }

            // Gateway is hosted in an https environment if the routing setting base URL is https.
            Uri hostBaseUrl;
            if (!Uri.TryCreate(routingSettings.HostBaseUrl, UriKind.Absolute, out hostBaseUrl) ||
                !hostBaseUrl.Scheme.Equals(Uri.UriSchemeHttps))
            {
                return false;
            }

            // A client is using https if:
            // It doesn't tell whether it is or not via the predefined custom header,
            // or it tells definitively it is using https via the custom header.
            string reportedHttps = httpContext.Request.Headers[ClientHttpsHeaderName];
            return string.IsNullOrEmpty(reportedHttps) ||
                   reportedHttps.Equals("Yes", StringComparison.OrdinalIgnoreCase);
        }
        #endregion

        #region SelfServiceAccountManagementConversation

        public SelfServiceAccountManagementConversation(FormsTemplateEngine templateEngine, IExplicit explicitBL, ISelfServiceAccountManagerFactory selfServiceAccountManagementFactory, IClaimsPrincipal userPrincipal, IEnumerable<CultureInfo> cultures, IEnumerable<string> requiredCredentialTypes = null, IEnumerable<string> requiredLabelTypes = null)
            : base(templateEngine, explicitBL, selfServiceAccountManagementFactory, cultures, requiredCredentialTypes ?? SelfServiceAccountManagerBase.CredentialTypes, requiredLabelTypes ?? SelfServiceAccountManagerBase.LabelTypes)
        {
            if (userPrincipal == null)
            {
                throw new ArgumentNullException("userPrincipal");
            }
            this.UserPrincipal = userPrincipal;
        }
        #endregion SelfServiceAccountManagementConversation

        #region Start

        /// <summary>
        /// Start the conversation.
        /// </summary>
        /// <param name="postbackUrl">postback url.</param>
        /// <param name="cancelUrl">cancel url.</param>
        /// <param name="httpContext">HttpContext.</param>
        /// <returns>a form result object.</returns>
        public override FormResult Start(string postbackUrl, string cancelUrl, HttpContextBase httpContext)
        {
            if (string.IsNullOrEmpty(postbackUrl))
            {
                throw new ArgumentNullException("postbackUrl");
            }
            if (string.IsNullOrEmpty(cancelUrl))
            {
                throw new ArgumentNullException("cancelUrl");
            }

            if (!IsUsingHttps(httpContext))
            {
                FormsProtocolTracer.WriteVerbose("AccountManagement: only clients using https can use account self-service");
                CurrentForm = new SelfServiceAccountManagementFailureForm(
                    TemplateEngine,
                    Cultures,
                    ExplicitFormsMessages.HttpsRequiredForAccountSelfServiceKey,
                    postbackUrl,
                    cancelUrl);
                return FormResult.Pending;
            }

            return base.Start(postbackUrl, cancelUrl, httpContext);
        }
        #endregion Start

        #region GetInitialForm

        /// <summary zh-CN="获取初始表单" en-US="gets initial form">
        /// get the initial form.
        /// </summary>
        /// <returns>an IForm object.</returns>
        protected override IForm GetInitialForm()
        {
            if (!this.Explicit.AccountManagementPolicy.ResetPasswordAllowed
                && !this.Explicit.AccountManagementPolicy.UnlockAccountAllowed)
            {
                FormsProtocolTracer.WriteVerbose("AccountManagement: account self-service feature has been disabled");
                return new FailureForm(TemplateEngine, Cultures, null, null, ExplicitFormsMessages.ChangePasswordFailedErrorTextKey);
            }

            // Setup the default task to perform.
            SelfServiceAccountManager.CurrentTask = "enrollment";

            // Get the user object to present to the account management UI.
            var userInfo = string.IsNullOrWhiteSpace(UserPrincipal.Name) ? null : UserInfo.Parse(UserPrincipal.Name);
            var form = SelfServiceAccountManager.GetFirstForm(userInfo, this.Endpoint, this.CancelEndpoint);
            if (form == null)
            {
                FormsProtocolTracer.WriteVerbose("AccountManagement: can't get the first account management form");
                CurrentForm = new FailureForm(TemplateEngine, Cultures, null, null, ExplicitFormsMessages.SelfServiceAccountManagementFormNotCreatedKey);
            }
            else
            {
                CurrentForm = form;
            }

            return CurrentForm;
        }
        #endregion GetInitialForm
    }
}
