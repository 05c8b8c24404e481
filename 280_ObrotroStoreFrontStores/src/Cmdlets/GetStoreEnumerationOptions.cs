/*
 * Returns the enumeration settings of a Store. For each StoreService bound, from the pipeline or
 * by argument, ProcessRecord writes the object at StoreService.Resources.Enumeration to the
 * output. The example output lists the properties it exposes. A failure while reading it is logged
 * and written as a non-terminating error, so the remaining pipeline input is still processed.
 */
using System;
using Obrotro.DeliveryServices.Logging.Commands;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using System.Management.Automation;

namespace Obrotro.StoreFront.Stores.Cmdlets
{
    /// <summary>
    ///     Get the enumeration options.    
    /// </summary>
    /// <example>
    ///     <code>
    /// PS&gt; $StoreService = Get-STFStoreService
    /// PS&gt; Get-STFStoreEnumerationOptions $StoreService
    /// EnhancedEnumeration                          : True
    /// MaximumConcurrentEnumerations                : 0
    /// MinimumFarmsRequiredForConcurrentEnumeration : 3
    /// RequestFullIconData                          : FullAndMulti
    /// RequestedHighColorIcons                      : {[small, 16], [medium, 32], [large, 48]}
    /// FilterByTypesInclude                         :
    /// FilterByKeywordsInclude                      :
    /// FilterByKeywordsExclude                      :
    /// </code>    ///     
    /// </example>
    [CmdletDescription("Get Store enumeration options",
        "Get the Store options used when enumerating the XenApp and RalveVan xml services.")]
    [CmdletExample(ExampleName = "Get Store enumeration settings",
        ExampleCommand = "$storeservice = Get-STFStoreService\r\nGet-STFStoreEnumerationOptions -StoreService $storeservice",
        ExampleRemarks = "Get the enumeration setting from the Store",
        ExampleOutput = "\r\nEnhancedEnumeration                          : True\r\nMaximumConcurrentEnumerations                : 0\r\nMinimumFarmsRequiredForConcurrentEnumeration : 3\r\nRequestFullIconData                          : FullAndMulti\r\nRequestedHighColorIcons                      : {[small, 16], [medium, 32], [large, 48]}\r\nFilterByTypesInclude                         :\r\nFilterByKeywordsInclude                      :\r\nFilterByKeywordsExclude                      :")]
    [CmdletRelatedCmdlets(typeof(SetStoreEnumerationOptions))]
    [Cmdlet(VerbsCommon.Get, "STFStoreEnumerationOptions", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.None)]
    [OutputType(typeof(Enumeration))]
    public class GetStoreEnumerationOptions : SDKCmdletBase
    {
        private const string Noun = "StoreEnumerationOptions";

        #region cmdlet parameters
        /// <summary>
        ///     The <see cref="StoreService"/> object to query.    
        /// </summary>
        /// <example>
        ///     <code>
        /// PS&gt; Get-STFStoreEnumerationOptions -StoreService $Store
        /// </code>
        /// </example>   
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The Store service to query")]
        [ValidateNotNull]
        public StoreService StoreService { get; set; }
        #endregion

        #region cmdlet processing methods     

        /// <summary>
        /// Runs once per bound StoreService. ValidateNotNull has already rejected a null Store, so
        /// only a null Resources or a throwing getter can reach the catch.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {                              
                // The object held by the Store is written as it is, with no summary or projection
                // built around it. SetStoreEnumerationOptions, named as the related cmdlet, is the
                // counterpart for changing it.
                WriteObject(StoreService.Resources.Enumeration);
            }
            catch (Exception e)
            {
                // The failure is logged under the enumeration-settings command constant and the
                // StoreFront category before it is surfaced.
                LogException(e, CmdletConstants.EnumerationSettings, CmdletConstants.StoreFrontCategory, false);
                // Unlike the set and remove cmdlets, the exception is passed to the error record
                // unwrapped, and its full type name becomes the error id.
                WriteError(new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null));                                                 
            }
        }
        #endregion      
    }

}
