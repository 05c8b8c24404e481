/*
 * Shows a change-password form for a user whose password has expired, and hands the actual change
 * to Explicit.ChangeExpiredPassword. When CurrentForm holds a different form, GetNextForm passes
 * the call to that sub-form and marks this form Complete once the sub-form reports completion.
 * Otherwise it renders its own template with the postback URL, the cancel URL and
 * Explicit.ExpiredUser as the username.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.Authentication.Explicit.Core;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Interfaces;
using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;
using Obrotro.DeliveryServices.Authentication.Forms.Engine.Interfaces;
using Obrotro.DeliveryServices.Authentication.Forms.Template;

namespace Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Forms.ChangePassword
{
    public class ChangeExpiredPasswordForm : ChangePasswordBase
    {
        public const string ChangeExpiredPasswordFormName = "ChangeExpiredPassword";

        public ChangeExpiredPasswordForm(
            FormsTemplateEngine templateEngine, 
            IEnumerable<System.Globalization.CultureInfo> cultures,
            IExplicit explicitBL, 
            string postbackUrl, 
            string cancelUrl)
            : base(templateEngine, 
                    cultures,
                    explicitBL,
                    ChangeExpiredPasswordFormName, 
                    postbackUrl,
                    cancelUrl)
        {
        }

        public override RenderedForm GetNextForm()
        {
            if (!ReferenceEquals(CurrentForm, this))
            {
                var renderedForm = CurrentForm.GetNextForm();
                if (renderedForm.Complete)
                {
                    CurrentForm = this;
                    State = FormState.Complete;
                }

                return renderedForm;
            }

            // Rendering is allowed only from Allocated and moves the state to Rendered, so a
            // second render without a reset throws FormInvalidStateException.
            if (State != FormState.Allocated)
            {
                throw new FormInvalidStateException();
            }

            State = FormState.Rendered;

            var fields = new
                         {
                             PostbackUrl = Endpoint,
                             CancelUrl = CancelEndpoint,
                             Username = Explicit.ExpiredUser
                         };

            var next = new RenderedForm
                       {
                           Form = TemplateEngine.RenderTemplate(FormName, Cultures, fields, Messages),
                           Complete = false
                       };

            return next;
        }

        /// <summary>
        /// Supplies the change operation for ChangePasswordBase: both passwords go straight to
        /// Explicit.ChangeExpiredPassword and its result is returned unchanged.
        /// </summary>
        protected override ChangePasswordResult ChangePassword(string oldPassword, string newPassword)
        {
            return Explicit.ChangeExpiredPassword(oldPassword, newPassword);
        }
    }
}
