/*
 * Base for the MVC controllers. It disables session state, sends every action through a timing
 * invoker wrapped around a tracing invoker, and offers factory helpers for XML and HTTP status
 * results. When the service locator can supply an ICloudCustomer, execution runs in two stages:
 * first the customer record for the request host is loaded, and only then does the standard MVC
 * pipeline run. EndExecuteCore then unwraps the task that carries the pipeline's own async result.
 * Action durations reported by the timing invoker reach MvcMetrics under a name built from the
 * controller, action, HTTP method and application path.
 */
using System.Web.SessionState;

namespace Obrotro.DeliveryServices.Mvc.Controllers
{
    using System;
    using System.Net;
    using System.Threading.Tasks;
    using System.Web.Mvc;

    using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
    using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
    using Obrotro.DeliveryServices.PerformanceCounters.Interfaces;
    using Obrotro.DeliveryServices.Security.Claims.Interfaces;
    using Obrotro.DeliveryServices.Security.ObneZo;
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
    using Obrotro.DeliveryServices.ServiceLocator;
    using Obrotro.DeliveryServices.Mvc.Controllers.HttpTracing;
    using Obrotro.DeliveryServices.Mvc.Route;
    using Obrotro.DeliveryServices.Mvc.Utilities;
    using Obrotro.StoreFrontConfiguration.Interfaces;
    using Timing;
    using CloudServices.Interfaces;

    [SessionState(SessionStateBehavior.Disabled)]
    public abstract class BaseMvcController : AsyncController, IContentTypeHolder, IObneZoConsumer, ITimedActionConsumer, ISFConfigConsumer
    {
        /// <summary>
        /// Filled on the first read of TokenManager and reused for the rest of this controller
        /// instance's life.
        /// </summary>
        private ITokenManager tokenManager;

        public ICloudCustomer CloudCustomerData { get; set; }
        
        /// <summary>
        /// Evaluated once per controller instance, on the first read of IsCloud. The deployment
        /// counts as cloud whenever the locator returns an ICloudCustomer.
        /// </summary>
        private readonly Lazy<bool> cloudDeployment = new Lazy<bool>(() => ServiceLocation.GetInstanceOrDefault<ICloudCustomer>() != null);
        public bool IsCloud => cloudDeployment.Value;

        protected BaseMvcController()
        {
            // The timing invoker is outermost, so its measured span includes the tracing invoker's
            // work as well as the action's.
            this.ActionInvoker = new TimedAsyncControllerActionInvoker(new TracingAsyncActionInvoker());
        }

        /// <summary>
        /// Runs only on the cloud path, before the MVC pipeline starts. An override that does not
        /// await this base version skips loading the cloud customer.
        /// </summary>
        protected virtual async Task ExecuteCoreAsync(object state)
        {
            await PopulateCloudCustomer();
        }

        private async Task PopulateCloudCustomer()
        {
            if (IsCloud)
            {
                // The record is assigned through ControllerContext.Controller via
                // ISFConfigConsumer, but the IsPopulated check below reads it back through this
                // instance's own property.
                var controller = (ISFConfigConsumer)ControllerContext.Controller;

                controller.CloudCustomerData = ServiceLocation.GetInstanceOrDefault<ICloudCustomer>();

                // Only an unpopulated record triggers a lookup, keyed by the request's DNS-safe
                // host name. The record is passed to the client and the call's return is not kept.
                // The canary argument is null when none is registered.
                if (!CloudCustomerData.IsPopulated)
                {
                    var host = Request.Url.DnsSafeHost;
                    var cloudCustomerClient = ServiceLocation.GetInstance<ICloudCustomerClient>();
                    await cloudCustomerClient.GetAsync(host, controller.CloudCustomerData, ServiceLocation.GetInstanceOrDefault<IFeatureCanary>());
                }
            }
        }

        public ITokenManager TokenManager => this.tokenManager ?? (this.tokenManager = ServiceLocation.GetInstance<ITokenManager>());

        public IClaimsPrincipal ClaimsPrincipal { get; set; }

        public ITokenService TokenService { get; set; }

        public IToken AuthenticationToken { get; set; }

        public string AcceptedContentType { get; set; }

        protected ITokenService GetTokenManagerService()
        {
            return this.TokenManager.GetTokenManagerService(this.RouteData);
        }

