using Obrotro.DeliveryServices.Authentication.Cloud.Forms.Controllers;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.IdentityService;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Conversations;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Forms;
using Obrotro.DeliveryServices.Authentication.Forms.Engine.Interfaces;
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using Obrotro.DeliveryServices.Security.Authentication;

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Web;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.Conversation
{
    /// <summary>
    /// Cloud WebView conversation abstract class.
    /// </summary>
    public abstract class CloudWebViewConversation : FormsConversationBase
    {
        /// <summary>
        /// Every web view conversation advertises these fixed credential and label types to the
        /// forms protocol base class.
        /// </summary>
        public static readonly string[] CredentialTypes = { "none", "webview" };
        public static readonly string[] LabelTypes = { "none", "plain", "heading", "information", "warning", "error", "confirmation" };

        /// <summary>
        /// Set in Start before the base Start runs, because the base builds the initial form and
        /// the web view forms take this address.
        /// </summary>
        protected Uri WebViewStartAddress { get; set; }

        protected readonly IIdentityService IdentityService;

        /// <summary>
        /// Gets the name of the controller.
        /// </summary>
        /// <returns></returns>
        protected abstract string GetControllerName();

        /// <summary>
        /// Initializes a new instance of the <see cref="CloudWebViewConversation" /> class.
        /// </summary>
        /// <param name="templateEngine">The template engine.</param>
        /// <param name="identityService">The IService/Identity service through which authentication can be performed.</param>
        /// <param name="cultures">The cultures.</param>
        protected CloudWebViewConversation(FormsTemplateEngine templateEngine, IIdentityService identityService, IEnumerable<CultureInfo> cultures) :
            base(templateEngine, cultures, CredentialTypes, LabelTypes)
        {
            if (identityService == null) throw new ArgumentNullException("identityService");
            IdentityService = identityService;
        }

        /// <summary>
        /// Starts the conversation at the specified address.
        /// </summary>
        /// <param name="postbackUrl">The postback url.</param>
        /// <param name="cancelUrl">The cancel URL.</param>
        /// <param name="httpContext">The HTTP context.</param>
        /// <returns></returns>
        public override FormResult Start(string postbackUrl, string cancelUrl, HttpContextBase httpContext)
        {
            // The address is worked out from the current request, so it follows the host and path
            // the client used.
            WebViewStartAddress = CloudWebViewController.GetWebViewAddress(httpContext, GetControllerName());
            return base.Start(postbackUrl, cancelUrl, httpContext);
        }

        /// <summary>
        /// Cancel the login form and return to the client with the cancelled url information
        /// </summary>
        /// <param name="httpContext">The context of the HTTP request.</param>
        /// <returns>Returns the status of the form</returns>
        public override FormResult Cancel(HttpContextBase httpContext)
        {
            // Cancelling always replaces the current form with a cancelled form, whatever state
            // the conversation was in.
            CurrentForm = new CancelledForm(TemplateEngine, Cultures);
            return FormResult.Pending;
        }

        /// <summary>
        /// Gets the information for the next form
        /// </summary>
        /// <returns>The rendered form data</returns>
        public override RenderedForm GetNextForm()
        {
            // Calling this after the conversation finished, or before it started, is an invalid
            // state.
            if (CurrentForm == null)
                throw new ConversationInvalidStateException();

            RenderedForm form = CurrentForm.GetNextForm();
            // A finished form is dropped, so a further GetNextForm or ProcessFormResponse throws
            // ConversationInvalidStateException.
            if (form.Complete)
                CurrentForm = null;

            return form;
        }

        /// <summary>
        /// Process the response from the user for the form
        /// </summary>
        /// <param name="httpContext">The HTTP context for the request</param>
        /// <param name="formData">The authentication information</param>
        /// <returns>Returns the result of the form</returns>
        public override FormResult ProcessFormResponse(HttpContextBase httpContext, NameValueCollection formData)
        {
            if (CurrentForm == null)
                throw new ConversationInvalidStateException();

            return CurrentForm.ProcessFormResponse(httpContext, formData);
        }

        /// <summary>
        /// Gets or sets the results of the authentication attempt (if any).
        /// </summary>
        /// <value>The authentication result.</value>
        public override AuthenticationResult AuthenticationResult
        {
            // The result always comes from the current form. Once GetNextForm clears a completed
            // form, this returns null.
            get
            {
                IAuthenticationResultHolder authenticationResultHolder = CurrentForm as IAuthenticationResultHolder;
                return authenticationResultHolder == null ? null : authenticationResultHolder.AuthenticationResult;
            }
            protected set
            {
                // This setter isn't used.
            }
        }
    }
}
