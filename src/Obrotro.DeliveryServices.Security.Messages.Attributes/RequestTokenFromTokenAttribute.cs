// The suite's filter that hands the controller (IRequestTokenConsumer) a token request for the same
// service as the token the caller authenticated with (ClaimsAuthRequiredAttribute ran first).
using System;
using System.Net;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.Security.ObneZo;

namespace Obrotro.DeliveryServices.Security.Messages.Attributes
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    public class RequestTokenFromTokenAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var consumer = filterContext.Controller as IRequestTokenConsumer;
            var tokenHolder = filterContext.Controller as IObneZoConsumer;
            if (consumer == null || tokenHolder == null)
            {
                throw new InvalidOperationException("The controller does not implement IRequestTokenConsumer and IObneZoConsumer.");
            }

            var token = tokenHolder.AuthenticationToken;
            if (token == null)
            {
                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.Unauthorized);
                return;
            }

            consumer.RequestToken = new RequestToken
            {
                ServiceId = token.RelyingParty.Id,
                ServiceUrl = token.ServiceUrl,
                RequestTokenTemplate = token.RequiredTokenTemplate ?? string.Empty
            };
        }
    }
}
