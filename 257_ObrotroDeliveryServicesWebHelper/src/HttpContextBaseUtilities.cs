using System.Web;

namespace Obrotro.DeliveryServices.Web.Helpers
{
    /// <summary>
    /// Utility functions that allow a HttpContext context to be passed as a parameter in a similar way
    /// as a HttpContextBase context. Allows simple context retrieval with or without a
    /// substitute context. 
    /// </summary>
    public static class HttpContextBaseUtilities
    {
        /// <summary>
        /// Context overide for testing
        /// </summary>
        public static HttpContextBase CachedContext { get; set; }

        /// <summary>
        /// HttpContext.Current helper.
        /// </summary>
        public static HttpContextBase Current
        {
            // A set CachedContext always wins, so a test substitute is used even when a real
            // request is active.
            get { return CachedContext ?? WrapHttpContext(HttpContext.Current); }
        }

        /// <summary>
        /// Wraps a HttpContext parameter as a HttpContextBase
        /// </summary>
        private static HttpContextBase WrapHttpContext(HttpContext httpContext)
        {
            // Outside a request HttpContext.Current is null, so callers get null rather than a
            // wrapper around nothing; each call builds a new wrapper.
            return httpContext != null ? new HttpContextWrapper(httpContext) : null;
        }
    }
}
