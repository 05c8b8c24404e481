using System.Web.Mvc;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
using com.obrotro.wing.core;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers;
using Obrotro.DeliveryServices.Security.ObneZo;
using Obrotro.DeliveryServices.Security.Claims.Specializations;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.ResourcesCommon.Web.ControllerAspects
{
    public class GatewayFilterAttribute : BaseControllerFilterAttribute
    {
        /// <summary>Creates an instance that does not ignore strict mode.</summary>
        public GatewayFilterAttribute()
            : base(TraceHelper.Tracer)
        {
            this.IgnoreStrictModeCheck = false;
        }

        /// <summary>Set to true to ignore and work round any strict mode configuration, i.e. bypass the gateway check</summary>
        public bool IgnoreStrictModeCheck
        {
            get; set;
        }

        /// <summary>Set to true to allow gateway requests through if they are not from a configured gateway</summary>
        public bool AllowAccessViaUnknownGateway
        {
            get; set;
        }

        /// <summary>
        /// Every branch sets the holder's GatewayState, so a value from an earlier request can
        /// never be left behind. GetControllerRequiredAs is called in both branches, so a
        /// controller without IGatewayStateHolder fails even when no gateway is configured.
        /// </summary>
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var gatewayRequestHandler = ServiceLocation.GetInstanceOrDefault<GatewayRequestHandler>();

            if (gatewayRequestHandler == null)
            {
                TraceHelper.Tracer.WriteVerbose("No gateway configuration, ignoring gateway headers");
                var gatewayStateHolder1 = GetControllerRequiredAs<IGatewayStateHolder>(filterContext);
                gatewayStateHolder1.GatewayState = null;
            }
            else
            {
                GatewayState gatewayState;
                // The auth consumer may be null when the controller does not implement it; it is
                // passed through as is.
                var gatewayOk = gatewayRequestHandler.TryGetGatewayStateFromRequest(
                    filterContext.HttpContext,
                    filterContext.Controller as IObneZoConsumer,
                    IgnoreStrictModeCheck,
                    out gatewayState,
                    AllowAccessViaUnknownGateway);

                // Throws instead of setting a result so StoreAnonymousAuthenticationAttribute can
                // turn it into 403 on anonymous stores; the base filter is skipped in that case.
                if (!gatewayOk)
                {
                    // Return an 'Access Denied' page in this instance.
                    throw new GatewayClaimsInconsistentException();
                }

                var gatewayStateHolder2 = GetControllerRequiredAs<IGatewayStateHolder>(filterContext);
                gatewayStateHolder2.GatewayState = gatewayState;
            }

            base.OnActionExecuting(filterContext);
        }
    }
}
