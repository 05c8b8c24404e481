using System;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Web.Route.Configuration.Endpoints
{
    /// <summary>
    /// An endpoint that the service publishes: its id, its URL (relative to the application
    /// unless IsAbsoluteUrl) and its capabilities. Two endpoints with the same id are equal.
    /// </summary>
    public class EndpointRoute
    {
        public string Id { get; set; }

        public string Url { get; set; }

        public bool IsAbsoluteUrl { get; set; }

        public List<string> Capabilities { get; set; }

        public override bool Equals(object obj)
        {
            var other = obj as EndpointRoute;
            return other != null && string.Equals(Id, other.Id, StringComparison.Ordinal);
        }

        public override int GetHashCode()
        {
            return Id == null ? 0 : Id.GetHashCode();
        }
    }
}
