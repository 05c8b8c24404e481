/*
 * Lists the remote StoreFront clusters that subscriptions are pulled from. It loads the
 * Subscription Store Service configuration through FrameworkManagement and a
 * SubscriptionStoreServiceFactory, then writes every entry of
 * SubscriptionSynchronisation.RemoteClusters as a RemoteCluster object. Nothing here changes
 * configuration, and failures are logged and written as non-terminating errors.
 */
namespace Obrotro.StoreFront.SubscriptionsStore.Cmdlets
{
    using System;
    using Obrotro.StoreFront.ConfigurationManager;
    using Obrotro.StoreFront.ConfigurationManager.Factory;
    using Obrotro.StoreFront.ConfigurationManager.Interfaces;
    using Obrotro.StoreFront.Model.WindowsServices.SubscriptionStore;
    using Obrotro.StoreFront.PowerShellHelp.Attributes;    
    using System.Management.Automation;
    using Obrotro.DeliveryServices.CoreUtilities;
    using Properties;

    /// <summary>
    /// Get the subscription synchronization sources
    /// </summary>
    [CmdletDescription(
            "Get subscription synchronization sources",
            "Get all the remote StoreFront clusters configured to synchronization subscriptions from.",
            Notes = "Restarts the Obrotro Subscription Store Service to read new settings."
        ),
        CmdletExample(
            ExampleName = "Get synchronization sources",
            ExampleCommand = "Get-STFSubscriptionSynchronizationSource",
            ExampleRemarks = "Get the StoreFront clusters that subscriptions will be synchronized from.",
            ExampleOutput = @"Name               : APACRegion
Address            : apac.example.com
Enabled            : True
AuthenticationMode : Windows
RemoteStores       : {Store}
OpenTimeOut        : 00:01:00
CloseTimeOut       : 00:01:00
SendTimeOut        : 00:10:00"),
        CmdletRelatedCmdlets(
            typeof(AddSubscriptionSynchronizationSource),
            typeof(ClearSubscriptionSynchronizationSource)),
        Cmdlet(VerbsCommon.Get, "STFSubscriptionSynchronizationSource", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low), OutputType(typeof(RemoteCluster))]
    public class GetSubscriptionSynchronizationSource : SDKCmdletBase
    {
        private const string Noun = "SubscriptionSynchronizationSource";
        
        /// <summary>
        /// The cmdlet processing handler called once per record.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                // Casting with 'as' turns both a missing feature and a feature of another type
                // into null, which the next check rejects.
                var service = FrameworkManagement.GetConfigBasedFeature(new SubscriptionStoreServiceFactory()) as SubscriptionStoreService;
                if (service == null)
                {
                    throw new Exception("Subscription Store Service not found");
                }
                // Entries are written in list order, one pipeline object each, and an empty list
                // produces no output.
                service.SubscriptionSynchronisation.RemoteClusters.ForEach(WriteObject);
            }
            catch (Exception ex)
            {
                LogException(ex, (short)LogCategory.Exception, (short)LogMessageId.AddFarm);
                // The error id is the exception's full type name, for example System.Exception for
                // the not-found case above.
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
