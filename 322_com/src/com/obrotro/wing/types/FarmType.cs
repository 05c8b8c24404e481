using System.Diagnostics.CodeAnalysis;
using com.obrotro.wing.util;

namespace com.obrotro.wing.types
{
    /// <summary>
    /// The kinds of farm (resource source) a site can be configured with.
    /// </summary>
    public sealed class FarmType
    {
        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly FarmType XenApp = new FarmType("XenApp");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly FarmType RalveVan = new FarmType("RalveVan");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly FarmType AppController = new FarmType("AppController");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly FarmType VDIinaBox = new FarmType("VDIinaBox");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly FarmType Store = new FarmType("Store");

        private readonly string name;

        private FarmType(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }

        /// <summary>
        /// Case is ignored; an unmatched value (or null) gives null.
        /// </summary>
        public static FarmType fromString(string str)
        {
            foreach (var value in new[] { XenApp, RalveVan, AppController, VDIinaBox, Store })
            {
                if (Strings.EqualsIgnoreCase(value.ToString(), str))
                {
                    return value;
                }
            }
            return null;
        }
    }
}
