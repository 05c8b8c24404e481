/*
 * Declares a cloud customer's resource feed as read-only members: an identifier, a host list,
 * service, product, feed type, host selection, auth capabilities, keywords and a string-to-string
 * property bag.
 */
using System.Collections.Generic;

namespace Obrotro.StoreFrontConfiguration.Interfaces
{
    /// <summary>
    ///     Represents a resource feed of a cloud customer
    /// </summary>
    public interface ICloudFeed
    {
        string Guid { get; }

        List<string> Hosts { get; }

        string Service { get; }

        string Product { get; }

        string FeedType { get; }

        string HostSelection { get; }

        List<string> AuthCapabilities { get; }

        List<string> Keywords { get; }

        Dictionary<string, string> Properties { get; }
    }
}
