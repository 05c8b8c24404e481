/*
 * Reads an HTTP message from a byte stream, offering byte-level primitives and framing the body
 * into arrays. The primitives include a one-byte peek, ASCII strings up to a terminator, decimal
 * integers and fixed-length arrays. A PacketState field drives the body: it starts at Http,
 * SetChunking picks chunked or Content-Length framing once, and each ReadNextChunk advances the
 * state until null is returned. Peeking consumes a byte from the underlying stream, so every read
 * honours a pending peeked byte before touching the stream. Transport IOExceptions are traced and
 * rethrown as WireException, and every synchronous method has an async mirror with the same steps.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Threading.Tasks;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Collections.Generic;

namespace com.obrotro.wing.core.xmlclient.io
{
    using TraceHelper = Obrotro.DeliveryServices.WingImpl.Adaptors.WingTraceHelper;
    using Tracer = Obrotro.DeliveryServices.Diagnostics.Tracer;

    using WireException = types.WireException;
    using SslException = com.obrotro.sdk.security.exceptions.SslException;
    using InternalException = xmlclient.types.InternalException;

    // Wire layer.
    public class HttpDataInputStreamReader
    {
        /// <summary>
        /// Sentinel content length meaning the body runs until the underlying stream reports end.
        /// </summary>
        const int NoContentLength = -1;

        readonly Stream inStream;
        readonly bool suppressErrorTrace;
        readonly bool bSsl;
        /// <summary>
        /// When havePeeked is true, peekValue has already been taken from inStream and must be the
        /// next byte any read returns.
        /// </summary>
        Boolean havePeeked;
        Byte peekValue;
        /// <summary>
        /// Defaults to Http, the first enum member, so body reads throw until SetChunking has been
        /// called.
        /// </summary>
        PacketState packetState;
        /// <summary>
        /// True only until the first DoRead or DoReadAsync finishes, whether it succeeds or fails;
        /// it selects the SSL-specific read error.
        /// </summary>
        Boolean bFirstRead = true;

        int contentLengthIfNotChunked;

        public HttpDataInputStreamReader(Stream inStream, Boolean bSsl, Boolean suppressErrorTrace = false)
        {
            this.inStream = inStream;
            this.bSsl = bSsl;
            this.suppressErrorTrace = suppressErrorTrace;
        }

        public void SetChunking(Boolean isChunked, Int32 contentLengthIfNotChunkedValue)
        {
            // Only legal from the Http state, so a second call, or a call after body reading has
            // begun, throws InternalException.
            if (packetState != PacketState.Http)
                throw new InternalException(InternalException.ErrorId_InternalError);

            if (isChunked)
            {
                this.packetState = PacketState.ContentChunked;
            }
            else
            {
                this.packetState = PacketState.Content;
                // The length is stored only for non-chunked bodies; NoContentLength makes
                // ReadNextChunk read to the end of the stream.
                this.contentLengthIfNotChunked = contentLengthIfNotChunkedValue;
            }
        }

        /// <summary>
        /// Parse a string as an hexadecimal integer, exception if string is invalid.
        /// </summary>
        int ParseHexInt(String hexIntString)
        {
            int value;
            try
            {
                // HexNumber takes bare hex digits with optional surrounding whitespace and no 0x
                // prefix, so "1A" gives 26. Text such as "1A;x=y", an empty string, or more than
                // eight digits throws here and becomes BadHTTPSyntax.
                value = int.Parse(hexIntString, NumberStyles.HexNumber);
            }
            catch (Exception e)
            {
                TraceSuppressableError("readNextChunk: exception={0}", e);
                throw new WireException("BadHTTPSyntax");
            }
            // Eight-digit hex values with the top bit set parse as negative ints, so "80000000"
            // lands here and is rejected.
            if (value < 0)
            {
                TraceSuppressableError("readNextChunk: invalid chunk length={0}", hexIntString);
                throw new WireException("BadHTTPSyntax");
            }
            return value;
        }

        /// <summary>
        /// Reads and return next chunk, or null if no more chunks.
        /// </summary>
        public Byte[] ReadNextChunk()
        {
            // Body state machine. Content and ContentChunked produce data, ContentRead yields one
            // null and moves to Finished, and Finished or Http throw.
            switch (packetState)
            {
                case PacketState.Http:
                    throw new InternalException(InternalException.ErrorId_InternalError);

                case PacketState.Content:
                    // The state moves before reading, so the whole non-chunked body comes back as
                    // one array and the following call returns null.
                    packetState = PacketState.ContentRead;
                    if (contentLengthIfNotChunked == NoContentLength)
                        return ReadRestOfInputStream();
                    else
                        return ReadArray(contentLengthIfNotChunked);

                case PacketState.ContentRead:
                    // After this, a further call hits the default branch and throws, so callers
                    // must stop at the first null.
                    packetState = PacketState.Finished;
                    return null;

                case PacketState.ContentChunked:
                    {
                        // Read the size of the next chunk, that follow immediately the header (current position)
                        var contentLengthStr = ReadAsciiStringToNewlinePeek();
                        // Then ignore newline
                        if (ReadByte() != '\r' || ReadByte() != '\n')
                        {
                            // The size line is read up to '\r' and left as the peeked byte, so
                            // these two reads consume that '\r' and then require '\n'. For
                            // "5\r\nhello\r\n" the result is the 5 bytes of hello.
                            throw new WireException("BadHTTPSyntax");
                        }
                        var len = ParseHexInt(contentLengthStr);
                        // No more chunk - remaining output is HTTP footer (expected not to exist)
                        if (len == 0)
                        {
                            // Only the size line and its CRLF are consumed for the zero chunk;
                            // anything after it stays unread. The state becomes ContentRead, so
                            // one more call returns null again and then moves to Finished.
                            packetState = PacketState.ContentRead;
                            return null;
                        }
                        // Read chunk of given length
                        var chunk = ReadArray(len);
                        // Then ignore newline
                        if (ReadByte() != '\r' || ReadByte() != '\n')
                        {
                            // Each data chunk must be followed directly by CRLF; any other bytes
                            // there fail the whole read.
                            throw new WireException("BadHTTPSyntax");
                        }
                        return chunk;
                    }

                default:
                    throw new InternalException(InternalException.ErrorId_InternalError);
            }
        }

        /// <summary>
        /// Same states and wire checks as ReadNextChunk, with every stream read awaited.
        /// </summary>
        public async Task<Byte[]> ReadNextChunkAsync()
        {
            switch (this.packetState)
            {
                case PacketState.Http:
                    throw new InternalException(InternalException.ErrorId_InternalError);

                case PacketState.Content:
                    this.packetState = PacketState.ContentRead;
                    if (this.contentLengthIfNotChunked == NoContentLength)
                        return await this.ReadRestOfInputStreamAsync().ConfigureAwait(false);
                    else
                        return await this.ReadArrayAsync(this.contentLengthIfNotChunked).ConfigureAwait(false);

                case PacketState.ContentRead:
                    this.packetState = PacketState.Finished;
                    return null;

                case PacketState.ContentChunked:
                    // Read the size of the next chunk, that follow immediately the header (current position)
                    var contentLengthStr = await this.ReadAsciiStringToNewlinePeekAsync().ConfigureAwait(false);
                    // Then ignore newline
                    if (await this.ReadByteAsync().ConfigureAwait(false) != '\r' || await this.ReadByteAsync().ConfigureAwait(false) != '\n')
                    {
                        throw new WireException("BadHTTPSyntax");
                    }
                    var len = this.ParseHexInt(contentLengthStr);
                    // No more chunk - remaining output is HTTP footer (expected not to exist)
                    if (len == 0)
                    {
                        this.packetState = PacketState.ContentRead;
                        return null;
                    }
                    // Read chunk of given length
                    var chunk = await this.ReadArrayAsync(len).ConfigureAwait(false);
                    // Then ignore newline
                    if (await this.ReadByteAsync().ConfigureAwait(false) != '\r' || await this.ReadByteAsync().ConfigureAwait(false) != '\n')
                    {
                        throw new WireException("BadHTTPSyntax");
                    }
                    return chunk;

                default:
                    throw new InternalException(InternalException.ErrorId_InternalError);
            }
        }

        public Byte[] ReadRestOfPacket()
        {
            var chunks = new List<Byte[]>();
            Byte[] nextChunk;
            // Collects arrays until the first null and joins them; an empty body gives a
            // zero-length array. SetChunking must have been called first, or InternalException is
            // thrown.
            while ((nextChunk = ReadNextChunk()) != null)
            {
                chunks.Add(nextChunk);
            }

            return CombineChunks(chunks);
        }

        public async Task<Byte[]> ReadRestOfPacketAsync()
        {
            var chunks = new List<Byte[]>();
            Byte[] nextChunk;
            while ((nextChunk = await this.ReadNextChunkAsync().ConfigureAwait(false)) != null)
            {
                chunks.Add(nextChunk);
            }

            return CombineChunks(chunks);
        }

        static T[] CombineChunks<T>(List<T[]> chunks)
        {
            // Two passes: the total length is summed first so the result is allocated once. For
            // chunks of 3 and 5 bytes, an 8-byte array is filled with the second chunk starting at
            // index 3.
            var totalSize = chunks.Sum(chunk => chunk.Length);
            var bytes = new T[totalSize];
            var position = 0;
            foreach (var chunk in chunks)
            {
                Array.Copy(chunk, 0, bytes, position, chunk.Length);
                position += chunk.Length;
            }

            return bytes;
        }

        /// <summary>
        /// Read some data from inStream, or raise error.
        /// </summary>
        void DoRead(Byte[] buffer, Int32 offset, Int32 length)
        {
            try
            {
                var position = offset;
                // Loops because Stream.Read may return fewer bytes than asked. A return of 0 means
                // the stream ended before length bytes arrived, which is reported as
                // PrematurePacketEnd. That WireException is not an IOException, so it leaves the
                // catch below unchanged.
                while (length > 0)
                {
                    // IO Exception here!
                    var lengthRead = inStream.Read(buffer, position, length);
                    if (lengthRead == 0)
                    {
                        throw new WireException("PrematurePacketEnd");
                    }
                    length -= lengthRead;
                    position += lengthRead;
                }
            }
            catch (IOException e)
            {
                TraceSuppressableError("doRead: exception={0}", e);
                // Only the very first read on an SSL connection gets the SSL-specific error key;
                // later failures use the general one.
                if (bFirstRead && bSsl)
                {
                    throw new WireException("ServerReadErrorSsl", e.Message);
                }
                throw new WireException("ServerReadError", e.Message);
            }
            finally
            {
                // Cleared in finally, so even a failed first read stops later errors from being
                // reported as SSL errors.
                bFirstRead = false;
            }
        }

        async Task DoReadAsync(Byte[] buffer, Int32 offset, Int32 length)
        {
            try
            {
                var position = offset;
                while (length > 0)
                {
                    // IO Exception here!
                    var lengthRead = await inStream.ReadAsync(buffer, position, length).ConfigureAwait(false);
                    if (lengthRead == 0)
                    {
                        throw new WireException("PrematurePacketEnd");
                    }
                    length -= lengthRead;
                    position += lengthRead;
                }
            }
            catch (IOException e)
            {
                TraceSuppressableError("doRead: exception={0}", e);
                if (bFirstRead && bSsl)
                {
                    throw new WireException("ServerReadErrorSsl", e.Message);
                }
                throw new WireException("ServerReadError", e.Message);
            }
            finally
            {
                bFirstRead = false;
            }
        }

        public Byte ReadByte()
        {
            Byte res;
            // A pending peeked byte is returned and cleared without touching the stream.
            if (havePeeked)
            {
                res = peekValue;
                havePeeked = false;
            }
            else
            {
                Byte[] buffer = new Byte[1];
                DoRead(buffer, 0, 1);
                res = buffer[0];
            }
            return res;
        }

        public async Task<byte> ReadByteAsync()
        {
            byte result;
            if (this.havePeeked)
            {
                result = this.peekValue;
                this.havePeeked = false;
            }
            else
            {
                var buffer = new Byte[1];
                await this.DoReadAsync(buffer, 0, 1).ConfigureAwait(false);
                result = buffer[0];
            }
            return result;
        }

        public Byte PeekByte()
        {
            // The first peek reads one byte and stores it; repeated peeks return the same byte
            // without further I/O until something consumes it.
            if (!havePeeked)
            {
                peekValue = ReadByte();
                havePeeked = true;
            }
            return peekValue;
        }

        public async Task<byte> PeekByteAsync()
        {
            if (!this.havePeeked)
            {
                this.peekValue = await this.ReadByteAsync().ConfigureAwait(false);
                this.havePeeked = true;
            }
            return this.peekValue;
        }

        String ReadAsciiStringToTerminatorPeek(Byte term)
        {
            StringBuilder result = new StringBuilder();
            // Each byte is cast straight to char with no decoding, and the terminator is only
            // peeked, so it stays pending for the caller. For input "1A\r\n" this returns "1A"
            // with '\r' pending. A stream that ends before the terminator raises
            // PrematurePacketEnd.
            for (byte b = PeekByte(); b != term; b = PeekByte())
            {
                ReadByte();
                result.Append((char)b);
            }
            return result.ToString();
        }

        async Task<string> ReadAsciiStringToTerminatorPeekAsync(Byte term)
        {
            var result = new StringBuilder();
            for (var b = await this.PeekByteAsync().ConfigureAwait(false); b != term; b = await this.PeekByteAsync().ConfigureAwait(false))
            {
                await this.ReadByteAsync().ConfigureAwait(false);
                result.Append((Char)b);
            }
            return result.ToString();
        }

        public String ReadAsciiStringToNewlinePeek()
        {
            // Stops at '\r' without consuming it; the caller must read the following "\r\n"
            // itself.
            String res = ReadAsciiStringToTerminatorPeek((Byte)'\r');
            return res;
        }

        public async Task<string> ReadAsciiStringToNewlinePeekAsync()
        {
            var res = await this.ReadAsciiStringToTerminatorPeekAsync((Byte)'\r').ConfigureAwait(false);
            return res;
        }

        /** Read the next ASCII string up to a colon. Don't consume the colon.
         *	@return		The string.
         */
        public String ReadAsciiStringToColonPeek()
        {
            String res = ReadAsciiStringToTerminatorPeek((Byte)':');
            return res;
        }

        public async Task<string> ReadAsciiStringToColonPeekAsync()
        {
            var res = await this.ReadAsciiStringToTerminatorPeekAsync((Byte)':').ConfigureAwait(false);
            return res;
        }

        public Byte[] ReadArray(int len)
        {
            var arr = new Byte[len];
            // A pending peeked byte becomes arr[0] and only len - 1 bytes come from the stream.
            // With len 0 the peeked byte stays pending.
            if (!havePeeked)
            {
                DoRead(arr, 0, len);
            }
            else if (len != 0)
            {
                arr[0] = ReadByte();
                if (len != 1)
                {
                    DoRead(arr, 1, len - 1);
                }
            }
            return arr;
        }

        public async Task<Byte[]> ReadArrayAsync(Int32 len)
        {
            var byteArray = new Byte[len];
            if (!this.havePeeked)
            {
                await this.DoReadAsync(byteArray, 0, len).ConfigureAwait(false);
            }
            else if (len != 0)
            {
                // The synchronous ReadByte is used here, but with a byte pending it returns
                // peekValue without any I/O.
                byteArray[0] = this.ReadByte();
                if (len != 1)
                {
                    await this.DoReadAsync(byteArray, 1, len - 1).ConfigureAwait(false);
                }
            }
            return byteArray;
        }

        public Byte[] ReadRestOfInputStream()
        {
            using (var outputStream = new MemoryStream())
            {
                // The peeked byte goes first so it is not lost, then everything until the
                // underlying stream reports end is copied.
                if (havePeeked)
                {
                    outputStream.WriteByte(ReadByte());
                }
                inStream.CopyTo(outputStream);
                return outputStream.ToArray();
            }
        }

        public async Task<Byte[]> ReadRestOfInputStreamAsync()
        {
            using (var outputStream = new MemoryStream())
            {
                if (this.havePeeked)
                {
                    outputStream.WriteByte(await this.ReadByteAsync().ConfigureAwait(false));
                }
                await this.inStream.CopyToAsync(outputStream).ConfigureAwait(false);
                return outputStream.ToArray();
            }
        }

        /**
         * 	Read the next unsigned Int.
         */
        public int ReadAsciiInt()
        {
            var numBuf = new StringBuilder();
            // Consumes leading ASCII digits only and leaves the first non-digit pending. For "200
            // OK" this returns 200 with the space pending. No digits give 0, and too many digits
            // make int.Parse throw OverflowException rather than WireException.
            for (var ch = (char)PeekByte(); '0' <= ch && ch <= '9'; ch = (char)PeekByte())
            {
                ReadByte();
                numBuf.Append(ch);
            }
            var numString = numBuf.ToString();
            if (numString.Length == 0)
            {
                return 0;
            }
            return int.Parse(numString);
        }

        public async Task<int> ReadAsciiIntAsync()
        {
            var numBuf = new StringBuilder();
            for (var ch = (char)await this.PeekByteAsync().ConfigureAwait(false); '0' <= ch && ch <= '9'; ch = (char)await this.PeekByteAsync().ConfigureAwait(false))
            {
                await this.ReadByteAsync().ConfigureAwait(false);
                numBuf.Append(ch);
            }
            var numString = numBuf.ToString();
            if (numString.Length == 0)
            {
                return 0;
            }
            return int.Parse(numString);
        }


        /// <summary>
        /// Http: headers, body reads refused. Content and ContentChunked: body not yet finished.
        /// ContentRead: next call yields null. Finished: no further calls allowed.
        /// </summary>
        enum PacketState
        {
            Http,
            Content,
            ContentRead,
            ContentChunked,
            Finished
        }

        /// <summary>
        /// Same trace routing as the other wire classes: verbose when errors are suppressed, error
        /// otherwise.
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
