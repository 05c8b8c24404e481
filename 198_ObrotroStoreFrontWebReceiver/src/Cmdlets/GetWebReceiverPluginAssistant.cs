/*
 * Reads the plug-in assistant settings of a web receiver service, passed as a parameter or piped
 * in, and writes that one settings object to the output. The object includes its nested Win32,
 * MacOS, Html5 and ProtocolHandler groups, as the help example shows. Nothing is changed or saved.
 * Any exception raised while walking from the service to the settings becomes a non-terminating
 * error, so later pipeline input is still processed.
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
    [CmdletDescription("Get the WebReceiver Plug-in Assistant options", "Get the WebReceiver Plug-in Assistant client options.")]
    [CmdletExample(ExampleName = "Get WebReceiver Plug-in Assistant options", ExampleCommand = @"$receiver = Get-STFWebReceiverService
Get-STFWebReceiverPluginAssistant -WebReceiverService $receiver", ExampleRemarks = "Get the WebReceiver Plug-in Assistant client options of the only configured WebReceiver.", ExampleOutput = @"Enabled         : True
UpgradeAtLogin  : False
ShowAfterLogin  : False
Win32           : Path : https://downloads.example/Windows/WorkspaceApp.exe

MacOS           : Path                    : https://downloads.example/Mac/WorkspaceApp.dmg
                  MinimumSupportedVersion : 10.6
Html5           : Enabled              : Off
                  Platforms            : Firefox;Chrome;Version/([6-9]|\d\d).*Safari;MSIE
                  \d\d;Trident/([6-9]|\d\d);Android;iPad;iPhone;iPod;
                  LaunchUrl            : clients/HTML5Client/src/SessionWindow.html
                  Preferences          :
                  SingleTabLaunch      : False
                  ChromeAppOrigins     : chrome-extension://<extension-id>
                  ChromeAppPreferences :
ProtocolHandler : Enabled                        : True
                  Platforms                      : (Macintosh|Windows
                  NT).*Chrome/((4[2-9]|[56789][0-9])|\d\d\d)(?!.*Edge)
                  SkipDoubleHopCheckWhenDisabled : False")]
    [System.Management.Automation.Cmdlet("Get", "STF" + Noun, SupportsShouldProcess = false, ConfirmImpact = System.Management.Automation.ConfirmImpact.None)]
    [CmdletRelatedCmdlets(typeof(SetWebReceiverPluginAssistant))]
    [System.Management.Automation.OutputType(new Type[] { typeof(Obrotro.StoreFront.Model.ReceiverForWeb.PluginAssistant) })]
    public class GetWebReceiverPluginAssistant : SDKInstallCmdletBase
    {
        // This must be a constant because attribute arguments have to be compile-time values;
        // combined with "STF" and the verb it gives the command name
        // Get-STFWebReceiverPluginAssistant.
        private const string Noun = "WebReceiverPluginAssistant";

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
            // ProcessRecord runs once per bound input, so piping several services emits one
            // settings object for each.
            try
            {
                // The value is reached through three property steps. If WebReceiver or
                // ClientSettings is null, the exception goes to the catch below instead of ending
                // the command.
                WriteObject(WebReceiverService.WebReceiver.ClientSettings.PluginAssistant);
            }
            catch (Exception be)
            {
                LogException(be, 1, 2855, false);
                // The message is fully formatted beforehand with the cmdlet name and the exception
                // text, so an empty argument array is passed.
                TraceLine(string.Format("{0}::ProcessRecord Exception {1}", base.CmdletName, be), new object[0]);

                // Every failure gets the ObjectNotFound category, whatever its real type; the
                // exception's full type name is the error identifier and no target object is
                // attached.
                WriteError(new System.Management.Automation.ErrorRecord(be, be.GetType().FullName, System.Management.Automation.ErrorCategory.ObjectNotFound, null));
            } // end catch
        } // end method
    } // end GetWebReceiverPluginAssistant

    #endregion
} // end Obrotro.StoreFront.WebReceiver.Cmdlets namespace
