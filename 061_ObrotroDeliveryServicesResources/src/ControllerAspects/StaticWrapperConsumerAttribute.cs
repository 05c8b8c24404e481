/*
 * Before each action runs, an IStaticWrapper resolved from the service locator is placed on the
 * controller. The request fails if the controller does not implement IStaticWrapperConsumer.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Web.ControllerAspects
{
    using System;
    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers;
    using Obrotro.DeliveryServices.WING.Adaptors;
    using Obrotro.DeliveryServices.ServiceLocator;
    using System.Web.Mvc;
    using TraceHelper = Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers.TraceHelper;

    /// <summary>
    /// Inherited = false means derived controllers do not pick this up from a base class and must
    /// carry it themselves. Only one instance is allowed per target.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    public sealed class StaticWrapperConsumerAttribute : ActionFilterAttribute
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var controller = filterContext.Controller as IStaticWrapperConsumer;
            if (controller == null)
            {
                Tracer.WriteError("Controller {0} does not implement IStaticWrapperConsumer", filterContext.Controller);
                throw new Exception("Controller does not implement required interface IStaticWrapperConsumer");
            }

            // Resolved again on every action execution and assigned before the base filter runs,
            // so the action body sees it set.
            controller.StaticWrapper = ServiceLocation.GetInstance<IStaticWrapper>();

            base.OnActionExecuting(filterContext);
        }
    }
}
