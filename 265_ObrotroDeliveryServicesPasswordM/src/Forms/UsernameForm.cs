using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Web;
using Obrotro.DeliveryServices.Authentication.Explicit.Core;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration;
using Obrotro.DeliveryServices.Authentication.Forms.Engine.Interfaces;
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements;
using static Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements.Label;
using Obrotro.DeliveryServices.Authentication.Forms.Template.RequirementAPI;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Forms;
using Obrotro.DeliveryServices.PasswordManager.SelfServiceAccountManagement.PasswordManager;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon;

namespace Obrotro.DeliveryServices.PasswordManager.SelfServiceAccountManagement.Forms
{
    /// <summary>
    ///  Handles generating a form that prompts for the username for account management 
    ///  and the processing of that form's input.
    /// </summary>
    public class UsernameForm : IdentifyUserForm
    {
        /// <summary>
        /// These ids must match the names used by the template and the posted fields; renaming one
        /// breaks VerifyFormFields and the reads in ProcessFormResponse.
        /// </summary>
        public const string UsernameFormName = "Username";
        public const string UsernameId = "username";
        public const string DomainId = "domain";
        public const string NextButtonId = "nextBtn";
        public const string CancelButtonId = "cancelBtn";

        /// <summary>
        /// Passed to the base constructor as the credential types this form asks the template for.
        /// </summary>
        public static readonly string[] CredentialTypes = new[] { CredentialType.None, CredentialType.Username };

        public static readonly string[] LabelTypes = new[] { "none", "plain", "heading", "information", "warning", "error", "confirmation" };

        protected readonly string Heading;
        protected readonly IPasswordManager PasswordManager;
        protected readonly ExplicitSettings ExplicitSettings;
        protected readonly Dictionary<string, string> Domains;
        protected readonly bool DisplayDomainTextBox;
        protected readonly bool DisplayDomainComboBox;
        protected readonly bool DisplayUsernameAssistiveText;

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
        /// Initializes a new instance of the UsernameForm class
        /// </summary>
        /// <param name="templateEngine">template engine to use for rendering the form</param>
        /// <param name="cultures">cultures preferred by the client</param>
        /// <param name="user">user to validate</param>
        /// <param name="passwordManager">for communicating with the password manager</param>
        /// <param name="explicitSettings">Explicit module settings</param>
        /// <param name="postbackUrl">Postback url</param>
        /// <param name="cancelUrl">url to forward the user if they cancel</param>
        public UsernameForm(FormsTemplateEngine templateEngine, 
            IEnumerable<CultureInfo> cultures, 
            UserInfo user,
            IPasswordManager passwordManager,
            ExplicitSettings explicitSettings,
            string postbackUrl, 
            string cancelUrl) 
            : base(templateEngine, cultures, postbackUrl, cancelUrl, UsernameFormName, CredentialTypes)
        {
            if (passwordManager == null)
            {
                throw new ArgumentNullException("passwordManager");
            }

            if (explicitSettings == null)
            {
                throw new ArgumentNullException("explicitSettings");
            }

            this.PasswordManager = passwordManager;
            this.ExplicitSettings = explicitSettings;

            // While CurrentForm is this form, it renders and processes input itself; any other
            // value hands both calls to that child until the child finishes.
            this.CurrentForm = this;
            // Expected cycle: Start, then GetNextForm moves to ReceivedInput, then
            // ProcessFormResponse either completes or goes back to Start.
            this.State = FormState.Allocated;
            this.UserInfo = null;
            // The heading is resolved once per form, using the cultures given at construction.
            this.Heading = SelfServiceAccountManagementForm.GetLocalizedHeading(templateEngine, cultures, passwordManager);

            // The two flags are never both true. Domain field shown with 0 configured domains
            // gives a text box; with 3 domains it gives a combo box; a hidden field gives neither.
            this.DisplayDomainTextBox = !ExplicitSettings.HideDomainField && (ExplicitSettings.Domains.Count == 0);
            this.DisplayDomainComboBox = !ExplicitSettings.HideDomainField && (ExplicitSettings.Domains.Count > 0);
            // Assistive text shows only when the domain field is hidden and the domain count is
            // not exactly one, for example 0 or 2 domains.
            this.DisplayUsernameAssistiveText = (ExplicitSettings.HideDomainField && ExplicitSettings.Domains.Count != 1);

            this.Domains = new Dictionary<string, string>();
            // Each domain is used as both key and display text, so a duplicate entry in
            // ExplicitSettings.Domains makes Dictionary.Add throw.
            foreach (var domain in ExplicitSettings.Domains)
            {
                Domains.Add(domain, domain);
            }

            // The default domain is preselected on first render and replaced by the posted value
            // after a submit.
            this.SelectedDomain = ExplicitSettings.DefaultDomain;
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
                // When the child finishes, this form finishes too, so no further input is
                // expected.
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
                // Rendering is only allowed from Start. Calling GetNextForm twice without a reset
                // in between throws.
                throw new FormInvalidStateException();
            }

