namespace Obrotro.Diagnostics.Tracing
{
    // for cdf capture tracing only
    public interface ICdfCaptureTraceRecordHandler
    {
        /// <summary>
        /// Called once per captured record.
        /// </summary>
        void OnHandleRecord(CdfTraceRecord traceRecord);
    }
}
