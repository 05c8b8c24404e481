/*
 * Uploads a bundle that was saved earlier, from Path, as a PowerShell cmdlet. It checks the path
 * first, then asks the user to confirm. It then takes the upload token from the parameters, or
 * obtains one from the credential or the grant token. The upload runs on a background task that
 * reports through a ProgressUpdater, while the pipeline thread shows progress and then waits. A
 * token this cmdlet obtained itself is revoked afterwards, whether or not the upload succeeded.
 */
using System;
using System.IO.Compression;
using System.Management.Automation;
using System.Threading.Tasks;
using Telemetry;

namespace TelemetryModule.Commands
{
    /// <summary>
    /// This command starts a CCI Manual upload see cmdlet documentation
    /// </summary>
    [Cmdlet(VerbsCommunications.Send, "ObrotroCallHomeBundle", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.High)]
    public class SendObrotroCallHomeUpload : CmdletBase
    {

        /// <summary>
        /// Property that sets Credential parameter.
        /// </summary>
        [Parameter(
              Mandatory = true,
              Position = 1,
              ValueFromPipeline = true,
              ValueFromPipelineByPropertyName = true,
              ParameterSetName = "UseUserToken")]
        public PSCredential Credential { get; set; }

        /// <summary>
        /// Property that sets UploadGrantToken parameter.
        /// </summary>
        [Parameter(
              Mandatory = true,
              Position = 1,
              ValueFromPipeline = true,
              ValueFromPipelineByPropertyName = true,
              ParameterSetName = "UseGrantToken")]
        public string UploadGrantToken { get; set; }

        /// <summary>
        /// Property that sets UploadToken parameter.
        /// </summary>
        [Parameter(
              Mandatory = true,
              Position = 1,
              ValueFromPipeline = true,
              ValueFromPipelineByPropertyName = true,
              ParameterSetName = "UseUploadToken")]
        public string UploadToken { get; set; }

        /// <summary>
        /// Property that sets Path parameter.
        /// </summary>
        [Parameter(
               Mandatory = true,
               Position = 2,
               ValueFromPipeline = false,
               ValueFromPipelineByPropertyName = true
               )
             ]
        public string Path { get; set; }

        protected override void ProcessRecord()
        {
            if (!ValidateSavedBundlePath(Path))
            {
                return;
            }

            // ConfirmImpact is High, so this prompts under default preferences. Declining, or
            // running with -WhatIf, ends the record without uploading anything.
            if (!ShouldProcess("Upload the Call Home package to Obrotro",
                Telemetry.Resource.Strings.TriggerUploadDetails + Telemetry.Resource.Strings.TelemetryUploadPurposeAndConfirm,
                Telemetry.Resource.Strings.ManualUploadCaption))
            {
                base.ProcessRecord();
                return;
            }

            TelemetryCoordinator coordinator = new TelemetryCoordinator();

            // Only a token obtained here is revoked. An UploadToken supplied by the caller is left
            // untouched.
            bool needRevokeToken = false;
            if (UploadToken == null)
            {
                // This blocks on the asynchronous token request. It runs before the try, so a
                // failure here ends the command before any upload or revocation happens.
                UploadToken = GetUploadToken(Credential, UploadGrantToken).Result;
                needRevokeToken = true;
            }

            ProgressRecord progress = new ProgressRecord(1, "Upload", "0% Finished");
            ProgressUpdater progressUpdater = new ProgressUpdater(progress, this);
            try
            {
                // The upload runs off the pipeline thread, which leaves that thread free for
                // ShowProgress.
                Task t = Task.Factory.StartNew(
                   () =>
                   {
                       coordinator.SendSavedBundle(progressUpdater, UploadToken, Path);
                   }
                   );

                progressUpdater.ShowProgress();
                // Wait rethrows any failure of the task wrapped in an AggregateException, which
                // the catch below unwraps.
                t.Wait();
            }
            catch (Exception ex)
            {
                // Walks down to the innermost exception so the error record reports the root cause
                // rather than the AggregateException wrapper.
                while (ex.InnerException != null)
                {
                    ex = ex.InnerException;
                }
                ErrorRecord er = new ErrorRecord(ex, null,
                           ErrorCategory.InvalidOperation,
                           null)
                { ErrorDetails = new ErrorDetails(ex.Message) };
                WriteError(er);
            }
            finally
            {
                if (needRevokeToken)
                {
                    TelemetryCoordinator.RevokeToken(UploadToken);
                }
            }
            base.ProcessRecord();
        }
    }
}