            // this form has never been shown. 
            this.State = FormState.Rendered;

            // This form never reports completion from GetNextForm; completion is decided only in
            // ProcessFormResponse.
            return new RenderedForm 
            { 
                Form = this.TemplateEngine.RenderTemplate(
                    this.FormName, 
                    Cultures, 
                    new 
                    {
                        // endpoint: URL to send form post to.
                        Endpoint, 
                        // cancelEndpoint: URL to redirect to when the 'Cancel' button is clicked.
                        CancelEndpoint,
                        // username: The username that the user has specified so far
                        Username, 
                        // heading: localized string for the heading this form displays at the top.
                        Heading,
                        // usernameAssistiveText: localization key for the 'assistive' text displayed below the username box. Used only when the domain field is hidden and there is not exactly one domain.
                        UsernameAssistiveTextKey = GetAssistiveTextKey(),
                        //DisplayDomainTextBox enables the template to write conditional markup if a domain text box should not be displayed
                        DisplayDomainTextBox,
                        //DisplayComboComboBox enables the template to write conditional markup if a domain combo box should not be displayed
                        DisplayDomainComboBox,
                        Domains,
                        SelectedDomain, 
                        // usernameId: hard-coded string to use as the username textbox's id.
                        UsernameId, 
                        //DomainId used when a domain text box is used for the form
                        DomainId, 
                        // nextButtonId: hard-coded string to use as the 'next' button's id
                        NextButtonId, 
                        // cancelButtonId: hard-coded string to use as the 'cancel' button's id
                        CancelButtonId
                    },
                    this.Messages), 
                Complete = false 
            };
        }

        /// <summary>
        /// Processes the form input
        /// </summary>
        /// <param name="httpContext">Http context for this request</param>
        /// <param name="formData">inputted form data from the client</param>
        /// <returns>Not complete, failure or success</returns>
        public override FormResult ProcessFormResponse(HttpContextBase httpContext, NameValueCollection formData)
        {
            // if another form is the current form, let it process the input and base our complete status on it.
            if (this.CurrentForm != this)
            {
                // Any finished child result, whatever its value, is reported as Failure. Only
                // NotComplete is passed through.
                var result = this.CurrentForm.ProcessFormResponse(httpContext, formData);
                if (result != FormResult.Pending)
                {
                    // take back control when the inner form is done.
                    this.CurrentForm = this;
                    this.State = FormState.Complete;
                    return FormResult.Failure;
                }
                else
                {
                    return result;
                }
            }

            // shouldn't ever happen.
            if (this.State != FormState.Rendered)
            {
                throw new FormInvalidStateException();
            }

            // Clearing first keeps errors from an earlier post from appearing next to this post's
            // errors.
            this.Messages.Clear();

            // Field verification runs before the cancel check. It accepts cancel posts, so a
            // cancel still reaches the redirect below. Missing fields switch to a child failure
            // form.
            if (!this.VerifyFormFields(formData))
            {
                // required fields are missing
                this.CurrentForm = new FailureMessageForm(
                    this.TemplateEngine,
                    this.Cultures,
                    new FormsMessage[]
                    { 
                        new FormsMessage { MessageType = LabelType.error, LocalisationKey = ExplicitFormsMessages.MissingRequiredFieldsKey }
                    },
                    Endpoint,
                    CancelEndpoint);

                return FormResult.Pending;
            }

            if (formData.IsFieldPresent(CancelButtonId))
            {
                return FormResult.Cancelled;
            }

            // The raw value is used; a blank username is expected to come back from validation as
            // EmptyUsername.
            this.Username = formData[UsernameId]; 
            // With the domain field hidden, any posted domain is ignored and null is validated.
            this.SelectedDomain = this.ExplicitSettings.HideDomainField ? null : formData[DomainId];

            // Validation contacts the password manager, so the statuses below include service
            // failures as well as input errors.
            var validationResult = AccountValidationResult.ValidateUser(this.PasswordManager, this.Username, this.SelectedDomain);

            if (validationResult.Status != AccountValidationResult.AccountValidationStatus.Success)
            {
                return this.HandleFailedUserValidation(validationResult);
            }

            // UserInfo is set only on success, so it stays null after any failed attempt.
            this.UserInfo = validationResult.User;

            // we did it! we found a combination of name/domain that is eligible.
            this.State = FormState.Complete;
            return FormResult.Success;
        }

