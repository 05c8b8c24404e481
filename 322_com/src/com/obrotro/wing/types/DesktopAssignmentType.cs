using System.Diagnostics.CodeAnalysis;

namespace com.obrotro.wing.types
{
    /// <summary>
    /// How a desktop is given to users.
    /// </summary>
    public sealed class DesktopAssignmentType
    {
        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly DesktopAssignmentType SHARED = new DesktopAssignmentType("Shared");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly DesktopAssignmentType ASSIGNED = new DesktopAssignmentType("Assigned");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly DesktopAssignmentType ASSIGN_ON_FIRST_USE = new DesktopAssignmentType("AssignOnFirstUse");

        private readonly string name;

        private DesktopAssignmentType(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }

        /// <summary>The value of the given name (case ignored); null for null or an unknown name.</summary>
        public static DesktopAssignmentType fromString(string str)
        {
            foreach (var value in new[] { SHARED, ASSIGNED, ASSIGN_ON_FIRST_USE })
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
