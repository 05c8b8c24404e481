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

        public override string ToString()
        {
            return name;
        }
    }
}
