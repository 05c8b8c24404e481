namespace Obrotro.DeliveryServices.SubscriptionsManagement.Commands
{
    using System;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.SubscriptionsManagement.Commands.Properties;
    using Obrotro.StoreFront.Model;
    using Obrotro.StoreFront.Model.Store;
    using Obrotro.StoreFront.SubscriptionsStore.Cmdlets.ImportExport;

    /// <summary>
    /// Imports Delivery Services store subscriptions.
    /// </summary>
    // ReSharper disable once RedundantThisQualifier
    [System.Management.Automation.Cmdlet(
        System.Management.Automation.VerbsData.Import,
        DsStoreSubscriptionsCmdletBase.DsSubscriptionsNoun,
        ConfirmImpact = System.Management.Automation.ConfirmImpact.Medium,
        DefaultParameterSetName = "StoreNameSet")]
    [Obsolete("This cmdlet is obsolete. Please use Import-STFStoreSubscriptions in the Obrotro.StoreFront.SubscriptionsStore module.")]
    public class ImportDsStoreSubscriptions : ImportStoreSubscriptions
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
            // Only the StoreNameSet parameter set resolves the store by name. Other sets keep
            // whatever StoreService the base import cmdlet provides. The store must be found
            // before records are processed, because the import writes into it.
            if (this.ParameterSetName.Equals("StoreNameSet"))
            {
                // This throws StoreNotFoundException when no store or provider matches StoreName,
                // ignoring case. Nothing is imported in that case.
                this.StoreService = StoreSubscriptionsUtility.FindStoreService(this.StoreName, this.FrameworkManagement);
            }
        }
    }
}
