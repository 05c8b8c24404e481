/*
 * Writes the header block of an HTTP request, as ASCII, to an output stream supplied at
 * construction; nothing is sent until writeHeaders is called. Setting ContentType, Host or
 * ContentLength records a bit in setFields, and writeHeaders emits those headers only when their
 * bit is set. KeepAlive, Username and CustomHeaders are read directly at write time, so every
 * property must be assigned before writeHeaders runs.
 */
using System;
using System.ComponentModel;
using System.Text;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.WingImpl.Adaptors;
using com.obrotro.wing.util;

namespace com.obrotro.wing.core.xmlclient.io
{
    public class HttpRequestPacket : HttpPacket
    {
        /// <summary>
        /// Used only to turn "Username:Password" into bytes for the Basic credential.
        /// </summary>
        private static readonly Encoding encoding = new UTF8Encoding(false);
        /// <summary>
        /// Each flag is a distinct bit in setFields, so they combine; for example, setting
        /// ContentType and Host gives 1 | 4 = 5.
        /// </summary>
        public static readonly int HttpContentTypeSetFlag = 1;
        public static readonly int HttpContentLengthSetFlag = 2;
        public static readonly int HttpHostSetFlag = 4;

        private readonly HttpDataOutputStream outStream;
        private readonly bool suppressErrorTrace;
        private string host;
        /// <summary>
        /// Starts at 0, so no Content-Type, Host or Content-Length header is written until the
        /// matching setter runs; bits are only ever added, never cleared.
        /// </summary>
        private int setFields;
        private readonly string requestMethod;

        /// <summary>
        /// Defaults the request line to a POST of HTTP_WEBPN_URI with the client HTTP version;
        /// RequestURI can be replaced before writing.
        /// </summary>
        public HttpRequestPacket(HttpDataOutputStream outStream, bool suppressErrorTrace = false)
        {
            this.outStream = outStream;
            this.suppressErrorTrace = suppressErrorTrace;
            versionMajor = HttpPacket.HTTP_CLIENT_VERSION_MAJOR;
            versionMinor = HttpPacket.HTTP_CLIENT_VERSION_MINOR;
            RequestURI = HttpPacket.HTTP_WEBPN_URI;
            requestMethod = HttpPacket.HTTP_REQUESTMETHOD_POST;
        }

