using System;
using System.Web;
using System.Web.Mvc;
using System.Web.SessionState;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Controllers.Attributes;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Conversations;
using Obrotro.DeliveryServices.Mvc.Controllers;
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Security.Messages.Attributes;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Controllers
{
    [ValidateInput(false)] // Needed for POST with xml/xhtml+xml request bodies.
    [SessionState(SessionStateBehavior.Required)]
    [ConvertErrorsToForm]
    [OutputCache(CacheProfile="NoCache")]
    public class FormsAuthenticationController : BaseMvcController, IRequestContentTypeHolder, IRequestTokenConsumer, IClaimsFactoryHolder
    {
        /// <summary>
        /// The mime type of url encoded form posts.
        /// </summary>
        public const string WWWFormMimeType = "application/x-www-form-urlencoded";

        /// <summary>
        /// Constructor for the FormsAuthenticationController.
        /// If present, caches in 'TokenIssuingService' the issuing service from the protocol choice manager.
        /// </summary>
        public FormsAuthenticationController()
        {
            IProtocolChoicesManager protocolChoicesManager =
                ServiceLocation.GetInstanceOrDefault<IProtocolChoicesManager>();
            if(protocolChoicesManager!=null)
            {
                TokenIssuingService = protocolChoicesManager.IssuingTokenService;
                TokenService = TokenIssuingService;
            }
        }

        /// <summary>
        /// Property that gets set by the <see cref="AcceptRequestContentTypesAttribute"/> to account for the variable values that contain the
        /// parameter data in the form serialization. This property in turn can be used to determine what serialization strategy the manager: <see cref="MessageProtocolManager"/> will take to de-serialize the request
        /// into something usable by the controller.
        /// </summary>
        public string RequestContentType { get; set; }

        #region IRequestTokenConsumer Members

        /// <summary>
        /// A property that gets set by the <see cref="RequestTokenConsumerAttribute"/> to have access to the
        /// particular request token with which the request came in with.
        /// </summary>
        public RequestToken RequestToken { get; set; }

        #endregion
        
        /// <summary>
        /// If it is present, contains the issuing service from the Protocol Choices Manager.
        /// </summary>
        public ITokenService TokenIssuingService { get; set; }

        /// <summary>
        /// Gets or sets the ClaimsFactory.
        /// </summary>
        public IClaimsFactory ClaimsFactory { get; set; }

        /// <summary>
        /// Process the initial/start of the forms authentication sequence.
        /// </summary>
        /// <returns>Returns an ActionResult that contains the form of the next response from the user.</returns>
        [AcceptVerbs(HttpVerbs.Post)]
        [AcceptRequestContentTypes(new[] { "application/vnd.obrotro.requesttoken+xml" }, Order = 1)]
        [AcceptResponseContentTypes("application/vnd.obrotro.requesttokenresponse+xml", "application/vnd.obrotro.authenticateresponse-1+xml",
            ClientMustAcceptAllTypes = true, Order = 2)]
        [FormsProtocolEnabled(Order = 3)]
        [RequestTokenConsumer(Order = 4, UseSession=false)]
        [ControllerExceptionHandler(Order = 5)]
        [ClaimsFactory(Order = 6)]
        public virtual ActionResult AuthenticateStart()
        {
            return ConversationEngine.StartConversation(RequestToken, TokenIssuingService, ClaimsFactory);
        }

        /// <summary>
        /// Process the users response to the given form.
        /// </summary>
        /// <returns>Returns an ActionResult that contains the output of the next form.</returns>
        [AcceptVerbs(HttpVerbs.Post)]
        [ExistingSessionRequired(Order = 1)]
        [VerifySessionContains(Key = "FormsEngine:ConversationState", Type = typeof(ConversationState), Order = 2)]
        [AcceptRequestContentTypes(new[] { "application/x-www-form-urlencoded" }, Order = 3)]
        [AcceptResponseContentTypes("application/vnd.obrotro.requesttokenresponse+xml", "application/vnd.obrotro.authenticateresponse-1+xml",
            ClientMustAcceptAllTypes = true, Order = 4)]
        [FormsProtocolEnabled(Order = 5)]
        [VerifyStateContext(Order = 6)]
        [ControllerExceptionHandler(Order = 7)]
        public virtual ActionResult Authenticate()
        {
            return ConversationEngine.ProcessFormResponse();
        }

        /// <summary>
        /// Action that cancels a forms authentication conversation.
        /// </summary>
        /// <returns>Returns an ActionResult that holds the form of the response to the cancel</returns>
        [AcceptVerbs(HttpVerbs.Post)]
        [ExistingSessionRequired(Order = 1)]
        [VerifySessionContains(Key = "FormsEngine:ConversationState", Type = typeof(ConversationState), Order = 2)]
        [AcceptRequestContentTypes(new[] { "application/x-www-form-urlencoded" }, Order = 3)]
        [AcceptResponseContentTypes("application/vnd.obrotro.authenticateresponse-1+xml", Order = 4)]
        [FormsProtocolEnabled(Order = 5)]
        [VerifyStateContext(Order = 6)]
        [ControllerExceptionHandler(Order = 7)]
        public virtual ActionResult CancelAuthenticate()
        {
            return ConversationEngine.Cancel();
        }


        /// <summary>
        /// Gets the current conversation engine, by default constructs a new ConversationEngine instance
        /// but can be overriden by a test to use simulated behaviour.
        /// This property only needs to be overriden by tests.
        /// </summary>
        protected virtual ConversationEngine ConversationEngine 
        {
            get
            {
                return new ConversationEngine(this);
            }
        }
    }
}
