/*
 * Drives a multi-step forms conversation by keeping one current form and forwarding each render
 * and each posted response to it. A caller alternates GetNextForm and ProcessFormResponse. When a
 * rendered form reports Complete, the current form is cleared, and after that both methods throw
 * ConversationInvalidStateException. The authentication result is read live from whichever current
 * form holds one. The fuller constructor may also build a self-service account manager, depending
 * on policy and on the authenticator's support.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Interfaces;
using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Forms.ChangePassword;
using Obrotro.DeliveryServices.Authentication.Forms.Engine.Interfaces;
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Conversations;
using Obrotro.DeliveryServices.Security.Authentication;
using System;
using System.Web;
using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Conversations.Factories;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Forms;

namespace Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Conversations
{
    public class ExplicitConversation : FormsConversationBase
    {
        protected IExplicit Explicit { get; private set; }
        public SelfServiceAccountManagerBase SelfServiceAccountManager { get; private set; }

        public ExplicitConversation(FormsTemplateEngine templateEngine, IExplicit explicitBL, ISelfServiceAccountManagerFactory selfServiceAccountManagementFactory, 
            IEnumerable<CultureInfo> cultures, IEnumerable<string> credentialTypes = null, IEnumerable<string> labelTypes = null) 
        :base(templateEngine, cultures, credentialTypes, labelTypes)
        {
            if (templateEngine == null) throw new ArgumentNullException("templateEngine");
            if (explicitBL == null) throw new ArgumentNullException("explicitBL");

            this.Explicit = explicitBL;

            // The manager is built only when four things hold: a factory is given, policy allows
            // password reset or account unlock, and the factory either needs no authenticator
            // support or the authenticator supports account management. Otherwise
            // SelfServiceAccountManager stays null.
            if (selfServiceAccountManagementFactory != null && this.Explicit != null)
            {
                if (this.Explicit.AccountManagementPolicy.ResetPasswordAllowed || this.Explicit.AccountManagementPolicy.UnlockAccountAllowed)
                {
                    if (!selfServiceAccountManagementFactory.RequiresAuthenticatorSupport || this.Explicit.AuthenticatorSupportsAccountManagement)
                    {
                        SelfServiceAccountManager = selfServiceAccountManagementFactory.CreateSelfServiceAccountManager(TemplateEngine, Cultures, this.Explicit);
                    }
                }
            }
        }

        /// <summary>
        /// Convenience overload with no self-service factory, so SelfServiceAccountManager is never
        /// created.
        /// </summary>
        public ExplicitConversation(FormsTemplateEngine templateEngine, IExplicit explicitBL, IEnumerable<CultureInfo> cultures, IEnumerable<string> credentialTypes = null, IEnumerable<string> labelTypes = null)
            : this(templateEngine, explicitBL, null, cultures, credentialTypes, labelTypes)
        { }

        /// <summary>
        /// Cancelling swaps in a CancelledForm and reports Pending, so the next GetNextForm renders
        /// the cancellation instead of the form that was showing.
        /// </summary>
        public override FormResult Cancel(HttpContextBase httpContext)
        {
            this.CurrentForm = new CancelledForm(TemplateEngine, Cultures);
            return FormResult.Pending;
        }

        public override RenderedForm GetNextForm()
        {
            if (CurrentForm == null)
            {
                throw new ConversationInvalidStateException();
            }

            RenderedForm result = CurrentForm.GetNextForm();

            if (result.Complete)
            {
                CurrentForm = null;
            }

            return result;
        }

        public override FormResult ProcessFormResponse(HttpContextBase httpContext, NameValueCollection formData)
        {
            if (CurrentForm == null)
            {
                throw new ConversationInvalidStateException();
            }

            // The current form decides the result; forms built on ChangePasswordBase may in turn
            // forward the response to a child form of their own.
            return CurrentForm.ProcessFormResponse(httpContext, formData);
        }

        public override AuthenticationResult AuthenticationResult
        {
            // Returns null whenever the current form holds no result, including after the
            // conversation has completed and cleared its current form.
            get { return (CurrentForm is IAuthenticationResultHolder) ? ((IAuthenticationResultHolder)CurrentForm).AuthenticationResult : null; }
            protected set
            {
            }
        }
    }
}
