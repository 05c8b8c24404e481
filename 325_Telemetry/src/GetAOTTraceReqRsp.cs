/*
 * Request and reply for fetching trace data: the request carries a duration, and the reply carries
 * stream and metadata trace items plus the trace files found. Parameterless constructors let the
 * message serializer rebuild each type.
 */
using System.Collections.Generic;
using System.IO;
using Telemetry.Tracing;

namespace Telemetry
{
    public class GetAOTTraceReq
    {
        public int duration;
        public GetAOTTraceReq() {}
        public GetAOTTraceReq(int duration)
        {
            this.duration = duration;
        }
    }

    public class GetAOTTraceRsp
    {
        public List<TraceItem> Stream; 
        public List<TraceItem> Metadata;
        public OneTraceFile[] Files;
        
        public GetAOTTraceRsp() {}
        public GetAOTTraceRsp(List<TraceItem> stream, List<TraceItem> metadata, FileInfo[] files)
        {
            Stream = stream;
            Metadata = metadata;

            // Files are reduced to full path and size; a null array leaves Files null rather than
            // empty.
            if (files != null)
            {
                Files = new OneTraceFile[files.Length];
                for (int i = 0; i < files.Length; ++i)
                {
                    Files[i] = new OneTraceFile(files[i].FullName, files[i].Length);
                }
            }
        }
    }

    public class OneTraceFile
    {
        public string FullName;
        public long Length;

        public OneTraceFile() { }
        public OneTraceFile(string FullName, long Length)
        {
            this.FullName = FullName;
            this.Length = Length;
        }
    }

}
