/*
 * Returns the launch settings a Store uses when starting applications or desktops. For each
 * StoreService bound, from the pipeline or by argument, ProcessRecord writes
 * StoreService.Resources.Launch to the output. The properties shown in the example, such as
 * address resolution type and routing policy, are those of that object. Errors are logged and
 * reported per input without stopping the pipeline. Nothing is changed, which is why ShouldProcess
 * support is turned off.
 */
using System;
using Obrotro.DeliveryServices.Logging.Commands;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFront.Model.Store;
using System.Management.Automation;

namespace Obrotro.StoreFront.Stores.Cmdlets
{
    /// <summary>
    ///     Get the launch options.    
    /// </summary>
    /// <example>
    ///     <code>
    /// PS&gt; $StoreService = Get-STFStoreService
    /// PS&gt; Get-STFStoreLaunchOptions $StoreService
    /// SetNoLoadBiasFlag                     : False
    /// AddressResolutionType                 : DnsPort
    /// RequestICAClientSecureChannel         : DetectAnyCipers
    /// IgnoreClientProvidedClientAddress     : False
    /// OverlayAutoLoginCredentialsWithTicket : False
    /// OverrideIcaClientName                 : False
    /// RequireLaunchReference                : True
    /// AllowFontSmoothing                    : True
    /// ShowDesktopViewer                     : False
    /// AllowSpecialFolderRedirection         : False
    /// ClientProxyPolicy                     : {}
    /// RoutingPolicy                         : Obrotro.StoreFront.Model.Store.RoutingPolicy
    /// </code>
    ///     
    /// </example>
    [CmdletDescription("Get Store launch options",
        "Get the options used by a Store when launching an application or desktop on XenApp and RalveVan.")]
    [CmdletExample(ExampleName = "Get the Store launch options",
        ExampleRemarks = "Get the launch options used by the supplied Store service.",
        ExampleCommand = "$storeservice = Get-STFStoreService\r\nGet-STFStoreLaunchOptions -StoreService $storeservice",
        ExampleOutput = "\r\nSetNoLoadBiasFlag                     : False\r\nAddressResolutionType                 : DnsPort\r\nRequestICAClientSecureChannel         : DetectAnyCipers\r\nIgnoreClientProvidedClientAddress     : False\r\nOverlayAutoLoginCredentialsWithTicket : False\r\nOverrideIcaClientName                 : False\r\nRequireLaunchReference                : True\r\nAllowFontSmoothing                    : True\r\nShowDesktopViewer                     : False\r\nAllowSpecialFolderRedirection         : False\r\nClientProxyPolicy                     : {}\r\nRoutingPolicy                         : Obrotro.StoreFront.Model.Store.RoutingPolicy")]
    [CmdletRelatedCmdlets(typeof(SetStoreLaunchOptions))]
    [Cmdlet(VerbsCommon.Get, "STFStoreLaunchOptions", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.None)]    
    [OutputType(typeof(Launch))]
    public class GetStoreLaunchOptions : SDKCmdletBase
    {
        private const string Noun = "StoreLaunchOptions";

        #region cmdlet parameters
        /// <summary>
        ///     The <see cref="StoreService"/> object to query.    
        /// </summary>
        /// <example>
        ///     <code>
        /// PS&gt; Get-STFStoreLaunchOptions -StoreService $Store
        /// </code>
        /// </example>   
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The Store service to query")]
        [ValidateNotNull]
        public StoreService StoreService { get; set; }
        #endregion

        #region cmdlet processing methods     

        /// <summary>
        /// Runs once for each StoreService bound. ValidateNotNull rejects a null Store before this
        /// runs, so only a missing Resources or a getter that throws reaches the catch.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {                              
                // The Launch object is emitted directly. Nested members such as RoutingPolicy
                // appear in default formatting as their type name, as the example output shows,
                // and need to be expanded to be read.
                WriteObject(StoreService.Resources.Launch);
            }
            catch (Exception e)
            {
                // The exception is logged under the launch-settings command constant in the
                // StoreFront category, then written as an error record.
                LogException(e, CmdletConstants.LaunchSettings, CmdletConstants.StoreFrontCategory, false);
                // The exception is reported unwrapped, with its full type name as the error id and
                // no target object, so error handling can match on the exception type.
                WriteError(new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null));                                                 
            }
        }
        #endregion      
    }
}
