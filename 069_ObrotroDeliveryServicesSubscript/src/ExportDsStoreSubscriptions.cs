namespace Obrotro.DeliveryServices.SubscriptionsManagement.Commands
{
    using System;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.SubscriptionsManagement.Commands.Properties;
    using Obrotro.StoreFront.Model.Store;
    using Obrotro.StoreFront.SubscriptionsStore.Cmdlets.ImportExport;

    // ReSharper disable once RedundantThisQualifier
    [System.Management.Automation.Cmdlet(
        System.Management.Automation.VerbsData.Export,
        DsStoreSubscriptionsCmdletBase.DsSubscriptionsNoun,
        SupportsShouldProcess = false,
        ConfirmImpact = System.Management.Automation.ConfirmImpact.Low,
        DefaultParameterSetName = "StoreNameSet")]
    [Obsolete("This cmdlet is obsolete. Please use Export-STFStoreSubscriptions in the Obrotro.StoreFront.SubscriptionsStore module.")]
    public class ExportDsStoreSubscriptions : ExportStoreSubscriptions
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
            // Only the StoreNameSet parameter set resolves the store here. Any other parameter set
            // leaves StoreService as the base export cmdlet sets it. The lookup runs once, before
            // any pipeline input is processed.
            if (this.ParameterSetName.Equals("StoreNameSet"))
            {
                // This throws StoreNotFoundException when neither a provider name nor a store name
                // matches, so the export stops before it starts.
                this.StoreService = StoreSubscriptionsUtility.FindStoreService(this.StoreName, this.FrameworkManagement);
            }
        }
    }
}
