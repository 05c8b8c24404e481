using System.Diagnostics.CodeAnalysis;

namespace com.obrotro.wing.types
{
    /// <summary>
    /// Session colour depths.
    /// </summary>
    public sealed class ColorDepth
    {
        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly ColorDepth COLOR_16 = new ColorDepth("16");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly ColorDepth COLOR_256 = new ColorDepth("256");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly ColorDepth COLOR_HIGH = new ColorDepth("high");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly ColorDepth COLOR_TRUE = new ColorDepth("true");

        private readonly string name;

        private ColorDepth(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }

        /// <summary>The value of the given name (case ignored); null for null or an unknown name.</summary>
        public static ColorDepth fromString(string str)
        {
            foreach (var value in new[] { COLOR_16, COLOR_256, COLOR_HIGH, COLOR_TRUE })
            {
                if (string.Equals(value.name, str, System.StringComparison.OrdinalIgnoreCase))
                {
                    return value;
                }
            }
            return null;
        }

        /// <summary>
        /// Reads an ICA file's DesiredColor value (1, 2, 4 or 8); any other value gives null.
        /// </summary>
        /// <summary>The ICA file's DesiredColor value: the inverse of fromICAString.</summary>
        public string ToICAString()
        {
            return this == COLOR_16 ? "1" : this == COLOR_256 ? "2" : this == COLOR_HIGH ? "4" : "8";
        }

        public static ColorDepth fromICAString(string str)
        {
            switch (str == null ? null : str.Trim())
            {
                case "1": return COLOR_16;
                case "2": return COLOR_256;
                case "4": return COLOR_HIGH;
                case "8": return COLOR_TRUE;
                default: return null;
            }
        }
    }
}
