using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.Logging.Commands;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.ConfigurationManager.Factory;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFront.Model.WindowsServices.SubscriptionStore;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.DeliveryServices.Framework.Utilities;

namespace Obrotro.StoreFront.Stores.Cmdlets
{
    /// <summary>
    ///     Set the subscription database connection settings.    
    /// </summary>
    /// <example>
    ///     <code>
    /// PS&gt; $Store = Get-STFStoreService
    /// PS&gt; Set-STFStoreStoreSubscriptionsDatabase -StoreService $store -ConnectionString 'Server=myServerAddress;Database=myDataBase;User Id=myUsername;Password=myPassword;'
    /// </code>
    ///     <para>
    ///         Configure the store to use a SQL Server database for subscription data storage.
    ///         The connection string in this example specifies the server name, instance name and 
    ///         database name of the SQL Server database and that StoreFront should using Windows
    ///         integrated authentication.The connection string format for SQL Server databases is 
    ///         described in detail in SQL Server documentation.
    ///     </para>     
    /// </example>
    [CmdletDescription("Sets the location of the subscription data storage for the specified Store",
        "Sets the connection string for the SQL Server database currently used for subscription data for the specified Store.")]
    [CmdletExample(ExampleName = "Configure Sql database connection",
        ExampleCommand = "$store = Get-STFStoreService\r\nSet-STFStoreStoreSubscriptionsDatabase -StoreService $store -ConnectionString 'Server=myServerAddress;Database=myDataBase;User Id=myUsername;Password=myPassword;'",
        ExampleRemarks = "Configure the store to use a SQL Server database for subscription data storage.\r\nThe connection string in this example specifies the server name, instance name and\r\ndatabase name of the SQL Server database and that StoreFront should using Windows\r\nintegrated authentication.The connection string format for SQL Server databases is\r\ndescribed in detail in SQL Server documentation.")]
    [CmdletRelatedCmdlets(typeof(GetStoreSubscriptionsDatabase))]
    [Cmdlet(VerbsCommon.Set, "STFStoreSubscriptionsDatabase", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Medium)]
    public class SetStoreSubscriptionsDatabase : SDKCmdletBase
    {
        private const string Noun = "StoreSubscriptionsDatabase";         
        private const string LocalStorageParamSet = "LocalStorage";
        private const string SqlConnectionParamSet = "SqlConnection";
        private const string DocumentDbParamSet = "DocumentDb";
        /// <summary>
        /// These three factory names identify the storage kind, and the Get cmdlet compares against
        /// the SQL name.
        /// </summary>
        private const string SqlStorageFactory = "adoSubscriptionsFactoryFactory";
        private const string LocalStorageFactory = "subscriptionsStoreFactoryFactory";
        private const string DocumentDbStorageFactory = "documentDbSubscriptionsFactoryFactory";
        private const string subscriptionStoreServiceName = "ObrotroSubscriptionsStore";
        #region cmdlet parameters
        /// <summary>
        ///     The <see cref="StoreService"/> containing the Store services to set the subscription database connection for.
        /// </summary>
        /// <example>
        ///     <code>
        /// PS&gt; Set-STFStoreStoreSubscriptionsDatabase -StoreService $mystoreservice -ConnectionString 'Server=myServerAddress;Database=myDataBase;User Id=myUsername;Password=myPassword;'
        /// </code>
        /// </example>   
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The Store service to set the subscriptions storage for")]
        [Alias("InputObject")]
        [ValidateNotNullOrEmpty]
        public StoreService StoreService { get; set; }

