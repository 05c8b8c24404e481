/*
 * Converts an upload grant token into an Upload token through TelemetryCoordinator.NewCISToken and
 * writes it to the pipeline. The token's lifetime is taken from ValidUntil. Enable-ObrotroCallHome
 * accepts such a token through -UploadToken.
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
    [Cmdlet(VerbsCommon.New, "ObrotroCallHomeUploadToken")]
    public class NewObrotroCallHomeUploadToken : CmdletBase
    {
        [Parameter(
            Mandatory = true,
            Position = 1,
            ValueFromPipeline = true,
            ValueFromPipelineByPropertyName = true)]
        public string UploadGrantToken { get; set; }

        [Parameter(
            Mandatory = false,
            Position = 2,
            ValueFromPipeline = true,
            ValueFromPipelineByPropertyName = true)]
        public DateTime ValidUntil { get; set; }

        protected override void ProcessRecord()
        {
            // Example: a ValidUntil one hour from now gives about 3600 seconds. An omitted
            // ValidUntil gives 0, and a past one throws PSArgumentOutOfRangeException before the
            // grant token is used.
            int expiration = CalculateExpiration(ValidUntil);

            try
            {
                string token = TelemetryCoordinator.NewCISToken(UploadGrantToken, TokenTypeEnum.UploadGrant, TokenTypeEnum.Upload, expiration);
                WriteObject(token);
            }
            catch (Exception e)
            {
                // Only the innermost exception is reported, with its message as the error details.
                for (; (null != e.InnerException); e = e.InnerException)
                {
                }

                WriteError(new ErrorRecord(e, null, ErrorCategory.InvalidData, null) { ErrorDetails = new ErrorDetails(e.Message) });
            }

            base.ProcessRecord();
        }
    }
}
