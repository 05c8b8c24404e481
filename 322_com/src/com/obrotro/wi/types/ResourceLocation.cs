/*
 * Distinguishes central from private resource locations with two shared instances. fromString maps
 * text to one of them, or to null.
 */
using System.Diagnostics.CodeAnalysis;
using com.obrotro.wing.util;

namespace com.obrotro.wi.types
{
    public sealed class ResourceLocation
    {
        private string name;

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Application type, doesn't require Immutable")]
        public static readonly ResourceLocation CENTRAL = new ResourceLocation("Central");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Application type, doesn't require Immutable")]
        public static readonly ResourceLocation PRIVATE = new ResourceLocation("Private");

        private ResourceLocation(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }

        /// <summary>
        /// Any text other than the two names, including null, returns null. Equals is not
        /// overridden, so results compare by reference.
        /// </summary>
        public static ResourceLocation fromString(string str)
        {
            if (Strings.EqualsIgnoreCase(CENTRAL.ToString(), str))
                return CENTRAL;
            if (Strings.EqualsIgnoreCase(PRIVATE.ToString(), str))
                return PRIVATE;

            return null;
        }
    }
}
