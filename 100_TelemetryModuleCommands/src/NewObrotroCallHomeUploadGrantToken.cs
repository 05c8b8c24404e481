/*
 * Creates an upload grant token. The credential is exchanged for a user token, which
 * TelemetryCoordinator.NewCISToken converts from an Identity token into an UploadGrant token with
 * the requested lifetime. The new token is written to the pipeline. Failures in token creation
 * become a non-terminating error carrying the innermost exception.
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
    [Cmdlet(VerbsCommon.New, "ObrotroCallHomeUploadGrantToken")]
    public class NewObrotroCallHomeUploadGrantToken : CmdletBase
    {
        [Parameter(
            Mandatory = true,
            Position = 1,
            ValueFromPipeline = true,
            ValueFromPipelineByPropertyName = true)]
        public PSCredential Credential { get; set; }

        [Parameter(
            Mandatory = false,
            Position = 2,
            ValueFromPipeline = true,
            ValueFromPipelineByPropertyName = true)]
        public DateTime ValidUntil { get; set; }

        protected override void ProcessRecord()
        {
            string userToken = null;

            // Expiration is computed first, so a ValidUntil in the past throws before any
            // authentication. An omitted ValidUntil gives 0.
            int expiration = CalculateExpiration(ValidUntil);

            if (Credential != null)
            {
                userToken = RequestUserToken(Credential);
            }
            else
            {
                throw new PSArgumentNullException("Credential");
            }

            try
            {
                string grantToken = TelemetryCoordinator.NewCISToken(userToken, TokenTypeEnum.Identity, TokenTypeEnum.UploadGrant, expiration);
                WriteObject(grantToken);
            }
            catch (Exception e)
            {
                // Walks to the innermost exception so the reported message is the root cause
                // rather than a wrapper's.
                for (; (null != e.InnerException); e = e.InnerException)
                {
                }

                WriteError(new ErrorRecord(e, null, ErrorCategory.InvalidData, null) { ErrorDetails = new ErrorDetails(e.Message) });
            }

            base.ProcessRecord();
        }
    }
}
