/*
 * Runs a cloud customer lookup before the normal MVC action pipeline whenever a cloud customer
 * service is registered. BeginExecuteCore wraps the lookup and the base Begin/End pair into one
 * task, and EndExecuteCore unwraps that task to reach the base IAsyncResult. The two overrides
 * therefore must take the same IsCloud branch. The fetched customer is kept on the controller and
 * in session state.
 */
using System;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using Obrotro.DeliveryServices.CloudServices.Interfaces;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.Web.StoreProxy.Helpers;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.Web.StoreProxy.Controllers
{
    public class BaseRfwController : AsyncController, ISFConfigConsumer
    {

        public BaseRfwController()
        {
            // Get-only and set once here, so Begin and End are sure to branch the same way for a
            // request.
            this.IsCloud = ServiceLocation.GetInstanceOrDefault<ICloudCustomer>() != null;
        }

        /// <summary>
        /// Runs before the base pipeline on the cloud path only; an override that doesn't await
        /// this base version skips the customer population.
        /// </summary>
        protected virtual async Task ExecuteCoreAsync(object state)
        {
            await this.PopulateCloudCustomer();
        }

        private async Task PopulateCloudCustomer()
        {
            if (IsCloud == true)
            {
                var sfConfigHolder = (ISFConfigConsumer)ControllerContext.Controller;
                sfConfigHolder.CloudCustomerData = ServiceLocation.GetInstanceOrDefault<ICloudCustomer>();

                // An already populated customer is reused without calling the client or writing
                // the session.
                if (CloudCustomerData.IsPopulated == false)
                {
                    var uri = Request.Url.DnsSafeHost;
                    var cloudCustomerClient = ServiceLocation.GetInstance<ICloudCustomerClient>();

                    await cloudCustomerClient.GetAsync(uri, sfConfigHolder.CloudCustomerData, ServiceLocation.GetInstanceOrDefault<IFeatureCanary>());
                    Session["CustomerData"] = sfConfigHolder.CloudCustomerData;
                }
            }
        }

        protected sealed override IAsyncResult BeginExecuteCore(AsyncCallback callback, object state)
        {
            if (IsCloud == true)
            {
                return ExecuteInternalCoreAsync(state).ToAsync(callback, state);
            }
            return base.BeginExecuteCore(callback, state);
        }

        protected sealed override void EndExecuteCore(IAsyncResult asyncResult)
        {
            if (IsCloud == true)
            {
                // On the cloud path the handle is the task made by ToAsync, and its result is the
                // base pipeline's own IAsyncResult, which the base End call needs.
                var baseAsyncResult = ((Task<IAsyncResult>) asyncResult).Result;
                base.EndExecuteCore(baseAsyncResult);
            }
            else
            {
                base.EndExecuteCore(asyncResult);
            }
        }

        private async Task<IAsyncResult> ExecuteInternalCoreAsync(object state)
        {
            await this.ExecuteCoreAsync(state);
            var baseBeginExecuteCompletion = new TaskCompletionSource<IAsyncResult>();
            var baseExecuteCallback = new AsyncCallback((ar) =>
                {
                    baseBeginExecuteCompletion.SetResult(ar);
                });

            IAsyncResult baseAsyncResult = base.BeginExecuteCore(baseExecuteCallback, state);
            // Waiting for the callback means the base execution has finished before this task
            // completes and EndExecuteCore can run.
            await baseBeginExecuteCompletion.Task;
            return baseAsyncResult;
        }
        
        public bool IsCloud { get; }

        public ICloudCustomer CloudCustomerData { get; set; }
    }
}
