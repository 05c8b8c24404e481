/*
 * Runs a username/password login conversation as a two-level state machine. UsernameState chooses
 * between the login path and a self-service account management task. CurrentForm holds either this
 * form or a sub-form, such as a failure message, a message box, a change-expired-password form or
 * a self-service form, and GetNextForm and ProcessFormResponse are passed to that sub-form. On the
 * login path, rendering moves State from Allocated to Rendered, and processing needs Rendered, so
 * render and process calls must alternate. Processing checks the posted fields, stores the
 * username, domain and save-credentials choice, then either starts self-service or calls Explicit
 * to authenticate. A failure either re-arms the form with field messages or swaps in a sub-form,
 * and AuthenticationResult stays InternalError until a result is stored.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Interfaces;
using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Conversations.Factories;
using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Forms.ChangePassword;
using Obrotro.DeliveryServices.Authentication.Forms.Engine.Interfaces;
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Forms;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Web.Route.Configuration;
using System.Web;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Authentication.Explicit.Core;
using Obrotro.DeliveryServices.Authentication.Forms.Template.RequirementAPI;

namespace Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Forms
{
    public class UsernamePasswordForm : FormBase, IAuthenticationResultHolder
    {
        /// <summary>
        /// Request header read by IsUsingHttps: when it is present, only the value "Yes" (in any
        /// letter case) counts as HTTPS.
        /// </summary>
        public const string ClientHttpsHeaderName = "X-Obrotro-IsUsingHTTPS";

        /// <summary>
        /// Authentication means the login form, or a sub-form it opened, handles requests;
        /// SelfServiceAccountManagementTask means requests go to the chain of forms produced by
        /// SelfServiceAccountManager.
        /// </summary>
        private enum UsernameFormState
        {
            Authentication,
            SelfServiceAccountManagementTask
        }

        private UsernameFormState UsernameState;

        public const string UsernamePasswordFormName = "UsernamePassword";

        /// <summary>
        /// Field ids are the names read from the posted form data and are also passed to the
        /// template, so the two must agree.
        /// </summary>
        public const string UsernameId = "username";
        /// <summary>
        /// Default values for the protected *SaveId properties; this class only passes them to the
        /// template and never reads them back from posted data.
        /// </summary>
        public const string DefaultUsernameSaveId = "UsernamePasswordForm-Username";

        public const string PasswordId = "password";
        public const string DefaultPasswordSaveId = "UsernamePasswordForm-Password";

        public const string DomainId = "domain";
        public const string DefaultDomainSaveId = "UsernamePasswordForm-Domain";

        public const string SaveCredentialsId = "saveCredentials";

        public const string LoginButtonId = "loginBtn";

        public const string SelfServiceAccountManagementButtonId = "link_selfServiceAccountManagementBtn";

        /// <summary>
        /// Passed to the base constructor as the credential types this form handles.
        /// </summary>
        public static readonly string[] CredentialTypes =
        {
            Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements.CredentialType.None,
            Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements.CredentialType.Username,
            Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements.CredentialType.Password,
            Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements.CredentialType.Domain,
            Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements.CredentialType.SaveCredentials
        };
        // NOTE: These label types need to match Forms.Template.Requirements.Label.LabelType
        public static readonly string[] LabelTypes =
        {
            "none",
            "plain",
            "heading",
            "information",
            "warning",
            "error",
            "confirmation"
        };

        /// <summary>
        /// The three display flags are set once in the constructor from Explicit.Settings and stay
        /// fixed for the life of the form.
        /// </summary>
        protected readonly bool DisplayDomainTextBox;
        protected readonly bool DisplayDomainComboBox;
        protected readonly bool DisplayUsernameAssistiveText;

        /// <summary>
        /// True only when a self-service manager was kept in the constructor; the template receives
        /// it to decide whether to show the self-service button.
        /// </summary>
        protected bool DisplaySelfServiceAccountManagement;

        protected readonly IExplicit Explicit;
        protected readonly bool AllowChangeExpiredPassword;

        /// <summary>
        /// Null when self-service was not allowed or no manager was given; every path that enters
        /// the self-service state checks it first.
        /// </summary>
        public SelfServiceAccountManagerBase SelfServiceAccountManager { get; private set; }

        protected IForm CurrentForm { get; set; } // Either this form or a sub-form we are currently talking to

        /// <summary>
        /// Maps each configured domain name to itself for the combo box; a name repeated in
        /// settings makes Dictionary.Add throw from the constructor.
        /// </summary>
        protected readonly Dictionary<string, string> Domains;

        protected bool SaveCredentialsValue { get; set; }
        protected string Username { get; set; }
        protected string SelectedDomain { get; set; }

        protected string UsernameSaveId { get; set; }
        protected string PasswordSaveId { get; set; }
        protected string DomainSaveId { get; set; }
        /// <summary>
        /// Throws ArgumentNullException when explicitBL is null. Domain display example:
        /// HideDomainField false with 0 domains gives the text box, and with 2 domains gives the
        /// combo box. HideDomainField true with exactly 1 domain shows neither control and no
        /// assistive text, while true with 0 or 2 domains shows the assistive text.
        /// </summary>
        public UsernamePasswordForm(
            FormsTemplateEngine templateEngine,
            IEnumerable<System.Globalization.CultureInfo> cultures,
            IExplicit explicitBL,
            SelfServiceAccountManagerBase selfServiceAccountManager,
            string postbackUrl,
            string cancelUrl,
            bool allowChangeExpiredPasswordIfConfigured = true,
            bool allowSelfServiceAccountManagementIfConfigured = true
            )
            : base(templateEngine, cultures, postbackUrl, cancelUrl, UsernamePasswordFormName, CredentialTypes)
        {
            if (explicitBL == null)
            {
                throw new ArgumentNullException("explicitBL");
            }

            Explicit = explicitBL;
            AllowChangeExpiredPassword = allowChangeExpiredPasswordIfConfigured;

            TraceHelper.Tracer.WriteVerbose("[UsernamePasswordForm] Self-service account management: Allow if configured: {0}, manager: {1}",
                allowSelfServiceAccountManagementIfConfigured, selfServiceAccountManager);
            // The manager is dropped when self-service is not allowed, so
            // DisplaySelfServiceAccountManagement and every later null check see it as missing.
            SelfServiceAccountManager = allowSelfServiceAccountManagementIfConfigured ? selfServiceAccountManager : null;
            DisplaySelfServiceAccountManagement = SelfServiceAccountManager != null;
            TraceHelper.Tracer.WriteVerbose("[UsernamePasswordForm] Display Self-service account management: {0}", DisplaySelfServiceAccountManagement);

            CurrentForm = this;
            State = FormState.Allocated;

            // Starts as InternalError so that a caller reading the result before a successful
            // login sees a failure.
            AuthenticationResult = new AuthenticationResult { AuthenticationStatus = AuthenticationStatus.InternalError };

            // Display domain if Hide Domain is set to False
            DisplayDomainTextBox = !Explicit.Settings.HideDomainField &&
                                   Explicit.Settings.Domains.Count == 0;

            DisplayDomainComboBox = !Explicit.Settings.HideDomainField &&
                                    Explicit.Settings.Domains.Count > 0;

            DisplayUsernameAssistiveText = Explicit.Settings.HideDomainField &&
                                           Explicit.Settings.Domains.Count != 1;

            SaveCredentialsValue = false;

            UsernameSaveId = DefaultUsernameSaveId;
            PasswordSaveId = DefaultPasswordSaveId;
            DomainSaveId = DefaultDomainSaveId;

            Domains = new Dictionary<string, string>();
            foreach (var dom in Explicit.Settings.Domains)
            {
                Domains.Add(dom, dom);
            }

            // Prefills the domain choice with the configured default until the user submits a
            // value.
            SelectedDomain = Explicit.Settings.DefaultDomain;

            UsernameState = UsernameFormState.Authentication;
        }

        /// <summary>
        /// Overload for callers without self-service: passes a null manager and false, so the
        /// self-service button is never offered.
        /// </summary>
        public UsernamePasswordForm(
            FormsTemplateEngine templateEngine, 
            IEnumerable<System.Globalization.CultureInfo> cultures,
            IExplicit explicitBL, 
            string postbackUrl, 
            string cancelUrl,
            bool allowChangeExpiredPasswordIfConfigured = true
            )
            : this(templateEngine, 
                    cultures, 
                    explicitBL,
                    null,
                    postbackUrl,
                    cancelUrl,
                    allowChangeExpiredPasswordIfConfigured, 
                    false)
        {
            
        }

        /// <summary>
        /// On the login path the call goes to GetNextAuthenticationForm. Otherwise the self-service
        /// sub-form renders, and once it reports Complete the conversation returns to the login
        /// path and renders the login form within the same call.
        /// </summary>
        public override RenderedForm GetNextForm()
        {
            if (UsernameState == UsernameFormState.Authentication)
            {
                return GetNextAuthenticationForm();
            }

            var renderedForm = CurrentForm.GetNextForm();

            if (renderedForm.Complete)
            {
                CurrentForm = this;
                UsernameState = UsernameFormState.Authentication;

                return GetNextAuthenticationForm();
            }

            return renderedForm;
        }

        /// <summary>
        /// On the login path the call goes to ProcessAuthenticationFormResponse. Otherwise the
        /// posted data goes to the current self-service form, and its result decides whether the
        /// chain moves on or returns to login.
        /// </summary>
        public override FormResult ProcessFormResponse(HttpContextBase httpContext, NameValueCollection formData)
        {
            if (UsernameState == UsernameFormState.Authentication)
            {
                return ProcessAuthenticationFormResponse(httpContext, formData);
            }

            var result = CurrentForm.ProcessFormResponse(httpContext, formData);

            if (UsernameState == UsernameFormState.SelfServiceAccountManagementTask)
            {
                switch (result)
                {
                    case FormResult.Success:
                        {
                            // On success the manager is asked for the next form after the one that
                            // just finished. A non-null form becomes current with State reset to
                            // Allocated, and the result stays Pending.
                            var nextForm = SelfServiceAccountManager.GetNextForm(CurrentForm, Endpoint, CancelEndpoint);
                            if (nextForm != null)
                            {
                                CurrentForm = nextForm;
                                State = FormState.Allocated;

                                return FormResult.Pending;
                            }
                        
                            // No next form means the self-service chain has ended: control returns
                            // to the login form, re-armed as Allocated so it can be rendered
                            // again.
                            CurrentForm = this;
                            UsernameState = UsernameFormState.Authentication;
                            State = FormState.Allocated;
                        
                            return FormResult.Pending;
                        }

                    // Failure or cancellation of a self-service step does not end the
                    // conversation; the user returns to a fresh login form and the result is
                    // Pending.
                    case FormResult.Failure:
                    case FormResult.Cancelled:
                        CurrentForm = this;
                        UsernameState = UsernameFormState.Authentication;
                        State = FormState.Allocated;
                        return FormResult.Pending;

                    case FormResult.Pending:
                        return result;

                    // Any other result is reported as Failure.
                    default:
                        return FormResult.Failure;
                }
            }

            return result;
        }

        protected virtual RenderedForm GetNextAuthenticationForm()
        {
            // When the sub-form reports completion, this form also becomes Complete and reclaims
            // CurrentForm; the sub-form's rendered output is still returned.
            if (!ReferenceEquals(CurrentForm, this)) // Talking to another form.
            {
                var renderedForm = CurrentForm.GetNextForm();
                if (renderedForm.Complete)
                {
                    CurrentForm = this;
                    State = FormState.Complete;
                }

                return renderedForm;
            }

            // Only an Allocated form may render; ProcessAuthenticationFormResponse later needs
            // Rendered, and each failure path that re-shows the login form resets the state to
            // Allocated.
            if (State != FormState.Allocated)
            {
                throw new FormInvalidStateException();
            }

            State = FormState.Rendered;

            // Anonymous object whose property names are what the template sees; Username,
            // SelectedDomain and SaveCredentials carry the last submitted values, and
            // AssistiveTextKey is null when no assistive text is shown.
            var fields = new
            {
                PostbackUrl = Endpoint,
                CancelUrl = CancelEndpoint,
                AssistiveTextKey = GetAssistiveTextKey(),
                DisplayDomainTextbox = DisplayDomainTextBox,
                DisplayDomainComboBox = DisplayDomainComboBox,
                DisplaySelfServiceAccountManagement = DisplaySelfServiceAccountManagement,
                Domains = Domains,
                SelectedDomain = SelectedDomain,
                SaveCredentials = SaveCredentialsValue,
                Username = Username,
                UsernameId = UsernameId,
                UsernameSaveId = UsernameSaveId,
                PasswordId = PasswordId,
                PasswordSaveId = PasswordSaveId,
                DomainId = DomainId,
                DomainSaveId = DomainSaveId,
                SaveCredentialsId = SaveCredentialsId,
                ButtonLoginId = LoginButtonId,
                ButtonSelfServiceAccountManagementId = SelfServiceAccountManagementButtonId
            };

            var next = new RenderedForm
            {
                Form = TemplateEngine.RenderTemplate(FormName, Cultures, fields, Messages),
                Complete = false
            };

            return next;
        }

        /// <summary>
        /// Handles a posted login form or passes the data to an active sub-form. Successful login
        /// returns Success; any step that needs another screen returns Pending with CurrentForm or
        /// State set for the next GetNextForm call.
        /// </summary>
        protected virtual FormResult ProcessAuthenticationFormResponse(HttpContextBase httpContext, NameValueCollection formData)
        {
            // verify formdata contains needed fields. Needed fields correspond to visible fields
            // username and password always visible. Domain if combobox or textbox

            if (!ReferenceEquals(CurrentForm, this)) // Talking to another form.
            {
                var result = CurrentForm.ProcessFormResponse(httpContext, formData);

                // A message box that succeeds, such as the HTTPS-required notice, sends the user
                // back to a fresh login form instead of ending the conversation.
                if (CurrentForm is MessageBox)
                {
                    if (result == FormResult.Success)
                    {
                        CurrentForm = this;
                        State = FormState.Allocated;
                        return FormResult.Pending;
                    }
                }

                // Any other finished sub-form ends the conversation: its AuthenticationResult is
                // copied when it exposes one, and this form becomes Complete.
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
            // The posted data must answer a login form this instance rendered; any other state
            // throws.
            if (State != FormState.Rendered)
            {
                throw new FormInvalidStateException();
            }

            // Clears messages from the previous attempt so they do not appear again on the next
            // render.
            Messages.Clear();

            // Missing fields switch to a failure form and return Pending; State stays Rendered
            // while that form is current.
            if (!VerifyFormFields(formData))
            {
                CurrentForm = CreateFailureForm(ExplicitFormsMessages.MissingRequiredFieldsKey);

                return FormResult.Pending;
            }

            Username = formData[UsernameId];
            var password = formData[PasswordId];

            // With the domain field hidden, any posted domain value is ignored and null is passed
            // to authentication.
            SelectedDomain = Explicit.Settings.HideDomainField ? null : formData[DomainId];

            GetSaveCredentials(formData[SaveCredentialsId]);

            // The self-service button is checked after the username and domain are stored, so the
            // self-service flow can use what the user typed; password authentication is skipped.
            if (formData.IsFieldPresent(SelfServiceAccountManagementButtonId))
            {
                return StartSelfServiceAccountManagement(httpContext);
            }

            try
            {

                var result = Authenticate(Username, SelectedDomain, password);

                // An expired password counts as success when changing it here is not allowed: the
                // FailedChangeExpiredSecret result is stored and Success returned, so the caller
                // gets that status in AuthenticationResult.
                if (result.IsSuccess() || (!AllowChangeExpiredPassword && (result.AuthenticationStatus == AuthenticationStatus.FailedChangeExpiredSecret)))
                {
                    // Authentication success.

                    AuthenticationResult = result;

                    return FormResult.Success;
                }

                return HandleAuthenticationFailed(result.AuthenticationStatus, Username, SelectedDomain);
            }
            catch (ExplicitAuthenticationException e)
            {
                // Only ExplicitAuthenticationException is caught and reported to the user as
                // InternalError; other exceptions propagate to the caller.
                TraceHelper.Tracer.WriteVerbose("[ExplicitAuthenticationForm] Error from authenticate call: {0}", e);
                return HandleAuthenticationFailed(AuthenticationStatus.InternalError);
            }
        }

        /// <summary>
        /// Starts self-service only when a manager exists and the request counts as HTTPS; each
        /// refusal shows a message form and returns Pending without changing UsernameState.
        /// </summary>
        protected virtual FormResult StartSelfServiceAccountManagement(HttpContextBase httpContext)
        {
            if (SelfServiceAccountManager == null)
            {
                CurrentForm = CreateFailureForm(ExplicitFormsMessages.MissingSelfServiceAccountManagementFormFactoryKey);
                return FormResult.Pending;
            }

            if (!IsUsingHttps(httpContext))
            {
                CurrentForm = new MessageBox(TemplateEngine, Cultures, ExplicitFormsMessages.HttpsRequiredForAccountSelfServiceKey, MessageBox.Icon.Error, Endpoint, CancelEndpoint, null);

                return FormResult.Pending;
            }

            try
            {
                // May be null when the username is blank or cannot be parsed; it is still passed
                // to the manager.
                var currentUser = TryGetUserInfo(Username, SelectedDomain);

                var nextForm = SelfServiceAccountManager.GetFirstForm(currentUser, Endpoint, CancelEndpoint);
                if (nextForm == null)
                {
                    CurrentForm = CreateFailureForm(ExplicitFormsMessages.SelfServiceAccountManagementFormNotCreatedKey);
                }
                else
                {
                    // Enters the self-service state only once a first form exists, so a null form
                    // leaves the conversation on the login path with a failure form.
                    UsernameState = UsernameFormState.SelfServiceAccountManagementTask;
                    CurrentForm = nextForm;
                }

                return FormResult.Pending;
            }
            catch (Exception)
            {
                // Any exception from parsing or form creation becomes the same not-created failure
                // form.
                CurrentForm = CreateFailureForm(ExplicitFormsMessages.SelfServiceAccountManagementFormNotCreatedKey);
                return FormResult.Pending;
            }
        }

        /// <summary>
        /// A null, empty or whitespace key falls back to UnknownFailureTextKey; the form shows that
        /// single error message and uses this form's endpoints.
        /// </summary>
        protected IForm CreateFailureForm(string localisationKey)
        {
            localisationKey = string.IsNullOrWhiteSpace(localisationKey)
                ? ExplicitFormsMessages.UnknownFailureTextKey
                : localisationKey;

            return new FailureMessageForm(TemplateEngine, Cultures,
                    new[]
                    {
                        new FormsMessage
                        {
                            MessageType = Label.LabelType.error,
                            LocalisationKey = localisationKey
                        }
                    }, Endpoint, CancelEndpoint);
        }

        /// <summary>
        /// Empty or missing input gives false; otherwise the value counts only when bool.TryParse
        /// reads it as true, so "true" or "True" gives true, while "on" or "1" gives false.
        /// </summary>
        protected void GetSaveCredentials(string saveCredentials)
        {
            if (string.IsNullOrEmpty(saveCredentials))
            {
                SaveCredentialsValue = false;
                return;
            }

            bool collected;

            SaveCredentialsValue = bool.TryParse(saveCredentials, out collected) && collected;
        }

        /// <summary>
        /// Chooses between opening a sub-form and re-arming the login form with field messages.
        /// Every path returns Pending.
        /// </summary>
        protected virtual FormResult HandleAuthenticationFailed(AuthenticationStatus result, string username = null, string domain = null)
        {
            // If we are configured to allow changing expired passwords and the password has expired, show the change password form.

            if (AllowChangeExpiredPassword && result == AuthenticationStatus.FailedChangeExpiredSecret)
            {
                // The change-password form takes over as CurrentForm; State is left as Rendered,
                // and GetNextAuthenticationForm later passes rendering to this sub-form.
                CurrentForm = new ChangeExpiredPasswordForm(
                    TemplateEngine,
                    Cultures,
                    Explicit,
                    Endpoint,
                    CancelEndpoint
                    );

                return FormResult.Pending;
            }

            // The localisation key is the resource bundle prefix followed by the enum member name,
            // so AuthenticationStatus.Failed gives ResourceBundle + "Failed".
            var localisationKey = ExplicitCoreMessages.ResourceBundle + Enum.GetName(typeof (AuthenticationStatus), result);

            // Re-arms rendering for the cases below that add a message and keep this form current.
            State = FormState.Allocated;

            switch (result)
            {
                // Plain failure stays on the login form and attaches the message to the username
                // field.
                case AuthenticationStatus.Failed:
                    Messages.Add(new FormsMessage
                    {
                        MessageType = Label.LabelType.error,
                        LocalisationKey = localisationKey,
                        FieldIds = new[] { UsernameId }
                    });
                    break;

                case AuthenticationStatus.InternalError:
                    Messages.Add(new FormsMessage
                    {
                        MessageType = Label.LabelType.error,
                        LocalisationKey = localisationKey
                    });
                    break;

                // A disabled account flags both username and domain, or only the username when the
                // domain field is hidden.
                case AuthenticationStatus.FailedAccountDisabled:
                    Messages.Add(new FormsMessage
                    {
                        MessageType = Label.LabelType.error,
                        LocalisationKey = localisationKey,
                        FieldIds = Explicit.Settings.HideDomainField ? new[] { UsernameId } : new[] { UsernameId, DomainId }
                    });
                    break;

                // Marks one field: the domain, or the username when the domain field is hidden.
                case AuthenticationStatus.FailedAccountExpired:
                case AuthenticationStatus.FailedOutsideLoginHours:
                    Messages.Add(new FormsMessage
                    {
                        MessageType = Label.LabelType.error,
                        LocalisationKey = localisationKey,
                        FieldIds = new[] { Explicit.Settings.HideDomainField ? UsernameId : DomainId }
                    });
                    break;

                case AuthenticationStatus.FailedSecretExpired:
                    Messages.Add(new FormsMessage
                    {
                        MessageType = Label.LabelType.error,
                        LocalisationKey = localisationKey,
                        FieldIds = new[] { PasswordId }
                    });
                    break;

                // A locked-out account opens the manager's "unlockAccount" form and switches to
                // the self-service state, but only when a manager exists and the policy allows
                // unlocking; otherwise, or if creating the form throws, a failure form with the
                // lockout message is shown.
                case AuthenticationStatus.FailedAccountLockedOut:

                    try
                    {
                        if (SelfServiceAccountManager != null)
                        {
                            if (Explicit.Settings.AccountManagementPolicy.UnlockAccountAllowed)
                            {
                                UsernameState = UsernameFormState.SelfServiceAccountManagementTask;
                                CurrentForm = SelfServiceAccountManager.CreateForm(
                                    "unlockAccount",
                                    TryGetUserInfo(username, domain),
                                    Endpoint,
                                    CancelEndpoint
                                    );
                            }
                            else
                            {
                                CurrentForm = CreateFailureForm(localisationKey);
                            }
                        }
                        else
                        {
                            CurrentForm = CreateFailureForm(localisationKey);;
                        }
                    }
                    catch (Exception)
                    {
                        CurrentForm = CreateFailureForm(localisationKey);;
                    }

                    break;

                // Any other status is shown on a separate failure form with its message key.
                default:
                    CurrentForm = CreateFailureForm(localisationKey);
                    break;
            }


            return FormResult.Pending;
        }

        /// <summary>
        /// Returns null for a blank username or when UserInfo.Parse throws; the exception is only
        /// traced and not rethrown.
        /// </summary>
        protected static UserInfo TryGetUserInfo(string username, string domain)
        {
            if (string.IsNullOrWhiteSpace(username))
            {
                return null;
            }

            try
            {
                return UserInfo.Parse(username, domain, null, null, null);
            }
            catch (Exception e)
            {
                TraceHelper.Tracer.WriteVerbose("[UsernamePasswordForm] Self-service account management: Username: {0}, Domain: {1} was invalid: {2}", username,
                    domain, e);
                return null;
            }
        }

        /// <summary>
        /// Returns false when there is no request, no RoutingSettings, or HostBaseUrl is not an
        /// absolute https URL. After that, a missing header counts as HTTPS and otherwise only
        /// "Yes" does. Example: an https base URL with header "No" gives false, and with no header
        /// gives true.
        /// </summary>
        protected static bool IsUsingHttps(HttpContextBase httpContext)
        {
            if (httpContext == null || httpContext.Request == null)
            {
                return false;
            }

            var settings = ServiceLocation.GetInstanceOrDefault<RoutingSettings>();
            if (settings == null)
            {
                return false;
            }

            Uri uri;
            if (!Uri.TryCreate(settings.HostBaseUrl, UriKind.Absolute, out uri) ||
                !uri.Scheme.Equals(Uri.UriSchemeHttps))
            {
                return false;
            }

            var valueFromProxy = httpContext.Request.Headers[ClientHttpsHeaderName];

            return String.IsNullOrEmpty(valueFromProxy) ||
                   "Yes".Equals(valueFromProxy, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns the domain-user assistive text key only when the constructor enabled assistive
        /// text, otherwise null.
        /// </summary>
        protected string GetAssistiveTextKey()
        {
            var assistiveTextKey = DisplayUsernameAssistiveText ? ExplicitFormsMessages.DomainUserAssistiveTextKey : null;

            return assistiveTextKey;
        }
        /// <summary>
        /// Passes when the self-service button was posted and a manager exists. Otherwise it needs
        /// the login button, username and password, plus the domain when a domain text box or combo
        /// box is shown. Example: the combo box is shown and no domain is posted, so this returns
        /// false and the missing-fields failure form appears.
        /// </summary>
        protected virtual bool VerifyFormFields(NameValueCollection formData)
        {
            return formData != null &&
                   (formData.IsFieldPresent(SelfServiceAccountManagementButtonId) &&
                        SelfServiceAccountManager != null
                   ||
                    formData.IsFieldPresent(LoginButtonId) &&
                    formData.IsFieldPresent(UsernameId) &&
                    formData.IsFieldPresent(PasswordId) &&
                    (!DisplayDomainComboBox && !DisplayDomainTextBox || formData.IsFieldPresent(DomainId)));
        }

        /// <summary>
        /// Virtual hook that lets a subclass change how credentials are checked; the default passes
        /// them straight to Explicit.Authenticate.
        /// </summary>
        protected virtual AuthenticationResult Authenticate(string username, string domain, string password)
        {
            return Explicit.Authenticate(username, domain, password);
        }

        /// <summary>
        /// Set on successful login, on an expired password when changing is not allowed, or copied
        /// from a sub-form that holds a result.
        /// </summary>
        public AuthenticationResult AuthenticationResult { get; protected set; }
    }
}
