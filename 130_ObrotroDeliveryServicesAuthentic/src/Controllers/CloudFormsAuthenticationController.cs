/*
 * Supplies the shared forms authentication controller with a cloud conversation engine, with
 * session state required and ASP.NET request validation turned off for posted form data.
 */
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Conversations;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Controllers;

using System.Web.Mvc;
using System.Web.SessionState;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.Conversation;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.Controllers
{
    [ValidateInput(false)]
    [SessionState(SessionStateBehavior.Required)]
    public class CloudFormsAuthenticationController : FormsAuthenticationController
    {
        protected override ConversationEngine ConversationEngine
        {
            // A new engine, bound to this controller, is built on every read.
            get { return new CloudFormsConversationEngine(this); }
        }
    }
}
