/*
 * Names the check categories, numbered 0 to 5, with All last.
 */
namespace VDAAssistant.CommonInterface
{
    public enum CheckType
    {
        VDARegistration,
        SessionLaunch,
        TimezoneRedirection,
        PVSLicenseStatus,
        UpmConfig,
        All
    }
}
