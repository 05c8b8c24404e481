/*
 * Supplies the shared password-change step for a form that may hand control to child forms. A
 * subclass renders the form and implements ChangePassword. ProcessFormResponse validates the
 * posted fields, compares the new and confirmation passwords and calls ChangePassword. Depending
 * on the result, it re-shows this form with error messages, swaps in a failure message form, or
 * swaps in a ConfirmChangePasswordForm. While CurrentForm points at a child, responses go to that
 * child; once the child finishes, its authentication result is copied up and this form is marked
 * Complete.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Interfaces;
using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;
using Obrotro.DeliveryServices.Authentication.Forms.Engine.Interfaces;
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements;
using Obrotro.DeliveryServices.Authentication.Forms.Template.RequirementAPI;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Forms;
using Obrotro.DeliveryServices.Security.Authentication;
using System.Web;
using Label = Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements.Label;

namespace Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Forms.ChangePassword
{
    public abstract class ChangePasswordBase : FormBase, IAuthenticationResultHolder
    {
        public const string OldPasswordID = "oldPassword";
        public const string NewPasswordID = "newPassword";
        public const string ConfirmPasswordID = "confirmPassword";
        public const string ChangePasswordButtonID = "changePasswordBtn";

        /// <summary>
        /// ElectiveChangePasswordConversation falls back to these when given no credential types;
        /// every form built on this base also declares them to FormBase.
        /// </summary>
        public static readonly string[] CredentialTypes = 
        { 
            CredentialType.Username, 
            CredentialType.Password,
            CredentialType.NewPassword
        };
        /// <summary>
        /// Label types the conversation falls back to; they include error, which every message
        /// added below uses.
        /// </summary>
        public static readonly string[] LabelTypes =
        {
            "none", "plain", "heading", "information", "warning", "error", "confirmation"
        };

        protected IExplicit Explicit { get; private set; }
        protected IForm CurrentForm { get; set; }

        protected ChangePasswordBase(FormsTemplateEngine templateEngine, IEnumerable<CultureInfo> cultures, IExplicit explicitBL, string formName, string postbackUrl, string cancelUrl) :
            base(templateEngine, cultures, postbackUrl, cancelUrl, formName, CredentialTypes)
        {
            if (explicitBL == null) throw new ArgumentNullException("explicitBL");

            Explicit = explicitBL;
            // CurrentForm starting as this means no child is active yet, and the Failed result
            // keeps AuthenticationResult non-null until a confirmation succeeds.
            CurrentForm = this;
            State = FormState.Allocated;
            AuthenticationResult = new AuthenticationResult() { AuthenticationStatus = AuthenticationStatus.Failed };
        }

        public override FormResult ProcessFormResponse(HttpContextBase httpContext, NameValueCollection formData)
        {
            if (CurrentForm != this)
            {
                FormResult result = CurrentForm.ProcessFormResponse(httpContext, formData);
                // A child returning Pending is still in progress; any other result finishes this
                // form. For example, ConfirmChangePasswordForm returning Success hands its
                // successful result up and sets State to Complete.
                if (result != FormResult.Pending)
                {
                    if (CurrentForm is IAuthenticationResultHolder)
                    {
                        AuthenticationResult = ((IAuthenticationResultHolder)CurrentForm).AuthenticationResult;
                    }
                    CurrentForm = this;
                    State = FormState.Complete;
                }

                return result;
            }

            // Responses to this form are accepted only after it has been rendered, so a repost
            // before re-rendering throws FormInvalidStateException.
            if (State != FormState.Rendered) throw new FormInvalidStateException();

            // Messages from the previous attempt are dropped, so only the errors from this post
            // are shown on re-render.
            Messages.Clear();

            if (!VerifyFormFields(formData))
            {
                // Didn't get all the required form fields which means the template may have been manipulated to not provide them.
                // Can't really do anything sensible here, should not normally happen.
                CurrentForm = new FailureMessageForm(TemplateEngine, Cultures, 
                    new FormsMessage[] { new FormsMessage() { MessageType = Label.LabelType.error, LocalisationKey = ExplicitFormsMessages.MissingRequiredFieldsKey } }, Endpoint, CancelEndpoint);
                return FormResult.Pending;
            }

            string oldPassword = formData[OldPasswordID];
            string newPassword = formData[NewPasswordID];
            string confirmPassword = formData[ConfirmPasswordID];

            // The comparison is ordinal and case sensitive: newPassword "Secret1" with
            // confirmPassword "secret1" counts as a mismatch, and ChangePassword is not called.
            if (!newPassword.Equals(confirmPassword, StringComparison.Ordinal))
            {
                return HandleNewAndConfirmPasswordMismatch();
            }

            try
            {
                var changePasswordResult = ChangePassword(oldPassword, newPassword);
                if (!changePasswordResult.IsSuccess())
                {
                    return HandleChangePasswordFailed(changePasswordResult.ChangePasswordStatus);
                }

                // On success the confirm form takes over; it later re-authenticates using the user
                // details carried in the change result.
                CurrentForm = new ConfirmChangePasswordForm(TemplateEngine, Cultures, changePasswordResult, Explicit, Endpoint, CancelEndpoint);
                return FormResult.Pending;
            }
            catch (Core.ExplicitAuthenticationException e)
            {
                Core.TraceHelper.Tracer.WriteVerbose("[ChangePasswordBase] Error from change password call: {0}", e);
                return FormResult.Pending;
            }
        }

        /// <summary>
        /// Flags both new-password fields and returns State to Allocated, so the next GetNextForm
        /// re-renders this form showing the message.
        /// </summary>
        private FormResult HandleNewAndConfirmPasswordMismatch()
        {
            Messages.Add(new FormsMessage
            {
                MessageType = Label.LabelType.error,
                LocalisationKey = ExplicitFormsMessages.ChangePasswordMismatchErrorTextKey,
                FieldIds = new[] { NewPasswordID, ConfirmPasswordID }
            });
            State = FormState.Allocated;
            return FormResult.Pending;
        }

        private FormResult HandleChangePasswordFailed(ChangePasswordStatus changePasswordStatus)
        {
            // The message key is built from the status name; for example, OldInvalid gives
            // ExplicitCoreMessages.ResourceBundle followed by "OldInvalid".
            string changePasswordStatusName = Enum.GetName(typeof(ChangePasswordStatus), changePasswordStatus);
            string failureMessageKeyName = Core.ExplicitCoreMessages.ResourceBundle + changePasswordStatusName;
            // Allocated lets this form render again. In the cases that swap in a failure form,
            // CurrentForm no longer points here, so that form renders instead.
            State = FormState.Allocated;
            switch (changePasswordStatus)
            {
                // Statuses with field-level errors leave this form current, so the user can
                // correct the marked fields and resubmit; the remaining cases replace it with a
                // failure message form.
                case ChangePasswordStatus.OldInvalid:
                    Messages.Add(new FormsMessage { MessageType = Label.LabelType.error, LocalisationKey = failureMessageKeyName, FieldIds = new[] { OldPasswordID } });
                    break;
                case ChangePasswordStatus.NewInvalidPasswordComplexity:
                case ChangePasswordStatus.NewInvalidPasswordHistory:
                case ChangePasswordStatus.FailedNewPasswordComplexity:
                    Messages.Add(new FormsMessage { MessageType = Label.LabelType.error, LocalisationKey = failureMessageKeyName, FieldIds = new[] { NewPasswordID, ConfirmPasswordID } });
                    break;
                case ChangePasswordStatus.FailedPasswordComplexity:
                    CurrentForm = new FailureMessageForm(TemplateEngine, Cultures,
                        new FormsMessage[] { new FormsMessage() { MessageType = Label.LabelType.error, LocalisationKey = ExplicitFormsMessages.NotPossibleToChangeBlankPasswordTextKey } }, Endpoint, CancelEndpoint);
                    break;
                case ChangePasswordStatus.NewInvalidTooRecent:
                    CurrentForm = new FailureMessageForm(TemplateEngine, Cultures,
                        new FormsMessage[] { new FormsMessage() { MessageType = Label.LabelType.error, LocalisationKey = Core.ExplicitCoreMessages.ResourceBundle + "NewInvalidTooRecent", } }, Endpoint, CancelEndpoint);
                    break;
                default:
                    CurrentForm = new FailureMessageForm(TemplateEngine, Cultures,
                        new FormsMessage[] { new FormsMessage() { MessageType = Label.LabelType.error, LocalisationKey = Core.ExplicitCoreMessages.ResourceBundle + "UnknownChangePasswordFailure" } }, Endpoint, CancelEndpoint);
                    break;

            }

            return FormResult.Pending;
        }


        /// <summary>
        /// Requires the change button and all three password fields; a post lacking any of them
        /// leads to a failure form instead of a change attempt.
        /// </summary>
        private static bool VerifyFormFields(NameValueCollection formData)
        {
            return
                formData.IsFieldPresent(ChangePasswordButtonID) &&
                formData.IsFieldPresent(OldPasswordID) &&
                formData.IsFieldPresent(NewPasswordID) &&
                formData.IsFieldPresent(ConfirmPasswordID);
        }

        /// <summary>
        /// Subclasses override this with the real change call; the status it returns drives the
        /// branches in ProcessFormResponse.
        /// </summary>
        protected virtual ChangePasswordResult ChangePassword(string oldPassword, string newPassword)
        {
            throw new NotImplementedException();
        }

        public AuthenticationResult AuthenticationResult { get; protected set; }
    }
}
