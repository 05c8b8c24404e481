/*
 * Forwards IsStart and the optional OutputPath to the telemetry service over its named pipe as a
 * system-info request. Because both parameters take pipeline input, one request is sent for each
 * pipeline record, and each reply goes to HandleResponse.
 */
using Telemetry.NamedPipeWrapper;
using Telemetry;
using System.Management.Automation;


namespace TelemetryModule.Commands
{
    [Cmdlet(VerbsCommon.Get, "SystemInfoCsv")]
    public class GetSystemInfoCsv : PSCmdlet
    {
        [Parameter(
            Mandatory = true,
            ValueFromPipeline = true,
            ValueFromPipelineByPropertyName = true)]
        public bool IsStart { get; set; }

        [Parameter(
            Mandatory = false,
            ValueFromPipeline = true,
            ValueFromPipelineByPropertyName = true)]
        public string OutputPath { get; set; }

        protected override void ProcessRecord()
        {
            using (var pipeClient = new PipeClient<TelemetryServiceMessageTypes>(Configuration.Current.TelemetryServiceNamedPipeName))
            {
                pipeClient.Connect(5000);
                // OutputPath is passed as given and is null when the parameter is omitted.
                var req = new GetSystemInfoReq(IsStart, OutputPath);
                var rsp = pipeClient.SendRequest<GetSystemInfoReq>(TelemetryServiceMessageTypes.MsgTypeGetSystemInfoReq, req);

                HandleResponse(rsp.MsgType, rsp.Payload);
            }
        }

        private void HandleResponse(TelemetryServiceMessageTypes msgType, byte[] payload)
        {

        }
    }
}
