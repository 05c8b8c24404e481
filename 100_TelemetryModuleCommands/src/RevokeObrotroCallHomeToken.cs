/*
 * Revokes the given token through TelemetryCoordinator.RevokeToken, once for each pipeline input.
 * A failure becomes a non-terminating error built from the innermost exception, so later pipeline
 * inputs are still processed.
 */
using System;
using System.Security.Principal;
using System.Web.Script.Serialization;
using Microsoft.Win32;
using Microsoft.CSharp;
using Telemetry;
using Telemetry.Communication;
using Telemetry.Resource;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace TelemetryModule.Commands
{
    [Cmdlet(VerbsSecurity.Revoke, "ObrotroCallHomeToken")]
    public class RevokeObrotroCallHomeToken : PSCmdlet
    {
        [Parameter(
            Mandatory = true,
            Position = 1,
            ValueFromPipeline = true,
            ValueFromPipelineByPropertyName = true)]
        public string Token { get; set; }

        protected override void ProcessRecord()
        {
            if (Token == null)
                throw new PSArgumentNullException("Token");

            try
            {
                TelemetryCoordinator.RevokeToken(Token);
            }
            catch (Exception e)
            {
                // Unwrapping to the innermost exception shows the root cause's message instead of
                // a wrapper's.
                for (; (null != e.InnerException); e = e.InnerException)
                {
                }

                WriteError(new ErrorRecord(e, null, ErrorCategory.InvalidData, null) { ErrorDetails = new ErrorDetails(e.Message) });
            }

            base.ProcessRecord();
        }
    }
}
