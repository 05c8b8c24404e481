/*
 * Reads the Subscription Store Service configuration through FrameworkManagement and a
 * SubscriptionStoreServiceFactory, then writes the resulting object to the pipeline. Trace lines
 * mark entry and completion around the lookup. If anything throws, the exception is logged and
 * traced in full, then reported as a not-found error whose message embeds the original one.
 */
using System;
using System.Management.Automation;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.ConfigurationManager.Factory;
using Obrotro.StoreFront.Model.WindowsServices.SubscriptionStore;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.StoreFront.SubscriptionsStore.Properties;

namespace Obrotro.StoreFront.SubscriptionsStore.Cmdlets
{
    /// <summary>
    /// Get the Subscription Store Service
    /// </summary>
    [CmdletDescription(
            "Get the Subscription Store Service",
            "Get the Subscription Store Service. The Subscription Store Service is the data store for self-service application and desktop subscriptions."),
        CmdletExample(
            ExampleName = "Get Subscription Store Service",
            ExampleCommand = "Get-STFSubscriptionStoreService",
            ExampleRemarks = "Get the Subscription Store service.",
            ExampleOutput = @"HostedServices              : {subscriptionsManagementService: Enabled, LocalDataStore: Enabled, RemoteDataStore: Enabled,
SubscriptionsSynchronisation: Enabled...}
SubscriptionDataStores      : {Name:1__Obrotro_Store,Location:%APPDATA%\Obrotro\SubscriptionsStore\1__Obrotro_Store,EP:net.p2p://obrotro-subscriptions-1__obrotro_store/}
SubscriptionSynchronisation : Obrotro.StoreFront.Model.WindowsServices.SubscriptionStore.SubscriptionSynchronization
ConfigurationFile           : C:\Program Files\Obrotro\Receiver StoreFront\Services\SubscriptionsStoreService\Obrotro.DeliveryServices.SubscriptionsStore.ServiceHost.exe.config
TenantId                    : 860e9401-39c8-4f2c-928d-34251102b840
"
    ), Cmdlet(VerbsCommon.Get, "STFSubscriptionStoreService", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low), OutputType(typeof(SubscriptionStoreService))]
    public class GetSubscriptionStoreService : SDKCmdletBase
    {
        private const string Noun = "SubscriptionStoreService";

        /// <summary>
        /// The cmdlet processing handler called once per record.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                TraceLine(string.Format("{0}::ProcessRecord", CmdletName));

                // The factory decides how the configuration becomes a service object, and the
                // result is written as returned, with no type check.
                var store =  FrameworkManagement.GetConfigBasedFeature(new SubscriptionStoreServiceFactory());
                WriteObject(store);

                // This line is reached only when the lookup and write succeeded, so a trace with
                // no completion line marks a failure.
                TraceLine(string.Format("{0}::ProcessRecord Completed", CmdletName));
            }
            catch (Exception ex)
            {
                LogException(ex, (short) LogCategory.Exception, (short) LogMessageId.AddFarm);
                TraceLine(string.Format("{0}::ProcessRecord Exception {1}", CmdletName, ex));
                // Wraps the failure in a new Exception whose message is the
                // SubscriptionStoreServiceNotFound format with the original message inserted, and
                // keeps the original as the inner exception. The ObjectNotFound category is used
                // whatever the cause, and WriteError keeps the error non-terminating.
                WriteError(new ErrorRecord(new Exception(string.Format(Resources.SubscriptionStoreServiceNotFound,  ex.Message), ex),
                    ex.GetType().FullName, ErrorCategory.ObjectNotFound, null));
            }
        }
    }
}
