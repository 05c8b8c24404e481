/*
 * Shows a confirmation page after a successful password change and, when the user submits it,
 * signs them in with the new credentials. It can only be created from a ChangePasswordResult whose
 * status is Success. It renders once, and on response calls Authenticate with the user identity
 * and password carried in that result. A successful authentication is stored as
 * AuthenticationResult and reported as Success, which the owning ChangePasswordBase copies up
 * before finishing.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Interfaces;
using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;
using Obrotro.DeliveryServices.Authentication.Forms.Engine.Interfaces;
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements;
using Obrotro.DeliveryServices.Authentication.Forms.Template.RequirementAPI;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Forms;
using Obrotro.DeliveryServices.Security.Authentication;
using System.Web;

namespace Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Forms.ChangePassword
{
    public class ConfirmChangePasswordForm : FormBase, IAuthenticationResultHolder
    {
        // Constants
        public const string ConfirmChangePasswordButtonID = "changePasswordConfirmBtn";
        public const string ConfirmPasswordChangeFormName = "ConfirmChangePassword";

        // Services
        private readonly IExplicit Explicit;
        private readonly ChangePasswordResult ChangePasswordResult;
        public ConfirmChangePasswordForm(FormsTemplateEngine templateEngine, IEnumerable<CultureInfo> cultures, ChangePasswordResult changePasswordResult,
            IExplicit explicitBL, string postbackUrl, string cancelUrl) :
            base(templateEngine, cultures, postbackUrl, cancelUrl, ConfirmPasswordChangeFormName, new[] { CredentialType.None })
        {
            if (explicitBL == null) throw new ArgumentNullException("explicitBL");
            if (changePasswordResult == null) throw new ArgumentNullException("changePasswordResult");
            // Any status other than Success throws, so ProcessFormResponse can rely on UserInfo
            // coming from a completed change.
            if (changePasswordResult.ChangePasswordStatus != ChangePasswordStatus.Success) throw new ArgumentOutOfRangeException("changePasswordResult");

            Explicit = explicitBL;
            this.ChangePasswordResult = changePasswordResult;
        }

        public override RenderedForm GetNextForm()
        {
            // The form renders only once, starting from Allocated; a second call throws
            // FormInvalidStateException.
            if (State != FormState.Allocated) throw new FormInvalidStateException();

            State = FormState.Rendered;

            // Complete stays false because a response from the confirm button is still expected.
            return new RenderedForm
            {
                Form = TemplateEngine.RenderTemplate(FormName, Cultures, new { postBackEndpoint = Endpoint, cancelEndpoint = CancelEndpoint }),
                Complete = false
            };
        }
        public override FormResult ProcessFormResponse(HttpContextBase httpContext, NameValueCollection formData)
        {
            VerifyFormFields(formData);

            AuthenticationResult result = Explicit.Authenticate(ChangePasswordResult.UserInfo.UserIdentity, null, ChangePasswordResult.UserInfo.Password);

            // On failure, State and AuthenticationResult stay unchanged and Pending is returned,
            // so the owning form keeps this form current.
            if (result.IsSuccess())
            {
                AuthenticationResult = result;
                State = FormState.Complete;
                return FormResult.Success;
            }

            return FormResult.Pending;
        }

        /// <summary>
        /// Stays null until authentication succeeds.
        /// </summary>
        public AuthenticationResult AuthenticationResult { get; private set; }

        private static bool VerifyFormFields(NameValueCollection formData)
        {
            return formData.IsFieldPresent(ConfirmChangePasswordButtonID);
        }
    }
}
