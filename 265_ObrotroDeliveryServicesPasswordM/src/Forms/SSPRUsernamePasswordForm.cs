using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Security.Authentication;
using System.Web;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Interfaces;
using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon;
using Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements;
using static Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements.Label;
using Obrotro.DeliveryServices.Authentication.Forms.Engine.Interfaces;
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Forms;
using Obrotro.DeliveryServices.PasswordManager.SelfServiceAccountManagement.PasswordManager;
using Obrotro.DeliveryServices.PasswordManager.SoapClient;
using Obrotro.DeliveryServices.PasswordManager.SoapClient.Properties;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Authentication.Forms.Template.RequirementAPI;

namespace Obrotro.DeliveryServices.PasswordManager.SelfServiceAccountManagement.Forms
{
    /// <summary>
    /// Handles generating a form that prompts for username and password and the processing of that form's input
    /// </summary>
    public class SSPRUsernamePasswordForm : IdentifyUserForm, IAuthenticationResultHolder
    {
        /// <summary>
        /// The form name selects the template, and the ids below must match the field names that
        /// template posts.
        /// </summary>
        public const string UsernamePasswordFormName = "EnrollmentUserAuthentication";
        public const string UsernameId = "username";
        public const string PasswordId = "password";
        public const string DomainId = "domain";
        public const string NextButtonId = "nextBtn";
        public const string CancelButtonId = "cancelBtn";

        /// <summary>
        /// Unlike UsernameForm, this form also asks the template for the password and domain
        /// credential types.
        /// </summary>
        public static readonly string[] CredentialTypes = new[] { CredentialType.None, CredentialType.Username, CredentialType.Password, CredentialType.Domain };
        public static readonly string[] LabelTypes = new[] { "none", "plain", "heading", "information", "warning", "error", "confirmation" };

        private readonly IPasswordManager PasswordManager;
        protected readonly IExplicit Explicit;
        protected readonly Dictionary<string, string> Domains;

        /// <summary>
        /// Gets or sets current forms
        /// </summary>
        protected IForm CurrentForm { get; set; }

        /// <summary>
        /// Gets or sets username
        /// </summary>
        protected string Username { get; set; }

        /// <summary>
        /// Gets or sets domain
        /// </summary>
        protected string SelectedDomain { get; set; }

        /// <summary>
        /// Gets or sets the authentication result from the SSPR username/password form
        /// </summary>
        public AuthenticationResult AuthenticationResult { get; protected set; }

        /// <summary>
        /// Constructor taking in relevant data 
        /// </summary>
        public SSPRUsernamePasswordForm(FormsTemplateEngine templateEngine, 
            IEnumerable<CultureInfo> cultures, 
            string postbackUrl, 
            string cancelUrl, 
            IExplicit explicitBL, 
            IPasswordManager passwordManager, 
            string username) : base(templateEngine, cultures, postbackUrl, cancelUrl, UsernamePasswordFormName, CredentialTypes)
        {
            this.CurrentForm = this;
            this.State = FormState.Allocated;
            this.UserInfo = null;
            // The username supplied by the caller is prefilled in the rendered form.
            this.Username = username;
            this.PasswordManager = passwordManager;
            this.Explicit = explicitBL;
        }

        /// <summary>
        /// Get the next form to send to the client
        /// </summary>
        /// <returns>Contains whether this form is finished and the form to send to the client</returns>
        public override RenderedForm GetNextForm()
        {
            // if another form is the current form, let it render and update 'complete' based on it's status.
            if (this.CurrentForm != this)
            {
                // A finished child ends this form as well, so no further input is expected.
                var renderedChildForm = this.CurrentForm.GetNextForm();
                if (renderedChildForm.Complete)
                {
                    this.CurrentForm = this;
                    this.State = FormState.Complete;
                }

                return renderedChildForm;
            }

            // shouldn't ever happen.
            if (this.State != FormState.Allocated)
            {
                // Rendering is only allowed from Start. Every domain control is switched off in
                // the rendered model.
                throw new FormInvalidStateException();
            }

            // this form has never been shown. 
            this.State = FormState.Rendered;

            // cultures are supported in the template.
            return new RenderedForm 
            { 
                Form = this.TemplateEngine.RenderTemplate(
                    this.FormName, 
                    Cultures, 
                    new 
                    { 
                        // endpoint: URL to send form post to.
                        Endpoint, 
                        CancelEndpoint,
                        DisplayUsernameAssistiveText = false,
                        //DisplayDomainTextBox enables the template to write conditional markup if a domain text box should not be displayed
                        DisplayDomainTextBox = false,
                        //DisplayComboBox enables the template to write conditional markup if a domain combo box should not be displayed
                        DisplayDomainComboBox = false,
                        Domains = this.Domains,
                        Username,
                        UsernameId,
                        PasswordId,
                        DomainId,
                        NextButtonId,
                        CancelButtonId
                    },
                    this.Messages), 
                Complete = false 
            };
        }

