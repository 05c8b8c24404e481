using System;

namespace com.obrotro.wing.core.xmlclient.util
{
    /// <summary>
    /// Exception indicating that a URL is malformed.
    /// </summary>
    /// <remarks>Used by URL to indicate a malformed input string
    /// </remarks>
    public class MalformedURLException : Exception
    {
        /// <summary>
        /// Constructs an instance with the supplied URL.
        /// </summary>
        /// <param name="url">The malformed URL.</param>
        public MalformedURLException(String url) : base(url) {}
    }
}
