/*
 * Collects outgoing bytes in a growable in-memory buffer and sends them to the underlying stream
 * only when Flush or FlushAsync is called. WriteArray and WriteAsciiString only append to memory
 * and never fail on I/O. A flush writes everything buffered since the last successful flush and
 * then resets the write position. Write failures are traced and rethrown as WireException, with an
 * SslException on the first flush reported as a general SSL error.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace com.obrotro.wing.core.xmlclient.io
{
    using TraceHelper = Obrotro.DeliveryServices.WingImpl.Adaptors.WingTraceHelper;
    using Tracer = Obrotro.DeliveryServices.Diagnostics.Tracer;

    using WireException = xmlclient.types.WireException;
    using SslException = com.obrotro.sdk.security.exceptions.SslException;

    // Wire layer.
    public class HttpDataOutputStream
    {
        /// <summary>
        /// Starting capacity; CheckBuffer doubles it as needed and it never shrinks.
        /// </summary>
        const int DefaultInitialBufferSize = 2048;

        readonly Stream outStream;
        readonly bool suppressErrorTrace;
        int bufferPos;
        /// <summary>
        /// Stays true until the first flush attempt ends, successfully or not; it chooses the error
        /// key for SSL failures.
        /// </summary>
        Boolean bFirstWrite = true;
        byte[] buffer = new byte[DefaultInitialBufferSize];

        public HttpDataOutputStream(Stream outStream, Boolean suppressErrorTrace = false)
        {
            this.outStream = outStream;
            this.suppressErrorTrace = suppressErrorTrace;
        }
        public void Flush()
        {
            try
            {
                // The synchronous path only calls Write, while FlushAsync also calls FlushAsync on
                // the underlying stream.
                outStream.Write(buffer, 0, bufferPos);
            }
            catch (SslException e)
            {
                TraceSuppressableError("flush: exception={0}", e);
                if (bFirstWrite)
                {
                    WireException errMsg = new WireException("SslErrorGeneralError")
                    {
                        RootCause = e,
                        RootCauseMessage = e.getLocalizedMessage()
                    };
                    throw errMsg;
                }
                // SSL failures after the first flush are reported as ordinary write errors
                // carrying the SSL message.
                throw new WireException("ServerWriteError", e.getLocalizedMessage());
            }
            catch (IOException e)
            {
                TraceSuppressableError("flush: exception={0}", e);
                throw new WireException("ServerWriteError", e.Message);
            }
            finally
            {
                bFirstWrite = false;
            }
            // Reached only when the write succeeded; after an exception bufferPos is unchanged and
            // the same bytes are still buffered.
            bufferPos = 0;
        }

        public async Task FlushAsync()
        {
            try
            {
                await this.outStream.WriteAsync(this.buffer, 0, this.bufferPos).ConfigureAwait(false);
                await this.outStream.FlushAsync().ConfigureAwait(false);
            }
            catch (SslException e)
            {
                TraceSuppressableError("flush: exception={0}", e);
                if (bFirstWrite)
                {
                    WireException errMsg = new WireException("SslErrorGeneralError")
                    {
                        RootCause = e,
                        RootCauseMessage = e.getLocalizedMessage()
                    };
                    throw errMsg;
                }
                throw new WireException("ServerWriteError", e.getLocalizedMessage());
            }
            catch (IOException e)
            {
                TraceSuppressableError("flush: exception={0}", e);
                throw new WireException("ServerWriteError", e.Message);
            }
            finally
            {
                bFirstWrite = false;
            }
            bufferPos = 0;
        }

        public void WriteArray(Byte[] b)
        {
            // Grows the buffer first, then appends at bufferPos.
            CheckBuffer(b.Length);
            Array.Copy(b, 0, buffer, bufferPos, b.Length);
            bufferPos += b.Length;
        }

        public void WriteAsciiString(String s)
        {
            // Encoding.ASCII replaces any character above 127 with '?'.
            WriteArray(Encoding.ASCII.GetBytes(s));
        }

        void CheckBuffer(int len)
        {
            // Example: capacity 2048, bufferPos 2000, len 3000. Free space is 48, so the size goes
            // to 4096, leaving 2096 free, which is still short, so it goes to 8192. Only the 2000
            // used bytes are copied.
            if (buffer.Length - bufferPos >= len)
            {
                return;
            }
            Int32 newSize = buffer.Length * 2;
            while (newSize - bufferPos < len)
            {
                newSize *= 2;
            }
            Byte[] newBuf = new Byte[newSize];
            Array.Copy(buffer, 0, newBuf, 0, bufferPos);
            buffer = newBuf;
        }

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
