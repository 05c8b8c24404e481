/*
 * Serves the self-service account management conversation and a policy probe. The start, submit
 * and cancel actions each delegate to a fresh ExplicitConversationEngine, the same way the
 * change-password controller does. The submit and cancel actions rely on a ConversationState
 * already stored in session. AllowSelfServiceAccountManagement is independent of the conversation.
 * It reads the account management policy, builds a self-service manager through the factory found
 * on the controller context, and asks it about the signed-in user. The answer is returned as a
 * one-element XML document holding true or false, and any failure along the way yields false.
 */
using Obrotro.DeliveryServices.Authentication.Explicit.Core;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Interfaces;
using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Conversations;
using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Conversations.Factories;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Controllers.Attributes;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Conversations;
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Interfaces;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Mvc.Controllers;
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
using Obrotro.DeliveryServices.Mvc.Utilities;
using Obrotro.DeliveryServices.Security.ObneZo;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Security.Messages.Attributes;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using System;
using System.Globalization;
using System.IO;
using System.Web;
using System.Web.Mvc;
using System.Web.SessionState;
using System.Xml;
using Obrotro.DeliveryServices.Security.Authentication;

namespace Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Controllers 
{
    /// <summary>
    /// This controller initiates the Smart Client change password encounter.
    /// </summary>
    [ValidateInput(false)]
    [SessionState(SessionStateBehavior.Required)]
    [OutputCache(CacheProfile = "NoCache")]
    public class SelfServiceAccountManagementController : BaseMvcController, IRequestContentTypeHolder, IRequestTokenConsumer, IClaimsFactoryHolder 
    {
        public SelfServiceAccountManagementController()
        {
            // Without a registered IProtocolChoicesManager, TokenIssuingService stays null, and
            // StartSelfServiceAccountManagement passes that null on to the engine.
            var ptManager = ServiceLocation.GetInstanceOrDefault<IProtocolChoicesManager>();
            if (ptManager != null)
            {
                this.TokenIssuingService = ptManager.IssuingTokenService;
                this.TokenService = this.TokenIssuingService;
            }
        }

        #region Properties

        public string RequestContentType { get; set; }
        public RequestToken RequestToken { get; set; }
        public ITokenService TokenIssuingService { get; set; }
        public IClaimsFactory ClaimsFactory { get; set; }

        #endregion

        #region Conversation Engines
        /// <summary>
        /// Creates a ConversationEngine that our Actions (ChangePassword and CancelChangePassword are using)
        /// </summary>
        protected virtual ConversationEngine ConversationEngine 
        {
            get 
            {
                // Each read returns a new engine instance, so nothing is cached on the controller.
                return new ExplicitConversationEngine(this);
            }
        }
        #endregion

        #region Actions

        #region Self Change Actions
        /// <summary>
        /// Starts the Smart Client change password encounter
        /// </summary>
        /// <returns></returns>
        [AcceptVerbs(HttpVerbs.Get)]
        [Security.ObneZo.ClaimsAuthRequired(new string[] { }, Order = 1)]
        [AcceptResponseContentTypes(new string[] { "application/vnd.obrotro.authenticateresponse-1+xml" }, Order = 2)]
        [RequestTokenFromToken(Order = 3)]
        [ControllerExceptionHandler(Order = 4)]
        [ClaimsFactory]
        public ActionResult StartSelfServiceAccountManagement() 
        {
            // Passes RequestToken and ClaimsFactory as they are when the action body runs. This
            // action does not assign them itself.
            return this.ConversationEngine.StartConversation(this.RequestToken, this.TokenIssuingService, this.ClaimsFactory);
        }

        /// <summary>
        /// Done collecting initial credentials, and the change password form has been presented.
        /// </summary>
        /// <returns></returns>
        [AcceptVerbs(HttpVerbs.Post)]
        [ExistingSessionRequired(Order = 1)]
        [VerifySessionContains(Key = "FormsEngine:ConversationState", Type = typeof(ConversationState), Order = 2)]
        [AcceptRequestContentTypes(new string[] { "application/x-www-form-urlencoded" }, Order = 3)]
        [AcceptResponseContentTypes(new string[] { "application/vnd.obrotro.requesttokenresponse+xml",
                                                    "application/vnd.obrotro.authenticateresponse-1+xml" }, 
                                                        ClientMustAcceptAllTypes=true, Order = 4)]
        [ControllerExceptionHandler(Order = 5)]
        public ActionResult SelfServiceAccountManagement() 
        {
            // The engine takes no input from here beyond the controller it was built with.
            return this.ConversationEngine.ProcessFormResponse();

        }

