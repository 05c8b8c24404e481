/*
 * Ends a FileTracer's session on Dispose, for use in a using block. It never calls StartTrace
 * itself.
 */
using System;

namespace Obrotro.DeliveryServices.Diagnostics
{
    public class FileTracerWrapper : IDisposable
    {
        protected FileTracer fileTracer;

        public FileTracerWrapper(string path, string category)
        {
            this.fileTracer = new FileTracer(path, category);
        }

        public FileTracerWrapper(FileTracer tracer)
        {
            this.fileTracer = tracer;
        }

        public void Dispose()
        {
            if (this.fileTracer != null)
            {
                this.fileTracer.EndTrace();
            }

            // Clearing the reference makes a second Dispose a no-op.
            this.fileTracer = null;
        }
    }
}
