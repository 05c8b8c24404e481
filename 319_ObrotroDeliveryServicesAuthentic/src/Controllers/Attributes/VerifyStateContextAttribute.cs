using System;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Controllers.Attributes
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    public class VerifyStateContextAttribute : ActionFilterAttribute
    {
        /// <summary>
        /// Name of the posted form field that must be present for form-encoded requests.
        /// </summary>
        public const string StateContextFieldName = "StateContext";

        /// <summary>
        /// Only form-encoded posts from controllers that report a content type are checked; all
        /// other requests pass.
        /// </summary>
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var controller = filterContext.Controller as IRequestContentTypeHolder;

            // Check to see if the controller is a request content type holder.
            // If it isn't then we don't care
            if (controller == null)
                return;

            // If the request content type isn't form data, we aren't looking for a state context
            if (!"application/x-www-form-urlencoded".Equals(controller.RequestContentType, StringComparison.Ordinal))
                return;

            var request = filterContext.HttpContext.Request;
            var ctx = request.Form[StateContextFieldName];

            // parameters are urlencoded in request body
            if (ctx == null)
            {
                // Only a missing field fails; an empty value passes.
                filterContext.Result = FailureFormGenerator.GetFailureFormActionResult(AttributeUtils.GetRequestedCultures(filterContext),
                                                                                       AttributeUtils.GetAvailableCultures(),
                                                                                       "error-params-not-expected");
            }
        }

        public override bool Equals(object obj)
        {
            var other = obj as VerifyStateContextAttribute;

            if (other == null)
            {
                return false;
            }

            return Order == other.Order;
        }

        public override int GetHashCode()
        {
            return Order.GetHashCode() * 293;
        }
    }
}
