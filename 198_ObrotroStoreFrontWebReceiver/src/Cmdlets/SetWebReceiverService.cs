/*
 * Updates a Receiver for Web service: whether it is the IIS default page, the legacy experience
 * flag and the session state timeout. It then saves the service and, if asked, outputs it. Changes
 * to the IIS default page are applied through IisUtilities before Save, and the service's own
 * DefaultIISSite property is kept in step with them. Errors are logged, traced and written from
 * the WebReceiverUISettingsUpdateError resource.
 */
using System;
using System.Management.Automation;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFront.Model;
using Obrotro.StoreFront.Model.ReceiverForWeb;
using Obrotro.StoreFront.WebReceiver.Properties;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;

namespace Obrotro.StoreFront.WebReceiver.Cmdlets
{
    [CmdletDescription("Configure Receiver for Web", "Configure Receiver for Web service options.")]
    [CmdletExample(ExampleName = "Set Receiver for Web options", ExampleCommand = "$rfw = Get-STFWebReceiverService\r\nSet-STFWebReceiverService $rfw -CommunicationAttempts 2 -ShowDesktopViewer $false",
        ExampleRemarks = "Configure the number of communication attempts to two and disable the desktop viewer on the only configured Receiver for Web service.")]
    [Cmdlet(VerbsCommon.Set, "STF" + Noun, SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
    public class SetWebReceiverService : SDKInstallCmdletBase
    {
        private const string Noun = "WebReceiverService";

        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, HelpMessage = "Receiver for Web service")]
        [ValidateNotNull]
        [Alias("InputObject")]
        public WebReceiverService WebReceiverService { get; set; }

        // parameter legacy, no use
        [Parameter(Position = 2, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Enable or disable the classic or unified Receiver experience. The classic experience is no longer supported. Defaulting to the unified experience to maintain compatibility with legacy scripting.")]
        public bool ClassicReceiverExperience { get; set; }

        /// <summary>
        /// The value is in minutes and is applied only through GetParameterValueOrDefault below,
        /// with the current timeout given as the default.
        /// </summary>
        [Parameter(Position = 3, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Set the session state timeout, in minutes.")]
        public int SessionStateTimeout { get; set; }

        /// <summary>
        /// Whether the switch is bound is checked apart from its value, so -DefaultIISSite:$false
        /// can clear the setting.
        /// </summary>
        [Parameter(Position = 4, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Set the Receiver for Web site as the default page in IIS")]
        public SwitchParameter DefaultIISSite { get; set; }

        [Parameter(Position = 5, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Output the updated WebReceiver object")]
        public SwitchParameter PassThru { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                // When the switch is bound explicitly, $true makes this service's virtual path the
                // site's default page, and $false passes an empty path for the same site id.
                if (MyInvocation.BoundParameters.ContainsKey("DefaultIISSite"))
                {
                    if (!DefaultIISSite)
                    {
                        WebReceiverService.DefaultIISSite = false;
                        IisUtilities.SetDefaultIISSite(String.Empty, WebReceiverService.SiteId);
                    }
                    else
                    {
                        WebReceiverService.DefaultIISSite = true;
                        IisUtilities.SetDefaultIISSite(WebReceiverService.VirtualPath, WebReceiverService.SiteId);
                    }
                }
                else if (DefaultIISSite || WebReceiverService.DefaultIISSite)
                {
                    WebReceiverService.DefaultIISSite = true;
                    IisUtilities.SetDefaultIISSite(WebReceiverService.VirtualPath, WebReceiverService.SiteId);
                }

                // A true value only raises a warning and is reset, so the call below passes false.
                if (ClassicReceiverExperience)
                {
                    WriteWarning("The classic experience is no longer supported. Defaulting to the unified experience to maintain compatibility with legacy scripting.");
                    ClassicReceiverExperience = false;
                }

                // This runs only when ParameterIsPresent reports the parameter; because of the
                // reset above, SetReceiverUIExperience receives false whichever value was given.
                if (ParameterIsPresent("ClassicReceiverExperience"))
                {
                    WebReceiverManagement webReceiverManagement = new WebReceiverManagement(FrameworkManagement);
                    webReceiverManagement.SetReceiverUIExperience(WebReceiverService, ClassicReceiverExperience);
                }

                WebReceiverService.WebReceiver.SessionStateTimeout = GetParameterValueOrDefault("SessionStateTimeout", SessionStateTimeout, WebReceiverService.WebReceiver.SessionStateTimeout);
                
                // One Save stores the DefaultIISSite flag and the timeout set on the object above;
                // the IIS default-page calls have already run by this point.
                WebReceiverService.Save();

                // With -PassThru, the same service object is written after it is saved.
                if (PassThru)
                    WriteObject(WebReceiverService);
            }
            catch (Exception ex)
            {
                LogException(ex, CmdletConstants.WebReceiverService, CmdletConstants.StoreFrontCategory);
                DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord Exception {1}", CmdletName, ex));
                WriteError(new ErrorRecord(
                    new Exception(string.Format(Resources.WebReceiverUISettingsUpdateError, ex.Message), ex), ex.GetType().FullName,
                    ErrorCategory.ObjectNotFound, null));
            }
        }
    }
}
