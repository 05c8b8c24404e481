/*
 * Lists the user farm mappings configured on a Store service, or only those whose name matches.
 * Each StoreService piped in triggers one pass over its UserFarmMappings. Every mapping that
 * passes the filter is written as a separate pipeline object, and nothing is modified or saved.
 */
namespace Obrotro.StoreFront.Stores.MultiSite.Cmdlets
{
    using System;
    using System.Linq;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.StoreFront.ConfigurationManager;
    using Obrotro.StoreFront.Model.Store;
    using Obrotro.StoreFront.PowerShellHelp.Attributes;

    /// <summary>
    /// Get the UserFarmMappings for a Store.
    /// </summary>
    [CmdletDescription("Get the UserFarmMappings for a Store", "Get the UserFarmMappings configured for a Store or a specific UserFarmMapping matching the supplied name.")]
    [CmdletExample(
        ExampleName = "Get all UserFarmMappings",
        ExampleCommand = "Get-STFUserFarmMapping -StoreService $store",
        ExampleRemarks = "Gets all existing UserFarmMappings on the Store service $store.")]
    [CmdletExample(
        ExampleName = "Get specific UserFarmMappings", 
        ExampleCommand = "Get-STFUserFarmMapping -StoreService $store -Name \"EUUsers\"",
        ExampleRemarks = "Gets the EUUsers UserFarmMapping from the Store $store.")]
    [CmdletRelatedCmdlets(typeof(SetUserFarmMapping), typeof(ClearUserFarmMappings))]
    [Cmdlet(VerbsCommon.Get, "STF" + Noun, SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.None)]
    [OutputType(typeof(UserFarmMapping))]
    public class GetUserFarmMapping : SDKCmdletBase
    {
        #region Fields
        /// <summary>
        /// Joined with "STF" to give the noun STFUserFarmMapping, the same noun the Add and Remove
        /// cmdlets use.
        /// </summary>
        private const string Noun = "UserFarmMapping";
        #endregion Fields

        #region Public Properties
        /// <summary>
        /// Gets or sets StoreService.
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The Store service output the UserFarmMappings from.")]
        [ValidateNotNull]
        public StoreService StoreService { get; set; }

        /// <summary>
        /// Gets or sets Name.
        /// </summary>
        [Parameter(Position = 2, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Filter the UserFarmMappings by name.")]
        public string Name { get; set; }
        #endregion Public Properties

        #region Methods        
        /// <summary>
        /// Process the record.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                // Omitting Name, or passing an empty string, returns all mappings in the
                // collection's order. A given Name is compared ordinally without case, so
                // "euusers" matches "EUUsers". Uniqueness is not required here, so mappings
                // sharing the name are all returned. If nothing matches, no output and no error
                // are produced.
                this.StoreService.UserFarmMappings.Where(ufm => string.IsNullOrEmpty(this.Name) || ufm.Name.Equals(this.Name, StringComparison.OrdinalIgnoreCase)).ForEach(this.WriteObject);
            }
            catch (Exception exception)
            {
                // An exception from the store or the filter becomes a non-terminating error
                // record, so stores piped in later are still processed.
                this.LogException(exception, 1, 2867);
                this.WriteError(new ErrorRecord(exception, exception.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
        #endregion Methods
    }
}
