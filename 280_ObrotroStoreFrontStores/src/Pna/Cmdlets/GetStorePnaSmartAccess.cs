/*
 * Returns the SmartAccess trust settings held in a store's PNA configuration, such as the header
 * validity period and the trusted servers. ProcessRecord writes the store's
 * AccessConditionsTrustSettings object to the pipeline, one per input store. It changes nothing.
 * The Grant and Set cmdlets change these settings and then save the store.
 */
namespace Obrotro.StoreFront.Stores.Pna.Cmdlets
{
    using System;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.StoreFront.ConfigurationManager;
    using Obrotro.StoreFront.Model;
    using Obrotro.StoreFront.Model.Store;
    using Obrotro.StoreFront.PowerShellHelp.Attributes;
    using Obrotro.StoreFront.Stores.Properties;

    [CmdletDescription("Get the SmartAccess settings", "Get the servers and certificates that are used to supply and verify SmartAccess conditions in PNA headers. The certificate thumbprint references a certificate in the Delivery Services certificate store. The cerificate is used to verify the signed headers to ensure a trusted source.")]
    [CmdletExample(ExampleName = "Get SmartAccess trust settings", ExampleCommand = "$store = Get-STFStoreService -VirtualPath /Obrotro/Store\r\nGet-STFStorePnaSmartAccess -StoreService $store", ExampleRemarks = "Gets the trusted server name, certificates and validity period.", ExampleOutput = "HeaderValidity         : 300\r\nAccessConditionsTrusts: {MyXenMobile}")]
    [CmdletRelatedCmdlets(typeof(GrantStorePnaSmartAccess), typeof(RevokeStorePnaSmartAccess))]
    [Cmdlet(VerbsCommon.Get, GetStorePnaSmartAccess.Noun, SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.None)]
    [OutputType(typeof(AccessConditionsTrustSettings))]
    public class GetStorePnaSmartAccess : SDKCmdletBase
    {
        /// <summary>SmartAccess Cmdlet noun name</summary>
        public const string Noun = "StorePnaSmartAccess";

        /// <summary>SmartAccess Cmdlet Toggle Name</summary>
        protected override string CmdletToggleName
        {
            get 
            {
                // GrantStorePnaSmartAccess and SetStorePnaSmartAccess return this same name, so
                // the three cmdlets share one toggle. If it changes, change all of them together.
                return "Obrotro.StoreFront.XenMobile.SmartAccess"; 
            }
        }
        /// <summary>
        /// Gets or sets the Store to list the SmartAccess trust settings for.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The Store to list the trusted SmartAccess conditions certificates for.")]
        [Alias("InputObject")]
        [ValidateNotNull]
        public StoreService StoreService { get; set; }

        #region Methods

        /// <summary>
        /// Performs execution of the command.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                // The settings are read through the store's PNA property. If that property is
                // null, the resulting exception is caught below and reported as an error for this
                // record only.
                WriteObject(StoreService.PNA.AccessConditionsTrustSettings);
            }
            catch (Exception exception)
            {
                LogException(exception, 6, 2854, false);
                // The original exception is written unwrapped, with its type name as the error id.
                WriteError(new ErrorRecord(exception, exception.GetType().FullName, ErrorCategory.NotSpecified, null)); 
            }
        }
        #endregion Methods
    }
}
