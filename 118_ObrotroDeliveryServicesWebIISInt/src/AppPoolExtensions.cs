/*
 * Extension checks on IAppPool. One compares the managed runtime version string, and five compare
 * IdentityType against a single value through IsExpectedIdentityType. Each reads the pool's
 * properties directly, so calling one on a null pool throws NullReferenceException.
 */
namespace Obrotro.DeliveryServices.Web.IISInterfaces
{
    public static class AppPoolExtensions
    {
        public const string AspNet4ManagedRuntimeVersion = "v4.0";

        /// <summary>
        /// Exact, case-sensitive match: v4.0 passes, while V4.0 or v4.0.30319 do not.
        /// </summary>
        public static bool IsAspNet4Runtime(this IAppPool appPool)
        {
            return appPool.ManagedRuntimeVersion == AspNet4ManagedRuntimeVersion;
        }

        public static bool IsAppPoolIdentity(this IAppPool appPool)
        {
            return IsExpectedIdentityType(appPool, IdentityType.ApplicationPoolIdentity);
        }

        public static bool IsCustomAccount(this IAppPool appPool)
        {
            return IsExpectedIdentityType(appPool, IdentityType.SpecificUser);
        }

        public static bool IsLocalService(this IAppPool appPool)
        {
            return IsExpectedIdentityType(appPool, IdentityType.LocalService);
        }

        public static bool IsLocalSystem(this IAppPool appPool)
        {
            return IsExpectedIdentityType(appPool, IdentityType.LocalSystem);
        }

        public static bool IsNetworkService(this IAppPool appPool)
        {
            return IsExpectedIdentityType(appPool, IdentityType.NetworkService);
        }

        /// <summary>
        /// Plain enum equality; a pool has one identity type, so at most one of the five checks is
        /// true.
        /// </summary>
        private static bool IsExpectedIdentityType(this IAppPool appPool, IdentityType expectedIdentityType)
        {
            return appPool.IdentityType == expectedIdentityType;
        }
    }
}
