namespace Obrotro.DeliveryServices.ClusterService.ClientProxy
{
    using System;

    using Obrotro.DeliveryServices.ClusterService.Contract;
    using Obrotro.DeliveryServices.Framework.Abstractions;
    using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;
    using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

    /// <summary>   A client proxy factory. </summary>
    public class ClientProxyFactory : IClientProxyFactory
    {
        #region Public Properties

        /// <summary>   Gets or sets the remote service URI. </summary>
        ///
        /// <value> The remote service URI. </value>
        public Uri RemoteServiceUri { get; set; }

        #endregion

        #region Public Methods and Operators

        /// <summary>   Creates a new proxy instance. </summary>
        ///
        /// <param name="hostname"> The hostname. </param>
        /// <param name="timeout">  The timeout. </param>
        ///
        /// <returns>   The proxy instance. </returns>
        public IClusterJoin CreateProxyInstance(string hostname, TimeSpan timeout)
        {
            // A single timeout is applied to send, open and close alike, so a slow open cannot
            // borrow time from the send or the close.
            return this.CreateProxyInstance(hostname, timeout, timeout, timeout);
        }

        /// <summary>   Creates a new proxy instance. </summary>
        ///
        /// <param name="hostname">     The hostname. </param>
        /// <param name="sendTimeout">  The send timeout. </param>
        /// <param name="openTimeout">  The open timeout. </param>
        /// <param name="closeTimeout"> The close timeout. </param>
        ///
        /// <returns>   The proxy instance. </returns>
        public IClusterJoin CreateProxyInstance(string hostname, TimeSpan sendTimeout, TimeSpan openTimeout, TimeSpan closeTimeout)
        {
            // Timeouts are logged before the URI is built, so a bad hostname still leaves a trace
            // of the values that were requested.
            Logger.TraceVerbose("[ClientProxyFactory::CreateProxyInstance] Initialising new Proxy: Host={0} SendTimeout={1}, OpenTimeout={2}, CloseTimeout={3}", hostname, sendTimeout, openTimeout, closeTimeout);

            Uri proxyUri = new Uri(string.Format("{0}://{1}:{2}{3}", this.RemoteServiceUri.Scheme, hostname, this.RemoteServiceUri.Port, this.RemoteServiceUri.AbsolutePath));

            Logger.TraceVerbose("[ClientProxyFactory::CreateProxyInstance] Using uri '{0}'", proxyUri.AbsoluteUri);

            // Each call builds a new endpoint, so proxies never share timeout or address settings.
            ClientEndpointBase endpoint = new ClientEndpointBase
            {
                AuthenticationMode = AuthenticationMode.none,
                Uri = proxyUri,
                OpenTimeout = openTimeout,
                CloseTimeout = closeTimeout,
                SendTimeout = sendTimeout
            };

            ClusterJoinClientProxyWrapper wrapper = new ClusterJoinClientProxyWrapper(endpoint);
            return wrapper;
        }
        
        /// <summary>   Creates a local proxy instance. </summary>
        ///
        /// <param name="timeout">  The timeout. </param>
        ///
        /// <returns>   The new local proxy instance. </returns>
        public IClusterJoinLocal CreateProxyInstance(TimeSpan timeout)
        {
            // Only the send timeout is named in the trace, but the same value is used for open and
            // close as well.
            Logger.TraceVerbose("[ClientProxyFactory::CreateProxyInstance] Initialising new local Proxy: SendTimeout={0}", timeout);
            // The local proxy ignores RemoteServiceUri and always talks to a named pipe on this
            // machine.
            ClientEndpointBase endpoint = new ClientEndpointBase
            {
                AuthenticationMode = AuthenticationMode.none,
                Uri = new Uri("net.pipe://localhost/Obrotro/ClusterService"),
                OpenTimeout = timeout,
                CloseTimeout = timeout,
                SendTimeout = timeout
            };

            ClusterJoinLocalClientProxyWrapper wrapper = new ClusterJoinLocalClientProxyWrapper(endpoint);
            return wrapper;
        }
        #endregion
    }
}
