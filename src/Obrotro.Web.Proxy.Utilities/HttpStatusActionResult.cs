using System.Net;
using System.Web.Mvc;

namespace Obrotro.Web.Proxy.Utilities
{
    /// <summary>
    /// Ends a web front end request with a bare HTTP status.
    /// </summary>
    public class HttpStatusActionResult : HttpStatusCodeResult
    {
        public HttpStatusActionResult(HttpStatusCode statusCode)
            : base(statusCode)
        {
        }
    }
}
