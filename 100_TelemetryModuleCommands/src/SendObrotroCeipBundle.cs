/*
 * Uploads a bundle saved at a given path: the send runs on a background task while this thread
 * shows progress through a shared updater, and failures become non-terminating errors.
 */
using Telemetry;
using System;
using System.Management.Automation;
using System.Web;
using System.Threading.Tasks;
namespace TelemetryModule.Commands
{
	[Cmdlet("Send", "ObrotroCeipBundle", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.High)]
	public class SendObrotroCeipBundle : CmdletBase
	{
		[Parameter(Mandatory = true, Position = 2, ValueFromPipelineByPropertyName = true)]
		public string Path { get; set; }
		protected override void ProcessRecord()
		{
			if (!base.ValidateSavedBundlePath(Path))
			{
				return;
			}
			TelemetryCoordinator coordinator = new TelemetryCoordinator();
			ProgressRecord progress = new ProgressRecord(1, "Upload", "0% Finished");
			ProgressUpdater progressUpdater = new ProgressUpdater(progress, this);
			try
			{
				// The coordinator reports into the same updater that the pipeline thread displays.
				Task task = Task.Factory.StartNew(delegate()
				{
					coordinator.SendSavedCeipBundle(progressUpdater, Path);
				});
				progressUpdater.ShowProgress();
				// Wait rethrows task failures wrapped in an AggregateException.
				task.Wait();
			}
			catch (Exception ex)
			{
				// Unwrap to the innermost exception so its message names the root cause.
				while (ex.InnerException != null)
				{
					ex = ex.InnerException;
				}
				base.WriteError(new ErrorRecord(ex, null, ErrorCategory.OperationStopped, null)
				{
					ErrorDetails = new ErrorDetails(ex.Message)
				});
			}
			base.ProcessRecord();
		}
	}
}
