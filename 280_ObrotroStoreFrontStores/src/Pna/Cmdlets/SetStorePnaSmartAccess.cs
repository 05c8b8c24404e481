/*
 * Sets how many seconds PNA SmartAccess headers stay valid for a store. ProcessRecord writes
 * HeaderValidity into the store's PNA trust settings and saves the store, so the value lasts.
 * GetStorePnaSmartAccess reads it back from the same settings object. Each record is handled on
 * its own, and a failure in either step is logged and written as a non-terminating error.
 */
namespace Obrotro.StoreFront.Stores.Pna.Cmdlets
{
    using System;
    using System.Management.Automation;
    using System.Security.Cryptography.X509Certificates;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.StoreFront.ConfigurationManager;
    using Obrotro.StoreFront.Model;
    using Obrotro.StoreFront.Model.Store;
    using Obrotro.StoreFront.PowerShellHelp.Attributes;
    using Obrotro.StoreFront.Stores.Properties;

    [CmdletDescription("Set the SmartAccess settings", "Configure the settings related to the verification of PNA SmartAccess HTTP headers.")]
    [CmdletExample(ExampleName = "Set SmartAccess trust settings", ExampleCommand = "$store = Get-STFStoreService\r\nSet-STFStorePnaSmartAccess -StoreService $store -HeaderValidity 60", ExampleRemarks = "Sets the http headers to be trusted for up to 60 seconds after the current server date time.")]
    [CmdletRelatedCmdlets(typeof(GrantStorePnaSmartAccess), typeof(RevokeStorePnaSmartAccess), typeof(GetStorePnaSmartAccess))]
    [Cmdlet(VerbsCommon.Set, SetStorePnaSmartAccess.Noun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Medium)]
    public class SetStorePnaSmartAccess : SDKCmdletBase
    {
        #region Fields and Properties

        /// <summary>SmartAccess Cmdlet noun name</summary>
        public const string Noun = "StorePnaSmartAccess";

        /// <summary>SmartAccess Cmdlet Toggle Name</summary>
        protected override string CmdletToggleName
        {
            get
            {
                // This is the same toggle name that the Get and Grant SmartAccess cmdlets return;
                // keep them in step.
                return "Obrotro.StoreFront.XenMobile.SmartAccess";
            }
        }

        /// <summary>
        /// Gets or sets the Store.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The Store to set the SmartAccess conditions for.")]
        [Alias("InputObject")]
        [ValidateNotNull]
        public StoreService StoreService { get; set; }

        /// <summary>
        /// Gets or sets the SmartAccess header validity period in seconds.
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The PNA SmartAccess HTTP header validity period in seconds. PNA SmartAccess requests will be invalidated if the current server UTC date time plus the HeaderValidity is older than the time stamp in the request.")]
        [ValidateNotNull]
        public int HeaderValidity { get; set; }

        #endregion Fields and Properties

        #region Methods

        /// <summary>
        /// Processes the record.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                // The value is stored as given. For example, -HeaderValidity 60 stores 60 seconds.
                // A null PNA section or null trust settings throws here, and the catch reports it.
                StoreService.PNA.AccessConditionsTrustSettings.HeaderValidityPeriod = this.HeaderValidity;
                // Without Save, the new value exists only on the store object that was passed in.
                this.StoreService.Save();
            }
            catch (Exception exception)
            {
                LogException(exception, 6, 2854, false);
                WriteError(new ErrorRecord(exception, exception.GetType().FullName, ErrorCategory.NotSpecified, null)); 
            }
        }

        #endregion Methods
    }
}