        protected string GetAssistiveTextKey()
        {
            // A null key tells the template to show no assistive text.
            return this.DisplayUsernameAssistiveText
                ? "PasswordManager:DomainUserAssistiveText" : null;
        }


        protected virtual FormResult HandleFailedUserValidation(AccountValidationResult result)
        {
            // Going back to Start lets the next GetNextForm re-render this form with the messages
            // added below.
            this.State = FormState.Allocated;

            string localizationKeyToAdd = null;
            string localizationKeyForErrorForm = null;

            // Any status not listed here leaves both keys null, so the form is re-rendered with no
            // message.
            switch (result.Status)
            {
                case AccountValidationResult.AccountValidationStatus.EmptyUsername:
                    localizationKeyToAdd = ExplicitCoreMessages.BlankUserName;
                    break;
                case AccountValidationResult.AccountValidationStatus.EmptyDomain:
                    localizationKeyToAdd = ExplicitCoreMessages.MissingDomain;
                    break;
                case AccountValidationResult.AccountValidationStatus.InvalidDomain:
                    localizationKeyToAdd = ExplicitCoreMessages.InvalidDomain;
                    break;
                case AccountValidationResult.AccountValidationStatus.InvalidCredentialFormat:
                    localizationKeyToAdd = ExplicitCoreMessages.InvalidCredentialFormat;
                    break;
                case AccountValidationResult.AccountValidationStatus.NotSamAccountName:
                    localizationKeyToAdd = "PasswordManager:FailedNotSamAccountName";
                    break;
                case AccountValidationResult.AccountValidationStatus.PasswordManagerRejected:
                    localizationKeyToAdd = ExplicitFormsMessages.MistypedCredentialsOrNotAllowed;
                    break;
                case AccountValidationResult.AccountValidationStatus.UserLockedOutOfSelfService:
                    localizationKeyForErrorForm = "PasswordManager:SelfServiceLockedOut";
                    break;
                case AccountValidationResult.AccountValidationStatus.PasswordManagerCommsFailed:
                    localizationKeyForErrorForm = ExplicitFormsMessages.SelfServiceNotAllowed;
                    break;
            }

            // for recoverable errors, just display a message on this form
            if (localizationKeyToAdd != null)
            {
                // FieldIds ties the error to the username box.
                this.Messages.Add(
                    new FormsMessage { MessageType = LabelType.error, 
                        LocalisationKey = localizationKeyToAdd, 
                        FieldIds = new[] { UsernameId } });
            }
            // otherwise, the error is unrecoverable (e.g. locked out, password manager down)
            // just redirect to an error form
            else if (localizationKeyForErrorForm != null)
            {
                // An unrecoverable error becomes a child message box; once it finishes,
                // ProcessFormResponse reports Failure.
                this.CurrentForm = new MessageBox(
                    this.TemplateEngine,
                    this.Cultures,
                    localizationKeyForErrorForm,
                    MessageBox.Icon.Error,
                    Endpoint, 
                    CancelEndpoint);
            }
            return FormResult.Pending;
        }

        protected virtual bool VerifyFormFields(NameValueCollection formData)
        {
           // Null form data fails verification, which leads to the missing-fields failure form.
           if (formData != null)
           {
               // A cancel post skips all field checks.
               if (!formData.IsFieldPresent(CancelButtonId))
               {
                   var hasUsername = formData.IsFieldPresent(UsernameId);
                   var hasNextBtn = formData.IsFieldPresent(NextButtonId);

                   // A domain is required only when a domain control is displayed, so a hidden
                   // field never makes it required.
                   if (DisplayDomainComboBox || DisplayDomainTextBox)
                   {
                       var hasDomain = formData.IsFieldPresent(DomainId);
                       return hasUsername && hasNextBtn && hasDomain;
                   }
                   else
                   {
                       return hasUsername && hasNextBtn;
                   }
               }
               return true;
           }
            return false;
        }
    }
}
