/*
 * Wraps a pooled socket's stream so that an IOException on read, write or flush makes the owning
 * SocketPool swap a fresh connection into the same ObrotroPooledSocket. The pooled socket builds
 * this stream in its constructor and later calls Merge from its merge method, so every call here
 * goes to whichever inner stream is current. Reads replace the connection and rethrow, while
 * writes and flushes replace it and retry up to NewSocketRetries times. The NetworkStream base is
 * built on the socket present at construction and does not own it.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.WingImpl.Adaptors;
using Utilities;

namespace com.obrotro.wing.core.xmlclient.socketpool
{
    /// <summary>
    /// Provides basic input and output streams for a pooled socket, replacing the socket when an IO error occurs.
    /// </summary>
    internal class ObrotroNetworkStream : NetworkStream
    {
        /// <summary>
        /// Constructs a ObrotroStream from the given arguments.
        /// </summary>
        /// <param name="socketPool"> the R2P Socket Pool </param>
        /// <param name="socket"> the socket that the streams are being created from </param>
        /// <param name="inStream"> the inStream </param>        
        public ObrotroNetworkStream(SocketPool socketPool, ObrotroPooledSocket socket, Stream inStream) : base(socket.UnderlyingNetSocket, false)
        {
            this.socket = socket;
            this.inStream = inStream;
            this.socketPool = socketPool;
        }

        /// <summary>
        /// Reads are not retried. The connection is replaced so the wrapper holds a fresh one for
        /// its next use, and the original IOException is still rethrown. Other exception types pass
        /// through without a replacement.
        /// </summary>
        public override int Read(byte[] b, int off, int len)
        {
            try
            {
                return inStream.Read(b, off, len);
            }
            catch (IOException e)
            {
                WingTraceHelper.SocketPoolTracer.WriteWarning("read: IOException={0}", e);
                socketPool.replaceSocket(socket, socket.SocketConnectionTimeout);
                throw;
            }
        }

        /// <summary>
        /// Same replace-and-rethrow path as Read, awaited. A cancellation is not an IOException, so
        /// it leaves the connection in place.
        /// </summary>
        public override async Task<int> ReadAsync(byte[] b, int off, int len, CancellationToken cancellationToken)
        {
            try
            {
                int retVal = await inStream.ReadAsync(b, off, len, cancellationToken);
                        return retVal;
            }
            catch (IOException e)
            {
                WingTraceHelper.SocketPoolTracer.WriteWarning("read async: IOException={0}", e);
                socketPool.replaceSocket(socket, socket.SocketConnectionTimeout);
                throw;
            }
        }

        /// <summary>
        /// With NewSocketRetries = 2, attempt 1 fails (retries 0→1, replace) and attempt 2 fails
        /// (1→2, replace). When attempt 3 fails, 2 &gt;= 2 rethrows, so there are at most three
        /// attempts and two replacements. The whole buffer is written again on each attempt.
        /// </summary>
        public override void Write(byte[] b, int off, int len)
        {
            bool gotone = false;
            int retries = 0;
            while (!gotone)
            {
                try
                {
                    inStream.Write(b, off, len);
                    gotone = true;

                }
                catch (IOException e)
                {
                    WingTraceHelper.SocketPoolTracer.WriteInformation("write: IOException={0}", e);
                    if (retries++ >= NewSocketRetries)
                        throw;

                    // replaceSocket ends by calling Merge on this stream, so the next pass of the
                    // loop writes to the new inner stream.
                    socketPool.replaceSocket(socket, socket.SocketConnectionTimeout);

                }
            }

        }

        /// <summary>
        /// Same three-attempt scheme as Write. A cancellation exception is not an IOException, so
        /// it is not retried.
        /// </summary>
        public override async Task WriteAsync(byte[] b, int off, int len, CancellationToken cancellationToken)
        {
            bool gotone = false;
            int retries = 0;
            while (!gotone)
            {
                try
                {
                    await inStream.WriteAsync(b, off, len, cancellationToken);
                    gotone = true;

                }
                catch (IOException e)
                {
                    WingTraceHelper.SocketPoolTracer.WriteError("write async: IOException={0}", e);
                    if (retries++ >= NewSocketRetries)
                        throw;

                    socketPool.replaceSocket(socket, socket.SocketConnectionTimeout);

                }
            }
        }

        /// <summary>
        /// The limit check comes before the increment here, which still allows three attempts and
        /// two replacements, as in Write.
        /// </summary>
        public override void Flush()
        {
            bool gotone = false;
            int retries = 0;
            while (!gotone)
            {
                try
                {
                    inStream.Flush();

                    gotone = true;

                }
                catch (IOException e)
                {
                    WingTraceHelper.SocketPoolTracer.WriteError("flush: IOException={0}", e);
                    if (retries >= NewSocketRetries)
                        throw;
                    retries++;

                    socketPool.replaceSocket(socket, socket.SocketConnectionTimeout);

                }
            }
          
        }

        public override async Task FlushAsync(CancellationToken cancellationToken)
        {
            bool gotone = false;
            int retries = 0;
            while (!gotone)
            {
                try
                {
                    await inStream.FlushAsync(cancellationToken);

                    gotone = true;

                }
                catch (IOException e)
                {
                    WingTraceHelper.SocketPoolTracer.WriteError("flush async: IOException={0}", e);
                    if (retries >= NewSocketRetries)
                        throw;
                    retries++;

                    socketPool.replaceSocket(socket, socket.SocketConnectionTimeout);

                }
            }

        }
        /// <summary>
        /// Closes only the current inner stream; the pool's bookkeeping for the socket is
        /// untouched.
        /// </summary>
        public override void Close()
        {
            inStream.Close();
        }

        /// <summary>
        /// Seeking, length and position all throw NotSupportedException, matching CanSeek being
        /// false.
        /// </summary>
        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new System.NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new System.NotSupportedException();
        }

        public override bool CanRead
        {
            get { return true; }
        }

        public override bool CanSeek
        {
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822")]
            get { return false; }
        }

        public override bool CanWrite
        {
            get { return true; }
        }

        public override long Length
        {
            get { throw new System.NotSupportedException(); }
        }

        public override long Position
        {
            get { throw new System.NotSupportedException(); }
            set { throw new System.NotSupportedException(); }
        }


        /// <summary>
        /// Replacements allowed per write or flush call; attempts are one more than this.
        /// </summary>
        private const int NewSocketRetries = 2;

        private readonly SocketPool socketPool;

        private readonly ObrotroPooledSocket socket;

        /// <summary>
        /// Not readonly because Merge swaps it when the pool replaces the connection; the next read
        /// or write uses the new stream.
        /// </summary>
        private Stream inStream;

        /// <summary>
        /// Merges the given network streams into this.
        /// </summary>
        /// <param name="value"> the new streams </param>
        internal void Merge(Stream value)
        {
            inStream = value;
        }
    }

}
