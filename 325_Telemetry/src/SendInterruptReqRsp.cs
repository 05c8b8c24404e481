/*
 * Request and reply with no fields; only the message type carries meaning.
 */
namespace Telemetry
{
    public class SendInterruptReq
    {
        public SendInterruptReq() {}
    }

    public class SendInterruptRsp
    {
        public SendInterruptRsp() { }
    }
}
