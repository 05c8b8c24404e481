/*
 * Passes bytes through to another stream as a write-only, forward-only stream that counts what is
 * written. Position reports that count, and length, seeking and reading all throw. In
 * DoUploadStreamAsync, packager.CollectData writes the package into it inside the push-content
 * callback.
 */
using System.IO;

namespace Telemetry.Communication {

    public class StreamWrapper:Stream {
        private readonly Stream stream;

        public StreamWrapper(Stream stream) {
            this.stream = stream;
        }
        public override bool CanRead {
            get { return false; }
        }
        public override bool CanSeek {
            get { return false; }
        }
        public override bool CanWrite {
            get { return true; }
        }
        public override long Length {
            get { throw new System.NotImplementedException(); }
        }

        /// <summary>
        /// Running byte count held in an int.
        /// </summary>
        private int pos;
        public override long Position {
            get {
                return pos; 
            }
            set {
                throw new System.NotImplementedException();
            }
        }

        public override long Seek(long offset, SeekOrigin origin) {
            throw new System.NotImplementedException();
        }

        public override void SetLength(long value) {
            throw new System.NotImplementedException();
        }

        public override int Read(byte[] buffer, int offset, int count) {
            throw new System.NotImplementedException();
        }

        public override void Write(byte[] buffer, int offset, int count) {
            // checked throws OverflowException once the total passes int.MaxValue, before this
            // write's bytes are forwarded.
            pos = checked(pos + count);
            stream.Write( buffer, offset,  count);
        }

        public override void Flush() {
            stream.Flush();
        }

        protected override void Dispose(bool disposing) {
            // Disposing the wrapper also disposes the inner stream, which in DoUploadStreamAsync
            // ends the request body.
            stream.Dispose();
            base.Dispose(disposing);
        }


    }
}
