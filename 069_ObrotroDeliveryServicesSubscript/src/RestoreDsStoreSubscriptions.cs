namespace Obrotro.DeliveryServices.SubscriptionsManagement.Commands
{
    using System;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.SubscriptionsManagement.Commands.Properties;
    using Obrotro.StoreFront.Model.Store;
    using Obrotro.StoreFront.SubscriptionsStore.Cmdlets.ImportExport;

    // ReSharper disable once RedundantThisQualifier
    [System.Management.Automation.Cmdlet(
        System.Management.Automation.VerbsData.Restore,
        DsStoreSubscriptionsCmdletBase.DsSubscriptionsNoun,
        SupportsShouldProcess = false,
        ConfirmImpact = System.Management.Automation.ConfirmImpact.Low,
        DefaultParameterSetName = "StoreNameSet")]
    [Obsolete("This cmdlet is obsolete. Please use Restore-STFStoreSubscriptions in the Obrotro.StoreFront.SubscriptionsStore module.")]
    public class RestoreDsStoreSubscriptions : RestoreStoreSubscriptions
    {
        /// <summary>
        /// The cmdlet verb noun, i.e. (Export | Import)-DSStoreSubscriptions
        /// </summary>
        public new const string DsSubscriptionsNoun = "DSStoreSubscriptions";

        /// <summary>
        /// Gets or sets the store name.
        /// </summary>
        [Parameter(
            Position = 3,
            Mandatory = true,
            ValueFromPipeline = true,
            ParameterSetName = "StoreNameSet")]
        [ValidateNotNull]
        public string StoreName
        {
            get;
            set;
        }

        /// <summary>
        /// This method gets called once for each cmdlet in the pipeline when the pipeline starts executing.
        /// </summary>
        protected override void BeginProcessing()
        {
            // Only the StoreNameSet parameter set resolves the store from its name. Other sets
            // keep the StoreService supplied by the base restore cmdlet.
            if (this.ParameterSetName.Equals("StoreNameSet"))
            {
                // This throws StoreNotFoundException if the name matches no provider or store, and
                // the restore does not run.
                this.StoreService = StoreSubscriptionsUtility.FindStoreService(this.StoreName, this.FrameworkManagement);
            }
        }
    }
}