        /// <summary>
        /// Emits the request line, then Content-Type, Host, Content-Length, Connection,
        /// Authorization and custom headers in that order, and closes with an empty line.
        /// </summary>
        public void writeHeaders()
        {
            outStream.WriteAsciiString(requestMethod);
            outStream.WriteAsciiString(HttpPacket.HTTP_REQUEST_LINE_SEPERATOR);
            outStream.WriteAsciiString(RequestURI);
            outStream.WriteAsciiString(HttpPacket.HTTP_REQUEST_LINE_SEPERATOR);
            outStream.WriteAsciiString(HttpPacket.HTTP_VERSION_STRING);
            outStream.WriteAsciiString(versionMajor.ToString());
            outStream.WriteAsciiString(HttpPacket.HTTP_VERSION_SEPERATOR);
            outStream.WriteAsciiString(versionMinor.ToString());
            outStream.WriteAsciiString(HttpPacket.HTTP_CRLF);
            // A header is written only when its bit was set by a property setter, not merely
            // because a field holds a value.
            if ((setFields & HttpRequestPacket.HttpContentTypeSetFlag) != 0)
            {
                outStream.WriteAsciiString(HttpPacket.HTTP_HEADER_CONTENTTYPE);
                outStream.WriteAsciiString(HttpPacket.HTTP_HEADER_VAL_SEPERATOR);
                outStream.WriteAsciiString(contentType);
                outStream.WriteAsciiString(HttpPacket.HTTP_CRLF);
            }
            if ((setFields & HttpRequestPacket.HttpHostSetFlag) != 0)
            {
                outStream.WriteAsciiString(HttpPacket.HTTP_HEADER_HOST);
                outStream.WriteAsciiString(HttpPacket.HTTP_HEADER_VAL_SEPERATOR);
                outStream.WriteAsciiString(host);
                outStream.WriteAsciiString(HttpPacket.HTTP_CRLF);
            }
            if ((setFields & HttpRequestPacket.HttpContentLengthSetFlag) != 0)
            {
                outStream.WriteAsciiString(HttpPacket.HTTP_HEADER_CONTENTLENGTH);
                outStream.WriteAsciiString(HttpPacket.HTTP_HEADER_VAL_SEPERATOR);
                outStream.WriteAsciiString(contentLength.ToString());
                outStream.WriteAsciiString(HttpPacket.HTTP_CRLF);
            }
            if (KeepAlive)
            {
                outStream.WriteAsciiString(HttpPacket.HTTP_HEADER_CONNECTION);
                outStream.WriteAsciiString(HttpPacket.HTTP_HEADER_VAL_SEPERATOR);
                outStream.WriteAsciiString(HttpPacket.HTTP_KEEPALIVE);
                outStream.WriteAsciiString(HttpPacket.HTTP_CRLF);
            }
            // The Authorization header is written whenever Username is non-null, even if Password
            // is null, because C# concatenation renders null as empty and yields "user:".
            if (Username != null)
            {
                outStream.WriteAsciiString(HttpPacket.HTTP_HEADER_AUTHORIZATION);
                outStream.WriteAsciiString(HttpPacket.HTTP_HEADER_VAL_SEPERATOR);
                outStream.WriteAsciiString(HttpPacket.HTTP_AUTH_BASIC + " " + GetAuthString());
                outStream.WriteAsciiString(HttpPacket.HTTP_CRLF);
            }
            // Custom headers are written exactly as given, each followed by CRLF, so every entry
            // must already be a complete "Name: value" line.
            if (CustomHeaders != null && CustomHeaders.Length != 0)
            {
                foreach (string str in CustomHeaders)
                    outStream.WriteAsciiString(str + HttpPacket.HTTP_CRLF);
            }
            // The bare CRLF ends the header block; any body written afterwards follows this line.
            outStream.WriteAsciiString(HttpPacket.HTTP_CRLF);
        }

        public string[] CustomHeaders { get; set; }

        public string ContentType
        {
            get
            {
                return contentType;
            }
            set
            {
                // A null value is ignored, leaving both the previous value and the flag unchanged.
                if (value == null)
                    return;
                contentType = value;
                setFields |= HttpRequestPacket.HttpContentTypeSetFlag;
            }
        }

        public int ContentLength
        {
            get
            {
                return contentLength;
            }
            set
            {
                // Any integer, including 0, sets the flag, so once assigned a Content-Length
                // header is always written.
                contentLength = value;
                setFields |= HttpRequestPacket.HttpContentLengthSetFlag;
            }
        }

        public string Host
        {
            get
            {
                return host;
            }
            set
            {
                if (value == null)
                    return;
                host = value;
                setFields |= HttpRequestPacket.HttpHostSetFlag;
            }
        }

        public int VersionMajor { get; set; }

        public int VersionMinor { get; set; }

        public bool KeepAlive { get; set; }

        public string RequestURI { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// Base64-encodes the UTF-8 bytes of "Username:Password"; if encoding throws, the error is
        /// traced and an empty string is returned, so the header goes out as the scheme followed by
        /// a space.
        /// </summary>
        private string GetAuthString()
        {
            try
            {
                return Base64Codec.encode(encoding.GetBytes(Username + ":" + Password));
            }
            catch (Exception ex)
            {
                TraceSuppressableError("writeHeaders: exception={0}", ex);
                return "";
            }
        }

        /// <summary>
        /// Logs at verbose level when suppressErrorTrace was requested, otherwise at error level,
        /// on the network tracer.
        /// </summary>
        protected void TraceSuppressableError([Localizable(false)] string message, params object[] args)
        {
            Tracer networkTracer = WingTraceHelper.NetworkTracer;
            if (suppressErrorTrace)
                networkTracer.WriteVerbose(message, args);
            else
                networkTracer.WriteError(message, args);
        }
    }
}
