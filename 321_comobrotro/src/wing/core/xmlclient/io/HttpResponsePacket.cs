/*
 * Reads an HTTP response status line and its headers from an input stream, then prepares that
 * stream for reading the body. ProcessHeaders and ProcessHeadersAsync follow the same steps, one
 * blocking and one awaiting. Both use the Verify helpers, which consume bytes and throw
 * WireException("BadHTTPSyntax") on any mismatch. After a 200 status the stream is switched to
 * chunked or fixed-length reading; a 401 or 403 throws, and any other status returns with the
 * stream left as it was. The parsed values are then read back through the getters.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using com.obrotro.wing.core.xmlclient.types;
using com.obrotro.wing.util;

namespace com.obrotro.wing.core.xmlclient.io
{
    public class HttpResponsePacket : HttpPacket
    {
        /// <summary>
        /// Sentinel stored in contentLength at construction; a Content-Length header replaces it.
        /// </summary>
        public static readonly uint INVALID_CONTENT_LENGTH = uint.MaxValue;
        private readonly HttpDataInputStreamReader inStream;
        protected string ReasonPhrase;
        protected string TransferEncoding;
        protected bool CloseConnection;

        public HttpResponsePacket(HttpDataInputStreamReader inStream)
        {
            this.inStream = inStream;
            contentLength = (int)INVALID_CONTENT_LENGTH;
        }

        /// <summary>
        /// Expects "&lt;version string&gt;&lt;major&gt;.&lt;minor&gt; &lt;status&gt;
        /// &lt;reason&gt;CRLF", then header lines, then an empty line, and consumes exactly these
        /// bytes from the stream.
        /// </summary>
        public void ProcessHeaders()
        {
            VerifyHttpVersionString();
            versionMajor = inStream.ReadAsciiInt();
            VerifyNext('.');
            versionMinor = inStream.ReadAsciiInt();
            VerifyNext(' ');
            Status = inStream.ReadAsciiInt();
            VerifyNext(' ');
            // Reads the reason phrase up to the line end without consuming it; the next VerifyNext
            // consumes the CRLF.
            ReasonPhrase = inStream.ReadAsciiStringToNewlinePeek();
            VerifyNext(HTTP_CRLF);
            // The loop stops when the next byte is CR (13), which marks the empty line ending the
            // headers; the byte is only peeked, so the check after the loop still sees it.
            while ((int)inStream.PeekByte() != 13)
            {
                // The header name is read up to the colon, and the colon is then verified and
                // consumed separately.
                string str1 = inStream.ReadAsciiStringToColonPeek();
                VerifyNext(':');
                // Skips any spaces or tabs between the colon and the value.
                AdvanceWhiteSpace();
                // Header names are matched case-insensitively; a repeated header overwrites the
                // earlier value.
                if (Strings.EqualsIgnoreCase(str1, HttpPacket.HTTP_HEADER_CONTENTTYPE))
                {
                    contentType = inStream.ReadAsciiStringToNewlinePeek();
                }
                else if (Strings.EqualsIgnoreCase(str1, HttpPacket.HTTP_HEADER_CONTENTLENGTH))
                {
                    // The value is parsed as an ASCII integer and replaces the sentinel.
                    contentLength = inStream.ReadAsciiInt();
                }
                else if (Strings.EqualsIgnoreCase(str1, HttpPacket.HTTP_HEADER_TRANSFERENCODING) || Strings.EqualsIgnoreCase(str1, HttpPacket.HTTP_HEADER_TRANSFERCODING))
                {
                    // The value is stored whichever of the two header names was used.
                    TransferEncoding = inStream.ReadAsciiStringToNewlinePeek();
                }
                else if (Strings.EqualsIgnoreCase(str1, HttpPacket.HTTP_HEADER_CONNECTION))
                {
                    string str2 = inStream.ReadAsciiStringToNewlinePeek();
                    // CloseConnection becomes true only when the value equals HTTP_CLOSE, ignoring
                    // case; any other value sets it false.
                    CloseConnection = Strings.EqualsIgnoreCase(str2, HttpPacket.HTTP_CLOSE);
                }
                else
                {
                    // Values of unrecognised headers are read and discarded so that the following
                    // CRLF check lines up.
                    inStream.ReadAsciiStringToNewlinePeek();
                }
                // Every header line must end with CRLF, or parsing stops with BadHTTPSyntax.
                VerifyNext(HttpPacket.HTTP_CRLF);
            }
            // Consumes the empty line, leaving the stream positioned at the first byte of the
            // body.
            VerifyNext(HttpPacket.HTTP_CRLF);
            if (Status == HttpPacket.HTTP_STATUS_OK)
            {
                // Chunked decoding is chosen only when Transfer-Encoding matches
                // HTTP_TRANSFERENCODING_CHUNKED, ignoring case; in that case the length argument
                // is 0.
                if (TransferEncoding != null && Strings.EqualsIgnoreCase(TransferEncoding, HttpPacket.HTTP_TRANSFERENCODING_CHUNKED))
                {
                    inStream.SetChunking(true, 0);
                }
                else
                {
                    if (!CloseConnection && contentLength == INVALID_CONTENT_LENGTH)
                        throw new WireException("BadHTTPSyntax");
                    // Otherwise the body is read as a fixed length taken from contentLength.
                    inStream.SetChunking(false, contentLength);
                }
            }
            else if (Status == HttpPacket.HTTP_STATUS_UNAUTHORIZED)
            {
                // 401 and 403 are reported only as exceptions, so callers never get these statuses
                // back from a normal return.
                throw new WireException("HttpErrorPacket401");
            }
            else
            {
                // Any status other than 200, 401 and 403, such as 100, returns normally without
                // configuring the stream; callers check IsStatusOk or IsStatusContinue.
                if (Status != HttpPacket.HTTP_STATUS_FORBIDDEN)
                    return;
                throw new WireException("HttpErrorPacket403");
            }
        }

        /// <summary>
        /// Async counterpart of ProcessHeaders with identical order, checks and outcomes; any
        /// change to one should be made in the other as well.
        /// </summary>
        public async Task ProcessHeadersAsync()
        {
            await VerifyHttpVersionStringAsync();
            versionMajor = await inStream.ReadAsciiIntAsync();
            await VerifyNextAsync('.');
            versionMinor = await inStream.ReadAsciiIntAsync();
            await VerifyNextAsync(' ');
            Status = await inStream.ReadAsciiIntAsync();
            await VerifyNextAsync(' ');
            ReasonPhrase = await inStream.ReadAsciiStringToNewlinePeekAsync();
            await VerifyNextAsync(HttpPacket.HTTP_CRLF);
            // Same end-of-headers test as the blocking loop: a peeked CR means the empty line has
            // been reached.
            while ((int)await inStream.PeekByteAsync() != 13)
            {
                string sb = await inStream.ReadAsciiStringToColonPeekAsync();
                await VerifyNextAsync(':');
                await AdvanceWhiteSpaceAsync();
                if (Strings.EqualsIgnoreCase(sb, HttpPacket.HTTP_HEADER_CONTENTTYPE))
                {
                    contentType = await inStream.ReadAsciiStringToNewlinePeekAsync();
                }
                else if (Strings.EqualsIgnoreCase(sb, HttpPacket.HTTP_HEADER_CONTENTLENGTH))
                {
                    contentLength = await inStream.ReadAsciiIntAsync();
                }
                else if (Strings.EqualsIgnoreCase(sb, HttpPacket.HTTP_HEADER_TRANSFERENCODING) || Strings.EqualsIgnoreCase(sb, HttpPacket.HTTP_HEADER_TRANSFERCODING))
                {
                    TransferEncoding = await inStream.ReadAsciiStringToNewlinePeekAsync();
                }
                else if (Strings.EqualsIgnoreCase(sb, HttpPacket.HTTP_HEADER_CONNECTION))
                {
                    string str = await inStream.ReadAsciiStringToNewlinePeekAsync();
                    CloseConnection = Strings.EqualsIgnoreCase(str, HttpPacket.HTTP_CLOSE);
                }
                else
                {
                    await inStream.ReadAsciiStringToNewlinePeekAsync();
                }
                await VerifyNextAsync(HttpPacket.HTTP_CRLF);
            }
            await VerifyNextAsync(HttpPacket.HTTP_CRLF);
            if (Status == HttpPacket.HTTP_STATUS_OK)
            {
                if (TransferEncoding != null && Strings.EqualsIgnoreCase(TransferEncoding, HttpPacket.HTTP_TRANSFERENCODING_CHUNKED))
                {
                    inStream.SetChunking(true, 0);
                }
                else
                {
                    if (!CloseConnection && contentLength == INVALID_CONTENT_LENGTH)
                        throw new WireException("BadHTTPSyntax");
                    inStream.SetChunking(false, contentLength);
                }
            }
            else if (Status == HttpPacket.HTTP_STATUS_UNAUTHORIZED)
            {
                throw new WireException("HttpErrorPacket401");
            }
            else
            {
                if (Status != HttpPacket.HTTP_STATUS_FORBIDDEN)
                    return;
                throw new WireException("HttpErrorPacket403");
            }
        }

        /// <summary>
        /// Accepts one leading CRLF before the status line. If the first two bytes are CR LF, they
        /// are dropped and the full version string is read. Otherwise those two bytes are its
        /// start, so only Length − 2 more are read and the two pieces are joined; for a version
        /// string of length n, n bytes are compared in both cases.
        /// </summary>
        private void VerifyHttpVersionString()
        {
            byte[] bytes;
            byte[] numArray = inStream.ReadArray(2);
            if (numArray[0] == 13 && numArray[1] == 10)
            {
                numArray = inStream.ReadArray(HTTP_VERSION_STRING.Length);
                bytes = numArray;
            }
            else
            {
                byte[] collection = inStream.ReadArray(HTTP_VERSION_STRING.Length - 2);
                var list = numArray.ToList();
                list.AddRange(collection);
                bytes = list.ToArray();
            }
            // The comparison ignores case, so lower-case version text is also accepted.
            if (!Strings.EqualsIgnoreCase(HTTP_VERSION_STRING, Encoding.ASCII.GetString(bytes)))
                throw new WireException("BadHTTPSyntax");
        }

        /// <summary>
        /// Async form of VerifyHttpVersionString, with the same optional leading CRLF handling.
        /// </summary>
        private async Task VerifyHttpVersionStringAsync()
        {
            byte[] numArray1 = await inStream.ReadArrayAsync(2);
            byte[] numArray2;
            if (numArray1[0] == 13 && numArray1[1] == 10)
            {
                numArray2 = await inStream.ReadArrayAsync(HTTP_VERSION_STRING.Length);
            }
            else
            {
                byte[] numArray3 = await inStream.ReadArrayAsync(HTTP_VERSION_STRING.Length - 2);
                var list = numArray1.ToList();
                list.AddRange(numArray3);
                numArray2 = list.ToArray();
            }
            if (!Strings.EqualsIgnoreCase(HTTP_VERSION_STRING, Encoding.ASCII.GetString(numArray2)))
                throw new WireException("BadHTTPSyntax");
        }

        /// <summary>
        /// Reads exactly str.Length bytes, decodes them as ASCII and compares ignoring case; the
        /// bytes are consumed even when the check fails.
        /// </summary>
        private void VerifyNext(string str)
        {
            string ascii = Encoding.ASCII.GetString(inStream.ReadArray(str.Length));
            if (!Strings.EqualsIgnoreCase(str, ascii))
                throw new WireException("BadHTTPSyntax");
        }

        private async Task VerifyNextAsync(string str)
        {
            string @string = Encoding.ASCII.GetString(await inStream.ReadArrayAsync(str.Length));
            if (!Strings.EqualsIgnoreCase(str, @string))
                throw new WireException("BadHTTPSyntax");
        }

        /// <summary>
        /// Consumes one byte and requires it to equal the character's code exactly, with no case
        /// folding.
        /// </summary>
        private void VerifyNext(char c)
        {
            byte num = inStream.ReadByte();
            if ((int)num != (int)c)
                throw new WireException("BadHTTPSyntax");
        }

        private async Task VerifyNextAsync(char c)
        {
            byte numA = await inStream.ReadByteAsync();
            if ((int)numA != (int)c)
                throw new WireException("BadHTTPSyntax");
        }

        /// <summary>
        /// Peeks before each read, so it consumes only spaces (32) and tabs (9) and leaves the
        /// first other byte unread.
        /// </summary>
        private void AdvanceWhiteSpace()
        {
            byte num;
            while (true)
            {
                num = inStream.PeekByte();
                if ((int)num == 32 || (int)num == 9)
                    inStream.ReadByte();
                else
                    break;
            }
        }

        private async Task AdvanceWhiteSpaceAsync()
        {
            byte num1;
            while (true)
            {
                byte num2 = await inStream.PeekByteAsync();
                num1 = num2;
                if ((int)num1 == 32 || (int)num1 == 9)
                    await inStream.ReadByteAsync();
                else
                    break;
            }
        }

        /// <summary>
        /// Set only by ProcessHeaders or ProcessHeadersAsync; it stays 0 until one of them has read
        /// the status line.
        /// </summary>
        public int Status { get; private set; }

        /// <summary>
        /// Meaningful after header processing, which returns normally for this status.
        /// </summary>
        public bool IsStatusContinue()
        {
            return Status == HTTP_STATUS_CONTINUE;
        }

        public bool IsStatusOk()
        {
            return Status == HTTP_STATUS_OK;
        }

        public string GetReasonPhrase()
        {
            return ReasonPhrase;
        }

        public string GetContentType()
        {
            return contentType;
        }

        /// <summary>
        /// Returns the sentinel, cast to int, when no Content-Length header was seen.
        /// </summary>
        public int GetContentLength()
        {
            return contentLength;
        }

        public bool GetCloseConnection()
        {
            return CloseConnection;
        }
    }
}
