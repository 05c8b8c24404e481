using System;

namespace com.obrotro.wing.core.xmlclient.socketpool
{
    /// <summary>
    /// A cache key for caching sockets with a properties that conform with the desired pooling behaviour.
    /// </summary>
    internal class SocketKey
    {
        /// <summary>
        /// The remote host.
        /// </summary>
        protected internal string host;

        /// <summary>
        /// The remote port.
        /// </summary>
        protected internal int port;

        private readonly int hash;
        private readonly string toString;

        internal SocketKey(string host, int port)
        {
            this.host = host;
            this.port = port;
            // The hash is computed once in the constructor because host and port are not changed
            // afterwards; a null host throws here.
            this.hash = host.GetHashCode() ^ port;
            toString = String.Format("Key: {0}:{1}", host, port);
        }

        public override bool Equals(Object o)
        {
            // assume all instances of different derived types will be equally discrimitive
            if (o == null || !GetType().Equals(o.GetType()))
            {
                return false;
            }

            SocketKey key = (SocketKey)o;
            bool equal = (host == key.host && port == key.port);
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
