/*
 * PowerShell cmdlet that registers a remote StoreFront server group as a source to pull
 * subscriptions from. After confirmation it passes the friendly name, the remote address and the
 * chosen store services to SubscriptionStoreManagement. The manager appends a new enabled remote
 * cluster entry that uses Windows authentication and lists one remote store per local store, named
 * by that store's friendly name. The configuration is then saved, the subscription store service
 * is restarted, and the new cluster object is written to the pipeline.
 */
using System;
using System.Linq;
using System.Management.Automation;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront.SubscriptionsStore.Cmdlets
{
    [CmdletDescription("Add a Synchronization source", 
        "Add a remote StoreFront synchronization source to pull self service application and desktop subscriptions from.",
        Notes = @"Restarts the Obrotro Subscription Store Service to read new settings.
The name of the Store on the remote StoreFront must match that on the local StoreFront group for subscriptions to correctly update.
Permissions must be configured using the Grant-STFSubscriptionSynchronization cmdlet on the remote StoreFront.
Stores to be synchronized require identical XenApp \ RalveVan Controller configurations and Store names on both the receiving and publishing StoreFront server")]
    [CmdletExample(ExampleName = "Synchronize subscriptions from a StoreFront group", ExampleCommand = @"$storeService = Get-STFStoreService
Add-STFSubscriptionSynchronizationSource -StoreService $storeService -RemoteStoreFrontAddress http://another.servergroup.example -FriendlyName ""EU located StoreFront""", ExampleRemarks = "Synchronize the subscriptions from server group another.servergroup.example to the only configured store.")]
    [CmdletExample(ExampleName = "Synchronize Store subscriptions by Store name", ExampleCommand = @"Add-STFSubscriptionSynchronizationSource -StoreName ""MyStore"" -RemoteStoreFrontAddress http://another.servergroup.example -FriendlyName ""EU located StoreFront""", ExampleRemarks = @"Synchronize the subscriptions from server group another.servergroup.example for the Store name ""MyStore"".")]
    [CmdletRelatedCmdlets(typeof(ClearSubscriptionSynchronizationSource), typeof(GetSubscriptionSynchronizationSource))]
    [Cmdlet(VerbsCommon.Add, @"STFSubscriptionSynchronizationSource", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class AddSubscriptionSynchronizationSource : SDKCmdletBase
    {
        private const string Noun = "SubscriptionSynchronizationSource";

        // Two parameter sets let the target stores be given as store service objects or as names.
        // The remote address and the friendly name belong to both sets.
        private const string StoreServiceParamSet    = "StoreParamSet";
        private const string StoreNameParamSet = "StoreNameParamSet";

        // Piped store services bind one at a time, so ProcessRecord runs once per piped store, and
        // each run adds a separate cluster entry with the same name and address. Passing an array
        // as an argument instead yields one entry that lists all of those stores.
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, ParameterSetName = StoreServiceParamSet, HelpMessage = "Store service to synchronize subscriptions to. Requires a matching store on the remote StoreFront")]
        [ValidateNotNullOrEmpty]
        public StoreService[] StoreService { get; set; }

        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = false, ParameterSetName = StoreNameParamSet, HelpMessage = "Store service to synchronize subscriptions to. Requires a matching store on the remote StoreFront")]
        [ValidateNotNullOrEmpty]
        public string[] StoreName { get; set; }

        // This value is stored unchanged as the cluster address; neither this cmdlet nor the
        // manager checks its format.
        [Parameter(Position = 2, Mandatory = true, ValueFromPipeline = false, HelpMessage = "A remote hostbase url of a StoreFront server group, server hostname, IP address or server FQDN")]
        [ValidateNotNull]
        public string RemoteStoreFrontAddress { get; set; }

        [Parameter(Position = 3, Mandatory = true, ValueFromPipeline = false, HelpMessage = "Friendly name of the synchronization source")]
        [ValidateNotNull]
        public string FriendlyName { get; set; }

      
        protected override void ProcessRecord()
        {
            // The remote address is the ShouldProcess target, so -WhatIf output and confirmation
            // prompts name it. Skipping returns before any configuration change.
            if (ShouldProcess(RemoteStoreFrontAddress) == false)
            {
                return;
            }

            try
            {
                SubscriptionStoreManagement manager = new SubscriptionStoreManagement(FrameworkManagement);

                // Only the StoreService property is read here. Each store contributes its
                // FriendlyName as the remote store name, so that is the name that has to match a
                // store on the remote group.
                Model.WindowsServices.SubscriptionStore.RemoteCluster cluster = manager.AddRemoteSubscriptionSynchronisationPull(FriendlyName, RemoteStoreFrontAddress, StoreService.ToList());

                // The object written is the same RemoteCluster instance that was added to the
                // saved configuration.
                WriteObject(cluster);
            }
            catch (Exception ex)
            {
                // Any failure, including a missing subscription store service, is logged and
                // reported as a non-terminating error, and nothing is written to the pipeline.
                LogException(ex);

                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
