/*
 * Before a protocol action runs, attaches gateway state derived from the request to the
 * controller, which is expected to implement IGatewayStateHolder. With no GatewayRequestHandler
 * registered, the state is cleared. Otherwise the handler inspects the request. On success the
 * state is stored on both the controller and the customization manager. On failure a
 * bad-credentials PNA error becomes the result.
 */
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
using Obrotro.DeliveryServices.ResourcesCommon.Customization;
using Obrotro.DeliveryServices.ResourcesCommon.Web.ControllerAspects;
using Obrotro.DeliveryServices.ServiceLocator;
using System.Web.Mvc;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources.Controllers
{
    public class PnaGatewayFilterAttribute : BaseControllerFilterAttribute
    {
        public PnaGatewayFilterAttribute() : base(TraceHelper.Tracer) { }

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            IGatewayStateHolder controller = filterContext.Controller as IGatewayStateHolder;
            GatewayRequestHandler gatewayService = ServiceLocation.GetInstanceOrDefault<GatewayRequestHandler>();

            if (gatewayService == null)
            {
                TraceHelper.Tracer.WriteVerbose("No gateway configuration, ignoring gateway headers");
                controller.GatewayState = null;
            }
            else
            {
                com.obrotro.wing.core.GatewayState gatewayState;
                if (gatewayService.TryGetGatewayStateFromRequest(
                    filterContext.HttpContext,
                    null, // no IObneZoConsumer yet
                    ignoreTokenStrictModeCheck: true, // no token to check the gateway against
                    gatewayState: out gatewayState,
                    allowAccessViaUnknownGateway: false))
                {
                    controller.GatewayState = gatewayState;
                    CustomizationsManager.SetCurrentGateway(gatewayState);
                }
                else
                {
                    // error 
                    filterContext.Result = new PnaErrorResult() { ErrorId = "CharlotteErrorBadCredentials" };
                }
            }

            // Runs in every branch, including after an error result has been set.
            base.OnActionExecuting(filterContext);
        }
    }
}
