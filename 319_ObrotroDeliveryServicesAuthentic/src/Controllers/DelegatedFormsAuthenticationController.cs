using System.Web.Mvc;
using System.Web.SessionState;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Controllers.Attributes;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Conversations;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.KeyExchange.Attributes;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.KeyExchange.Interfaces;
using Obrotro.DeliveryServices.Mvc.Controllers;
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
using Obrotro.DeliveryServices.Security.Cryptography.Algorithm;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Controllers
{
    /// <summary>
    /// Controller class that will handle delegated authentication requests
    /// </summary>
    [ValidateInput(false)] // Needed for POST with xml/xhtml+xml request bodies.
    [SessionState(SessionStateBehavior.Required)]
    [OutputCache(CacheProfile="NoCache")]
    public class DelegatedFormsAuthenticationController : BaseMvcController, IRequestContentTypeHolder, ICipherHolder
    {
        /// <summary>
        /// Property that gets set by the <see cref="AcceptRequestContentTypesAttribute"/> to account for the variable values that contain the
        /// parameter data in the form serialization. This property in turn can be used to determine what serialization strategy the manager: <see cref="MessageProtocolManager"/> will take to de-serialize the request
        /// into something usable by the controller.
        /// </summary>
        public string RequestContentType { get; set; }

        /// <summary>
        /// Gets or sets the cipher used for the delegated conversation.
        /// </summary>
        public IStringCipher Cipher { get; set; }

        /// <summary>
        /// Controller action that returns the Uri endpoints that the form conversations post to
        /// </summary>
        /// <returns>A StringResult value which outputs the uri endpoints in text format</returns>
        [AcceptVerbs(HttpVerbs.Get)]
        [AcceptResponseContentTypes("application/vnd.obrotro.delegatedformsresult+xml", "application/vnd.obrotro.authenticateresponse-1+xml",
            ClientMustAcceptAllTypes = true, Order = 1)]
        [KeyExchange(Order = 2)]
        [ControllerExceptionHandler(Order = 3)]
        public virtual ActionResult DelegatedAuthenticateStart()
        {
            return ConversationEngine.StartDelegatedConversation(Cipher);
        }

        /// <summary>
        /// Action that processes the user's response to given form.
        /// </summary>
        /// <returns>Returns an ActionResult that contains the form of the next response from the user.</returns>
        [AcceptVerbs(HttpVerbs.Post)]
        [ExistingSessionRequired(Order = 1)]
        [VerifySessionContains(Key = "FormsEngine:ConversationState", Type = typeof(ConversationState), Order = 2)]
        [AcceptRequestContentTypes(new[] { "application/x-www-form-urlencoded+octetstream" }, Order = 3)]
        [AcceptResponseContentTypes("application/vnd.obrotro.delegatedformsresult+xml", "application/vnd.obrotro.authenticateresponse-1+xml",
            ClientMustAcceptAllTypes = true, Order = 4)]
        [ControllerExceptionHandler(Order = 5)]
        public virtual ActionResult DelegatedAuthenticate()
        {
            return ConversationEngine.ProcessFormResponse();
        }

        /// <summary>
        /// Action that cancels a delegated forms authentication conversation.
        /// </summary>
        /// <returns>Returns an ActionResult that contains the form telling the response of the cancel</returns>
        [AcceptVerbs(HttpVerbs.Post)]
        [ExistingSessionRequired(Order = 1)]
        [VerifySessionContains(Key = "FormsEngine:ConversationState", Type = typeof(ConversationState), Order = 2)]
        [AcceptRequestContentTypes(new[] { "application/x-www-form-urlencoded+octetstream" }, Order = 3)]
        [AcceptResponseContentTypes("application/vnd.obrotro.authenticateresponse-1+xml", Order = 4)]
        [ControllerExceptionHandler(Order = 5)]
        public virtual ActionResult DelegatedCancelAuthenticate()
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
