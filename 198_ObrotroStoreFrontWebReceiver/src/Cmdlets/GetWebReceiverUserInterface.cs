/*
 * Writes the user interface settings of each web receiver service it receives, parameter or
 * pipeline, as a single object. That object includes the WorkspaceControl, ReceiverConfiguration,
 * AppShortcuts and UIViews groups shown in the help example. The command only reads the settings,
 * and it converts a failure into an error record rather than stopping.
 */
using System;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFront.ConfigurationManager;

namespace Obrotro.StoreFront.WebReceiver.Cmdlets
{
    /////////////////////////////////////////////////////////////////////////
    // Commands
    /////////////////////////////////////////////////////////////////////////
    #region Commands

    /// <summary>The verb-noun cmdlet for the Get command.</summary>
    [CmdletDescription("Get the WebReceiver User Interface options", "Get the WebReceiver User Interface client options.")]
    [CmdletExample(ExampleName = "Get WebReceiver User Interface options", ExampleCommand = @"$receiver = Get-STFWebReceiverService
Get-STFWebReceiverUserInterface -WebReceiverService $receiver", ExampleRemarks = "Get the WebReceiver User Interface options of the only configured WebReceiver.", ExampleOutput = @"AutoLaunchDesktop     : True
MultiClickTimeout     : 3
EnableAppsFolderView  : True
WorkspaceControl      : Enabled              : True
                        AutoReconnectAtLogon : True
                        LogoffAction         : Disconnect
                        ShowReconnectButton  : True
                        ShowDisconnectButton : True
ReceiverConfiguration : Enabled     : True
                        DownloadUrl : ServiceRecord/GetDocument/receiverconfig.cr
AppShortcuts          : Enabled               : False
                        AllowSessionReconnect : False
UIViews               : ShowAppsView     : True
                        ShowDesktopsView : True
                        DefaultView      : Auto")]
    [System.Management.Automation.Cmdlet("Get", "STF" + Noun, SupportsShouldProcess = false, ConfirmImpact = System.Management.Automation.ConfirmImpact.None)]
    [System.Management.Automation.OutputType(new Type[] { typeof(Obrotro.StoreFront.Model.ReceiverForWeb.UserInterface) })]
    public class GetWebReceiverUserInterface : SDKInstallCmdletBase
    {
        // Attribute arguments need a compile-time value, hence const; the resulting command name
        // is Get-STFWebReceiverUserInterface.
        private const string Noun = "WebReceiverUserInterface";

        /// <summary>
        /// The WebReceiver service.
        /// </summary>
        [System.Management.Automation.Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The WebReceiver service.")]
        [System.Management.Automation.Alias("InputObject")]
        [System.Management.Automation.ValidateNotNull]
        public Obrotro.StoreFront.Model.ReceiverForWeb.WebReceiverService WebReceiverService { get; set; }

        /// <summary>
        /// The actions take place in ProcessRecord method. Main execution phase.
        /// </summary>
        protected override void ProcessRecord()
        {
            // With several services piped in, this runs once per service and emits one settings
            // object per service.
            try
            {
                // A null WebReceiver or ClientSettings along this chain throws here and is handled
                // by the catch below.
                WriteObject(WebReceiverService.WebReceiver.ClientSettings.UserInterface);
            }
            catch (Exception be)
            {
                // The two numeric arguments and the flag are passed through unchanged to the base
                // class logger.
                LogException(be, 1, 2855, false);
                TraceLine(string.Format("{0}::ProcessRecord Exception {1}", base.CmdletName, be), new object[0]);

                // Reported as a non-terminating error: the category is always ObjectNotFound, the
                // identifier is the exception's full type name, and the target is null.
                WriteError(new System.Management.Automation.ErrorRecord(be, be.GetType().FullName, System.Management.Automation.ErrorCategory.ObjectNotFound, null));
            } // end catch
        } // end method
    } // end GetWebReceiverUserInterface

    #endregion
} // end Obrotro.StoreFront.WebReceiver.Cmdlets namespace
