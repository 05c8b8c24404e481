/*
 * Extension methods that read and write console state on a snap-in. They only take effect when the
 * snap-in is an AdminConsoleSnapIn. Any other snap-in, or null, counts as enabled but cannot use
 * PowerShell and is not side-by-side, and setting enabled on it is ignored.
 */
namespace Obrotro.DeliveryServices.Admin.SnapIn
{
    using Obrotro.DeliveryServices.Admin.Utils;
    using Microsoft.ManagementConsole;

    public static class SnapInExtensions
    {
        public static bool GetCanUsePowerShell(this NamespaceSnapInBase snapIn)
        {
            var consoleSnapIn = snapIn as AdminConsoleSnapIn;
            // Both the PowerShell flag and the signing-block flag must be true.
            return consoleSnapIn != null && consoleSnapIn.CanUsePowerShell && consoleSnapIn.CanVerifySigningBlock;
        }

        public static bool GetIsEnabled(this NamespaceSnapInBase snapIn)
        {
            var consoleSnapIn = snapIn as AdminConsoleSnapIn;
            
            // Defaults to true, so the welcome screen loads plugins for snap-ins that are not
            // AdminConsoleSnapIn.
            return consoleSnapIn == null || consoleSnapIn.IsEnabled;
        }

        internal static void SetIsEnabled(this NamespaceSnapInBase snapIn, bool isEnabled)
        {
            var consoleSnapIn = snapIn as AdminConsoleSnapIn;
            
            if (consoleSnapIn != null)
            {
                consoleSnapIn.IsEnabled = isEnabled;
            }
        }

        public static bool GetIsRalveVanSideBySideDeployment(this NamespaceSnapInBase snapIn)
        {
            var consoleSnapIn = snapIn as AdminConsoleSnapIn;
            return consoleSnapIn != null && consoleSnapIn.IsRalveVanSideBySideDeployment;
        }
    }
}
