/*
 * Models the three session reconnect choices as shared instances: disconnected and active
 * sessions, disconnected sessions only, or none. fromString turns configuration text into one of
 * them.
 */
using System.Diagnostics.CodeAnalysis;
using com.obrotro.wing.util;

namespace com.obrotro.wi.types
{
	public sealed class ReconnectOption
	{
        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Application type, doesn't require Immutable")]
        public static readonly ReconnectOption DISCONNECTED_AND_ACTIVE = new ReconnectOption("DisconnectedAndActive");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Application type, doesn't require Immutable")]
        public static readonly ReconnectOption DISCONNECTED = new ReconnectOption("Disconnected");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Application type, doesn't require Immutable")]
        public static readonly ReconnectOption NONE = new ReconnectOption("None");

        readonly string name;

        private ReconnectOption(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }

        /// <summary>
        /// Tests the longer name first, but each test compares whole names, so "Disconnected" gives
        /// DISCONNECTED and not DISCONNECTED_AND_ACTIVE. Unknown text gives null. Equals is not
        /// overridden, so results are compared by reference.
        /// </summary>
        public static ReconnectOption fromString(string str)
        {
            if (Strings.EqualsIgnoreCase(DISCONNECTED_AND_ACTIVE.ToString(), str))
                return DISCONNECTED_AND_ACTIVE;
            if (Strings.EqualsIgnoreCase(DISCONNECTED.ToString(), str))
                return DISCONNECTED;
            if (Strings.EqualsIgnoreCase(NONE.ToString(), str))
                return NONE;
            
            return null;
        }
	}
}
