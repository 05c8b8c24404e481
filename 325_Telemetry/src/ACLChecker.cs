/*
 * Decides whether a Windows caller may use the service by matching its groups against an allow
 * list read from a local-machine registry key. AllowAccess asks GetAllowedAccounts for the list
 * and falls back to a built-in default list when the key is absent. It denies everyone when the
 * key exists but yields no entries, and otherwise grants access on the first entry the caller
 * holds.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Microsoft.Win32;
namespace Telemetry
{
    /// <summary>
    /// Check user account in Service ACL
    /// </summary>
    public class ACLChecker
    {
        const string ACLREGISTRY = "Software\\Obrotro\\Telemetry\\AotAllowAcl";
        /// <summary>
        /// Used only when the registry key does not exist; an existing key with no qualifying
        /// entries denies all callers.
        /// </summary>
        static List<string> defaultAllowedAccounts = new List<string>() { "Administrators", @"NT SERVICE\ObrotroTelemetryService" };

        public ACLChecker() {}
        public bool AllowAccess(WindowsIdentity identity)
        {
            if (identity == null)
                throw new ArgumentNullException();

            List<string> allowedAccounts = GetAllowedAccounts();
            if (allowedAccounts == null)
                allowedAccounts = defaultAllowedAccounts;
            else if (allowedAccounts.Count == 0)
                return false;  // denied if ACL is empty

            var principal = new WindowsPrincipal(identity);
            foreach (string s in allowedAccounts)
            {
                // the Administrators entry is matched against the built-in Administrators role
                if (String.Equals(s, "Administrators", StringComparison.OrdinalIgnoreCase))
                {
                    // Not being an administrator only skips this entry, so later entries in the
                    // list can still grant access.
                    if (!principal.IsInRole(WindowsBuiltInRole.Administrator))
                        continue;
                    return true;
                }
                if (principal.IsInRole(s))
                    return true;
            }
            return false;
        }
        List<string> GetAllowedAccounts()
        {
            using (RegistryKey regkey = Registry.LocalMachine.OpenSubKey(ACLREGISTRY))
            {
                // key doesn't exist
                if (regkey == null)
                    return null;

                var values = new List<string>();
                foreach (string v in regkey.GetValueNames())
                {
                    // An account is listed as a value name whose data is empty; for example a
                    // value named BUILTIN\Users with empty data grants access, while the same name
                    // with any non-empty data is ignored.
                    if (v.Length > 0 && regkey.GetValue(v).ToString().Length == 0)
                        values.Add(v);
                }
                return values;
            }
        }
    }
}
