using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.RalveVan.Cloud.DataStore.Models
{
    /// <summary>
    /// Defines a metadata level store in the Data Store.
    /// In legacy systems the term 'StoreRoot' is used to describe
    /// a store. In this new terminology StoreRoot = RootPath.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible", Justification = "Not Applicable")]
    public sealed class Store
    {
        /// <summary>
        /// Constructor which initializes the Permissions property to an empty list.
        /// </summary>
        public Store()
        {
            // Permissions starts as an empty list so a Store built in code can be enumerated
            // immediately. Deserialization can still overwrite it with null.
            Permissions = new List<string>();
        }
        /// <summary>
        /// The root path of the store.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1056:UriPropertiesShouldNotBeStrings", Justification = "Not Applicable")]
        public string RootPath { get; set; }
        /// <summary>
        /// The name of the store
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// The URN of the root each of the products
        /// (i.e Wing, Kraken, KITE) can use the URN
        /// query away the root.
        /// </summary>
        public string Urn { get; set; }
        /// <summary>
        /// ACL permisions for the store.
        /// </summary>
        public IList<string> Permissions { get; set; }
    }
}
