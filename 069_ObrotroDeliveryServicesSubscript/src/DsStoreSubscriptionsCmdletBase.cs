namespace Obrotro.DeliveryServices.SubscriptionsManagement.Commands
{
    using Obrotro.StoreFront.SubscriptionsStore.Cmdlets;
    using Obrotro.StoreFront.SubscriptionsStore.Cmdlets.ImportExport;
    using Obrotro.StoreFront.ConfigurationManager;

    using VerbsData = System.Management.Automation.VerbsData;

    /// <summary>
    /// The base class for the DSStoreSubscriptions cmdlets.
    /// </summary>
    public abstract class DsStoreSubscriptionsCmdletBase : SubscriptionStoreCmdletBase
    {
        /// <summary>
        /// The cmdlet verb noun, i.e. (Export | Import)-DSStoreSubscriptions
        /// </summary>
        public const string DsSubscriptionsNoun = "DSStoreSubscriptions";
    }
}
