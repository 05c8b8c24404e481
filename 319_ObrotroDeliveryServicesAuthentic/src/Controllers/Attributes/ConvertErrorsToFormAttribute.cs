/*
 * Replaces selected HTTP status results with a localized failure form after a controller action
 * has run. Only an HttpStatusActionResult is examined. A 500 becomes the internal-failure form,
 * and a 400, 406 or 415 becomes the bad-request form; any other status code or result type passes
 * through unchanged. In both mapped cases the session, when there is one, is abandoned. Cultures
 * come from AttributeUtils, which pairs the request's languages with those offered by the template
 * engine.
 */
using System;
using System.Web.Mvc;
using System.Net;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Controllers.Attributes
{
    /// <summary>
    /// Extracts error message and passes to error page
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public class ConvertErrorsToFormAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuted(ActionExecutedContext filterContext)
        {
            // if it's not a http status action result exit
            var statusActionResult = filterContext.Result as HttpStatusActionResult;
            // Any other result type, such as a normal view or content result, is left exactly as
            // the action produced it.
            if (statusActionResult == null)
            {
                return;
            }

            // Status codes with no case below, for example 403 Forbidden or 404, stay as a bare
            // status response with no form.
            switch (statusActionResult.StatusCode)
            {
                case HttpStatusCode.InternalServerError:

                    filterContext.Result = FailureFormGenerator.GetFailureFormActionResult(AttributeUtils.GetRequestedCultures(filterContext),
                                                                                           AttributeUtils.GetAvailableCultures(),
                                                                                           "error-internal-failure");
                    // abandon session in this case as well
                    if (filterContext.HttpContext.Session != null)
                    {
                        filterContext.HttpContext.Session.Abandon();
                    }
                    break;

                // These three client-error codes share one failure form, and the session is
                // dropped just as in the internal-failure case.
                case HttpStatusCode.BadRequest:
                case HttpStatusCode.NotAcceptable:
                case HttpStatusCode.UnsupportedMediaType:
                    filterContext.Result = FailureFormGenerator.GetFailureFormActionResult(AttributeUtils.GetRequestedCultures(filterContext),
                                                                                           AttributeUtils.GetAvailableCultures(),
                                                                                           "error-bad-request");

                    if (filterContext.HttpContext.Session != null)
                    {
                        filterContext.HttpContext.Session.Abandon();
                    }

                    break;
            }
        }

        /// <summary>
        /// Equality and the hash depend only on Order, so two instances with the same Order compare
        /// equal and hash alike, keeping Equals and GetHashCode consistent.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as ConvertErrorsToFormAttribute;

            return other != null && Order == other.Order;
        }

        public override int GetHashCode()
        {
            return Order.GetHashCode();
        }
    }
}
