/*
 * Completes the web view sign-in for the Athena OIDC flow on top of CloudWebViewForm. The base
 * class renders the page, accepts the posted data and calls back into this class to turn the
 * posted response into an authentication result. It also calls back here to log failures and
 * success. The response is passed to AthenaOidcManager and run synchronously. The resulting
 * AthenaOidcResult is kept in OidcResult so the later logging hooks can report on the same
 * sign-in.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.Conversation;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.Diagnostics;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.IdentityService;
using Obrotro.DeliveryServices.Authentication.Forms.Engine.Interfaces;
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Security.Authentication.Configuration;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.Forms
{
    public class CloudAthenaForm : CloudWebViewForm
    {
        /// <summary>
        /// Does the OIDC processing of the posted web view response; the constructor rejects null,
        /// so it is always set.
        /// </summary>
        private readonly AthenaOidcManager _athenaManager;

        /// <summary>
        /// Holds the outcome of the latest ProcessWebViewResponse call. The logging hooks receive
        /// only a status, so they read the account name or full result from here. It is null until
        /// a response has been processed.
        /// </summary>
        private AthenaOidcResult OidcResult { get; set; }

        public CloudAthenaForm(
            FormsTemplateEngine templateEngine, 
            IEnumerable<CultureInfo> cultures, 
            IIdentityService identityService, 
            AthenaOidcManager athenaManager,
            Uri webviewStartAddress,
            string postbackUrl, 
            string cancelUrl) 
            : base(templateEngine, cultures, identityService, webviewStartAddress, postbackUrl, cancelUrl)
        {
            if (athenaManager == null) throw new ArgumentNullException("athenaManager");

            _athenaManager = athenaManager;

            OidcResult = null;
        }

        protected override AuthenticationResult ProcessWebViewResponse(string webViewResponse)
        {
            // Blocks on the manager's async call. A null outcome is replaced by a Failed result,
            // so after this line OidcResult is set and the base class sees a failure rather than a
            // null.
            OidcResult = AsyncHelper.RunSync(() => _athenaManager.ProcessWebViewResponse(webViewResponse)) ?? new AthenaOidcResult
            {
                AuthenticationResult = new AuthenticationResult
                {
                    AuthenticationStatus = AuthenticationStatus.Failed
                }
            };

            return OidcResult.AuthenticationResult;
        }

        protected override FormResult HandleAuthenticationFailed(AuthenticationStatus result)
        {
            // With logging off nothing is written, but the same failure form is still returned.
            if (AuthenticationLogLevel == AuthenticationSettings.LogLevel.None)
            {
                return GetAuthenticationFailedForm();
            }

            // With no recorded OIDC result there is no account name to report, so a resolution
            // failure is logged instead of a verification failure.
            if (OidcResult == null)
            {
                CloudFormsLogger.LogAthenaAccountResolutionFailed();
            }
            else
            {
                CloudFormsLogger.LogAthenaAccountVerificationFailure(OidcResult.Name, result);
            }


            return GetAuthenticationFailedForm();
        }

        protected override void LogAuthenticationSuccess()
        {
            // Only verbose logging writes the whole OIDC result.
            if (AuthenticationLogLevel == AuthenticationSettings.LogLevel.Verbose)
            {
                CloudFormsLogger.LogAthenaOidcAuthenticationSuccess(OidcResult);
            }
        }
    }
}
