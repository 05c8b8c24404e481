using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace Obrotro.DeliveryServices.Mvc.Utilities
{
    /// <summary>
    /// Reads the content types a request's Accept header lists, without their parameters (";q=...").
    /// </summary>
    public class ContentTypeHelper
    {
        public ContentTypeHelper(HttpRequestBase request)
        {
            AcceptableContentTypes = (request.AcceptTypes ?? new string[0])
                .Select(type => type.Split(';')[0].Trim())
                .Where(type => type.Length > 0)
                .ToList();
        }

        /// <summary>
        /// The media types the client accepts, in the order it sent them.
        /// </summary>
        public IList<string> AcceptableContentTypes { get; private set; }
    }
}
