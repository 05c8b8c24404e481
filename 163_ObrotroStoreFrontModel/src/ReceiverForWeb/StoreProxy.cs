using Obrotro.StoreFrontConfiguration.Interfaces;
using System;

namespace Obrotro.StoreFront.Model.ReceiverForWeb
{
    /// <summary>
    /// The session and resource proxy settings plus the keep-alive URL.
    /// </summary>
    public class StoreProxy : IConfigObject
    {
        /// <summary>
        /// Identifies the URL's used to proxy requests regarding sessions.
        /// </summary>
        public SessionsProxy SessionsProxy { get; set; }

        /// <summary>
        /// Identifies the URL's used to proxy requests to retrieve resources.
        /// </summary>
        public ResourcesProxy ResourcesProxy { get; set; }

        /// <summary>
        /// Defines the url to call to keep the session alive in the web interface subsystems.
        /// If await time is zero thi property shall not be serialized.
        /// </summary>
        public string KeepAliveUrl { get; set; }

        /// <summary>
        /// Creates both proxy objects so Clone can dereference them without a null check.
        /// </summary>
        public StoreProxy()
        {
            this.ResourcesProxy = new ResourcesProxy();
            this.SessionsProxy = new SessionsProxy();
        }

        /// <summary>
        /// Clones both proxy objects and copies the keep-alive URL.
        /// </summary>
        public StoreProxy Clone()
        {
            return new StoreProxy
                       {
                           KeepAliveUrl = KeepAliveUrl,
                           ResourcesProxy = this.ResourcesProxy.Clone(),
                           SessionsProxy = this.SessionsProxy.Clone()
                       };
        }
    }

}
