/*
 * Reports whether PNA is enabled for a store and whether that store is the default PNA store of
 * its IIS site. ProcessRecord passes the bound store to GetStorePnaSummary. That method asks
 * PnaManagement for the site's default PNA store, compares virtual paths and writes a
 * StorePnaSummary to the pipeline. Each pipeline input gives one summary object. Exceptions are
 * logged and written as non-terminating errors carrying the original exception.
 */
namespace Obrotro.StoreFront.Stores.Pna.Cmdlets
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.StoreFront.ConfigurationManager;
    using Obrotro.StoreFront.ConfigurationManager.Factory;
    using Obrotro.StoreFront.Model.Store;
    using Obrotro.StoreFront.Model.Store.Summary;
    using Obrotro.StoreFront.PowerShellHelp.Attributes;

    [CmdletDescription("Get the PNA state of the Store", "Get the PNA (Program Neighborhood Agent) state of the Store. Returns a summary indicating if PNA is enabled and if it is the default PNA site for the StoreFront deployment.")]
    [CmdletExample(ExampleName = "Get PNA state",
                       ExampleCommand = "$store = Get-STFStoreService\r\nGet-STFStorePna -StoreService $store",
                       ExampleRemarks = "Gets the PNA state of the only configured Store service.",
                       ExampleOutput  = "\r\nStoreService                                                         PnaEnabled                       DefaultPnaService\r\n------------                                                         ----------                       -----------------\r\nStore: /Obrotro/Store                                                       True                                    True")]
    [CmdletRelatedCmdlets(typeof(EnableStorePna), typeof(DisableStorePna))]
    [Cmdlet(VerbsCommon.Get, "STFStorePna", SupportsShouldProcess = false, ConfirmImpact=ConfirmImpact.None)]
    [OutputType(typeof(StorePnaSummary))]
    public class GetStorePna : SDKCmdletBase
    {
        private const string Noun = "StorePna"; 

        /// <summary>
        /// Gets or sets the Store to get the PNA state of.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The Store to get the PNA state of")]
        [ValidateNotNull]
        public StoreService StoreService 
        {
            get;
            set;
        }

        #region Methods
        
        /// <summary>
        /// Processes the record.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                if (StoreService != null)
                {
                    GetStorePnaSummary(StoreService);
                }
                else
                {
                    List<StoreService> storeServices = FrameworkManagement.GetRootConfigBasedFeatures( new StoreServiceFactory(-1)).Cast<StoreService>().ToList();
                    
                    storeServices.ForEach(GetStorePnaSummary);
                }
                
            }
            catch (Exception exception)
            {
                LogException(exception, 3, 2854, false);
                WriteError(new ErrorRecord(exception, exception.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }

        /// <summary>
        /// Looks up the default PNA store for the site of the store passed in, then builds the
        /// summary from the two flags.
        /// </summary>
        private void GetStorePnaSummary(StoreService storeService)
        {
            PnaManagement pnaManagement = new PnaManagement(FrameworkManagement);
            // Null when the site has no default PNA store, and then isDefaultPnaSite is false.
            StoreService pnaStore = pnaManagement.GetDefaultPnaStore(storeService.SiteId);
            // Paths are compared ignoring case. For example, a default store recorded as
            // /Obrotro/store still matches a store at /Obrotro/Store, giving true.
            bool isDefaultPnaSite = (pnaStore != null && this.StoreService.VirtualPath.Equals(pnaStore.VirtualPath, StringComparison.OrdinalIgnoreCase));
            bool isPnaEnabled = this.StoreService.PNA.IsEnabled;

            // One summary object is written per call, so a pipeline of stores gives one output row
            // each.
            WriteObject(new StorePnaSummary(StoreService, isPnaEnabled, isDefaultPnaSite));
        }
        #endregion
    }
}
