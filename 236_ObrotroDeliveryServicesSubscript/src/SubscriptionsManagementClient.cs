/*
 * Routes every contract call through one helper that gets a WCF proxy from the base class using
 * the stored client settings, runs a single operation on it and closes it. Each public method
 * passes a label used only in logs and error messages, plus a lambda that makes the call. The
 * helper aborts the proxy on any failed exit and turns WCF faults into a data source exception. A
 * proxy is requested on each call and is not kept between calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.SubscriptionsManagement.Contract;
using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.SubscriptionsManagement.Client
{
    public class SubscriptionsManagementClient : ClientProxyBase35<IClientEndpoint, ISubscriptionsManagement>,
                                                 ISubscriptionsManagement
    {
        /// <summary>
        /// Lets the generic helper run one contract call on the typed proxy and return its result.
        /// </summary>
        private delegate T PerformOperationDelegate<out T>(SubscriptionsManagementClientProxy proxy);
        private delegate void PerformOperationNoResultDelegate(SubscriptionsManagementClientProxy proxy);

        public SubscriptionsManagementClient(IClientEndpoint clientSettings)
            : base(clientSettings)
        {
            if (clientSettings == null)
            {
                throw new ArgumentNullException("clientSettings");
            }
        }
        protected override ClientBase<ISubscriptionsManagement> CreateClient(IClientEndpoint endpoint)
        {
            // Builds the proxy from the endpoint's own binding and URI; the cast in the generic
            // helper expects GetClientProxy to return this type.
            return new SubscriptionsManagementClientProxy(endpoint.GetBinding(), new EndpointAddress(endpoint.Uri));
        }

        public int GetSubscriptionsCount(string storeServiceRef)
        {
            return PerformOperation("GetSubscriptionsCount",
                p => p.GetSubscriptionsCount(storeServiceRef));
        }

        public int GetUpdatedSubscriptionsCount(string storeServiceRef, DateTime updatedSince)
        {
            return PerformOperation("GetSubscriptionsCount",
                p => p.GetUpdatedSubscriptionsCount(storeServiceRef, updatedSince));
        }


        public Stream GetAllSubscriptionsKeys(string storeServiceRef)
        {
            return PerformOperation("GetAllSubscriptionsKeys",
                p => p.GetAllSubscriptionsKeys(storeServiceRef));
        }

        public Stream GetUpdatedSubscriptionsKeys(string storeServiceRef, DateTime updatedSince)
        {
            return PerformOperation("GetAllSubscriptionsKeys",
                p => p.GetUpdatedSubscriptionsKeys(storeServiceRef, updatedSince));
        }

        public void AddOrUpdateSubscriptions(string storeServiceRef, IList<SubscriptionInfoWithUserName> subscriptions)
        {
            PerformOperation("AddOrUpdateSubscriptions",
                p => p.AddOrUpdateSubscriptions(storeServiceRef, subscriptions));
        }

        public void MarkSubscriptionsDeleted(string storeServiceRef)
        {
            PerformOperation("RestoreSubscriptions",
                p => p.MarkSubscriptionsDeleted(storeServiceRef));
        }

        public IList<SubscriptionInfoWithUserName> GetSubscriptionsByKeys(string storeServiceRef, IList<string> subscriptionsKeys)
        {
            return PerformOperation("GetSubscriptions",
                p => p.GetSubscriptionsByKeys(storeServiceRef, subscriptionsKeys));
        }

        public void Dispose()
        {
        }

        private void PerformOperation(string operationName, PerformOperationNoResultDelegate op)
        {
            // Wraps the void call in a lambda that returns a dummy 0, so both kinds of operation
            // share the same close, abort and fault handling.
            PerformOperation(operationName, p => { op(p); return 0; });
        }


        private T PerformOperation<T>(string operationName, PerformOperationDelegate<T> op)
        {
            SubscriptionsManagementClientProxy proxy = null;
            try
            {
                proxy = (SubscriptionsManagementClientProxy)GetClientProxy(ClientSettings);
                var res = op(proxy);
                // Closes the channel only after the result is in hand; if Close itself throws, the
                // finally block still aborts the proxy.
                proxy.Close();
                return res;
            }
            catch (FaultException e)
            {
                // Only WCF faults are logged and wrapped with the operation label. Other
                // exceptions, such as communication or timeout errors, pass through unchanged
                // after the finally block runs.
                SubscriptionsManagementClientTracer.Tracer.WriteError("SubscriptionsManagementClient: The following WCF fault occurred during '{0}' operation: {1}", operationName, e);
                throw new SubscriptionsManagementDataSourceException(string.Format("Subscriptions Management Client: '{0}' operation error", operationName), e);
            }
            finally
            {
                // Runs on every exit. After a successful Close the state is Closed and nothing
                // more happens. If GetClientProxy fails, proxy stays null. If the call or Close
                // fails, Abort tears the channel down without another round trip.
                if(proxy != null && proxy.State != CommunicationState.Closed)
                {
                    proxy.Abort();
                }
            }
        }

    }
}
