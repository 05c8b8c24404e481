/*
 * Pipe message codes: each request is odd and its response is the next even value, e.g.
 * MsgTypeGetAOTTraceReq 7 is answered by MsgTypeGetAOTTraceRsp 8; None is 0.
 */
namespace Telemetry
{
    public enum TelemetryServiceMessageTypes
    {
        None = 0,
        MsgTypeUpdatePersistedUploadTokenReq = 1,
        MsgTypeUpdatePersistedUploadTokenRsp = 2,
        MsgTypeGetPersistedUploadTokenTypeReq = 3,
        MsgTypeGetPersistedUploadTokenTypeRsp = 4,
        MsgTypeSendInterruptReq = 5,
        MsgTypeSendInterruptRsp = 6,
        MsgTypeGetAOTTraceReq = 7,
        MsgTypeGetAOTTraceRsp = 8,
        MsgTypeGetSystemInfoReq = 9,
        MsgTypeGetSystemInfoRsp = 10
    }
}