        /// <summary>
        /// The Self Service Account management encounter was attempted, but was aborted.
        /// </summary>
        /// <returns></returns>
        [AcceptVerbs(HttpVerbs.Post)]
        [ExistingSessionRequired(Order = 1)]
        [VerifySessionContains(Key = "FormsEngine:ConversationState", Type = typeof(ConversationState), Order = 2)]
        [AcceptRequestContentTypes(new string[] { "application/x-www-form-urlencoded" }, Order = 3)]
        [AcceptResponseContentTypes(new string[] { "application/vnd.obrotro.authenticateresponse-1+xml" }, Order = 4)]
        [ControllerExceptionHandler(Order = 5)]
        public ActionResult CancelSelfServiceAccountManagement() 
        {
            // Abort path for the conversation, handled entirely by the engine.
            return this.ConversationEngine.Cancel();
        }

        #endregion

        #region Policy Check
        /// <summary>
        /// Restricts an account management action.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        [Security.ObneZo.ClaimsAuthRequired(new string[] { }, Order = 1)]
        [ControllerExceptionHandler(Order = 4)]
        [ClaimsFactory]
        public ActionResult AllowSelfServiceAccountManagement()
        {
            try
            {
                // Any failure in obtaining the factory or the business logic layer is caught below
                // and reported as false.
                IExplicit explicitBL = ServiceLocation.GetInstance<ExplicitFactory>().CreateInstance();

                // Need to be sure that some self service account management is allowed.
                if (!explicitBL.AccountManagementPolicy.ResetPasswordAllowed && !explicitBL.AccountManagementPolicy.UnlockAccountAllowed)
                {
                    // When neither password reset nor account unlock is allowed, the answer is
                    // false without building a manager or looking at the user.
                    return CreateQueryUserConfigurationResult(false);
                }

                FormsTemplateEngine templates = ServiceLocation.GetInstanceOrDefault<FormsTemplateEngine>();
                // Cultures come from the request's user languages, and the manager uses them for
                // localization.
                CultureInfo[] cultures = UserLanguageParser.ParseUserLanguages(this.ControllerContext.HttpContext.Request.UserLanguages);

                // The controller itself is checked for IObneZoConsumer. A missing consumer
                // or a blank principal name throws, which the catch turns into "false".
                IObneZoConsumer obneZoConsumer = this.ControllerContext.Controller as IObneZoConsumer;
                if (obneZoConsumer == null || string.IsNullOrWhiteSpace(obneZoConsumer.ClaimsPrincipal.Name))
                {
                    throw new ArgumentNullException("obneZoConsumer");
                }
                // Factory supplies us with the customer-specific form layout.
                ISelfServiceAccountManagerFactory selfServiceFactory = this.ControllerContext.GetSelfServiceAccountManagerFactory();
                // A missing factory is turned into an exception so that the catch reports false.
                if (selfServiceFactory == null)
                {
                    throw new ArgumentNullException("selfServiceAccountManagementFactory");
                }
                // The templates engine came from GetInstanceOrDefault and is passed through
                // unchecked, even if it is null.
                SelfServiceAccountManagerBase selfServiceAccountManager = selfServiceFactory.CreateSelfServiceAccountManager(templates, cultures, explicitBL);
                // Only the principal name is given to UserInfo.Parse; the other four arguments are
                // null. The resulting Username and Domain are what the manager is queried with.
                var userInfo = UserInfo.Parse(obneZoConsumer.ClaimsPrincipal.Name, null, null, null, null);
                // Only a return value of exactly 1 counts as allowed. For example, 1 gives true,
                // while 0, -1 or 2 give false.
                return this.CreateQueryUserConfigurationResult(1 == selfServiceAccountManager.QueryUserConfiguration(userInfo.Username, userInfo.Domain));
            }
            catch (Exception)
            {
                // Every exception, including those thrown deliberately above, becomes a false
                // answer instead of an error response.
                return this.CreateQueryUserConfigurationResult(false);
            }
        }

        /// <summary>
        /// Produces an XML declaration followed by a single AllowSelfServiceAccountManagement
        /// element whose text is "true" or "false", served as text/xml.
        /// </summary>
        private ActionResult CreateQueryUserConfigurationResult(bool result)
        {
            XmlDocument doc = new XmlDocument();
            XmlDeclaration xmlDeclaration = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
            XmlElement root = doc.DocumentElement;
            // The new document has no element yet, so root is null. InsertBefore with a null
            // reference node appends the declaration, and the element appended next lands after
            // it.
            doc.InsertBefore(xmlDeclaration, root);

            XmlElement authenticatorPoliciesElement = doc.CreateElement(string.Empty, "AllowSelfServiceAccountManagement", string.Empty);
            XmlText authenticatorPoliciesXmlText = doc.CreateTextNode(result ? "true" : "false");
            authenticatorPoliciesElement.AppendChild(authenticatorPoliciesXmlText);

            doc.AppendChild(authenticatorPoliciesElement);

            StringWriter sw = new StringWriter();
            // The flush is needed before reading sw, otherwise buffered output could be missing
            // from the string.
            XmlWriter xw = XmlWriter.Create(sw);
            doc.WriteTo(xw);
            xw.Flush();

            // The StringWriter's buffer becomes the response body.
            return this.Content(sw.GetStringBuilder().ToString(), "text/xml");
        }
        #endregion
    #endregion
    }
}
