/*
 * Holds the three install caption modes, Auto, Quiet and Off, as shared instances.
 * ClientDeploymentConfiguration starts at AUTO.
 */
using System.Diagnostics.CodeAnalysis;
using com.obrotro.wing.util;

namespace com.obrotro.wi.types
{
	public sealed class InstallCaptionState
	{
        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Application type, doesn't require Immutable")]
        public static readonly InstallCaptionState AUTO = new InstallCaptionState("Auto");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Application type, doesn't require Immutable")]
        public static readonly InstallCaptionState QUIET = new InstallCaptionState("Quiet");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Application type, doesn't require Immutable")]
        public static readonly InstallCaptionState OFF = new InstallCaptionState("Off");

        readonly string name;

        private InstallCaptionState(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }

        /// <summary>
        /// Tests Auto, then Quiet, then Off, and gives null for any other text. Equals is not
        /// overridden, so callers compare the returned shared instances by reference.
        /// </summary>
        public static InstallCaptionState fromString(string str)
        {
            if (Strings.EqualsIgnoreCase(AUTO.ToString(), str))
                return AUTO;
            if (Strings.EqualsIgnoreCase(QUIET.ToString(), str))
                return QUIET;
            if (Strings.EqualsIgnoreCase(OFF.ToString(), str))
                return OFF;

            return null;
        }
	}
}
