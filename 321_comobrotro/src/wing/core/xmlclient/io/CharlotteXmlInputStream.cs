/*
 * Exposes the body of an HTTP response as a read-only, forward-only Stream by pulling byte arrays
 * from HttpDataInputStreamReader one at a time and handing them out across successive Read or
 * ReadAsync calls. The current array and a read offset persist between calls, and the next array
 * is fetched only once the current one is used up. A null array ends the stream for good. A
 * WireException while fetching is traced and reported as a zero-byte read, not thrown. Seeking,
 * writing, Length and Position all throw NotSupportedException.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace com.obrotro.wing.core.xmlclient.io
{
    using TraceHelper = Obrotro.DeliveryServices.WingImpl.Adaptors.WingTraceHelper;
    using Tracer = Obrotro.DeliveryServices.Diagnostics.Tracer;

    using WireException = types.WireException;

    public class CharlotteXmlInputStream : Stream
    {
        readonly HttpDataInputStreamReader inStream;
        readonly bool suppressErrorTrace;
        /// <summary>
        /// xmlChunk is the array being handed out, offset is the index of its next unread byte, and
        /// xmlChunkLength caches its length; all three change only when a new array is fetched or
        /// bytes are copied out.
        /// </summary>
        byte[] xmlChunk;
        int xmlChunkLength;
        int offset;

        // indicator attribute for the end of underline stream
        bool endOfStream;

        // No need to close the wire stream
        public CharlotteXmlInputStream(HttpDataInputStreamReader inStream, bool suppressErrorTrace = false)
        {
            this.inStream = inStream;
            this.suppressErrorTrace = suppressErrorTrace;
            endOfStream = false;
        }

        /// <summary>
        /// Tries to check if there is any more data to read from the underline stream.
        /// </summary>
        /// <returns>result</returns>
        bool IsDataAvailable()
        {
            if (endOfStream) return false;

            // Refill only when nothing has been fetched yet or the current array is used up; e.g.
            // for a 10-byte array, reads of 4 and 6 bytes leave offset at 10, so the next call
            // fetches again.
            if (xmlChunk == null || offset >= xmlChunkLength)
            {
                try
                {
                    xmlChunk = inStream.ReadNextChunk();
                }
                catch (WireException e)
                {
                    // oputput a log only
                    TraceSuppressableError("read: exception={0}", e);
                    // endOfStream stays false on this path, so the caller sees 0 now and a later
                    // Read asks the reader again.
                    return false;
                }

                // is end of stream?
                if (xmlChunk == null)
                {
                    // The flag is sticky so the reader is never asked again after it has returned
                    // null; its state has then moved on, and later calls to it would fall through
                    // to its InternalException branch.
                    endOfStream = true;
                    return false;
                }
                // A zero-length array is accepted here; ReadChunk then copies nothing and Read
                // returns 0, which stream consumers take as end of data.
                xmlChunkLength = xmlChunk.Length;
                offset = 0;
            }
            // there are some data in memory
            return true;
        }

        /// <summary>
        /// Async version of IsDataAvailable
        /// </summary>
        /// <returns>result</returns>
        async Task<bool> IsDataAvailableAsync()
        {
            if (endOfStream) return false;

            if (xmlChunk == null || offset >= xmlChunkLength)
            {
                try
                {
                    xmlChunk = await inStream.ReadNextChunkAsync().ConfigureAwait(false);
                }
                catch (WireException e)
                {
                    // oputput a log only
                    TraceSuppressableError("read async: exception={0}", e);
                    return false;
                }

                // is end of stream?
                if (xmlChunk == null)
                {
                    endOfStream = true;
                    return false;
                }
                xmlChunkLength = xmlChunk.Length;
                offset = 0;
            }
            // there are some data in memory
            return true;
        }

        public override void Flush()
        {
        }

        public override long Seek(long off, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override int Read(Byte[] buffer, Int32 off, Int32 count)
        {
            // Returns at most what is left in the current array and never combines bytes from two
            // arrays in one call, so callers must loop until 0.
            if (!IsDataAvailable()) return 0;

            return ReadChunk(buffer, off, count);
        }

        /// <summary>
        /// The cancellation token is not consulted; only the fetch of a new array awaits, and the
        /// copy itself is synchronous.
        /// </summary>
        public override async Task<int> ReadAsync(Byte[] buffer, Int32 off, Int32 count, CancellationToken cancellationToken)
        {
            var isDataAvailable = await IsDataAvailableAsync().ConfigureAwait(false);
            if (!isDataAvailable)
                return 0;

            return ReadChunk(buffer, off, count);
        }

        /// <summary>
        /// Relies on IsDataAvailable having returned true, so xmlChunk is non-null. With 10 bytes
        /// left and count 4096 it copies 10; with count 3 it copies 3 and advances offset to the
        /// 4th byte.
        /// </summary>
        int ReadChunk(byte[] buffer, int off, int count)
        {
            var remaining = xmlChunk.Length - offset;
            var toCopy = (count > remaining) ? remaining : count;
            Array.Copy(xmlChunk, offset, buffer, off, toCopy);
            offset += toCopy;

            return toCopy;
        }

        public override void Write(Byte[] buffer, Int32 off, Int32 count)
        {
            throw new NotSupportedException();
        }

        public override Boolean CanRead => true;

        public override Boolean CanSeek => false;

        public override Boolean CanWrite => false;

        public override Int64 Length => throw new NotSupportedException();

        public override Int64 Position
        {
            get => throw new NotSupportedException();
            set => throw new NotSupportedException();
        }

        /// <summary>
        /// suppressErrorTrace lowers these messages from error to verbose level on the network
        /// tracer; nothing else changes.
        /// </summary>
        protected void TraceSuppressableError([Localizable(false)] String message, params Object[] args)
        {
            Tracer netTracer = TraceHelper.NetworkTracer;
            if (suppressErrorTrace)
            {
                netTracer.WriteVerbose(message, args);
            }
            else
            {
                netTracer.WriteError(message, args);
            }
        }
    }
}
