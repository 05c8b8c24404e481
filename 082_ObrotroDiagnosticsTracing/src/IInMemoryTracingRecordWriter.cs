/*
 * Sink for InMemoryTracingRecord entries, released through IDisposable when done.
 */
using System;

namespace Obrotro.Diagnostics.Tracing
{
    public interface IInMemoryTracingRecordWriter : IDisposable
    {
        void WriteRecord(InMemoryTracingRecord traceRecord);
    }
}
