/*
 * FormsAuthenticationController variant that only overrides ConversationEngine. The inherited
 * actions therefore run against a new ExplicitConversationEngine, created for this controller on
 * every read of the property.
 */
using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Conversations;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Controllers;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Conversations;
using System.Web.Mvc;
using System.Web.SessionState;

namespace Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Controllers
{
    /// <summary>
    /// ForsAuthenticationController implementation that uses the explicit forms conversation.
    /// </summary>
    [ValidateInput(false)]
    [SessionState(SessionStateBehavior.Required)]
    public class ExplicitFormsAuthenticationController : FormsAuthenticationController
    {
        protected override ConversationEngine ConversationEngine
        {
            get
            {
                return new ExplicitConversationEngine(this);
            }
        }
    }
}
