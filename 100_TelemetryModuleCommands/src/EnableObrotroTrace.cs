/*
 * Enables tracing in three steps: it validates the mandatory Listen JSON, writes it to the
 * DefaultListen registry value, then sends the telemetry service an interrupt request over its
 * named pipe. Validation deserializes Listen into ListenerParameters. If the trace section names a
 * persistDirectory, the path must exist, be a directory and have readable access control. A
 * failure writes a non-terminating error and returns before the registry or the service is
 * touched.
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
using Telemetry.NamedPipeWrapper;
using System.IO;
using System.Security;

namespace TelemetryModule.Commands
{
    [Cmdlet(VerbsLifecycle.Enable, "ObrotroTrace")]
    public class EnableObrotroTrace : CmdletBase
    {
        private const string DefaultListen = @"HKLM:Software\Obrotro\Telemetry[DefaultListen]";

        [Parameter(Mandatory = true)]
        public string Listen { get; set; }

        protected override void ProcessRecord()
        {
            if (!ValidateListenParameter())
            {
                return;
            }


            // The registry write comes before the pipe request, so the value stays stored even if
            // connecting to the service then fails.
            RegistryHelpers.Set<string>(DefaultListen, Listen);

            using (var pipeClient = 
                new PipeClient<TelemetryServiceMessageTypes>(Configuration.Current.TelemetryServiceNamedPipeName))
            {
                pipeClient.Connect(5000);

                var msgPayload = new SendInterruptReq();

                var rsp = pipeClient.SendRequest<SendInterruptReq>(
                    TelemetryServiceMessageTypes.MsgTypeSendInterruptReq,
                    msgPayload);

                HandleInterruptResp(rsp.MsgType, rsp.Payload);
            }
        }

        /// <summary>
        /// Returns false, with the error already written, when Listen is not valid JSON for
        /// ListenerParameters or when its trace section fails validation. A missing trace section
        /// is accepted.
        /// </summary>
        private bool ValidateListenParameter()
        {
            if (String.IsNullOrEmpty(Listen))
            {
                return true;
            }

            JavaScriptSerializer serializer = new JavaScriptSerializer();

            ListenerParameters lp;
            try
            {
                lp = serializer.Deserialize<ListenerParameters>(Listen);
            }
            catch (Exception)
            {
                WriteError(new ErrorRecord(
                    new ArgumentException("The Listen parameter is not in a valid format"),
                    "BadListen", // FQID
                    ErrorCategory.InvalidArgument,
                    Listen));
                return false;
            }

            if (!ValidateTraceListenParameters(lp.trace))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A null trace section or a null persistDirectory counts as valid.
        /// </summary>
        private bool ValidateTraceListenParameters(TraceListenerParameter traceListen)
        {

            if (null == traceListen)
            {
                return true;
            }

            if (null != traceListen.persistDirectory && !IsValidDirectory(traceListen.persistDirectory))
            {
                return false;
            }

            return true;
        }

        private bool IsValidDirectory(string folderPath)
        {
            try
            {
                if (String.IsNullOrEmpty(folderPath))
                {
                    return true;
                }

                // A path that exists but is a file is turned into FileNotFoundException, so it
                // gets the same "Invalid directory" error as a missing path.
                if ((File.GetAttributes(folderPath) & FileAttributes.Directory) == 0)
                {
                    throw new FileNotFoundException();
                }

                // Reading the directory's access control throws UnauthorizedAccessException when
                // access is denied; the catch below reports that with the "No write access"
                // message.
                Directory.GetAccessControl(folderPath);
                return true;
            }
            catch (FileNotFoundException)
            {
                WriteError(new ErrorRecord(
                    new ArgumentException("The configuration parameter is invalid - Invalid directory"),
                    "BadListenTrace", // FQID
                    ErrorCategory.InvalidArgument,
                    folderPath)
                    );

                return false;
            }
            catch (UnauthorizedAccessException)
            {
                WriteError(new ErrorRecord(
                    new ArgumentException("The configuration parameter is invalid - No write access to directory"),
                    "BadListenTrace", // FQID
                    ErrorCategory.InvalidArgument,
                    folderPath));
                return false;
            }
        }


        private void HandleInterruptResp(TelemetryServiceMessageTypes msgType, byte[] payload)
        {
        }
    }
}
