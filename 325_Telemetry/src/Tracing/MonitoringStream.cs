using System;
using System.IO;

namespace Telemetry.Tracing
{
    /// <summary>
    /// Passes every write on to the wrapped stream and counts the bytes written through it.
    /// </summary>
    public class MonitoringStream : Stream
    {
        private readonly Stream _inner;

        public MonitoringStream(Stream inner)
        {
            _inner = inner;
        }

        /// <summary>
        /// Bytes written so far, before the wrapped stream compresses them.
        /// </summary>
        public long Count { get; private set; }

        public override bool CanRead { get { return false; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return _inner.CanWrite; } }
        public override long Length { get { return Count; } }
        public override long Position { get { return Count; } set { throw new NotSupportedException(); } }

        public override void Write(byte[] buffer, int offset, int count)
        {
            _inner.Write(buffer, offset, count);
            Count += count;
        }

        public override void Flush()
        {
            _inner.Flush();
        }

        public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
        public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
        public override void SetLength(long value) { throw new NotSupportedException(); }
    }
}
