/*
 * Wraps an Action<CdfTraceRecord> as an ICdfCaptureTraceRecordHandler, so each record passed to
 * OnHandleRecord goes straight to the stored delegate.
 */
using System;

namespace Obrotro.Diagnostics.Tracing
{
    public sealed class CdfCaptureTraceRecordHandler : ICdfCaptureTraceRecordHandler
    {
        public CdfCaptureTraceRecordHandler(Action<CdfTraceRecord> handleRecord)
        {
            if (handleRecord == null)
            {
                throw new ArgumentNullException("handleRecord");
            }

            m_handleRecord = handleRecord;
        }

        private Action<CdfTraceRecord> m_handleRecord;

        public Action<CdfTraceRecord> HandleRecord
        {
            get { return m_handleRecord; }
            // Only the constructor checks for null; this setter stores any value as given.
            set { m_handleRecord = value; }
        }

        public void OnHandleRecord(CdfTraceRecord traceRecord)
        {
            m_handleRecord.Invoke(traceRecord);
        }
    }
}
