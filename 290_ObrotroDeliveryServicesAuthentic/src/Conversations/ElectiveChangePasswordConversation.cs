/*
 * Starts a user-initiated password change for a principal who is already signed in, by choosing
 * the first form of the conversation. The constructor stores the principal and defaults the
 * credential and label types to those of ChangePasswordBase. It passes no self-service factory, so
 * the inherited SelfServiceAccountManager is never created. GetInitialForm checks policy first,
 * then the principal's password claims. Only when both pass does it hand the principal to an
 * ElectiveChangePasswordForm, which does the actual work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Interfaces;
using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Forms.ChangePassword;
using Obrotro.DeliveryServices.Authentication.Forms.Engine.Interfaces;
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using Obrotro.DeliveryServices.Authentication.Forms.Template.RequirementAPI;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Forms;
using Obrotro.DeliveryServices.Security.Claims;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Specializations;
using System.Globalization;
using Label = Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements.Label;

namespace Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Conversations
{
    public class ElectiveChangePasswordConversation : ExplicitConversation
    {
        // Service
        private readonly IClaimsPrincipal UserPrincipal;

        public ElectiveChangePasswordConversation(FormsTemplateEngine templateEngine, IExplicit explicitBL, IClaimsPrincipal userPrincipal, 
            IEnumerable<CultureInfo> cultures, IEnumerable<string> requiredCredentialTypes = null, IEnumerable<string> requiredLabelTypes = null)
        : base(templateEngine, explicitBL, null, cultures, requiredCredentialTypes ?? ChangePasswordBase.CredentialTypes, requiredLabelTypes ?? ChangePasswordBase.LabelTypes)
        {
            if (userPrincipal == null) throw new ArgumentNullException("userPrincipal");

            UserPrincipal = userPrincipal;
        }

        protected override IForm GetInitialForm()
        {
            // Policy check.
            if (!Explicit.ChangePasswordPolicy.ElectiveChangePasswordAllowed)
            {
                // When policy forbids elective changes, the conversation opens straight onto a
                // failure form, so no password fields are ever shown.
                return new FailureForm(TemplateEngine, Cultures, null, null, ExplicitFormsMessages.ChangePasswordFailedErrorTextKey);
            }

            // Principal check.
            if (!UserPrincipal.HasPasswordClaims().Any())
            {
                // If HasPasswordClaims yields an empty sequence, the user sees an error message
                // form instead of the change form; it keeps the conversation's postback and cancel
                // endpoints.
                return new FailureMessageForm(TemplateEngine, Cultures,
                    new FormsMessage[] { new FormsMessage() { MessageType = Label.LabelType.error, LocalisationKey = ExplicitFormsMessages.ElectiveChangePasswordRequiresPasswordKey } }, Endpoint, CancelEndpoint);
            }


            // The form receives the same principal: its Name is shown on the page and it is passed
            // to the change call.
            return new ElectiveChangePasswordForm(TemplateEngine, Cultures, Explicit, UserPrincipal, Endpoint, CancelEndpoint);
        }
    }
}
