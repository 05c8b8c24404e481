using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web;
using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon;
using Obrotro.DeliveryServices.Authentication.Forms.Engine.Interfaces;
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements;
using Obrotro.DeliveryServices.Authentication.Forms.Template.RequirementAPI;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Forms;
using Obrotro.DeliveryServices.PasswordManager.SelfServiceAccountManagement.Diagnostics;
using Obrotro.DeliveryServices.PasswordManager.SelfServiceAccountManagement.PasswordManager;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.PasswordManager.SoapClient;
using Obrotro.DeliveryServices.Localisation.Interfaces;

namespace Obrotro.DeliveryServices.PasswordManager.SelfServiceAccountManagement.Forms
{
    /// <summary>
    /// Reset password form.
    /// </summary>
    public class ResetPasswordForm : FormBase
    {
        /// <summary>
        /// Reference to the form name.
        /// </summary>
        public const string ResetPasswordFormName = "ResetPassword";

        /// <summary>
        /// Reference to the "newPassword" page ID.
        /// </summary>
        public const string NewPasswordId = "newPassword";

        /// <summary>
        /// Reference to the "confirmPassword" page ID.
        /// </summary>
        public const string ConfirmPasswordId = "confirmPassword";

        /// <summary>
        /// Reference to the "resetPasswordBtn" page ID.
        /// </summary>
        public const string ResetPasswordButtonId = "resetPasswordBtn";

        /// <summary>
        /// Reference to the "cancelBtn" page ID.
        /// </summary>
        public const string CancelButtonId = "cancelBtn";


        /// <summary>
        /// List of valid credential request label types.
        /// </summary>
        public static readonly string[] CredentialTypes =
        {
            CredentialType.Username,
            CredentialType.Password,
            CredentialType.NewPassword,
        };

        /// <summary>
        /// List of valid text label types.
        /// </summary>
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
        /// Gets or sets the User info.
        /// </summary>
        /// <value>The User info.</value>
        private readonly UserInfo User;

        /// <summary>
        /// Gets or sets the current form.
        /// </summary>
        /// <value>The current form.</value>
        protected IForm CurrentForm { get; set; }


        /// <summary>
        /// Gets or sets the password manager.
        /// </summary>
        /// <value>The password manager.</value>
        protected IPasswordManager PasswordManager { get; set; }


        /// <summary>
        /// Initializes a new instance of the <see cref="ResetPasswordForm" /> class.
        /// </summary>
        /// <param name="templateEngine">The template engine.</param>
        /// <param name="cultures">Cultures to be used to resolve localisation keys.</param>
        /// <param name="userInfo">The user info.</param>
        /// <param name="passwordManager">The password manager.</param>
        /// <param name="postbackUrl">The post back URL.</param>
        /// <param name="cancelUrl">The cancel URL.</param>
        /// <exception cref="System.ArgumentNullException">
        /// </exception>
        public ResetPasswordForm
        (
            FormsTemplateEngine templateEngine,
            IEnumerable<System.Globalization.CultureInfo> cultures,
            UserInfo userInfo,
            IPasswordManager passwordManager,
            string postbackUrl,
            string cancelUrl
        )
            : base(templateEngine, cultures, postbackUrl, cancelUrl, ResetPasswordFormName, CredentialTypes)
        {
            if (null == userInfo)
            {
                throw new ArgumentNullException("userInfo");
            }

            if (null == passwordManager)
            {
                throw new ArgumentNullException("passwordManager");
            }

            this.User = userInfo;
            this.PasswordManager = passwordManager;

            // The form starts as its own current form. Later a child form (failure or message box)
            // takes over, and calls go to it until it finishes.
            this.CurrentForm = this;
        }


        /// <summary>
        /// Gets the next form.
        /// </summary>
        /// <returns>A rendered form result.</returns>
        public override RenderedForm GetNextForm()
        {
            // While a child form is active, rendering goes to it. Once the child reports Complete
            // this form is Complete too, so another render would throw because State is no longer
            // New.
            if (!ReferenceEquals(this.CurrentForm, this))
            {
                var result = this.CurrentForm.GetNextForm();
                if (result.Complete)
                {
                    this.CurrentForm = this;
                    this.State = FormState.Complete;
                }

                return result;
            }

            // Its own page renders only from New. It is set back to New after a mismatch or a
            // rejected password so the page can show again with its messages.
            if (this.State != FormState.Allocated)
            {
                throw new FormInvalidStateException();
            }

            this.State = FormState.Rendered;

            // Messages carries the errors from the previous post into the re-rendered page.
            return new RenderedForm
            {
                Form = this.TemplateEngine.RenderTemplate(this.FormName, this.Cultures, new
                {
                    endpointUrl = Endpoint,
                    CancelUrl = CancelEndpoint,
                    Username = this.User.UserIdentity,
                    CancelButtonId,
                }, this.Messages),

                Complete = false
            };
        }


