using System;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFront.ConfigurationManager;

namespace Obrotro.StoreFront.WebReceiver.Cmdlets
{
    /////////////////////////////////////////////////////////////////////////
    // Commands
    /////////////////////////////////////////////////////////////////////////
    #region Commands

    /// <summary>The verb-noun cmdlet for the Set command.</summary>
    [CmdletDescription("Set the WebReceiver Authentication Manager options", "Set the WebReceiver Authentication Manager client options.")]
    [CmdletExample(ExampleName = "Set WebReceiver Authentication options", ExampleCommand = @"$receiver = Get-STFWebReceiverService
Set-STFWebReceiverAuthenticationManager -WebReceiverService $receiver -LoginFormTimeout 10", ExampleRemarks = "Set the WebReceiver Authentication Manager options to have a 10 minute login form timeout.")]
    [System.Management.Automation.Cmdlet("Set", "STF" + Noun, SupportsShouldProcess = true, ConfirmImpact = System.Management.Automation.ConfirmImpact.Medium)]
    [CmdletRelatedCmdlets(typeof(GetWebReceiverAuthenticationManager))]
    public class SetWebReceiverAuthenticationManager : SDKInstallCmdletBase
    {
        /// <summary>
        /// The "STF" prefix is added in the Cmdlet attribute, giving
        /// Set-STFWebReceiverAuthenticationManager.
        /// </summary>
        private const string Noun = "WebReceiverAuthenticationManager";

        /// <summary>
        /// The WebReceiver service.
        /// </summary>
        [System.Management.Automation.Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The WebReceiver service.")]
        [System.Management.Automation.Alias("InputObject")]
        [System.Management.Automation.ValidateNotNull]
        public Obrotro.StoreFront.Model.ReceiverForWeb.WebReceiverService WebReceiverService { get; set; }

        /// <summary>
        /// The WebReceiver login form timeout in minutes.
        /// </summary>
        [System.Management.Automation.Parameter(Position = 2, Mandatory = true, ValueFromPipeline = false, HelpMessage = "The WebReceiver login form timeout in minutes.")]
        public int LoginFormTimeout { get; set; }

        /// <summary>
        /// The actions take place in ProcessRecord method. Main execution phase.
        /// </summary>
        protected override void ProcessRecord()
        {
            // A refusal at the confirmation prompt or a -WhatIf run returns before any setting is
            // touched, so nothing is changed or saved.
            try
            {
                // Execute ShouldProcess once to check if -WhatIf, -Confirm parameters are passed.
                if (!ShouldProcess(base.CmdletName)) { return; }

                // Get the parameters to be configured from the user or load defaults.
                WebReceiverService.WebReceiver.ClientSettings.AuthManager.LoginFormTimeout = GetParameterValueOrDefault("LoginFormTimeout", LoginFormTimeout, WebReceiverService.WebReceiver.ClientSettings.AuthManager.LoginFormTimeout);

                // Save the new configuration.
                WebReceiverService.Save();
            }
            catch (Exception be)
            {
                // Failures from the assignment or from Save are both caught here; if Save fails,
                // the in-memory timeout has already been changed.
                LogException(be, 1, 2855, false);
                TraceLine(string.Format("{0}::ProcessRecord Exception {1}", base.CmdletName, be), new object[0]);

                // Reported as a non-terminating ObjectNotFound error whatever the actual cause.
                WriteError(new System.Management.Automation.ErrorRecord(be, be.GetType().FullName, System.Management.Automation.ErrorCategory.ObjectNotFound, null));
            } // end catch
        } // end method
    } // end SetWebReceiverAuthenticationManager

    #endregion
} // end Obrotro.StoreFront.WebReceiver.Cmdlets namespace
