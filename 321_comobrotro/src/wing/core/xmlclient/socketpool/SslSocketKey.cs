using System;

namespace com.obrotro.wing.core.xmlclient.socketpool
{
    using ConnectionModel = com.obrotro.sdk.security.ssl.ConnectionModel;

    /// <summary>
    /// A key into the a socket pool maps of currently open sockets.
    /// </summary>
    internal class SslSocketKey : SocketKey
    {
        protected internal ConnectionModel model;
        readonly int hash;
        readonly string toString;

        /// <summary>
        /// Initializes a new instance of the <see cref="SslSocketKey"/> class.
        /// </summary>
        /// <param name="host">The host.</param>
        /// <param name="port">The port.</param>
        /// <param name="model">The model.</param>
        internal SslSocketKey(string host, int port, ConnectionModel model) : base(host, port)
        {
            this.model = model;
            this.hash = host.GetHashCode() ^ port;
            this.toString = base.ToString() + ", model = " + model;
        }

        /// <summary>
        /// Determines whether the specified object is equal to this key.
        /// </summary>
        /// <param name="o">o is the other object in this comparison.</param>
        /// <returns>true if o is equals to the current object; otherwise, false.</returns>
        override public Boolean Equals(Object o)
        {
            SslSocketKey that = o as SslSocketKey;
            if (null == that)
                return false;
            Boolean res = base.Equals(that) && model.Equals(that.model);
            return res;
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>A hash code for the current object.</returns>
        override public int GetHashCode()
        {
            return hash;
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        override public String ToString()
        {
            return toString;
        }
    }
}
