using System;

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Store
{
    /// <summary>
    /// A collection of ServiceUrl for a farm.
    /// </summary>
    public class ServiceUrls : Collection<String>, IConfigObject
    {
        #region Private fields

        /// <summary>
        /// The case insensitive comparer used for service urls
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
        public ServiceUrls Clone()
        {
            var c = new ServiceUrls();
            // The strings are copied one by one. ParentService is not carried over.
            Items.ForEach(c.Add);
            return c;
        }

        /// <summary>
        /// Sets the values for this list, handling how duplicates are handled when adding.
        /// </summary>
        /// <param name="serviceUrls">The serviceUrls to canonicalise adding.</param>
        /// <param name="warningMessage">The Warning message.</param>
        public void SetCanonicalisedValues(IList<string> serviceUrls, out string warningMessage)
        {
            warningMessage = null;
            // The list is always cleared first, so a null or empty input leaves the collection
            // empty.
            Clear();
            if (!CollectionUtils.IsNullOrEmpty(serviceUrls))
            {
                var duplicateServers = GetDuplicateServiceUrls(serviceUrls);
                if (duplicateServers.Any())
                {
                    warningMessage =  string.Format("Ignoring duplicate server names: {0}", duplicateServers.ToArrayString(","));
                }

                // The first spelling of each URL is kept and later duplicates are dropped. For
                // example, {"a","A","b"} becomes {"a","b"}.
                CollectionUtils.AddRange(this, serviceUrls.DistinctPreservingOrder(serverComparer));
            }
        }

        /// <summary>
        /// Gets the service urls, ensuring they have been canonicalised.
        /// </summary>
        /// <returns></returns>
        public List<string> GetCanonicalisedValues()
        {
            return this.DistinctPreservingOrder(serverComparer).ToList();
        }

        /// <summary>
        /// Gets the service urls that are duplicated in the given list (Case insensitive).
        /// </summary>
        /// <param name="serviceUrls">The  serviceUrls list to check for duplicates in.</param>
        /// <returns>Returns the servers which are duplicated</returns>
        public static List<string> GetDuplicateServiceUrls(IList<string> serviceUrls)
        {
            // A null list gives an empty result instead of throwing.
            return serviceUrls?.Duplicates(serverComparer).ToList() ?? Enumerable.Empty<string>().ToList();
        }
    }
}