        /// <summary>
        /// Processes the form response.
        /// </summary>
        /// <param name="httpContext">The HTTP context.</param>
        /// <param name="formData">The form data.</param>
        /// <returns>A form result.</returns>
        public override FormResult ProcessFormResponse(HttpContextBase httpContext, NameValueCollection formData)
        {
            // A child result other than Authenticated, such as Cancelled, ends this form.
            // Authenticated keeps the child active.
            if (!ReferenceEquals(this.CurrentForm, this))
            {
                var result = this.CurrentForm.ProcessFormResponse(httpContext, formData);
                if (result != FormResult.Success)
                {
                    this.CurrentForm = this;
                    this.State = FormState.Complete;
                }

                return result;
            }

            // A response is accepted only after the page was rendered, which moved State to
            // Waiting.
            if (this.State != FormState.Rendered)
            {
                throw new FormInvalidStateException();
            }

            // Cleared first so that only errors from this post are shown.
            this.Messages.Clear();

            // Missing fields replace the page with a failure form. Returning Authenticated keeps
            // the flow going so that form gets rendered.
            if (!VerifyFormFields(formData))
            {
                this.CurrentForm = new FailureMessageForm(this.TemplateEngine, this.Cultures, new[]
                {
                    new FormsMessage
                    {
                        MessageType = Label.LabelType.error,
                        LocalisationKey = ExplicitFormsMessages.MissingRequiredFieldsKey
                    }
                }, Endpoint, CancelEndpoint);

                return FormResult.Success;
            }

            // Checked after VerifyFormFields because a cancel post passes that check without the
            // password fields.
            if (formData.IsFieldPresent(CancelButtonId))
            {
                return FormResult.Cancelled;
            }

            var newPassword = formData[NewPasswordId];
            var confirmPassword = formData[ConfirmPasswordId];

            // Ordinal comparison needs an exact character match, with no case or culture folding.
            if (!newPassword.Equals(confirmPassword, StringComparison.Ordinal))
            {
                return this.HandleNewAndConfirmPasswordMismatch();
            }

            try
            {
                // The reset runs first, so any exception it throws skips the success message.
                this.PasswordManager.ResetPassword(newPassword);
                var localiser = TemplateEngine.LocaliserFactory.Create(Cultures);
                // Without a localiser the heading falls back to the fixed English text.
                var localHeadingText = localiser != null ? localiser.GetString("ExplicitFormsCommon:ResetPasswordHeadingText") : "Reset Password";

                this.CurrentForm = new MessageBox(this.TemplateEngine, this.Cultures, "PasswordManager:AllQuestionsAnsweredResetPasswordSucceeded", MessageBox.Icon.Confirmation , Endpoint, CancelEndpoint, localHeadingText);
                return FormResult.Success;
            }
            catch (InvalidNewPasswordException)
            {
                this.Messages.Add(new FormsMessage
                {
                    MessageType = Label.LabelType.error,
                    LocalisationKey = "PasswordManager:InvalidPassword",
                    FieldIds = new[] { NewPasswordId, ConfirmPasswordId }
                });

                // Back to New so the next render shows the page again with the error on both
                // password fields.
                this.State = FormState.Allocated;
            }
            catch (ServiceCommunicationException communicationException)
            {
                // Communication failures are logged, and the user sees the
                // self-service-not-allowed message instead of a retry.
                PasswordManagerLogger.PasswordManagerCommunicationFailed(communicationException);

                this.CurrentForm = new MessageBox(this.TemplateEngine, this.Cultures, ExplicitFormsMessages.SelfServiceNotAllowed, MessageBox.Icon.Error, Endpoint, CancelEndpoint);
            }
            catch (TaskDeniedException)
            {
                this.CurrentForm = new MessageBox(this.TemplateEngine, this.Cultures, ExplicitFormsMessages.ResetPasswordFailed, MessageBox.Icon.Error, Endpoint, CancelEndpoint);
            }

            // Reached after a handled exception. Authenticated here means another form follows,
            // not that the reset succeeded.
            return FormResult.Success;
        }


        /// <summary>
        /// Handles the new and confirm password mismatch.
        /// </summary>
        /// <returns></returns>
        private FormResult HandleNewAndConfirmPasswordMismatch()
        {
            // Both fields are marked because either entry may be the wrong one.
            this.Messages.Add(new FormsMessage
            {
                MessageType = Label.LabelType.error,
                LocalisationKey = ExplicitFormsMessages.ChangePasswordMismatchErrorTextKey,
                FieldIds = new[] { NewPasswordId, ConfirmPasswordId }
            });

            this.State = FormState.Allocated;
            return FormResult.Success;
        }


        /// <summary>
        /// Verifies the form fields.
        /// </summary>
        /// <param name="formData">The form data.</param>
        /// <returns><c>true</c> if the form is valid, <c>false</c> otherwise.</returns>
        private static bool VerifyFormFields(NameValueCollection formData)
        {
            // A cancel post is valid by itself. Otherwise the reset button and both password
            // fields must all be present.
            return formData.IsFieldPresent(CancelButtonId) || (
                       formData.IsFieldPresent(ResetPasswordButtonId) &&
                       formData.IsFieldPresent(NewPasswordId) &&
                       formData.IsFieldPresent(ConfirmPasswordId)
                   );
        }
    }
}
