namespace Obrotro.StoreFront.Stores.Farms
{
    using System;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Framework.Commands;
    using Obrotro.StoreFront.ConfigurationManager;
    using Obrotro.StoreFront.Model.Store;
    using Obrotro.StoreFront.PowerShellHelp.Attributes;

    /// <summary>
    /// This cmdlets returns the configuration settings for a single Store which determine how farms within the Store should be contacted. The settings apply to farms of all types which are added to the Store.
    /// </summary>
    [CmdletDescription("Get common Store farm options", "Get the details of an existing farm.")]
    [CmdletExample(
       ExampleName = "Get all the farm configuration settings for the Store",
       ExampleCommand = @"$storeService = Get-STFStoreService  -SiteId 1 -VirtualPath '/Obrotro/Store'
Get -STFStoreFarmConfiguration -StoreService $storeService",
       ExampleRemarks = "Returns all of the farm configuration options for the Store.")]
    [CmdletExample(
       ExampleName = "Get the certificate revocation policy for the Store",
       ExampleCommand = @"$storeService = Get-STFStoreService  -SiteId 1 -VirtualPath '/Obrotro/Store'
(Get-STFStoreFarmConfiguration -StoreService $storeService).CertRevocationPolicy",
       ExampleRemarks = "Returns just the certificate revocation policy for the Store.")]
    [CmdletRelatedCmdlets(typeof(SetStoreFarmConfiguration))]
    [Cmdlet(VerbsCommon.Get, "STFStoreFarmConfiguration", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    [OutputType(typeof(Farm))]
    public class GetStoreFarmConfiguration : SDKCmdletBase
    {
        /// <summary>
        /// The noun for the cmdlet.
        /// </summary>
        private const string Noun = "StoreFarmConfiguration";

        /// <summary>
        /// Gets or sets the Store service.
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The Store service the farm options are required from")]
        [ValidateNotNull()]
        public StoreService StoreService { get; set; }

        /// <summary>
        /// Implements ProcessRecord method of the Cmdlet base.
        /// </summary>
        protected override void ProcessRecord()
        {
            // Every failure is reported with the NotSpecified category.
            var errorCategory = ErrorCategory.NotSpecified;

            try
            {
                FarmsConfiguration farmsConfig = this.StoreService.FarmsConfiguration;
                // The store's shared farm options object is returned as it is, and it applies to
                // every farm in the store. The OutputType attribute names Farm, but the object
                // written is FarmsConfiguration.
                this.WriteObject(farmsConfig);
            }
            catch (Exception e)
            {
                // A failure while reading the store, such as a missing configuration, is logged
                // and written as a non-terminating error.
                this.LogException(e, CmdletConstants.Farms, CmdletConstants.StoreFrontCategory);
                this.WriteError(new ErrorRecord(e, e.GetType().FullName, errorCategory, null));
            }
        }
    }
}
