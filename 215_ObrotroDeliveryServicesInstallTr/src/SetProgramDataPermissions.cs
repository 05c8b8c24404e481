/*
 * Replaces the access control on a fixed folder under ProgramData so that only built-in
 * Administrators and LocalSystem have access, with full control inherited by subfolders and files
 * and nothing inherited from the parent. If the folder is missing or any step throws, it writes a
 * trace line and returns without reporting anything to the engine.
 */
namespace Obrotro.DeliveryServices.Install.Trolley.Tasks
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Security.AccessControl;
    using System.Security.Principal;

    using Obrotro.Cxmi.Core;

    public static class SetProgramDataPermissions
    {
        public static void SetPermissions(Engine engine)
        {
            // %programdata% is expanded from the current process environment.
            var uninstallerPath = Environment.ExpandEnvironmentVariables(@"%programdata%\Obrotro\DeliveryServicesUninstall");
            var uninstallerFolder = new DirectoryInfo(uninstallerPath);

            if (!uninstallerFolder.Exists)
            {
                Trace.WriteLine(string.Format("[SetProgramDataPermissions::SetPermissions] Unable to examine permissions on {0}, folder not found", uninstallerPath));
                return;
            }

            Trace.WriteLine(string.Format("[SetProgramDataPermissions::SetPermissions] Examine permissions on {0}", uninstallerPath));

            try
            {
                // The security descriptor is changed in memory only; nothing reaches the disk
                // until SetAccessControl runs.
                DirectorySecurity currentSecurity = uninstallerFolder.GetAccessControl();

                // Remove any explicit security rules
                var rules = currentSecurity.GetAccessRules(true, false, typeof(SecurityIdentifier));
                // Only explicit rules are in this collection; inherited ones are discarded later
                // by SetAccessRuleProtection(true, false), whose false argument drops them instead
                // of copying them as explicit rules.
                foreach (AuthorizationRule rule in rules)
                {
                    FileSystemAccessRule fileSystemAccessRule = rule as FileSystemAccessRule;
                    if (fileSystemAccessRule != null)
                    {
                        currentSecurity.RemoveAccessRule(fileSystemAccessRule);
                    }
                }
                // set new access rules
                currentSecurity.AddAccessRule(
                    new FileSystemAccessRule(
                        new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null),
                        FileSystemRights.FullControl,
                        InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                        PropagationFlags.None,
                        AccessControlType.Allow));
                currentSecurity.AddAccessRule(
                    new FileSystemAccessRule(
                        new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null),
                        FileSystemRights.FullControl,
                        InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                        PropagationFlags.None,
                        AccessControlType.Allow));

                // protect DACL on folder so doesn't inherit from parent
                currentSecurity.SetAccessRuleProtection(true, false);
                // If this call throws, the catch only traces the error and the folder keeps its
                // previous access control.
                uninstallerFolder.SetAccessControl(currentSecurity);

                Trace.WriteLine(string.Format("[SetProgramDataPermissions::SetPermissions] Permissions set on {0}", uninstallerPath));
            }
            catch (Exception ex)
            {
                // Exceptions are not rethrown, so the engine cannot tell that setting permissions
                // failed.
                Trace.WriteLine(
                    string.Format("[SetProgramDataPermissions::SetPermissions] Exception caught while setting permissions on {0}: {1}{2}{3}{4}", uninstallerPath, Environment.NewLine, ex.Message, Environment.NewLine, ex.StackTrace));
            }
        }
    }
}
