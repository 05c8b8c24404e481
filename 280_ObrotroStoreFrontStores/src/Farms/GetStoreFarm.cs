/*
 * Reads the farms configured on a Store service and writes them to the PowerShell pipeline: either
 * the first farm whose name matches FarmName, or every farm when no name is given. The store is
 * only read and never saved. Any exception is logged and reported as a non-terminating error
 * record, so the pipeline keeps running after a failure.
 */
namespace Obrotro.StoreFront.Stores.Farms
{
    using System;
    using System.Linq;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.StoreFront.ConfigurationManager;
    using Obrotro.StoreFront.Model.Store;
    using Obrotro.StoreFront.PowerShellHelp.Attributes;
    using Obrotro.StoreFront.Stores.Cmdlets;

    /// <summary>
    /// Cmdlet to get COnfigured XenApp and RalveVan farms
    /// </summary>
    [CmdletDescription("Get farm configured for a Store", "Get the XenApp\\RalveVan farms configured in the Store service.")]
    [CmdletExample(ExampleName = "Get all Store farms", ExampleCommand = "$storeservice = Get-STFStoreService\r\nGet-STFStoreFarm -StoreService $storeservice", ExampleRemarks = "Get all farms configured in a Store", ExampleOutput = "\r\nFarmName                      : Controller\r\nPort                          : 80\r\nSSLRelayPort                  : 443\r\nTransportType                 : HTTP\r\nLoadBalance                   : True\r\nFarmType                      : XenApp\r\nServers                       : {xa65}\r\nAllFailedBypassDuration       : 0\r\nBypassDuration                : 60\r\nTicketTimeToLive              : 100\r\nRadeTicketTimeToLive          : 100\r\n\r\nFarmName                      : Controller2\r\nPort                          : 80\r\nSSLRelayPort                  : 443\r\nTransportType                 : HTTP\r\nLoadBalance                   : False\r\nFarmType                      : RalveVan\r\nServers                       : {XD75}\r\nAllFailedBypassDuration       : 0\r\nBypassDuration                : 60\r\nTicketTimeToLive              : 100\r\nRadeTicketTimeToLive          : 100\r\nXMLValidationEnabled          : True\r\nXMLValidationSecret           : <shared-secret>")]
    [CmdletRelatedCmdlets(typeof(RemoveStoreFarm), typeof(AddStoreFarm))]
    [Cmdlet(VerbsCommon.Get, "STF" + Noun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    [OutputType(typeof(Farm))]
    public class GetStoreFarm : SDKCmdletBase
    {
        /// <summary>
        /// GetStoreFarm use StoreFarm noun
        /// </summary>
        private const string Noun = "StoreFarm";

        #region Parameters

        /// <summary>
        /// Gets or sets Store service to query for the XenApp \ RalveVan farm to return
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The Store service to query")]
        [ValidateNotNull]
        public StoreService StoreService { get; set; }

        /// <summary>
        /// Gets or sets farm name to return
        /// </summary>
        [Parameter(Position = 2, Mandatory = false, ValueFromPipeline = true, HelpMessage = "The farm name to request settings for")]
        [ValidateNotNull]
        public string FarmName { get; set; }

        #endregion

        #region Method Implementations

        /// <summary>
        /// Actions
        /// </summary>
        protected override void ProcessRecord()
        {
            // Category reported with any caught exception; nothing in this method changes it from
            // NotSpecified.
            ErrorCategory error = ErrorCategory.NotSpecified;

            try
            {
                // When FarmName is not supplied the ShouldProcess target is null; a declined or
                // -WhatIf run writes nothing and reports no error.
                if (!this.ShouldProcess(this.FarmName))
                {
                    return;
                }

                // Checks whether the parameter was bound, not its value, so an empty string passed
                // as FarmName still takes the lookup branch.
                if (this.ParameterIsPresent("FarmName"))
                {
                    // Case-insensitive ordinal match, so "controller" finds "Controller"; with
                    // duplicate names only the first in collection order is returned.
                    Farm farm = this.StoreService.FarmsConfiguration.Farms.FirstOrDefault(frm => frm.FarmName.Equals(this.FarmName, StringComparison.OrdinalIgnoreCase));
                    // If no farm matches, FirstOrDefault yields null and that null is written to
                    // the pipeline.
                    this.WriteObject(farm);
                }
                else
                {
                    // Writes each farm as a separate pipeline object; an empty farm list writes
                    // nothing.
                    this.StoreService.FarmsConfiguration.Farms.ForEach(this.WriteObject);
                }
            }
            catch (Exception ex)
            {
                this.LogException(ex, CmdletConstants.Farms, CmdletConstants.StoreFrontCategory);

                // The original exception is wrapped as-is, with its full type name as the error
                // id.
                this.WriteError(new ErrorRecord(ex, ex.GetType().FullName, error, null));
            }
        }

        #endregion
    }
}
