// The suite's own URL helper for the web front end (Obrotro.Web.Proxy.Utilities, which no part holds):
// turns an application-absolute URL into one relative to the application's root.
using System;

namespace Obrotro.Web.Proxy.Utilities
{
    /// <summary>
    /// Makes URLs such as "/Site/ExplicitAuth/Login" relative to the application path "/Site" ("ExplicitAuth/Login").
    /// </summary>
    public class ApplicationRelativeUrlResolver
    {
        private readonly string applicationPath;

        public ApplicationRelativeUrlResolver(string applicationPath)
        {
            this.applicationPath = (applicationPath ?? string.Empty).TrimEnd('/') + "/";
        }

        /// <summary>
        /// The URL without the application path; a URL outside the application comes back unchanged.
        /// </summary>
        public string ToRelativePath(string url)
        {
            if (url != null && url.StartsWith(this.applicationPath, StringComparison.OrdinalIgnoreCase))
            {
                return url.Substring(this.applicationPath.Length);
            }
            return url;
        }
    }
}
