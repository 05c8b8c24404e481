using System.Collections.Generic;

using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Store
{
    /// <summary>
    /// A .NET class representing a set of SSL Proxies from which the Store Service recognizes connections that have originate from a HTTPS Backend for a client connection.
    /// </summary>
    public class ClientProxyPolicy : List<ClientProxy>, IConfigObject
    {
        /// <summary>
        /// Each proxy is deep-copied, so the lists share no elements.
        /// </summary>
        public ClientProxyPolicy Clone()
        {
            var clonedProxyPolicy = new ClientProxyPolicy();
            ForEach(proxy => clonedProxyPolicy.Add(proxy.Clone()));
            return clonedProxyPolicy;
        }
    }
}
