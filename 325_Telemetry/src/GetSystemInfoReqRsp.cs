/*
 * Request telling the receiver whether to start, per IsStart, and where to write output; the reply
 * carries no data.
 */
namespace Telemetry
{
    public class GetSystemInfoReq
    {
        public bool IsStart;
        public string OutputPath;

        public GetSystemInfoReq() {}
        public GetSystemInfoReq(bool IsStart, string OutputPath)
        {
            this.IsStart = IsStart;
            this.OutputPath = OutputPath;
        }
    }

    public class GetSystemInfoRsp
    {
        public GetSystemInfoRsp() { }
    }

}
