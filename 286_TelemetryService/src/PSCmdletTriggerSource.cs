/*
 * Serves requests from client tools over a named pipe whose name comes from Configuration. Start
 * creates the pipe server and hooks HandleRequest to it, and each request is handled synchronously
 * and answered with its matching response message. A request can replace or clear the persisted
 * upload token, converting an identity token through CisClient when needed. Others report which
 * token kinds are stored, raise the Interrupted event for a manual upload interrupt, or start and
 * stop a CSV system-info collector. The class is exported both as a runnable and as the interrupt
 * sender.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO.Pipes;
using System.Linq;
using System.Security.Principal;
using System.Threading.Tasks;
using Telemetry;
using Telemetry.Collection;
using Telemetry.Communication;
using Telemetry.NamedPipeWrapper;
using Telemetry.TokenStorage;

namespace TelemetryService
{
    /// <summary>
    /// PSCmdletTriggerSource exports this interface, so importers can subscribe to Interrupted
    /// without referencing that class.
    /// </summary>
    interface IInterruptSender
    {
        event EventHandler<EventArgs> Interrupted;
    }
}

namespace TelemetryService.Implementation.Triggering
{
    [Export(typeof(IRunnable)), Export(typeof(IInterruptSender))]
    public sealed class PSCmdletTriggerSource : IInterruptSender, IRunnable
    {
        private PipeServer<TelemetryServiceMessageTypes> _PipeServer;

        /// <summary>
        /// Holds the collector from the most recent start request; a stop request acts on it.
        /// </summary>
        private SystemInfoCsvCollector Collector;
        public void Start()
        {
            _PipeServer = new PipeServer<TelemetryServiceMessageTypes>(Configuration.Current.TelemetryServiceNamedPipeName, PipeDirection.InOut);
            // The handler is subscribed before Start, so it is in place when the first message
            // arrives.
            _PipeServer.MessageReceived += HandleRequest;
            _PipeServer.Start();
        }

        public void Stop()
        {
            _PipeServer.Stop();
        }

        public event EventHandler<EventArgs> Interrupted;

        // 1. get message from NamedPipe
        // 2. if message type is UpdatePersistedUploadTokenReq, then UpdatePersistedUploadToken will be called
        // 3. if message type is GetPersistedUploadTokenTypeReq, then GetPersistedUploadTokenType will be called
        // 4. if message type is Interrupt, then SendInterrupt will be called
        private void HandleRequest(Object sender, MessageReceivedEventArgs<TelemetryServiceMessageTypes> evtArg)
        {
            // Each handled request is answered on the same pipe with its matching response type;
            // unknown types get no reply.
            switch (evtArg.MessageType)
            {
                case TelemetryServiceMessageTypes.MsgTypeUpdatePersistedUploadTokenReq:
                    {
                        UpdatePersistedUploadTokenReq req = MessageReceivedEventArgs<TelemetryServiceMessageTypes>.Deserialize<UpdatePersistedUploadTokenReq>(evtArg.GetMessage());
                        // Wait blocks the pipe handler until the update finishes. The update logs
                        // its own errors, so the response is sent even when it fails.
                        UpdatePersistedUploadToken(req.userToken, req.sourceTokenType, req.targetTokenType).Wait();

                        UpdatePersistedUploadTokenRsp rsp = new UpdatePersistedUploadTokenRsp();
                        _PipeServer.Send(TelemetryServiceMessageTypes.MsgTypeUpdatePersistedUploadTokenRsp, rsp);
                    }
                    break;

                case TelemetryServiceMessageTypes.MsgTypeGetPersistedUploadTokenTypeReq:
                    {
                        TokenTypeEnum type = GetPersistedUploadTokenType();
                        GetPersistedUploadTokenTypeRsp rsp = new GetPersistedUploadTokenTypeRsp(type);
                        _PipeServer.Send(TelemetryServiceMessageTypes.MsgTypeGetPersistedUploadTokenTypeRsp, rsp);
                    }
                    break;
                case TelemetryServiceMessageTypes.MsgTypeSendInterruptReq:
                    {
                        SendInterrupt();
                        SendInterruptRsp rsp = new SendInterruptRsp();
                        _PipeServer.Send(TelemetryServiceMessageTypes.MsgTypeSendInterruptRsp, rsp);
                    }
                    break;
                case TelemetryServiceMessageTypes.MsgTypeGetSystemInfoReq:
                    {
                        GetSystemInfoReq GetSystemInfoReq = MessageReceivedEventArgs<TelemetryServiceMessageTypes>.Deserialize<GetSystemInfoReq>(evtArg.GetMessage());
                        GetSystemInfo(GetSystemInfoReq.IsStart, GetSystemInfoReq.OutputPath);
                        GetSystemInfoRsp GetSystemInfoRsp = new GetSystemInfoRsp();
                        _PipeServer.Send(TelemetryServiceMessageTypes.MsgTypeGetSystemInfoRsp, GetSystemInfoRsp);
                    }
                    break;
                default:
                    break;
            }
        }

        private void GetSystemInfo(bool IsStart, string OutputPath)
        {
            if(IsStart == true)
            {
                // Each start request creates a new collector and replaces the reference to any
                // earlier one.
                Collector = new SystemInfoCsvCollector(OutputPath);
                Collector.Start();
            }
            else
            {
                Collector.stop();
            }
        }

        // TokenNotification.exe has our automatic token, and SendToObrotro.exe may take a manualy entered token.
        // One has to be changed to the other one, depending on token type.
        // source: token type that presents in post command
        // target: token type that TelemetryService will use to post
        // Example: target is UploadGrantToken, then source can be either UploadGrantToken or UserToken.
        private async Task UpdatePersistedUploadToken(string token, TokenTypeEnum sourceType, TokenTypeEnum targetType)
        {
            try
            {
                string t = String.Empty;

                // Check the client side has the permission to update the data
                if (TokenSignature.Verify(token) == false)
                    throw new InvalidOperationException("Check your permission.");

                // Set a given token
                if (String.IsNullOrEmpty(token) || targetType == TokenTypeEnum.None)
                {
                    TokenStore.DeleteUploadGrantToken();
                    TokenStore.DeleteUploadToken();
                    return;
                }

                // source and target are the same
                if (sourceType == targetType)
                {
                    t = token;
                }
                // convert a user token to UploadGrantToken or UploadToken
                else if (sourceType == TokenTypeEnum.Identity)
                {
                    // CisClient exchanges the identity token. For an Upload target it first gets a
                    // grant token and then trades that grant for an upload token.
                    CisClient cis = new CisClient(null, null, false);
                    if (targetType == TokenTypeEnum.UploadGrant)
                    {
                        t = await cis.GetUploadGrantTokenAsync(token, 0);
                    }
                    else if (targetType == TokenTypeEnum.Upload)
                    {
                        string grant = await cis.GetUploadGrantTokenAsync(token, 0);
                        t = await cis.GetUploadTokenAsync(grant);
                    }
                }

                // Write
                if (targetType == TokenTypeEnum.UploadGrant)
                {
                    // Storing one kind deletes the other, so only the token matching targetType
                    // stays persisted.
                    TokenStore.DeleteUploadToken();
                    TokenStore.UploadGrantToken = t;
                }
                else if (targetType == TokenTypeEnum.Upload)
                {
                    TokenStore.DeleteUploadGrantToken();
                    TokenStore.UploadToken = t;
                }
            }
            catch (Exception e)
            {
                // Every failure, including a rejected signature, is logged and swallowed here, so
                // the returned task completes without error.
                ServiceTracing.WriteEventLog(e.Message, EventLogEntryType.Error, ServiceTracing.MessageIds.Exception);
                Trace.WriteLine(e.Message);
                return;
            }
        }

        // get an existed Token
        private TokenTypeEnum GetPersistedUploadTokenType()
        {
            // Returns the bitwise OR of the kinds present. With both stored, the result combines
            // UploadGrant and Upload; with neither, it is None.
            return (TokenStore.UploadGrantTokenExists ? TokenTypeEnum.UploadGrant : TokenTypeEnum.None) |
                   (TokenStore.UploadTokenExists ? TokenTypeEnum.Upload : TokenTypeEnum.None);
        }

        // to send a manual upload interrupt.
        private void SendInterrupt()
        {
            // Raised synchronously on the pipe handler thread with null event args, so
            // SendInterruptRsp is sent only after every handler returns.
            Interrupted(this, null);
        }
    }
}
