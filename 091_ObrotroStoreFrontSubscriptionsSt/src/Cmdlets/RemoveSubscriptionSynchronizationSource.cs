/*
 * Deletes remote StoreFront synchronisation sources from the Subscription Store Service
 * configuration, matched by address or by friendly name depending on the parameter set. After a
 * ShouldProcess check, it loads the service through FrameworkManagement and a
 * SubscriptionStoreServiceFactory and removes every matching entry from
 * SubscriptionSynchronisation.RemoteClusters. It then saves the configuration and, with -PassThru,
 * writes the updated service. Errors inside the try are logged and reported as non-terminating
 * errors.
 */
namespace Obrotro.StoreFront.SubscriptionsStore.Cmdlets
{
    using System;
    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.StoreFront.ConfigurationManager;
    using Obrotro.StoreFront.ConfigurationManager.Factory;
    using Obrotro.StoreFront.ConfigurationManager.Interfaces;
    using Obrotro.StoreFront.Model.WindowsServices.SubscriptionStore;
    using Obrotro.StoreFront.PowerShellHelp.Attributes;
    using System.Management.Automation;

    /// <summary>
    /// Remove a subscription synchronization source
    /// </summary>
    [CmdletDescription(
            "Remove a synchronization source",
            "Remove a remote StoreFront synchronization source, self service application and desktop subscriptions are pulled from.",
            Notes = @"Restarts the Obrotro Subscription Store Service to read new settings.
The name of the Store on the remote StoreFront must match that on the local StoreFront group for subscriptions to correctly update." +
"Permissions must be configured using the Grant-STFSubscriptionSynchronization cmdlet on the remote StoreFront."
        ),
        CmdletExample(
            ExampleName = "Remove a named source",
            ExampleCommand = "Remove-STFSubscriptionSynchronizationSource -FriendlyName APACGroup",
            ExampleRemarks = "Removes the source named APACGroup."
        ),
        CmdletExample(
            ExampleName = "Remove a source by address",
            ExampleCommand = "Remove-STFSubscriptionSynchronizationSource -RemoteStoreFrontAddress apac.example.com",
            ExampleRemarks = "Remove the synchronization source with the address apac.example.com."
        ),
        CmdletRelatedCmdlets(
            typeof(GetSubscriptionSynchronizationSource),
            typeof(ClearSubscriptionSynchronizationSource)),
        Cmdlet(VerbsCommon.Remove, "STFSubscriptionSynchronizationSource", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class RemoveSubscriptionSynchronizationSource : SDKCmdletBase
    {
        private const string Noun = "SubscriptionSynchronizationSource";
        /// <summary>
        /// These constants name the parameter sets in the attributes and are also the cases
        /// ProcessRecord switches on, so one constant keeps both in step.
        /// </summary>
        private const string AddressParamSet = "Address";
        private const string FriendlyNameParamSet = "FriendlyName";

        /// <summary>
        /// Address of the remote StoreFront cluster
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = false, ParameterSetName = AddressParamSet, HelpMessage = "Address of the remote source to remove"),
        ValidateNotNull]
        public string RemoteStoreFrontAddress { get; set; }

        /// <summary>
        /// Friendly name of the remote cluster
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = false, ParameterSetName = FriendlyNameParamSet, HelpMessage = "Friendly name of the source to remove"),
        ValidateNotNull]
        public string FriendlyName { get; set; }

        /// <summary>
        /// PassThru, return the subscription store
        /// </summary>
        [Parameter(Position = 2, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Output the resulting Subscription store"),
        ValidateNotNull]
        public SwitchParameter PassThru { get; set; }

        /// <summary>
        /// The cmdlet processing handler called once per record.
        /// </summary>
        protected override void ProcessRecord()
        {
            // Only one of the two names is bound in each set. The confirmation target is the
            // address in the Address set and the friendly name otherwise.
            if (!ShouldProcess(RemoteStoreFrontAddress ?? FriendlyName)) return;
            try
            {
                // The 'as' cast makes a missing service and one of an unexpected type both null,
                // and both are rejected by the check below.
                var service = FrameworkManagement.GetConfigBasedFeature(new SubscriptionStoreServiceFactory()) as SubscriptionStoreService;
                if(service == null)
                {
                    throw new Exception("Subscription Store Service not found");
                }
                // ParameterSetName is always one of the two sets, so exactly one branch runs.
                switch (ParameterSetName)
                {
                    case AddressParamSet:
                        // Removes every cluster whose address equals the given text ignoring case;
                        // for example, 'APAC.Example.com' matches 'apac.example.com'. If none
                        // match, the list is unchanged and no error is raised.
                        service.SubscriptionSynchronisation.RemoteClusters.RemoveAll(
                            rc => rc.Address.Equals(RemoteStoreFrontAddress, StringComparison.OrdinalIgnoreCase));

                        break;
                    case FriendlyNameParamSet:
                        // The same ignore-case rule applies to Name, so all clusters sharing that
                        // name are removed together.
                        service.SubscriptionSynchronisation.RemoteClusters.RemoveAll(
                            rc => rc.Name.Equals(FriendlyName, StringComparison.OrdinalIgnoreCase));
                        break;
                }
                // Saved even when nothing was removed. Without this call, the removal would change
                // only the in-memory object.
                service.Save();
                // PassThru writes the whole service object after the save, not the removed
                // clusters.
                if(PassThru)
                {
                    WriteObject(service);
                }
            }
            catch (Exception ex)
            {
                LogException(ex, (short)LogCategory.Exception, (short)LogMessageId.AddFarm);
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
