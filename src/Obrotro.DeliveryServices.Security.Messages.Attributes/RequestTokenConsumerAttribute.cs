// The suite's filter that reads the token request posted to an action and hands it to the
// controller (IRequestTokenConsumer); a body that is no valid request gets 400 Bad Request.
using System;
using System.Net;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.Security.Messages.Exceptions;

namespace Obrotro.DeliveryServices.Security.Messages.Attributes
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    public class RequestTokenConsumerAttribute : ActionFilterAttribute
    {
        public const string SessionKey = "RequestToken";

        /// <summary>Whether the request is kept in the session for later actions too.</summary>
        public bool UseSession { get; set; }

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var consumer = filterContext.Controller as IRequestTokenConsumer;
            if (consumer == null)
            {
                throw new InvalidOperationException("The controller does not implement IRequestTokenConsumer.");
            }

            RequestToken requestToken;
            try
            {
                requestToken = RequestToken.Read(filterContext.HttpContext.Request.InputStream);
            }
            catch (RequestTokenException)
            {
                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.BadRequest);
                return;
            }

            consumer.RequestToken = requestToken;
            if (UseSession && filterContext.HttpContext.Session != null)
            {
                filterContext.HttpContext.Session[SessionKey] = requestToken;
            }
        }
    }
}
