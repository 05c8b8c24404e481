/*
 * Action filter that decompresses gzip or deflate request bodies and compresses responses with
 * gzip or deflate. Before the action runs, it reads Content-Encoding on the request and
 * Accept-Encoding from the client. It then wraps the request or response filter stream with the
 * matching algorithm from a fixed two-entry table. Either direction can be switched off through
 * DecodeRequests and EncodeResponses, both on by default.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace Obrotro.DeliveryServices.Mvc.Controllers.Attributes {
  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
  public class EncodingFilterAttribute : ActionFilterAttribute {
    protected class EncodingAlgorithm {
      public delegate Stream StreamWrapper(Stream stream);

      public string EncodingName {
        get;
        set;
      }

      public StreamWrapper ApplyEncoding {
        get;
        set;
      }

      public StreamWrapper ApplyDecoding {
        get;
        set;
      }

      /// <summary>
      /// Case-insensitive exact comparison: "GZIP" matches, but "gzip;q=0.5" or null does not.
      /// </summary>
      public bool SupportsEncoding(string encoding) {
        return encoding != null && encoding.Equals(EncodingName, StringComparison.OrdinalIgnoreCase);
      }
    }

    private const string AcceptEncodingHeader = "Accept-Encoding";
    private const string ContentEncodingHeader = "Content-Encoding";

    /// <summary>
    /// Table order sets the preference: when the client accepts both, gzip wins.
    /// </summary>
    private static readonly List<EncodingAlgorithm> compressionAlgorithms = new List<EncodingAlgorithm>() {
      new EncodingAlgorithm() {
        EncodingName = "gzip",
        ApplyEncoding = x => new GZipStream(x, CompressionMode.Compress),
        ApplyDecoding = x => new GZipStream(x, CompressionMode.Decompress)
      },

      new EncodingAlgorithm() {
        EncodingName = "deflate",
        ApplyEncoding = x => new DeflateStream(x, CompressionMode.Compress),
        ApplyDecoding = x => new DeflateStream(x, CompressionMode.Decompress)
      }
    };

    public bool DecodeRequests {
      get;
      set;
    }

    public bool EncodeResponses {
      get;
      set;
    }

    public EncodingFilterAttribute() {
      DecodeRequests = true;
      EncodeResponses = true;
    }

    public override void OnActionExecuting(ActionExecutingContext filterContext) {
      HttpRequestBase request = filterContext.HttpContext.Request;

      // Determine if the request is encoded
      if (DecodeRequests) {
        EncodingAlgorithm decoder = FindEncodingAlgorithm(request.Headers[ContentEncodingHeader]);
        if (decoder != null) {
          // The decompressing stream wraps the existing filter, so the action reads the decoded
          // body; an unlisted encoding such as "br" leaves the request untouched.
          request.Filter = decoder.ApplyDecoding(request.Filter);
        }
      }

      // Determine if the response is encodable and the caller has a preference
      if (EncodeResponses) {
        EncodingAlgorithm encoder = FindEncodingAlgorithm(ParseEncodings(request.Headers[AcceptEncodingHeader]));
        if (encoder != null) {
          HttpResponseBase response = filterContext.HttpContext.Response;
          // The header is set before wrapping, and it names the algorithm whose stream will
          // compress everything later written through the response filter.
          response.AppendHeader(ContentEncodingHeader, encoder.EncodingName);
          response.Filter = encoder.ApplyEncoding(response.Filter);
        }
      }
    }

    private static List<string> ParseEncodings(string encodingValue) {
      // A null header becomes a single empty entry; "gzip, deflate" becomes ["gzip", "deflate"]
      // with spaces trimmed, but parameters such as ";q=0" are kept and so prevent a match.
      return (encodingValue ?? "").Split(',').Select(str => str.Trim()).ToList();
    }

    protected static EncodingAlgorithm FindEncodingAlgorithm(IEnumerable<string> encodings) {
      if (encodings == null || encodings.Count() == 0) {
        return null;
      }

      // Walks the table rather than the client's list, so "deflate, gzip" still selects gzip.
      return compressionAlgorithms.FirstOrDefault(alg => encodings.Any(enc => alg.SupportsEncoding(enc)));
    }

    protected static EncodingAlgorithm FindEncodingAlgorithm(string encoding) {
      if (encoding == null) {
        return null;
      }

      return compressionAlgorithms.FirstOrDefault(alg => alg.SupportsEncoding(encoding));
    }
  }
}