        /// <summary>
        /// Processes the form input
        /// </summary>
        /// <param name="httpContext">Http context for the request</param>
        /// <param name="formData">inputted form data from the client</param>
        /// <returns>Not complete, failure or success</returns>
        public override FormResult ProcessFormResponse(HttpContextBase httpContext, NameValueCollection formData)
        {
            // if another form is the current form, let it process the input and base our complete status on it.
            if (this.CurrentForm != this)
            {
                var result = this.CurrentForm.ProcessFormResponse(httpContext, formData);

                // special case - message box currently cannot go back to the 'enter password' form. in the case of a blank username, we just need to throw up an error and let the user re-enter the password.
                if (this.CurrentForm is MessageBox && result == FormResult.Success)
                {
                    // A message box that finishes with Success returns the user to this form at
                    // Start, so they can re-enter the password instead of ending the conversation.
                    this.CurrentForm = this;
                    this.State = FormState.Allocated;
                    return FormResult.Pending;
                }

                // Other finished results are passed through unchanged, unlike UsernameForm, which
                // reports them all as Failure.
                if (result != FormResult.Pending)
                {
                    // take back control when the inner form is done.
                    this.CurrentForm = this;
                    this.State = FormState.Complete;
                }

                return result;
            }

            // shouldn't ever happen.
            if (this.State != FormState.Rendered)
            {
                throw new FormInvalidStateException();
            }

            // Clearing first keeps errors from an earlier post from being shown again.
            this.Messages.Clear();

            if (!this.VerifyFormFields(formData))
            {
                // username submitted without password
                if (formData.IsFieldPresent(PasswordId) && String.IsNullOrWhiteSpace(formData[PasswordId]))
                {
                    this.Messages.Add(new FormsMessage { MessageType = LabelType.error, LocalisationKey = "PasswordManager:InvalidPassword" });
                }

                // Back to Start so the form re-renders. A message appears only for a present but
                // blank password; other missing fields re-render silently.
                this.State = FormState.Allocated;
                return FormResult.Pending;
            }

            // VerifyFormFields accepts cancel posts without other fields, so this check must come
            // after it.
            if (formData.IsFieldPresent(CancelButtonId))
            {
                return FormResult.Cancelled;
            }

            try
            {
                // VerifyFormFields has already ensured that both values are non-blank.
                string username = formData[UsernameId];
                string password = formData[PasswordId];

                // Store username and domain for later use by other forms.
                var parsedUser = UserInfo.Parse(username, null, null, password);
                // Authentication runs first. A failed result is turned into
                // InvalidCredentialException so it shares the invalid-password path below.
                this.AuthenticationResult = this.Explicit.Authenticate(parsedUser.Username, parsedUser.Domain, parsedUser.Password);

                if (!this.AuthenticationResult.IsSuccess())
                {
                    throw new InvalidCredentialException();
                }

                // Reached only after authentication succeeds. An InvalidCredentialException thrown
                // here also shows the invalid-password message.
                this.PasswordManager.ValidateEnrollmentUser(parsedUser.Username, parsedUser.Domain, parsedUser.Password);

                // we did it!
                this.State = FormState.Complete;
                // UserInfo is assigned last, so it stays null unless both checks pass.
                this.UserInfo = parsedUser;
            }
            catch (InvalidCredentialException) 
            {
               this.Messages.Add(new FormsMessage { MessageType = LabelType.error, LocalisationKey = "PasswordManager:InvalidPassword" });

                // Without the reset to Start, the next GetNextForm would throw
                // FormInvalidStateException.
                this.State = FormState.Allocated; // so that the form is rendered correctly                  
                return FormResult.Pending;
            }
            catch (Exception ex)
            {
                // Any other exception is traced at information level and then rethrown with its
                // original stack.
                Diagnostics.TraceHelper.Tracer.WriteInformation("ValidateEnrollmentUser exception: " + ex);
                throw;
            }
            return FormResult.Success;
        }

        protected IForm CreateFailureForm(string localisationKey)
        {
            // A null or blank key falls back to the unknown-failure text.
            localisationKey = string.IsNullOrWhiteSpace(localisationKey) ? ExplicitFormsMessages.UnknownFailureTextKey : localisationKey;

            return new FailureMessageForm(
                this.TemplateEngine,
                this.Cultures,
                new FormsMessage[] 
                { 
                    new FormsMessage { MessageType = LabelType.error, LocalisationKey = localisationKey } 
                },
                this.Endpoint,
                this.CancelEndpoint);
        }

        protected virtual bool VerifyFormFields(NameValueCollection formData)
        {
            // Checks run in this order: null data fails, cancel passes, then required fields must
            // be present, then they must be non-blank.
            if (formData == null)
            {
                return false;
            }

            if (formData.IsFieldPresent(CancelButtonId))
            {
                return true;
            }

            if (!formData.IsFieldPresent(NextButtonId) || 
                !formData.IsFieldPresent(UsernameId) || 
                !formData.IsFieldPresent(PasswordId))
            {
                return false;
            }

            if (String.IsNullOrWhiteSpace(formData[UsernameId]) || String.IsNullOrWhiteSpace(formData[PasswordId]))
            {
                return false;
            }

            return true;
        }
    }
}
