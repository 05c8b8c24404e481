/*
 * Reports where a Store keeps subscription data. For each StoreService, ProcessRecord builds a
 * StoreSubscriptionDatabaseSummary from two things: a flag derived by comparing the subscription
 * factory name with the SQL Server factory name, and the Store's database connection string
 * object. The summary is written to the output. Failures are logged and written as non-terminating
 * errors.
 */
using System;
using Obrotro.DeliveryServices.Logging.Commands;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFront.Model.Store.Summary;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using System.Management.Automation;

namespace Obrotro.StoreFront.Stores.Cmdlets
{
    /// <summary>
    ///     Get the subscription database connection settings.    
    /// </summary>
    /// <example>
    ///     <code>
    /// PS&gt; $Store = Get-STFStoreService
    /// PS&gt; Get-STFStoreStoreSubscriptionsDatabase($Store)
    /// UseLocalStorage DatabaseConnectionString
    /// --------------- ------------------------
    /// False           Server=myServerAddress;Database=myDataBase;User Id=myUsername;Password=myPassword;
    /// </code>     
    /// </example>
    [CmdletDescription("Gets the location of the subscription data storage for the specified Store",
        "Gets the connection string for the SQL Server database currently used for subscription data for the specified Store.")]
    [CmdletExample(ExampleName = "Get the subscription database connection",
        ExampleRemarks = "Gets the subscription database connection for the only configured Store service.",
        ExampleCommand = "$store = Get-STFStoreService\r\nGet-STFStoreStoreSubscriptionsDatabase -StoreService $store",
        ExampleOutput = "\r\nUseLocalStorage DatabaseConnectionString\r\n--------------- ------------------------\r\nFalse           Server=myServerAddress;Database=myDataBase;User Id=myUsername;Password=myPassword;")]
    [CmdletRelatedCmdlets(typeof(SetStoreSubscriptionsDatabase))]
    [Cmdlet(VerbsCommon.Get, "STFStoreSubscriptionsDatabase", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.None)]
    [OutputType(typeof (StoreSubscriptionDatabaseSummary))]
    public class GetStoreSubscriptionsDatabase : SDKCmdletBase
    {
        private const string Noun = "StoreSubscriptionsDatabase";
        /// <summary>
        /// The factory name that marks SQL Server storage. Any other factory name is reported as
        /// local storage, so this must match the name the set cmdlet writes for its SQL connection
        /// option.
        /// </summary>
        private const string sqlStorageFactory = "adoSubscriptionsFactoryFactory";

        #region cmdlet parameters
        /// <summary>
        ///     The <see cref="StoreService"/> containing the Store services to get the subscription database connection for.        
        /// </summary>
        /// <example>
        ///     <code>
        /// PS&gt; Get-STFStoreStoreSubscriptionsDatabase -StoreService $mystoreservice
        /// </code>
        /// </example>   
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The Store service to get the configured subscriptions storage for")]
        [Alias("InputObject")]
        [ValidateNotNullOrEmpty]
        public StoreService StoreService { get; set; }

        #endregion

        #region cmdlet processing methods     

        protected override void ProcessRecord()
        {
            try
            {                               
                // UseLocalStorage is the negation of an exact, case-sensitive match.
                // "adoSubscriptionsFactoryFactory" gives False, while
                // "subscriptionsStoreFactoryFactory", or any other name, gives True. A null
                // FactoryName throws here and ends up as an error record.
                WriteObject(new StoreSubscriptionDatabaseSummary(!StoreService.Subscription.FactoryName.Equals(sqlStorageFactory), StoreService.DatabaseConnectionString));
            }
            catch (Exception e)
            {
                // Logged under the subscription-store command constant before the unwrapped
                // exception is written as the error.
                LogException(e, CmdletConstants.SubscriptionStore, CmdletConstants.StoreFrontCategory, false);
                WriteError(new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null));                                                 
            }
        }
        #endregion      
    }
}
