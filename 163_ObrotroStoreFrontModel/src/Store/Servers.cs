using System;
using System.Collections.Generic;

using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.StoreFrontConfiguration.Common;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Store
{
    /// <summary>
    /// A collection of server names.
    /// </summary>
    public class Servers : Collection<string>, IConfigObject
    {
    #region Private fields

        /// <summary>
        /// The case insensitive comparer used for server names
        /// </summary>
        private static readonly StringComparer serverComparer = StringComparer.OrdinalIgnoreCase;

    #endregion

        /// <summary>
        /// A reference to the Store service this configuration is associated with
        /// </summary>
        internal StoreService ParentService { get; set; }

        /// <summary>
        /// Clones this instance
        /// </summary>
        /// <returns></returns>
        public Servers Clone()
        {
            var c = new Servers();
            // Only the names are copied. The clone has no ParentService.
            Items.ForEach(c.Add);
            return c;
        }

        /// <summary>
        /// Sets the values for this list, handling how duplicates are handled when adding.
        /// </summary>
        /// <param name="servers">The servers to canonicalise adding.</param>
        /// <param name="warningMessage">The Warning message.</param>
        public void SetCanonicalisedValues(IList<string> servers, out string warningMessage)
        {
            warningMessage = null;
            // The collection is cleared first, so null or empty input leaves no servers.
            Clear();
            if (!CollectionUtils.IsNullOrEmpty(servers))
            {
                var duplicateServers = GetDuplicateServers(servers);
                if (duplicateServers.Any())
                {
                    warningMessage =  string.Format("Ignoring duplicate server names: {0}", duplicateServers.ToArrayString(","));
                }

                // Names that differ only by case count as the same, and the first one seen is
                // kept.
                CollectionUtils.AddRange(this, servers.DistinctPreservingOrder(serverComparer));
            }
        }

        /// <summary>
        /// Gets the servers, ensuring they have been canonicalised.
        /// </summary>
        /// <returns></returns>
        public List<string> GetCanonicalisedValues()
        {
            return this.DistinctPreservingOrder(serverComparer).ToList();
        }

        /// <summary>
        /// Gets the servers that are duplicated in the given list (Case insensitive).
        /// </summary>
        /// <param name="servers">The  servers list to check for duplicates in.</param>
        /// <returns>Returns the servers which are duplicated</returns>
        public static List<string> GetDuplicateServers(IList<string> servers)
        {
            // A null list gives an empty list, so callers can call Any on the result without
            // checking.
            return servers?.Duplicates(serverComparer).ToList() ?? Enumerable.Empty<string>().ToList();
        }
    }
}
