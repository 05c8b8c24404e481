using System.Diagnostics.CodeAnalysis;

namespace com.obrotro.wing.types
{
    /// <summary>
    /// Font smoothing of a session.
    /// </summary>
    public sealed class ClearTypeRemoting
    {
        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly ClearTypeRemoting FONT_SMOOTHING_NONE = new ClearTypeRemoting("None");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly ClearTypeRemoting FONT_SMOOTHING_CLIENT_DEFAULT = new ClearTypeRemoting("ClientDefault");

        private readonly string name;

        private ClearTypeRemoting(string name)
        {
            this.name = name;
        }

        /// <summary>The ICA file's value: the option's name.</summary>
        public string toICAString()
        {
            return name;
        }

        public override string ToString()
        {
            return name;
        }

        /// <summary>The value of the given name (case ignored); null for null or an unknown name.</summary>
        public static ClearTypeRemoting fromString(string str)
        {
            foreach (var value in new[] { FONT_SMOOTHING_NONE, FONT_SMOOTHING_CLIENT_DEFAULT })
            {
                if (string.Equals(value.name, str, System.StringComparison.OrdinalIgnoreCase))
                {
                    return value;
                }
            }
            return null;
        }
    }
}
