/*
 * Controller for the explicit change-password conversation, with one GET action to start it and
 * two POST actions to submit the form or cancel it. Each action asks the ConversationEngine
 * property for a fresh ExplicitConversationEngine bound to this controller and returns whatever
 * the engine produces. The attribute filters run first, in their Order values. The POST actions
 * only run when the session already holds a ConversationState under
 * "FormsEngine:ConversationState", so they can only follow a request that stored it.
 */
using System;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Controllers.Attributes;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Conversations;
using Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Interfaces;
using Obrotro.DeliveryServices.Mvc.Controllers;
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Security.ObneZo;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Security.Messages.Attributes;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Conversations;
using System.Web.Mvc;
using System.Web.SessionState;

namespace Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Controllers
{
    /// <summary>
    /// This controller initiates the explicit change password encounter.
    /// </summary>
    [ValidateInput(false)]
    [SessionState(SessionStateBehavior.Required)]
    [OutputCache(CacheProfile = "NoCache")]
    public class ChangePasswordController : BaseMvcController, IRequestContentTypeHolder, IRequestTokenConsumer, IClaimsFactoryHolder
    {
        /// <summary>
        /// Token services come from the IProtocolChoicesManager in the service locator, and the
        /// issuing service also becomes the base TokenService. If no manager is registered, both
        /// are left unassigned.
        /// </summary>
        public ChangePasswordController()
        {
            var ptManager = ServiceLocation.GetInstanceOrDefault<IProtocolChoicesManager>();
            if (ptManager != null)
            {
                this.TokenIssuingService = ptManager.IssuingTokenService;
                this.TokenService = this.TokenIssuingService;
            }
        }

        #region Properties

        /// <summary>
        /// StartChangePassword reads RequestToken and ClaimsFactory without assigning them, so they
        /// must be set before the action body runs.
        /// </summary>
        public string RequestContentType { get; set; }
        public RequestToken RequestToken { get; set; }
        public ITokenService TokenIssuingService { get; set; }
        public IClaimsFactory ClaimsFactory { get; set; }

        /// <summary>
        /// Creates a ConversationEngine that our Actions (ChangePassword and CancelChangePassword are using)
        /// </summary>
        protected virtual ConversationEngine ConversationEngine 
        {
            get 
            {
                // Every read builds a new engine, so the engine carries no state between requests
                // or between two reads of this property.
                return new ExplicitConversationEngine(this);
            }
        }
        #endregion


        #region Actions

        /// <summary>
        /// Starts the explicit change password encounter
        /// </summary>
        /// <returns></returns>
        [AcceptVerbs(HttpVerbs.Get)]
        [Security.ObneZo.ClaimsAuthRequired(new string[] { "uri:obrotro.deliveryservices.claim.hasPassword" }, Order = 1)]
        [AcceptResponseContentTypes(new string[] { "application/vnd.obrotro.authenticateresponse-1+xml" }, Order = 2)]
        [RequestTokenFromToken(Order = 3)]
        [ControllerExceptionHandler(Order = 4)]
        [ClaimsFactory]
        public ActionResult StartChangePassword()
        {
            // Hands the engine the request token, the issuing service from the constructor and the
            // claims factory. It returns the engine's ActionResult unchanged.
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
        [AcceptResponseContentTypes(new string[] { "application/vnd.obrotro.requesttokenresponse+xml", "application/vnd.obrotro.authenticateresponse-1+xml" }, ClientMustAcceptAllTypes = true, Order = 4)]
        [ControllerExceptionHandler(Order = 5)]
        public ActionResult ChangePassword()
        {
            // No arguments are passed, so the engine works only from this controller, which it was
            // constructed with.
            return this.ConversationEngine.ProcessFormResponse();

        }

        /// <summary>
        /// The explicit change password encounter was attempted, but was aborted.
        /// </summary>
        /// <returns></returns>
        [AcceptVerbs(HttpVerbs.Post)]
        [ExistingSessionRequired(Order = 1)]
        [VerifySessionContains(Key = "FormsEngine:ConversationState", Type = typeof(ConversationState), Order = 2)]
        [AcceptRequestContentTypes(new string[] { "application/x-www-form-urlencoded" }, Order = 3)]
        [AcceptResponseContentTypes(new string[] { "application/vnd.obrotro.authenticateresponse-1+xml" }, Order = 4)]
        [ControllerExceptionHandler(Order = 5)]
        public ActionResult CancelChangePassword()
        {
            // Ends the conversation through the engine rather than in this controller.
            return this.ConversationEngine.Cancel();

        }
        #endregion

    }
}
