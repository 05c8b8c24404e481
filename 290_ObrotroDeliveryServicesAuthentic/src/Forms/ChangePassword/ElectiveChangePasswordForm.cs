/*
 * Supplies the elective change-password form for a signed-in principal, filling in the rendering
 * and the change call that ChangePasswordBase leaves to subclasses. GetNextForm shows either this
 * form or whichever child form the base has switched to. ChangePassword passes the stored
 * principal, together with both passwords, to Explicit.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Principal;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Interfaces;
using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;
using Obrotro.DeliveryServices.Authentication.Forms.Engine.Interfaces;
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using Obrotro.DeliveryServices.Authentication.Forms.Template.RequirementAPI;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using System.Web;

namespace Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Forms.ChangePassword
{
    public class ElectiveChangePasswordForm : ChangePasswordBase
    {
        // Constants
        public const string ElectiveChangePasswordFormName = "ChangePassword";

        // Services
        private readonly IClaimsPrincipal UserPrincipal;

        public ElectiveChangePasswordForm(FormsTemplateEngine templateEngine, IEnumerable<CultureInfo> cultures, IExplicit explicitBL, IClaimsPrincipal userPrincipal,
            string postbackUrl, string cancelUrl) :
            base(templateEngine, cultures, explicitBL, ElectiveChangePasswordFormName, postbackUrl, cancelUrl)
        {
            if (userPrincipal == null) throw new ArgumentNullException("userPrincipal");

            UserPrincipal = userPrincipal;
        }

        public override RenderedForm GetNextForm()
        {
            // While a child form is current it is rendered instead. Once its rendered output is
            // Complete, control returns here and this form is marked Complete too.
            if (CurrentForm != this)
            {
                RenderedForm result = CurrentForm.GetNextForm();
                if (result.Complete)
                {
                    CurrentForm = this;
                    State = FormState.Complete;
                }
                return result;
            }

            // Only an Allocated form may render; the base restores Allocated after each
            // recoverable error.
            if (State != FormState.Allocated) throw new FormInvalidStateException();

            State = FormState.Rendered;

            // Messages carries any errors from the last post, and the principal's Name is passed
            // to the template as user.
            return new RenderedForm
            {
                Form = TemplateEngine.RenderTemplate(FormName, Cultures, new 
                { 
                    postBackEndpoint = Endpoint, 
                    cancelEndpoint = CancelEndpoint, 
                    user = ((IIdentity)UserPrincipal).Name
                }, Messages),
                Complete = false
            };
        }
        /// <summary>
        /// Changes the password of the principal the form was built for; the posted data supplies
        /// only the old and new passwords.
        /// </summary>
        protected override ChangePasswordResult ChangePassword(string oldPassword, string newPassword)
        {
            return Explicit.ChangePassword(UserPrincipal, oldPassword, newPassword);
        }
    }
}
