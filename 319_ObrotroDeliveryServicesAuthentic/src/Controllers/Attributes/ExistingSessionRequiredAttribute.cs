using System;
using System.Net;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Controllers.Attributes
{
    /// <summary>
    /// Lets the action run only within a session that an earlier request started (a conversation's
    /// postback or cancel); anything else gets 400 Bad Request.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    public class ExistingSessionRequiredAttribute : ActionFilterAttribute
    {
        public const string SessionRequired = "ExistingSessionRequired";

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var session = filterContext.HttpContext.Session;
            if (session == null || session.IsNewSession)
            {
                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.BadRequest) { ErrorReason = SessionRequired };
            }
        }
    }
}
