/*
 * Runs the shared two-step flow for cloud sign-in through an embedded web view. First it renders a
 * page that opens the web view and posts its response back, then it turns that response into an
 * AuthenticationResult. Subclasses supply ProcessWebViewResponse and may override the
 * failure-status and success hooks. State and CurrentForm form a small state machine: Incomplete,
 * then Rendered after GetNextForm. On failure CurrentForm switches to a FailureMessageForm, and
 * both public entry points delegate to it until it finishes and control returns here with State
 * Complete. Callers alternate GetNextForm and ProcessFormResponse, in that order.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Web;

using Obrotro.DeliveryServices.Authentication.Cloud.Forms.Conversation;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.Diagnostics;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.IdentityService;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Forms;
using Obrotro.DeliveryServices.Authentication.Forms.Engine.Interfaces;
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using Obrotro.DeliveryServices.Authentication.Forms.Template.RequirementAPI;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Security.Authentication.Configuration;
using Obrotro.DeliveryServices.ServiceLocator;

using LabelType = Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements.Label.LabelType;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.Forms
{
    public abstract class CloudWebViewForm : FormBase, IAuthenticationResultHolder
    {
        protected const string CloudSamlFormName = "CloudWebView";
        /// <summary>
        /// Name of the form field that carries the web view response. It is passed to the template
        /// as responseId and read back from the posted data, so both sides rely on this one value.
        /// </summary>
        public const string WebViewResponseId = "webviewResponseId";

        protected readonly IIdentityService IdentityService;
        protected readonly AuthenticationSettings.LogLevel AuthenticationLogLevel;
        protected readonly Uri WebViewStartAddress;

        /// <summary>
        /// Starts as Failed, so a holder read before a successful response reports failure. It is
        /// replaced by the subclass result or by a delegated form's result.
        /// </summary>
        public AuthenticationResult AuthenticationResult { get; protected set; }

        /// <summary>
        /// Either this form or a FailureMessageForm it has handed control to; while it is not this,
        /// both public entry points just forward to it.
        /// </summary>
        protected IForm CurrentForm { get; set; }

        protected abstract AuthenticationResult ProcessWebViewResponse(string response);

        protected CloudWebViewForm(
            FormsTemplateEngine templateEngine,
            IEnumerable<CultureInfo> cultures,
            IIdentityService identityService,
            Uri webviewStartAddress,
            string postbackUrl,
            string cancelUrl)
            : base(templateEngine, cultures, postbackUrl, cancelUrl, CloudSamlFormName, CloudWebViewConversation.CredentialTypes)
        {
            if (identityService == null) throw new ArgumentNullException("identityService");

            if (webviewStartAddress == null) throw new ArgumentNullException("webviewStartAddress");

            IdentityService = identityService;
            WebViewStartAddress = webviewStartAddress;

            CurrentForm = this;
            State = FormState.Incomplete;

            var authenticationSettings = ServiceLocation.GetInstanceOrDefault<AuthenticationSettings>();

            // A missing settings registration falls back to failure logging, so failures are still
            // logged while success, which needs Verbose, is not.
            AuthenticationLogLevel = authenticationSettings != null ? authenticationSettings.LoggingLevel : AuthenticationSettings.LogLevel.Failures; // where log level is not configured, default to Basic level

            AuthenticationResult = new AuthenticationResult { AuthenticationStatus = AuthenticationStatus.Failed };
        }

        public override RenderedForm GetNextForm()
        {
            if (CurrentForm != this)
            {
                var nextForm = CurrentForm.GetNextForm();

                // Once the delegated form reports completion, control returns here and the whole
                // form is marked Complete. A later GetNextForm on this form then throws, because
                // State is no longer Incomplete.
                if (nextForm.Complete)
                {
                    CurrentForm = this;
                    State = FormState.Complete;
                }

                return nextForm;
            }
            // Rendering is only allowed from Incomplete, so calling twice without a posted
            // response in between throws.
            if (State != FormState.Incomplete)
            {
                throw new FormInvalidStateException();
            }

            State = FormState.Rendered;

            return new RenderedForm
            {
                Form = TemplateEngine.RenderTemplate(FormName, Cultures, new { Postback = Endpoint, CancelEndpoint, signinRedirectUrl = WebViewStartAddress , responseId = WebViewResponseId}, Messages),
                Complete = false
            };
        }


        public override FormResult ProcessFormResponse(HttpContextBase httpContext, NameValueCollection formData)
        {
            if (CurrentForm != this)
            {
                var result = CurrentForm.ProcessFormResponse(httpContext, formData);

                // Pending means the delegated form needs another round. Any other result ends the
                // delegation, and if the form holds an authentication result, that result replaces
                // this one.
                if (result != FormResult.Pending)
                {
                    if (CurrentForm is IAuthenticationResultHolder)
                    {
                        AuthenticationResult = (CurrentForm as IAuthenticationResultHolder).AuthenticationResult;
                    }

                    CurrentForm = this;
                    State = FormState.Complete;
                }

                return result;
            }

            // A response is only accepted after this form was rendered.
            if (State != FormState.Rendered)
            {
                throw new FormInvalidStateException();
            }

            Messages.Clear();

            // Missing form data or a missing field shows a missing-fields message instead of a
            // failed sign-in. Pending tells the caller to fetch the next form, which will be that
            // message.
            if (!VerifyFormFields(formData))
            {
                CurrentForm = new FailureMessageForm(
                    TemplateEngine,
                    Cultures,
                    new[]{ new FormsMessage { MessageType = LabelType.error, LocalisationKey = "CloudForms:MissingRequiredFields" }},
                    Endpoint,
                    CancelEndpoint);

                return FormResult.Pending;
            }

            try
            {
                AuthenticationResult = ProcessWebViewResponse(formData[WebViewResponseId]);

                // A non-success status goes to the overridable status handler, which subclasses
                // use for logging.
                if (!AuthenticationResult.IsSuccess()) return HandleAuthenticationFailed(AuthenticationResult.AuthenticationStatus);

                var extendedUserInfo = AuthenticationResult.UserInfo as ExtendedUserInfo;
                // User info without directory attributes is wrapped in an ExtendedUserInfo filled
                // from GetDirectoryAttributes(false). Later consumers can then read attributes
                // whether or not the subclass supplied them.
                if (extendedUserInfo == null || extendedUserInfo.DirectoryAttributes == null || extendedUserInfo.DirectoryAttributes.Count == 0)
                {
                    AuthenticationResult.UserInfo = ExtendedUserInfo.Create(AuthenticationResult.UserInfo, AuthenticationResult.UserInfo.GetDirectoryAttributes(false));
                }

                // The success hook runs only at verbose logging.
                if (AuthenticationLogLevel == AuthenticationSettings.LogLevel.Verbose)
                {
                    LogAuthenticationSuccess();
                }

                return FormResult.Success;
            }
            catch (Exception ex)
            {
                // Any exception from processing or enrichment counts as a failed sign-in and is
                // logged unless logging is off.
                return HandleAuthenticationFailed(ex);
            }
        }

        protected FormResult HandleAuthenticationFailed(Exception exception)
        {
            if (AuthenticationLogLevel != AuthenticationSettings.LogLevel.None)
            {
                CloudFormsLogger.LogWebViewAuthenticationFailure(exception);
            }

            return GetAuthenticationFailedForm();
        }

        protected virtual FormResult HandleAuthenticationFailed(AuthenticationStatus result)
        {
            return GetAuthenticationFailedForm();
        }

        protected virtual void LogAuthenticationSuccess()
        {
        }

        /// <summary>
        /// Resets State to Incomplete and hands control to a failure message form. It returns
        /// Pending so the caller renders that form next; when that form completes, the whole form
        /// ends Complete.
        /// </summary>
        protected FormResult GetAuthenticationFailedForm()
        {
            State = FormState.Incomplete;

            CurrentForm = new FailureMessageForm(
                TemplateEngine,
                Cultures,
                new[] { new FormsMessage { MessageType = LabelType.error, LocalisationKey = "CloudForms:MappedAccountFailure" } },
                Endpoint,
                CancelEndpoint);

            return FormResult.Pending;
        }

        protected static bool VerifyFormFields(NameValueCollection formData)
        {
            // Only checks that the field exists; its content is left to ProcessWebViewResponse.
            return formData != null && formData.IsFieldPresent(WebViewResponseId);
        }

        /// <summary>
        /// Helpers for subclasses that verify an account by UPN or by SID through the identity
        /// service.
        /// </summary>
        protected AuthenticationResult AuthenticateUpn(string userPrincipalName)
        {
            return IdentityService.VerifyAccountByUpn(userPrincipalName);
        }

        protected AuthenticationResult AuthenticateSid(string securityIdentifier)
        {
            return IdentityService.VerifyAccountBySid(securityIdentifier);
        }
    }
}
