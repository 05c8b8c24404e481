using System.Diagnostics.CodeAnalysis;
using com.obrotro.wing.util;

namespace com.obrotro.wing.types
{
    /// <summary>
    /// Where Windows key combinations go during a session.
    /// </summary>
    public sealed class KeyPassthroughOption
    {
        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly KeyPassthroughOption LOCAL = new KeyPassthroughOption("Local");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly KeyPassthroughOption REMOTE = new KeyPassthroughOption("Remote");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly KeyPassthroughOption FULL_SCREEN_ONLY = new KeyPassthroughOption("FullScreenOnly");

        private readonly string name;

        private KeyPassthroughOption(string name)
        {
            this.name = name;
        }

        /// <summary>The ICA file's value: the option's name.</summary>
        public string ToICAString()
        {
            return name;
        }

        public override string ToString()
        {
            return name;
        }

        /// <summary>
        /// Case is ignored; an unmatched value (or null) gives null.
        /// </summary>
        public static KeyPassthroughOption fromString(string str)
        {
            foreach (var value in new[] { LOCAL, REMOTE, FULL_SCREEN_ONLY })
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
