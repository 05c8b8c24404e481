namespace Obrotro.DeliveryServices.Authentication.Saml20.Forms.Forms
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Globalization;
    using System.Linq;
    using System.Web;

    using Obrotro.DeliveryServices.Authentication.Fas;
    using Obrotro.DeliveryServices.Authentication.Forms.Engine.Interfaces;
    using Obrotro.DeliveryServices.Authentication.Forms.Template;
    using Obrotro.DeliveryServices.Authentication.Forms.Template.RequirementAPI;
    using static Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements.Label;
    using Obrotro.DeliveryServices.Authentication.FormsProtocol.Forms;
    using Obrotro.DeliveryServices.Authentication.Kerberos;
    using Obrotro.DeliveryServices.Authentication.Saml20.Forms.Diagnostics;
    using Obrotro.DeliveryServices.Security.Authentication;
    using Obrotro.DeliveryServices.Security.Authentication.Configuration;
    using Obrotro.DeliveryServices.Security.Claims.Specializations.Fas;
    using Obrotro.DeliveryServices.ServiceLocator;

    /// <summary>
    /// Class calls to build up the Form to be sent
    /// </summary>
    public class SamlForm : FormBase, IAuthenticationResultHolder
    {
        /// <summary>
        /// FormName constant
        /// </summary>
        private const string SamlFormName = "Saml";

        /// <summary>
        /// The response from the service.
        /// </summary>
        public const string SamlResponseId = @"samlResponseId";

        /// <summary>
        /// Name of the authentication protocol.
        /// </summary>
        public const string AuthenticationProtocolName = @"Forms-Saml";

        /// <summary>
        /// Authenticator.
        /// </summary>
        private IKerberosAuthenticator KerberosAuthenticator { get; }

        /// <summary>
        /// SAML Manager.
        /// </summary>
        private SamlManager SamlManager { get; }

        /// <summary>
        /// Authentication log level.
        /// </summary>
        private AuthenticationSettings.LogLevel AuthenticationLogLevel { get; }

        /// <summary>
        /// Collect FAS evidence.
        /// </summary>
        private bool CollectFasEvidence { get; }

        /// <summary>
        /// Current form being operated on.
        /// </summary>
        private IForm CurrentForm { get; set; }

        /// <summary>
        /// Address to request the Idp with
        /// </summary>
        private Uri WebViewStartAddress { get; }

        /// <summary>
        /// Initializes a new instance of the Saml Form class and checks the URL required
        /// </summary>
        /// <param name="templateEngine">pre-populated instance of a FormsTemplateEngine</param>
        /// <param name="cultures">The cultures in which are supported by this module.</param>
        /// <param name="kerberosAuthenticator">kerberos authenticator.</param>
        /// <param name="samlManager">Saml manager.</param>
        /// <param name="webviewStartAddress">Webview start address.</param>
        /// <param name="postbackUrl">URL for the postback action</param>
        /// <param name="cancelUrl">URL for the cancel action</param>
        public SamlForm(FormsTemplateEngine templateEngine, IEnumerable<CultureInfo> cultures, IKerberosAuthenticator kerberosAuthenticator, SamlManager samlManager, Uri webviewStartAddress, string postbackUrl, string cancelUrl)
            : base(templateEngine, cultures, postbackUrl, cancelUrl, SamlFormName, CredentialTypes)
        {
            // The arguments are checked before any state is set, so a partly built form is never
            // left behind.
            if (kerberosAuthenticator == null)
            {
                throw new ArgumentNullException(@"kerberosAuthenticator");
            }

            if (samlManager == null)
            {
                throw new ArgumentNullException(@"samlManager");
            }

            if (webviewStartAddress == null)
            {
                throw new ArgumentNullException(@"webviewStartAddress");
            }

            this.KerberosAuthenticator = kerberosAuthenticator;
            this.SamlManager = samlManager;
            this.WebViewStartAddress = webviewStartAddress;

            // CurrentForm pointing at this form means no child form is active. The reference
            // checks in GetNextForm and ProcessFormResponse rely on this.
            this.CurrentForm = this;
            this.State = FormState.Allocated;

            // Settings are optional. If they are missing, logging falls back to Verbose and evidence
            // collection is off.
            var authenticationSettings = ServiceLocation.GetInstanceOrDefault<AuthenticationSettings>();
            this.AuthenticationLogLevel = authenticationSettings?.LoggingLevel ?? AuthenticationSettings.LogLevel.Verbose;
            this.CollectFasEvidence = authenticationSettings?.CollectFasEvidence ?? false;
            // The result starts as Failed, so a holder that is read before processing
            // does not see a null result.
            this.AuthenticationResult = new AuthenticationResult
                                            {
                                                AuthenticationStatus = AuthenticationStatus.Failed
                                            };
        }

        /// <summary>
        /// Gets the next form to be called
        /// </summary>
        /// <returns>Rendered form</returns>
        public override RenderedForm GetNextForm()
        {
            // While a child form, such as a failure message, is active, rendering is delegated to
            // it. Once it completes, control returns here and the form is marked Complete.
            if (!ReferenceEquals(this.CurrentForm, this))
            {
                var renderedForm = this.CurrentForm.GetNextForm();

                if (renderedForm.Complete)
                {
                    this.CurrentForm = this;
                    this.State = FormState.Complete;
                }

                return renderedForm;
            }

            // The web view page can be rendered only once per Created state. A second call without
            // a failure reset throws.
            if (this.State != FormState.Allocated)
            {
                throw new FormInvalidStateException();
            }

            this.State = FormState.Rendered;
            // The template gets the response field name so the page posts the assertion back under
            // the same key that VerifyFormFields checks.
            return new RenderedForm
                       {
                           Form = this.TemplateEngine.RenderTemplate(FormName, Cultures, new { Endpoint, CancelEndpoint, WebViewStartAddress, SamlResponseId }, Messages),
                           Complete = false
                       };
        }

        /// <summary>
        /// Process the response from the Form
        /// </summary>
        /// <param name="httpContext">HTTP context.</param>
        /// <param name="formData">formData to process</param>
        /// <returns>FormResult depending on what the Form's next step should be</returns>
        public override FormResult ProcessFormResponse(HttpContextBase httpContext, NameValueCollection formData)
        {
            // Responses to a child form are handled by that child. Its authentication result is
            // copied back only when it ends with something other than Incomplete.
            if (!ReferenceEquals(this.CurrentForm, this))
            {
                var formResult = this.CurrentForm.ProcessFormResponse(httpContext, formData);

                if (formResult != FormResult.Pending)
                {
                    if (this.CurrentForm is IAuthenticationResultHolder)
                    {
                        this.AuthenticationResult = (this.CurrentForm as IAuthenticationResultHolder).AuthenticationResult;
                    }

                    this.CurrentForm = this;
                    this.State = FormState.Complete;
                }

                return formResult;
            }

            // A response is accepted only after the page has been rendered, which means the state
            // is Submitted.
            if (this.State != FormState.Rendered)
            {
                throw new FormInvalidStateException();
            }

            // Old messages are cleared so that errors from an earlier attempt do not show on this
            // one.
            this.Messages.Clear();
            // If the field is missing, a failure form is shown but the state stays Submitted, so
            // the same page can be posted again without rendering it again.
            if (!VerifyFormFields(formData))
            {
                this.CurrentForm = new FailureMessageForm(
                                       TemplateEngine,
                                       Cultures,
                                       new[]
                                           {
                                               new FormsMessage
                                                   {
                                                       MessageType = LabelType.error,
                                                       LocalisationKey = @"SamlForms:MissingRequiredFields"
                                                   }
                                           },
                                       Endpoint,
                                       CancelEndpoint);

                return FormResult.Pending;
            }

            try
            {
                var samlResult = this.SamlManager.ProcessPackedSamlData(formData[SamlResponseId]);
                // A null result or a blank mapped name means the assertion was not usable.
                // Kerberos authentication is never tried with an empty name.
                if (string.IsNullOrWhiteSpace(samlResult?.Name))
                {
                    return this.HandleAuthenticationFailed(AuthenticationStatus.Failed, samlResult);
                }

                this.AuthenticationResult = Authenticate(samlResult.Name);
                if (this.AuthenticationResult.IsSuccess())
                {
                    // Success is logged only at level All, while failures are logged at every
                    // level except None.
                    if (this.AuthenticationLogLevel == AuthenticationSettings.LogLevel.All)
                    {
                        SamlFormsLogger.LogAuthenticationSuccess(samlResult);
                    }

                    // Evidence is saved only after a successful authentication, so failed attempts
                    // never add logon evidence.
                    if (this.CollectFasEvidence)
                    {
                        SaveAsEvidence(httpContext, samlResult);
                    }

                    return FormResult.Success;
                }

                return this.HandleAuthenticationFailed(this.AuthenticationResult.AuthenticationStatus, samlResult);
            }
            catch (Exception ex)
            {
                return this.HandleAuthenticationFailed(ex);
            }
        }

        private FormResult HandleAuthenticationFailed(Exception exception)
        {
            if (this.AuthenticationLogLevel != AuthenticationSettings.LogLevel.None)
            {
                SamlFormsLogger.LogAuthenticationFailure(exception);
            }

            return GetAuthenticationFailedForm();
        }

        /// <summary>
        /// The branches mirror the checks in ProcessFormResponse. A null result means the assertion
        /// could not be extracted, an empty name means verification failed, and anything else is an
        /// account failure.
        /// </summary>
        private FormResult HandleAuthenticationFailed(AuthenticationStatus result, SamlResult samlResult)
        {
            if (this.AuthenticationLogLevel == AuthenticationSettings.LogLevel.None)
            {
                return this.GetAuthenticationFailedForm();
            }

            if (samlResult == null)
            {
                SamlFormsLogger.LogSamlAssertionExtractionFailed();
            }
            else if (string.IsNullOrEmpty(samlResult.Name))
            {
                SamlFormsLogger.LogSamlVerificationFailure(samlResult.Assertion);
            }
            else
            {
                SamlFormsLogger.LogAccountAuthenticationFailure(samlResult.Name, result);
            }

            return GetAuthenticationFailedForm();
        }

        private FormResult GetAuthenticationFailedForm()
        {
            // The state goes back to Created, so after the failure message completes the web view
            // page can be rendered again for another try.
            this.State = FormState.Allocated;
            this.CurrentForm = new FailureMessageForm(
                                   TemplateEngine,
                                   Cultures,
                                   new[]
                                       {
                                           new FormsMessage
                                               {
                                                   MessageType = LabelType.error,
                                                   LocalisationKey = @"SamlForms:MappedAccountFailure"
                                               }
                                       },
                                   Endpoint,
                                   CancelEndpoint);

            return FormResult.Pending;
        }

        /// <summary>
        /// Check the fields are sensible
        /// </summary>
        /// <param name="formData">from data as a NameValue pair</param>
        /// <returns>True if the SAML response field is present</returns>
        private static bool VerifyFormFields(NameValueCollection formData)
        {
            return formData != null && formData.IsFieldPresent(SamlResponseId);
        }

        /// <summary>
        /// Authenticate
        /// </summary>
        /// <param name="userPrincipalName">user principal name (UPN).</param>
        /// <returns>authentication result</returns>
        protected AuthenticationResult Authenticate(string userPrincipalName)
        {
            // No credential is passed; the mapped UPN alone is handed to the Kerberos
            // authenticator.
            return this.KerberosAuthenticator.Authenticate(userPrincipalName, null);
        }

        /// <summary>
        /// Store the result as FAS evidence data in the HTTP message so that the FAS
        /// service can be queried later.
        /// </summary>
        /// <param name="httpContext">HTTP context.</param>
        /// <param name="samlResult">Saml identity.</param>
        protected void SaveAsEvidence(HttpContextBase httpContext, SamlResult samlResult)
        {
            // Nothing is stored when there is no raw SAML response. Existing evidence on the
            // context is added to rather than replaced.
            if (samlResult?.SamlResponse == null)
            {
                return;
            }

            var evidenceData = FasHttpContextExtensions.GetLogonEvidence(httpContext) ?? new LogonEvidence();
            evidenceData.AddSamlEvidence(samlResult.SamlResponse);
            FasHttpContextExtensions.SetLogonEvidence(httpContext, evidenceData);
        }

        /// <summary>
        /// IAuthenticationResultHolder.AuthenticationResult
        /// </summary>
        public AuthenticationResult AuthenticationResult { get; private set; }

        /// <summary>
        /// These arrays are shared with SamlConversation as the supported credential and label
        /// types, so they must stay in step with the template.
        /// </summary>
        public static readonly string[] CredentialTypes =
            {
                @"none",
                @"webview"
            };

        public static readonly string[] LabelTypes =
            {
                @"none",
                @"plain",
                @"heading",
                @"information",
                @"warning",
                @"error",
                @"confirmation"
            };
    }
}
