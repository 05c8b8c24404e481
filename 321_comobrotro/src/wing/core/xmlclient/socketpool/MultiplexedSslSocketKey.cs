using com.obrotro.sdk.security.ssl;

namespace com.obrotro.wing.core.xmlclient.socketpool
{
    /// <summary>
    /// A cache key for caching SSL sockets with a properties that conform with the desired pooling behaviour.
    /// </summary>
    internal class MultiplexedSslSocketKey : SocketKey
    {
        /// <summary>
        /// The proxy to connect to.
        /// </summary>
        protected internal string proxy;

        /// <summary>
        /// The port the proxy is listening on.
        /// </summary>
        protected internal int proxyPort;

        /// <summary>
        /// Control for multiplexed SSL connection.
        /// </summary>
        protected internal ConnectionModel model;

        private readonly int hash;
        private readonly string toString;

        internal MultiplexedSslSocketKey(string proxy, int proxyPort, string host, int port, ConnectionModel model)
            : base(host, port)
        {
            this.proxy = proxy;
            this.proxyPort = proxyPort;
            this.model = model;
            // The model is left out of the hash but included in Equals, so keys that differ only
            // by model share a hash bucket and are told apart by Equals.
            hash = base.GetHashCode() ^ proxy.GetHashCode() ^ proxyPort;
            toString = string.Format("{0}, proxy={1}:{2}, model={3}", base.ToString(), proxy, proxyPort, model);
        }

        public override bool Equals(object o)
        {
            var key = o as MultiplexedSslSocketKey;
            if (key == null)
                return false;

            // base.Equals also requires the exact same runtime type, so a plain SocketKey never
            // equals a multiplexed key for the same host and port.
            bool equal = base.Equals(key) && (proxy == key.proxy) && (proxyPort == key.proxyPort) && model.Equals(key.model);
            return equal;
        }

        public override int GetHashCode()
        {
            return hash;
        }

        public override string ToString()
        {
            return toString;
        }
    }
}
