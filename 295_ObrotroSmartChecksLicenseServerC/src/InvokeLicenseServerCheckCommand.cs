/*
 * Exposes the license server check as the PowerShell cmdlet Invoke-LicenseServerCheck. Each input
 * record gets a fresh LicenseServerCheck, and the value returned by Run is written to the
 * pipeline.
 */
using System;
using System.Management.Automation;

namespace Obrotro.SmartChecks.LicenseServerCheck
{
    [Cmdlet(VerbsLifecycle.Invoke, "LicenseServerCheck")]
    public class InvokeLicenseServerCheckCommand : PSCmdlet
    {
        protected override void ProcessRecord()
        {
            try
            {
                var checkLicenseServer = new LicenseServerCheck();

                // Run the check and send its output back to the pipeline
                WriteObject(checkLicenseServer.Run());
            }
            catch (Exception ex)
            {
                // Any exception stops the whole pipeline as a terminating error with id "1" and
                // category InvalidOperation.
                var err = new ErrorRecord(ex, 1.ToString(),
                    ErrorCategory.InvalidOperation, this);
                ThrowTerminatingError(err);
            }
        }
    }
}
