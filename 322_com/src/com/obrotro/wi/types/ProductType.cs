/*
 * Names the two product types as shared instances. fromString finds one by name, searching a
 * private array of both. Equals is not overridden, so the parsed instances are compared by
 * reference.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using com.obrotro.wing.util;

namespace com.obrotro.wi.types
{
    public sealed class ProductType
    {
        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Application type, doesn't require Immutable")]
        public static readonly ProductType XEN_APP = new ProductType("XenApp");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Application type, doesn't require Immutable")]
        public static readonly ProductType RALVEVAN = new ProductType("RalveVan");

        /// <summary>
        /// Must follow the two instances, since static initializers run in text order. Placed
        /// first, the array would contain nulls and fromString would fail on t.ToString().
        /// </summary>
        static readonly ProductType[] ALL_INSTANCES = new ProductType[] { XEN_APP, RALVEVAN };

        readonly string name;

        private ProductType(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }

        /// <summary>
        /// Case-insensitive, for example "ralvevan" gives RALVEVAN. Anything else gives null.
        /// </summary>
        public static ProductType fromString(string str)
        {
            return ALL_INSTANCES.FirstOrDefault(t => Strings.EqualsIgnoreCase(t.ToString(), str));
        }
    }
}
