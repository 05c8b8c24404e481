using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Obrotro.StoreFrontConfiguration.Common;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Store
{
    /// <summary>
    /// A simple collection of external / internal server addresses
    /// </summary>
    public class ServerAddressMap : List<ServerAddress>, IConfigObject
    {
        /// <summary>
        /// Make a copy of this instance
        /// </summary>
        /// <returns>Returns the copy</returns>
        public ServerAddressMap Clone()
        {
            var clonedAddresses = new ServerAddressMap();
            // Each address is cloned, so the two maps share no ServerAddress objects.
            ForEach(addr => clonedAddresses.Add(addr.Clone()));
            return clonedAddresses;
        }
    }
}
