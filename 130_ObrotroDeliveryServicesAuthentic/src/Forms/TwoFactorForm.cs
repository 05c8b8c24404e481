using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.Diagnostics;
using Obrotro.DeliveryServices.Authentication.Cloud.Configuration;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.TwoFactor;
using Obrotro.DeliveryServices.Authentication.Forms.Engine.Interfaces;
using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon;
using Obrotro.DeliveryServices.Authentication.Forms.Template.RequirementAPI;
using Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements;
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Forms;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.Forms
{
    /// <summary>
    /// Plugin for StoreFront forms architecture. Required to verify second
    /// factors issued and received by the user.
    /// 
    /// It is expected that this form will fit in between a form to collect the users username and a form to collect
    /// the users second factor and then a form showing the successful response.
    /// 
    /// An example of what you can do with this form is shown here
    /// <example>
    /// <code>
    /// ExplicitLoginRequirement requirement = new UsernamePasswordCredentialRequirement(id: "signin", buttonText: "Log in");
    /// FormsRequirement requirement2 = new TwoFactorRequirement();
    /// FormsRequirement requirement3 = new SuccessRequirement();
    /// 
    /// IList<FormsRequirement> requirements = new List<FormsRequirement> { requirement, requirement2, requirement3};
    /// </code>
    /// </example>
    /// </summary>
    public class TwoFactorForm : FormBase
    {
        /// <summary>
        /// Passed to the base class as the form name, and used later to pick the template that is
        /// rendered.
        /// </summary>
        private const string SecondFactorFormName = "SecondFactor";
        #region Constants

        // These ids here are to provide uniqueness across all plugins when writing a form template.

        /// <summary>
        /// Used to uniquely identify the authenticate button
        /// in the templates.
        /// </summary>
        public const string ButtonId = "btn";

        /// <summary>
        /// Used to identify the text box and uniquely identify it across all plugins.
        /// Useful for developing templates that are general with error messages.
        /// </summary>
        public const string SecondFactorId = "secondFactorId";

        /// <summary>
        /// Used to uniquely identify the resend password button
        /// in the templates.
        /// </summary>
        public const string ResendButtonId = "link_resendButtonId";

        #endregion

        #region Member Variables
        /// <summary>
        /// The provider which will be used to issue and verify second factors.
        /// </summary>
        private readonly ITwoFactorProvider TwoFactorProvider;

        /// <summary>
        /// The class to load the configuration
        /// </summary>
        private readonly TwoFactorSettings TwoFactorSettings;
        #endregion

        /// <summary>
        /// The fields expected on post from a form with a two factor requirement.
        /// The form may not return all of these fields at once, but we need to know
        /// what to check. The parameter here are additional parameters necessary to 
        /// send to the client. The constructor is lining these up with a call to the froms template engine
        /// to generate it.
        /// </summary>
        public static readonly string[] CredentialTypes =
            new[]
            {
                CredentialType.None,
                    CredentialType.Text 
                };

        /// <summary>
        /// The set of label types supported by this requirement.
        /// </summary>
        public static readonly string[] LabelTypes = new[]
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
        /// Points at this form, or at an error form that takes over both rendering and posts until
        /// it finishes.
        /// </summary>
        private IForm CurrentForm;

        /// <summary>
        /// The two factor challenge flow may actually show the two factor
        /// form. In this case we need another form to show the access code.
        /// We use the design pattern with forms of the get next form.
        /// </summary>
        private readonly string AutomationEndpointTemplate;

        #region Constructor
        /// <summary>
        /// Public constructor for the two factor form
        /// </summary>
        /// <param name="templateEngine">the template engine to verify two factor and provide requirements</param>
        /// <param name="cultures">the cultures to use when displaying the requirement</param>
        /// <param name="twoFactorProvider">a wrapper for two factor that issues and verifies second factor</param>
        /// <param name="twoFactorSettings">Configuration for Two Factor</param>
        public TwoFactorForm(FormsTemplateEngine templateEngine, IEnumerable<CultureInfo> cultures,
            ITwoFactorProvider twoFactorProvider, TwoFactorSettings twoFactorSettings, string postbackUrl, string cancelUrl, string automationEndpointTemplate)
            : base(templateEngine, cultures, postbackUrl, cancelUrl, SecondFactorFormName, CredentialTypes)
        {
            
            if (twoFactorProvider == null)
            {
                throw new ArgumentNullException("twoFactorProvider");
            }
            if (twoFactorSettings == null)
            {
                throw new ArgumentNullException("twoFactorSettings");
            }
            TwoFactorProvider = twoFactorProvider;
            TwoFactorSettings = twoFactorSettings;
            AutomationEndpointTemplate = automationEndpointTemplate;
            // Starts in the normal challenge flow; GetNextForm moves to an error form only when
            // issuing fails.
            CurrentForm = this;
            // GetNextForm requires this state, so the first call always issues a challenge.
            State = FormState.Allocated;
        }
        #endregion

        #region Implement FormsRequirement
        /// <summary>
        /// Gets the requirement to return to the form engine. This method is called multiple
        /// times if requirements are invalid. It is expected that the form requirement object is
        /// able to reset itself when this is called.
        /// </summary>
        /// <returns>the form requirement containing the information to display to the user</returns>
        public override RenderedForm GetNextForm()
        {
            //If we are currently in an error message flow we want to continue processing that error message
            //until it says it is complete. This handles the case where we are displaying an error form rather
            //than just returning an error emssage in a label.
            if (CurrentForm != this)
            {
                // An error form in progress handles the request, and control comes back here once
                // it reports completion.
                RenderedForm form = CurrentForm.GetNextForm();
                if (form.Complete)
                {
                    CurrentForm = this;
                    // After an error form finishes, this form is marked complete and does not
                    // issue another challenge.
                    State = FormState.Complete;
                }
                return form;
            }
            if (State != FormState.Allocated)
            {
                // A challenge is issued only from the uninitialised state, so a repeated call
                // cannot send a second code unless a resend or failure has reset the state.
                throw new FormInvalidStateException();
            }

            // The state is set before the provider call, so a post is expected even when issuing
            // ends on an error form.
            State = FormState.Rendered;

            // If we arrive here we expect to generate a second factor
            ChallengeResult result = TwoFactorProvider.IssueChallenge(TemplateEngine.LocaliserFactory.Create(Cultures));
            // Provider messages are added to the messages shown on the rendered page; a null list
            // adds nothing.
            if (result.EndUserMessages != null)
            {
                foreach (var message in result.EndUserMessages)
                {
                    Messages.Add(message);
                }
            }

            //Build the page with either an error or challenge issued template
            if (result.ChallengeStatus == IssueChallengeStatus.Succeeded)
            {
                //format the address for the test mode case
                string accessCode = TwoFactorSettings.TestMode && !string.IsNullOrWhiteSpace(AutomationEndpointTemplate)
                    ? Cloud.Forms.Automation.TwoFactorAutomationController.GetAccessCodeAddress(AutomationEndpointTemplate, result.MessageId)
                    : string.Empty;
                // The code input page stays incomplete until the posted code is checked in
                // ProcessFormResponse.
                return new RenderedForm
                {
                    Form = TemplateEngine.RenderTemplate(FormName, Cultures, new
                    {
                        PostbackUrl = Endpoint,
                        CancelUrl = CancelEndpoint,
                        TestMode = TwoFactorSettings.TestMode,
                        GetAccessCode = accessCode,
                        ChallengeAssistiveText = result.ChallengeAssistiveText,
                        SecondFactorId = SecondFactorId,
                        LinkResendButtonId = ResendButtonId,
                        ButtonId = ButtonId
                    }, Messages),
                    Complete = false
                };
            }
            //This is the case if we didn't have enough moving parts in place to issue a second factor
            //This should never happen in properly configured StoreFront
            if (result.ChallengeStatus == IssueChallengeStatus.NoUserPhoneNumber)
            {
                // The error form becomes the current form, so later requests go to it rather than
                // back to this challenge.
                CloudFormsLogger.LogUserHasNoPhoneNumber(TwoFactorProvider.UserInfo.Username);
                CurrentForm = GetErrorForm("CloudForms:NoPhoneRegistered");
                // The error page is rendered at once instead of returning an empty page.
                return CurrentForm.GetNextForm();
            }
            
            //We don't want to show the actual error to the user. However we do want to log more information here.
            CloudFormsLogger.LogSecondFactorChallengeNotIssuedFailure(TwoFactorProvider.UserInfo.Username);
            // Any status other than issued or no phone number ends up here, with a generic message
            // for the user.
            CurrentForm = GetErrorForm("CloudForms:NotAbleToIssueChallengeText");
            return CurrentForm.GetNextForm();

        }

        /// <summary>
        /// Handle the form response posted to the provided http context. Check that the second
        /// factor is the one issued to this user.
        /// </summary>
        /// <param name="formData">form data posted to the endpoint for this plugin</param>
        /// <returns>an enumeration showing the status of the authentication request
        /// this can be continurs, failed, success or an enumeration with these integer values</returns>
        public override FormResult ProcessFormResponse(System.Web.HttpContextBase httpContext, NameValueCollection formData)
        {
            if (CurrentForm != this)
            {
                // While an error form is active, it handles posts as well as rendering.
                FormResult result = CurrentForm.ProcessFormResponse(httpContext, formData);
                // Anything other than Continue means the error form is done, so this form takes
                // back control and finishes.
                if (result != FormResult.Pending)
                {
                    CurrentForm = this;
                    // Returning the error form's own result lets a failure or cancel there pass
                    // straight through.
                    State = FormState.Complete;
                }
                return result;
            }

            if (State != FormState.Rendered)
            {
                // Posts are accepted only after a challenge page has been rendered.
                throw new FormInvalidStateException();
            }

            // Messages left from a previous attempt are cleared, so only errors from this post
            // appear.
            Messages.Clear();
            //We don't have all the right form fields so respond based on what we have. Most of the time
            //we only need the required text box.
            if (!VerifyFormFields(formData))
            {
                // A post with missing fields switches to an error form, and the next GetNextForm
                // renders that form.
                CurrentForm = GetErrorForm(ExplicitFormsMessages.MissingRequiredFieldsKey);
                return FormResult.Pending;

            }

            //This is the flow where the user has selected a resend password requirement.
            if (formData.IsFieldPresent(ResendButtonId))
            {
                // Resetting the state lets the next GetNextForm issue a new challenge; the resend
                // is checked before the code, so a code posted with it is ignored.
                State = FormState.Allocated;
                // Continue asks the engine to fetch the next form, which holds the freshly issued
                // challenge.
                return FormResult.Pending;
            }
 
            // This can be null or empty; the provider decides whether it matches.
            string suppliedSecondFactor = formData[SecondFactorId];

            if (!TwoFactorProvider.VerifyUserSuppliedSecondFactor(suppliedSecondFactor))
            {
                // A wrong or empty code leads to a fresh challenge rather than a retry against the
                // same one.
                return HandleFailed(suppliedSecondFactor);
            }

            // Success is returned only when the provider accepts the supplied code.
            return FormResult.Success;
        }

        public string GetAccessCode(string messageId)
        {
            // The issued code is looked up through the provider by message id; test mode links the
            // rendered page to an address built from that id.
            return TwoFactorProvider.GetIssuedChallenge(messageId);
        }

        /// <summary>
        /// Used in many of the routines above to produce nice detailed error messages
        /// </summary>
        /// <param name="errorMessageKey"></param>
        /// <returns></returns>
        private IForm GetErrorForm(string errorMessageKey)
        {
            // Error Message
            FormsMessage[] message = new FormsMessage [] { new FormsMessage { MessageType = Label.LabelType.error, LocalisationKey = errorMessageKey } };
            // Each call builds a new failure form, so no state is left over from an earlier error.
            FailureMessageForm signInError = new FailureMessageForm(TemplateEngine, Cultures, message, Endpoint, CancelEndpoint);

            return signInError;
        }

        /// <summary>
        /// Used to update the error message as the failed litem in the form response
        /// </summary>
        /// <param name="suppliedSecondFactor"></param>
        /// <returns></returns>
        private FormResult HandleFailed(string suppliedSecondFactor)
        {
            // The empty and incorrect cases get separate texts, and both are tied to the code
            // field.
            Messages.Add(new FormsMessage
            {
                MessageType = Label.LabelType.error,
                LocalisationKey = string.IsNullOrEmpty(suppliedSecondFactor) ? "CloudForms:SecondFactorEmptyErrorText" : "CloudForms:SecondFactorIncorrectErrorText",
                FieldIds = new[] { SecondFactorId }
            });

            // Going back to uninitialised means the next GetNextForm issues a new code and renders
            // it with this message.
            State = FormState.Allocated;
            return FormResult.Pending;
        }

        private static bool VerifyFormFields(NameValueCollection formData)
        {
            // The post is valid with both the submit button and the code field, or with the resend
            // button alone; a null collection is invalid.
            return formData != null && ((formData.IsFieldPresent(ButtonId) && formData.IsFieldPresent(SecondFactorId)) || formData.IsFieldPresent(ResendButtonId));
        }

        #endregion
    }
}
