using System;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Web.IconCache
{
    /// <summary>
    ///     Implementation depends on what type of Cache - whether In-Memory (Fast but non-persistent) or on the File System (This is much slower)
    /// </summary>
    public interface IIconCache
    {
        /// <summary>
        ///     Performs any repetitive actions that need to be performed before the cache can be used
        /// </summary>
        /// <param name="physicalApplicationPath">The physical application path.</param>
        void Initialize(String physicalApplicationPath);

        /// <summary>
        ///     Gets the icon
        /// </summary>
        /// <param name="token"></param>
        /// <param name="id">The application/desktop id</param>
        /// <param name="iconUrl">The icon URL for the resource on the DS.</param>
        /// <param name="size">The size</param>
        /// <param name="extraHeaders">Extra HTTP headers that need to be passed in (if applicable)</param>
        /// <param name="iconPersistenceException">Any icon persistence exception.</param>
        /// <param name="clientAddress">The client address.</param>
        /// <param name="clientName">The client name.</param>
        /// <returns></returns>
        Icon GetIcon(String token, String id, String iconUrl, Int32 size, Dictionary<string, string> extraHeaders, string clientAddress, string clientName, out Exception iconPersistenceException);
    }
}
