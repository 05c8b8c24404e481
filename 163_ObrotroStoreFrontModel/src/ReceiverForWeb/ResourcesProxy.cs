using Obrotro.StoreFrontConfiguration.Model;

namespace Obrotro.StoreFront.Model.ReceiverForWeb
{
    /// <summary>
    /// Identifies the URL used to proxy requests to fetch resources.
    /// </summary>
    public class ResourcesProxy : FormattedConfigObject
    {
        /// <summary>
        /// Both URLs are stored as strings without checks.
        /// </summary>
        public string ListUrl { get; set; }
        public string ResourceDetails { get; set; }

        /// <summary>
        /// Copies both URLs into a new instance.
        /// </summary>
        public ResourcesProxy Clone()
        {
            return new ResourcesProxy
                        {
                            ListUrl = ListUrl,
                            ResourceDetails = ResourceDetails
                        };
        }
    }

}
