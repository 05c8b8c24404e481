using System;

namespace com.obrotro.wing
{
    /// <summary>
    /// Indicates the launch is disallowed based on session policy
    /// </summary>
    public class PolicyException : ResourceUseException
    {
        /// <summary>
        /// Shared message text for a launch refused by policy.
        /// </summary>
        public static readonly string LaunchDisallowed = "Launch disallowed";

        public PolicyException(string msg, string resourceId, Exception cause)
            : base(msg, resourceId, cause)
        {
        }
    }
}