        /// <summary>
        ///     The connection string to set as the subscriptions storage for this <see cref="StoreService"/>.
        /// </summary>
        /// <example>
        ///     <code>
        /// PS&gt; Set-STFStoreStoreSubscriptionsDatabase -StoreService $mystoreservice -ConnectionString 'Server=myServerAddress;Database=myDataBase;User Id=myUsername;Password=myPassword;'
        /// </code>
        /// </example>   
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = false, ParameterSetName = SqlConnectionParamSet, HelpMessage = "The connection string for a SQL Server database which should be used for subscription data storage")]   
        public string ConnectionString { get; set; }
        
        /// <summary>
        ///     Flag indicating if local storage should be used for the subscriptions storage.
        /// </summary>
        /// <example>
        ///     <code>
        /// PS&gt; Set-STFStoreStoreSubscriptionsDatabase -StoreService $mystoreservice -UseLocalStorage
        /// </code>
        /// </example>   
        [Parameter(Position = 2, Mandatory = true, ValueFromPipeline = false, ParameterSetName = LocalStorageParamSet, HelpMessage = "Specifies that the Store should use StoreFront's default local storage. Local storage is created and managed automatically across all members of the server group")]   
        public SwitchParameter UseLocalStorage { get; set; }

        /// <summary>
        ///     Flag indicating if DocumentDb storage should be used for the subscriptions storage.
        /// </summary>
        /// <example>
        ///     <code>
        /// PS&gt; Set-STFStoreStoreSubscriptionsDatabase -StoreService $mystoreservice -UseDocumentDbStorage
        /// </code>
        /// </example>   
        [Parameter(Position = 3, Mandatory = true, ValueFromPipeline = false, ParameterSetName = DocumentDbParamSet, HelpMessage = "Specifies that the Store should use DocumentDb storage. The access credentials the the DocumentDb database are included in the store configuration already, not relevent to on premise deployments")]   
        public SwitchParameter UseDocumentDbStorage { get; set; }
        #endregion

        #region cmdlet processing methods     
        /// <summary>
        /// The parameter set decides the storage kind: SqlConnection, LocalStorage or DocumentDb.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                // The restart need must be computed before FactoryName is overwritten below,
                // because it compares against the current factory.
                bool requiresRestart = ServiceRequiresRestart();
                SubscriptionStoreService subscriptionStore = null;
                // On-premise deployments need the subscription store service, so it is resolved,
                // and a missing service fails, before any change is made to the store.
                if (!CloudDeployment)
                {
                    // DocumentDb storage is rejected outside a cloud deployment.
                    if (UseDocumentDbStorage.IsPresent)
                    {
                        throw new Exception("Cloud Deployment Parameter Set Specified");
                    }
                    subscriptionStore = FrameworkManagement.GetConfigBasedFeature(new SubscriptionStoreServiceFactory()) as SubscriptionStoreService;

                    if (subscriptionStore == null)
                    {
                        throw new Exception(Properties.Resources.SubscriptionStoreNotFound);
                    }
                }

                    

                if (ParameterSetName.Equals(SqlConnectionParamSet))
                {                    
                    // The connection string is taken through GetParameterValueOrDefault, with the
                    // store's current string as the fallback.
                    StoreService.DatabaseConnectionString.ConnectionString = GetParameterValueOrDefault<string>("ConnectionString", ConnectionString, StoreService.DatabaseConnectionString.ConnectionString);
                    StoreService.Subscription.FactoryName = SqlStorageFactory;

                }
                else if(ParameterSetName.Equals(LocalStorageParamSet))
                {
                    // Local storage clears the SQL connection string and enables the subscription
                    // store client.
                    StoreService.DatabaseConnectionString.ConnectionString = null;
                    StoreService.Subscription.FactoryName = LocalStorageFactory;
                    StoreService.SubscriptionStoreClient.Enabled = true;
                }
                else
                {
                    // This branch is the DocumentDb set. It clears LockedDown and sets no
                    // connection string.
                    StoreService.Service.LockedDown = false;
                    StoreService.Subscription.FactoryName = DocumentDbStorageFactory;
                }

                if (!CloudDeployment)
                {
                    // The service's per-store enabled flag follows the -UseLocalStorage switch,
                    // which is false for both the SQL and DocumentDb sets.
                    subscriptionStore.SetSubscriptionStoreServiceEnabled(StoreService, UseLocalStorage.ToBool());

                    subscriptionStore.Save();

                    if (requiresRestart)
                    {
                        // The restart applies only when switching between SQL and local storage.
                        ServiceUtilities.RestartService(subscriptionStoreServiceName, true);
                    }
                }

                // The store is saved last, after the subscription service. A failure here leaves
                // the service already updated.
                StoreService.Save();
            }
            catch (Exception e)
            {
                LogException(e, CmdletConstants.SubscriptionStore, CmdletConstants.StoreFrontCategory, false);
                TraceLine(string.Format("{0}::ProcessRecord Exception {1}", CmdletName, e));
                WriteError(new ErrorRecord(new Exception(string.Format(Properties.Resources.SetStoreError), e), e.GetType().FullName, ErrorCategory.NotSpecified, null));                                                   
            }
        }

        /// <summary>
        /// True when moving from SQL to local storage, or from local storage to a non-local set.
        /// For example, a local store switched to SqlConnection gives true, while SQL to SQL gives
        /// false.
        /// </summary>
        private bool ServiceRequiresRestart()
        {
            return (UseLocalStorage.ToBool() && StoreService.Subscription.FactoryName.Equals(SqlStorageFactory) || (!UseLocalStorage.ToBool() && StoreService.Subscription.FactoryName.Equals(LocalStorageFactory)));
        }
        #endregion      
    }

}
