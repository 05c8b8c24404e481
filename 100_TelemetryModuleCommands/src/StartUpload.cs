using System.Management.Automation;

namespace TelemetryModule.Commands
{
    /// <summary>
    /// The same behaviour as Start-ObrotroCallHomeUpload, exposed under another cmdlet name.
    /// </summary>
    [Cmdlet(VerbsLifecycle.Start, "TelemetryUpload", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.High)]
    public class StartUpload : StartObrotroCallHomeUpload
    {
    }
}
