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
    }
}
