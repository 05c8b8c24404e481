/*
 * Lets a type hand out a writer for in-memory trace records.
 */
namespace Obrotro.Diagnostics.Tracing
{
    public interface IHaveInMemoryTracingRecordWriter
    {
        IInMemoryTracingRecordWriter GetRecordWriter();
    }
}
