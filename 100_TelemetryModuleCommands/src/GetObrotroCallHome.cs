/*
 * Asks the telemetry service, over its named pipe, for the type of the persisted upload token and
 * writes an ObrotroCallHome object describing it. Only a reply of type
 * MsgTypeGetPersistedUploadTokenTypeRsp produces output; any other reply writes nothing.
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
using TelemetryModule;
using Telemetry.NamedPipeWrapper;

namespace TelemetryModule.Commands
{
    /// <summary>
    /// Reports the persisted token type, not the schedule; see Get-ObrotroCallHomeSchedule for
    /// that.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "ObrotroCallHome")]
    public class GetObrotroCallHome : PSCmdlet
    {
        protected override void ProcessRecord()
        {
            using (var pipeClient = new PipeClient<TelemetryServiceMessageTypes>(Configuration.Current.TelemetryServiceNamedPipeName))
            {
                pipeClient.Connect(5000);
                var req = new GetPersistedUploadTokenTypeReq();
                var rsp = pipeClient.SendRequest<GetPersistedUploadTokenTypeReq>(TelemetryServiceMessageTypes.MsgTypeGetPersistedUploadTokenTypeReq, req);

                HanldeResponse(rsp.MsgType, rsp.Payload);
            }
        }

        private void HanldeResponse(TelemetryServiceMessageTypes msgType, byte[] payload)
        {
            if (TelemetryServiceMessageTypes.MsgTypeGetPersistedUploadTokenTypeRsp == msgType)
            {
                var rsp = MessageReceivedEventArgs<TelemetryServiceMessageTypes>.Deserialize<GetPersistedUploadTokenTypeRsp>(payload);
                // A token type whose numeric value is zero reads as disabled and any other value
                // as enabled. UploadGrant, which Enable-ObrotroCallHome persists under
                // -MasterImage, also sets IsMasterImage.
                var obrotroCallHome = new ObrotroCallHome {
                    IsEnabled = (uint)rsp.tokenType != 0,
                    IsMasterImage = (rsp.tokenType == TokenTypeEnum.UploadGrant)
                };
                
                WriteObject(obrotroCallHome);
            }
        }


    }

    /// <summary>
    /// Output of Get-ObrotroCallHome, filled in from the persisted token type.
    /// </summary>
    public class ObrotroCallHome
    {
        public bool IsEnabled { get; set; }

        public bool IsMasterImage { get; set; }
    }
}
