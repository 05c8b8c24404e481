using System.Diagnostics.CodeAnalysis;

namespace com.obrotro.wing.types
{
    /// <summary>
    /// Outcomes of a password change.
    /// </summary>
    public sealed class ChangePasswordResult
    {
        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly ChangePasswordResult SUCCESS = new ChangePasswordResult("Success");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly ChangePasswordResult USER_OR_OLD_INVALID = new ChangePasswordResult("UserOrOldInvalid");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly ChangePasswordResult NEW_INVALID = new ChangePasswordResult("NewInvalid");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly ChangePasswordResult FAILED_CONSISTENCY_CHECK = new ChangePasswordResult("FailedConsistencyCheck");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly ChangePasswordResult UNKNOWN_FAILURE = new ChangePasswordResult("UnknownFailure");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly ChangePasswordResult NOT_SUPPORTED = new ChangePasswordResult("NotSupported");

        private readonly string name;

        private ChangePasswordResult(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }
    }
}
