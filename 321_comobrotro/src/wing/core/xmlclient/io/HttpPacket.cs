/*
 * Abstract base for HTTP packet types, holding shared protocol text and per-packet header fields
 * that subclasses fill. The constants fix client version 1.1, the POST method, a "text/xml"
 * content type and a fixed request path. They also name X-Authorization as the authorization
 * header and spell the chunked value as "Chunked". Only the content-type constant is public; the
 * rest are visible to subclasses only.
 */
using System;

namespace com.obrotro.wing.core.xmlclient.io
{
    public abstract class HttpPacket
    {
        protected static readonly String HTTP_VERSION_STRING = "HTTP/";
        protected static readonly String HTTP_REQUEST_LINE_SEPERATOR = " ";
        protected static readonly String HTTP_VERSION_SEPERATOR = ".";
        protected static readonly String HTTP_HEADER_VAL_SEPERATOR = ": ";
        protected static readonly String HTTP_CRLF = "\r\n";
        protected static readonly String HTTP_HEADER_CONTENTTYPE = "Content-Type";
        protected static readonly String HTTP_HEADER_CONTENTLENGTH = "Content-Length";
        protected static readonly String HTTP_HEADER_HOST = "Host";
        protected static readonly String HTTP_HEADER_CONNECTION = "Connection";
        protected static readonly String HTTP_KEEPALIVE = "Keep-Alive";
        protected static readonly String HTTP_CLOSE = "Close";
        protected static readonly String HTTP_REQUESTMETHOD_POST = "POST";
        protected static readonly String HTTP_HEADER_TRANSFERENCODING = "Transfer-Encoding";
        protected static readonly String HTTP_TRANSFERENCODING_CHUNKED = "Chunked";
        protected static readonly String HTTP_HEADER_TRANSFERCODING = "Transfer-Coding";
        protected static readonly String HTTP_HEADER_AUTHORIZATION = "X-Authorization";
        protected static readonly String HTTP_AUTH_BASIC = "Basic";
        protected static readonly int HTTP_CLIENT_VERSION_MAJOR = 1;
        protected static readonly int HTTP_CLIENT_VERSION_MINOR = 1;
        protected static readonly String HTTP_WEBPN_URI = "/scripts/wpnbr.dll";
        public static readonly String HTTP_CONTENTTYPE_CHARLOTTE = "text/xml";
        /// <summary>
        /// Status codes as plain ints for comparison with a parsed status line.
        /// </summary>
        protected static readonly int HTTP_STATUS_CONTINUE = 100;
        protected static readonly int HTTP_STATUS_OK = 200;
        protected static readonly int HTTP_STATUS_UNAUTHORIZED = 401;
        protected static readonly int HTTP_STATUS_FORBIDDEN = 403;

        /// <summary>
        /// Per-packet values; contentLength uses a plain Int32, so lengths above Int32.MaxValue
        /// cannot be held.
        /// </summary>
        protected String contentType;
        protected Int32 contentLength;
        protected Int32 versionMajor;
        protected Int32 versionMinor;

        protected HttpPacket()
        {
        }
    }
}
