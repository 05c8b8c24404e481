/*
 * Disables scheduled upload by asking the telemetry service, over its named pipe, to replace the
 * persisted upload token with one whose source and destination types are both None. The pipe is
 * connected with a 5000 timeout before the request is sent. The reply's type and payload are
 * passed to HanldeResponse.
 */
using System.Security.Principal;
using System.Web.Script.Serialization;
using Microsoft.Win32;
using Microsoft.CSharp;
using Telemetry;
using Telemetry.Communication;
using Telemetry.Resource;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using Telemetry.NamedPipeWrapper;

namespace TelemetryModule.Commands
{
    [Cmdlet(VerbsLifecycle.Disable, "ObrotroCallHome")]
    public class DisableObrotroCallHome : PSCmdlet
    {

        protected override void ProcessRecord()
        {
            using (var pipeClient = new PipeClient<TelemetryServiceMessageTypes>(Configuration.Current.TelemetryServiceNamedPipeName))
            {
                pipeClient.Connect(5000);
                using (var tokenSig = new TokenSignature())
                {
                    // No user token is supplied to TokenSignature here. The None/None pair is what
                    // sets this request apart from the UpdatePersistedUploadTokenReq that
                    // Enable-ObrotroCallHome sends.
                    var msgPayload = new UpdatePersistedUploadTokenReq(tokenSig.Token, TokenTypeEnum.None, TokenTypeEnum.None);
                    var rsp = pipeClient.SendRequest<UpdatePersistedUploadTokenReq>(TelemetryServiceMessageTypes.MsgTypeUpdatePersistedUploadTokenReq, msgPayload);

                    HanldeResponse(rsp.MsgType, rsp.Payload);
                }
            }
        }

        private void HanldeResponse(TelemetryServiceMessageTypes msgType, byte[] payload)
        {
        }
    }
}
