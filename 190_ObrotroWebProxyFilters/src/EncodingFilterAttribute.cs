/*
 * Picks a response compression scheme from the request's Accept-Encoding header before the action
 * runs, then wraps the response output stream with the matching compressor. OnActionExecuting
 * splits the header into trimmed tokens. FindEncodingAlgorithm matches those tokens against a
 * fixed, ordered list of algorithms. The chosen algorithm supplies both the Content-Encoding name
 * and the stream wrapper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Web.Mvc;

namespace Obrotro.Web.Proxy.Filters
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
    [Localizable(false)]
    public class EncodingFilterAttribute : ActionFilterAttribute
    {
        private const string AcceptEncodingHeader = "Accept-Encoding";
        private const string ContentEncodingHeader = "Content-Encoding";

        /// <summary>
        /// Order here decides the winner: the first entry matched by any client token is used. For
        /// example, with "deflate, GZIP" gzip is chosen even though the client listed deflate
        /// first.
        /// </summary>
        private static readonly List<EncodingAlgorithm> compressionAlgorithms = new List<EncodingAlgorithm>()
        {
            new EncodingAlgorithm()
            {
                EncodingName = "gzip",
                ApplyEncoding = x => new GZipStream(x, CompressionMode.Compress)
            },
            new EncodingAlgorithm()
            {
                EncodingName = "deflate",
                ApplyEncoding = x => new DeflateStream(x, CompressionMode.Compress)
            }
        };

        public bool EncodeResponses { get; set; }

        public EncodingFilterAttribute()
        {
            EncodeResponses = true;
        }

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var request = filterContext.HttpContext.Request;

            if (EncodeResponses)
            {
                var encoding = FindEncodingAlgorithm(ParseEncodings(request.Headers[AcceptEncodingHeader]));

                if (encoding != null)
                {
                    var response = filterContext.HttpContext.Response;

                    response.AppendHeader(ContentEncodingHeader, encoding.EncodingName);
                    // The compressor wraps the current filter, so response bytes are compressed
                    // before they reach any filter already installed. The header appended above
                    // names the same encoding.
                    response.Filter = encoding.ApplyEncoding(response.Filter);
                }
            }
        }

        private static List<string> ParseEncodings(string encodingValue)
        {
            // A null or empty header yields one empty token, which no algorithm matches. Tokens
            // are compared whole, so a token carrying parameters, such as "gzip;q=0.5", also
            // matches nothing.
            return (encodingValue ?? "").Split(',').Select(str => str.Trim()).ToList();
        }

        protected static EncodingAlgorithm FindEncodingAlgorithm(List<string> encodings)
        {
            if (encodings == null || !encodings.Any())
            {
                return null;
            }

            return compressionAlgorithms.FirstOrDefault(alg => encodings.Any(alg.SupportsEncoding));
        }

        protected class EncodingAlgorithm
        {
            public delegate Stream StreamWrapper(Stream stream);

            public string EncodingName { get; set; }

            public StreamWrapper ApplyEncoding { get; set; }

            public bool SupportsEncoding(string encoding)
            {
                return encoding != null && encoding.Equals(EncodingName, StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
