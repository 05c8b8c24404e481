using System;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.ReceiverForWeb
{
    /// <summary>
    /// Identifies the server (WebReceiver) settings for the WebReceiver service and the Receiver user interface.
    /// </summary>
    public class Communication : IConfigObject
    {
        /// <summary>
        /// Identifies the number of attempts the server will try to perform an storeweb operation in the launch chain.
        /// </summary>
        public int Attempts { get; set; }

        /// <summary>
        /// Identifies the timeout set for the server to reply to storeweb requests in the launch chain.
        /// Expressed in ISO 8601 format for durations e.g. PT5S.
        /// </summary>
        public TimeSpan Timeout { get; set; }

        /// <summary>
        /// Identifies the proxy settings for the communications between server(WebReceiver) and Store services.
        /// </summary>
        public Proxy Proxy { get; set; }

        /// <summary>
        /// Identifies the support for loopback connections
        /// </summary>
        public LoopbackOption Loopback { get; set; }

        /// <summary>
        /// Identifies the port number to use when using HTTP as part of the loopback support
        /// </summary>
        public int LoopbackPortUsingHttp { get; set; }

        /// <summary>
        /// Creates the proxy settings so Clone can dereference Proxy without a null check.
        /// </summary>
        public Communication()
        {
            this.Proxy = new Proxy();
        }

        /// <summary>
        /// Clones the proxy and copies the attempt count, timeout and loopback values, which are
        /// all value types.
        /// </summary>
        public Communication Clone()
        {
            return new Communication
                       {
                           Proxy = this.Proxy.Clone(),
                           Attempts = Attempts,
                           Timeout = Timeout,
                           Loopback = Loopback,
                           LoopbackPortUsingHttp = LoopbackPortUsingHttp
                       };
        }
    }
}
