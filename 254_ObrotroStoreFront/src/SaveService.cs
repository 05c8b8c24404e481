/*
 * Saves a StoreFront feature's in-memory configuration by calling Save on the object passed
 * through the pipeline or by parameter, and traces the call before and after. A failure is logged
 * and traced, then written as a non-terminating error with the WriteError category, so the next
 * pipeline input is still processed.
 */
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Logging;
using Obrotro.DeliveryServices.Framework.Serialization;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFront.Properties;
using Obrotro.StoreFrontConfiguration.Interfaces;
using System;
using System.Management.Automation;

namespace Obrotro.StoreFront
{
    /// <summary>
    /// Save StoreFront service configuration.
    /// </summary>
    [CmdletDescription(
        "Save changes to a StoreFront service",
        "Save changes made to a StoreFront service in memory object.",
        Notes = "With the exception of those commands that state they don't in the help the save action is executed implicitly on a service when executing StoreFront PowerShell against that object."
        )]
    [CmdletExample(        
        ExampleName = "Save changes to the Store service",
        ExampleCommand = "$store = Get-STFStoreService\r\n$store.Service.AllowSessionReconnect = $false\r\nSave-STFService $store",
        ExampleRemarks = "Disable session reconnect and save the changes."
        )]
    [Cmdlet(VerbsData.Save, "STFService", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.High)]
    public class SaveService : SDKCmdletBase
    {
        #region Constants

        private const string Noun = "Service";

        #endregion

        #region Cmdlet Parameters

        /// <summary>
        /// StoreFront service object to manage.
        /// </summary>
        [Parameter(Position = 2, Mandatory = true, ValueFromPipeline = true, HelpMessage = "StoreFront service to save the configuration of")]
        [Alias("InputObject")]
        [ValidateNotNull]
        public IConfigBasedFeature Service { get; set; }

        #endregion

        /// <summary>
        /// Runs once for each input object, so piping several services saves each one separately.
        /// </summary>
        protected override void ProcessRecord()
        {
            using (var tracer = CreateCmdletTracer(CmdletName))
            {
                try
                {
                    TraceLine(string.Format("{0}::ProcessRecord", CmdletName));
                    TraceLine(string.Format("{0}::ProcessRecord: Saving: {1}", CmdletName, this.Service));

                    // All persistence is left to the object's own Save; this cmdlet adds only
                    // tracing and error handling around it.
                    this.Service.Save();

                    TraceLine(string.Format("{0}::ProcessRecord: Saved: {1}", CmdletName, this.Service));
                }
                catch (Exception Ex)
                {
                    LogException(Ex, 6, 2852, false);

                    TraceLine(string.Format("{0}::ProcessRecord Exception {1}", CmdletName, Ex));

                    // The resource format wraps the original message, the inner exception is kept,
                    // and the error id is the exception's type name.
                    WriteError(new ErrorRecord(new Exception(string.Format(Resources.SaveServiceError, Ex.Message), Ex), Ex.GetType().FullName, ErrorCategory.WriteError, null));
                }
            }
        }
    }
}
