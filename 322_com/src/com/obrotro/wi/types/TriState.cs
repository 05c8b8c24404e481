/*
 * Represents an on, off or auto setting as three shared instances. Each instance exposes its name
 * through a property that only the constructor sets.
 */
using System.Diagnostics.CodeAnalysis;
using com.obrotro.wing.util;

namespace com.obrotro.wi.types
{
    public sealed class TriState
    {
        public string Name { get; private set; }

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Application type, doesn't require Immutable")]
        public static TriState ON = new TriState("On");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Application type, doesn't require Immutable")]
        public static TriState OFF = new TriState("Off");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Application type, doesn't require Immutable")]
        public static TriState AUTO = new TriState("Auto");

        private TriState(string name)
        {
            this.Name = name;
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Compares against the Name of ON, OFF and AUTO in that order, and gives null for anything
        /// else. For example, "auto" gives AUTO. Equals is not overridden, so results are compared
        /// by reference.
        /// </summary>
        public static TriState fromString(string str)
        {
            if (Strings.EqualsIgnoreCase(TriState.ON.Name, str))
                return TriState.ON;
            if (Strings.EqualsIgnoreCase(TriState.OFF.Name, str))
                return TriState.OFF;
            if (Strings.EqualsIgnoreCase(TriState.AUTO.Name, str))
                return TriState.AUTO;
            return null;
        }
    }
}