        protected static XmlResult Xml(object data, string contentType, XmlResult.ModifierDelegate modifier = null)
        {
            return new XmlResult
            {
                Data = data,
                ContentType = contentType,
                ResultModifier = modifier
            };
        }

        protected static HttpStatusActionResult HttpStatus(HttpStatusCode statusCode)
        {
            return new HttpStatusActionResult(statusCode);
        }

        protected static HttpStatusActionResult NotFound()
        {
            // An empty reason leaves ErrorReason unset, the same as passing null.
            return NotFound(string.Empty);
        }

        protected static HttpStatusActionResult NotFound(string errorReason)
        {
            var result = HttpStatus(HttpStatusCode.NotFound);
            if (!string.IsNullOrEmpty(errorReason))
            {
                result.ErrorReason = errorReason;
            }
            return result;
        }

        protected static HttpStatusActionResult BadRequest()
        {
            return HttpStatus(HttpStatusCode.BadRequest);
        }

        protected static HttpStatusActionResult Forbidden()
        {
            return HttpStatus(HttpStatusCode.Forbidden);
        }

        protected static HttpStatusActionResult NotAcceptable()
        {
            return HttpStatus(HttpStatusCode.NotAcceptable);
        }

        #region ITimedActionConsumer Members

        public virtual void TimedActionOccurred(TimeSpan duration, ControllerContext controllerContext, string actionName)
        {
            // Called by the timing invoker after each action invocation, with the span it
            // measured.
            MvcMetrics.RecordActionDuration(this.GetInstanceName(actionName), duration);
        }

        /// <summary>
        /// Example: OrdersController running action List for a GET under application path /api
        /// gives Orders:List:GET:/api, which MakeSafeInstanceName then rewrites for use as a
        /// counter instance. The suffix test ignores case, so FooCONTROLLER also becomes Foo.
        /// </summary>
        protected virtual string GetInstanceName(string actionName)
        {
            string controllerName = this.GetType().Name;
            const string controllerSuffix = @"Controller";
            if (controllerName.EndsWith(controllerSuffix, StringComparison.OrdinalIgnoreCase))
            {
                controllerName = controllerName.Substring(0, controllerName.Length - controllerSuffix.Length);
            }
            string result = string.Format("{0}:{1}:{2}:{3}",
                controllerName, actionName, this.Request.HttpMethod,
                this.Request.ApplicationPath);

            result = CounterInstanceBase.MakeSafeInstanceName(result);
            return result;
        }

        /// <summary>
        /// Sealed so that subclasses hook in through ExecuteCoreAsync. Off the cloud path, the base
        /// MVC execution runs unchanged.
        /// </summary>
        protected sealed override IAsyncResult BeginExecuteCore(AsyncCallback callback, object state)
        {
            if (IsCloud)
            {
                return ExecuteInternalCoreAsync(state).ToAsync(callback, state);
            }
            else
            {
                return base.BeginExecuteCore(callback, state);
            }
        }

        protected sealed override void EndExecuteCore(IAsyncResult asyncResult)
        {
            if (IsCloud)
            {
                // On the cloud path the IAsyncResult comes from ExecuteInternalCoreAsync's task,
                // so this cast only succeeds when ToAsync hands that task back as the
                // IAsyncResult. Its Result is the base pipeline's own async result, which
                // base.EndExecuteCore requires.
                var task = (Task<IAsyncResult>)asyncResult;
                IAsyncResult baseAsyncResult = task.Result;
                base.EndExecuteCore(baseAsyncResult);
            }
            else
            {
                base.EndExecuteCore(asyncResult);
            }
        }

        private async Task<IAsyncResult> ExecuteInternalCoreAsync(object state)
        {
            await ExecuteCoreAsync(state);

            // Bridges the callback-style base BeginExecuteCore into the task. The callback
            // completes the source, and awaiting it keeps the returned task from finishing before
            // the base pipeline has signalled completion.
            TaskCompletionSource<IAsyncResult> baseBeginExecuteCompletion = new TaskCompletionSource<IAsyncResult>();

            AsyncCallback callback = (ar) => baseBeginExecuteCompletion.SetResult(ar);

            var baseAsyncResult = base.BeginExecuteCore(callback, state);
            await baseBeginExecuteCompletion.Task;
            return baseAsyncResult;
        }

        #endregion ITimedActionConsumer Members
    }
}
