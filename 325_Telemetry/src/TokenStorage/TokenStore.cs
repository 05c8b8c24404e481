/*
 * Persists telemetry upload credentials in the Windows registry. The upload grant token and upload
 * token are plain string values under a machine-wide key created with a restrictive ACL, while the
 * scout token is DPAPI-encrypted for the current user and kept, with a token type, under a
 * per-user key. Every accessor opens its key through an Ensure helper inside a using block, so no
 * registry handle outlives a single get or set. GetUploadTokenPromoteIfNecessaryAsync links the
 * machine values by exchanging a stored grant for an upload token the first time one is needed.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Telemetry.Communication;
using Microsoft.Win32;

namespace Telemetry.TokenStorage
{
    public static class TokenStore
    {
        private const string SoftwareObrotroTelemetryTokensName = @"Software\Obrotro\Telemetry\Tokens";
        private const string ScoutTokensName = @"Software\Obrotro\Telemetry\Scout\Tokens";
        private const string UploadGrantTokenName = "UploadGrantToken";
        private const string UploadTokenName = "UploadToken";
        private const string ScoutUploadTokenName = "ScoutUploadToken";
        private const string ScoutTokenTypeName = "ScoutTokenType";

        public static string UploadGrantToken
        {
            get
            {
                // Reads also go through EnsureTokenKey, so a read on a machine without the key
                // creates it under HKLM, which needs the rights to do so; a missing value returns
                // null.
                using (RegistryKey tokenKey = EnsureTokenKey(false))
                {
                    return (string)tokenKey.GetValue(UploadGrantTokenName);
                }
            }
            set
            {
                using (RegistryKey tokenKey = EnsureTokenKey(true))
                {
                    // SetValue infers REG_SZ from the string type.
                    tokenKey.SetValue(UploadGrantTokenName, value);
                }
            }
        }

        public static string UploadToken
        {
            get
            {
                using (RegistryKey tokenKey = EnsureTokenKey(false))
                {
                    return (string)tokenKey.GetValue(UploadTokenName);
                }
            }
            set
            {
                using (RegistryKey tokenKey = EnsureTokenKey(true))
                {
                    tokenKey.SetValue(UploadTokenName, value);
                }
            }
        }

        public static string ScoutToken
        {
            get
            {   using (RegistryKey tokenKey = EnsureScoutTokenKey(false))
                {

                    byte[] encryptedData = (byte[])tokenKey.GetValue(ScoutUploadTokenName, string.Empty);
                    // Decryption uses no extra entropy and the CurrentUser scope, so only the same
                    // Windows user that stored the value can read it back.
                    byte[] rawData = ProtectedData.Unprotect(encryptedData, null, DataProtectionScope.CurrentUser);
                    return System.Text.Encoding.UTF8.GetString(rawData);
                }
            }
            set
            {   using (RegistryKey tokenKey = EnsureScoutTokenKey(true))
                { 
                    // A null or empty token removes the stored value instead of encrypting an
                    // empty string, so ScoutTokenExists then reports false.
                    if (String.IsNullOrEmpty(value))
                    {
                        tokenKey.DeleteValue(ScoutUploadTokenName);
                        return;
                    }
                    byte[] rawData = System.Text.Encoding.UTF8.GetBytes(value);
                    // Must mirror Unprotect in the getter, with the same null entropy and
                    // CurrentUser scope, or stored values stop decrypting.
                    byte[] encryptedData = ProtectedData.Protect(rawData, null, DataProtectionScope.CurrentUser);
                    // A byte array is stored as REG_BINARY, which the getter casts back to byte[].
                    tokenKey.SetValue(ScoutUploadTokenName, encryptedData);
                }
             }
        }

        public static bool ScoutTokenExists
        {
            get
            {
                using (RegistryKey tokenKey = EnsureScoutTokenKey(false))
                {
                    // Tests presence only and decrypts nothing, so a value that cannot be
                    // unprotected still counts as existing.
                    return tokenKey.GetValue(ScoutUploadTokenName) != null;
                }
            }
        }

        public static int ScoutTokenType
        {
            get
            {
                using (RegistryKey tokenKey = EnsureScoutTokenKey(false))
                {
                    // An absent value yields the default 0; an int written by the setter is a
                    // REG_DWORD, which GetValue returns boxed as int for this cast.
                    return (int)tokenKey.GetValue(ScoutTokenTypeName, 0);
                }
            }
            set
            {
                using (RegistryKey tokenKey = EnsureScoutTokenKey(true))
                {
                    tokenKey.SetValue(ScoutTokenTypeName, value);
                }
            }
        }

        public static void DeleteUploadGrantToken()
        {
            using (RegistryKey tokenKey = EnsureTokenKey(true))
            {
                // Passing false for throwOnMissingValue makes deleting an absent token a no-op.
                tokenKey.DeleteValue(UploadGrantTokenName, false);
            }
        }

        public static void DeleteUploadToken()
        {
            using (RegistryKey tokenKey = EnsureTokenKey(true))
            {
                tokenKey.DeleteValue(UploadTokenName, false);
            }
        }

        public static bool UploadGrantTokenExists
        {
            get
            {
                using (RegistryKey tokenKey = EnsureTokenKey(false))
                {
                    return tokenKey.GetValue(UploadGrantTokenName) != null;
                }
            }
        }

        public static bool UploadTokenExists
        {
            get
            {
                using (RegistryKey tokenKey = EnsureTokenKey(false))
                {
                    return tokenKey.GetValue(UploadTokenName) != null;
                }
            }
        }

        public static async Task<string> GetUploadTokenPromoteIfNecessaryAsync()
        {
            // Promotion runs only when no upload token is stored but a grant is: the grant is
            // exchanged, deleted, then the new token is stored. If the exchange throws, the grant
            // stays in place because deletion comes after the await, so a later call tries again.
            if (!UploadTokenExists && UploadGrantTokenExists)
            {
                CisClient cisClient = new CisClient(null, null, false);
                string newToken = await cisClient.GetUploadTokenAsync(UploadGrantToken);
                DeleteUploadGrantToken();
                UploadToken = newToken;
            }

            // Returns null when neither token is stored, since the getter passes a missing
            // registry value through.
            return UploadToken;
        }

        private static RegistryKey EnsureTokenKey(bool writeable)
        {
            RegistryKey tokenKey = Registry.LocalMachine.OpenSubKey(SoftwareObrotroTelemetryTokensName, writeable);
            if (tokenKey != null)
                return tokenKey;
                        
           
            // The ACL is applied only when this call creates the key; an existing key keeps
            // whatever security it already has.
            RegistrySecurity sec = CreateRegistrySecurity();
            tokenKey = Registry.LocalMachine.CreateSubKey(SoftwareObrotroTelemetryTokensName,RegistryKeyPermissionCheck.Default,sec);
            // CreateSubKey returns the key open for writing, so a writeable caller gets it
            // directly; a read-only caller gets it closed and reopened read-only, keeping write
            // access out of get accessors.
            if(writeable)
                return tokenKey;
            if(tokenKey == null)
                throw new InvalidOperationException();
            tokenKey.Close();
            return Registry.LocalMachine.OpenSubKey(SoftwareObrotroTelemetryTokensName);
        }


        private static RegistryKey EnsureScoutTokenKey(bool writeable)
        {
            RegistryKey tokenKey = Registry.CurrentUser.OpenSubKey(ScoutTokensName, writeable);
            if (tokenKey != null)
                return tokenKey;
            
            // The per-user key is created with default inherited security, unlike the machine key.
            tokenKey = Registry.CurrentUser.CreateSubKey(ScoutTokensName);
            if (writeable)
                return tokenKey;
            if (tokenKey == null)
                throw new InvalidOperationException();
            tokenKey.Close();
            return Registry.CurrentUser.OpenSubKey(ScoutTokensName);
        }

        private static RegistrySecurity CreateRegistrySecurity()
        {
            RegistrySecurity sec = new RegistrySecurity();
            // Access entries: the telemetry service account and LocalSystem (SDDL alias SY) get
            // full control, while built-in Administrators (BA) get only Delete.
            sec.AddAccessRule(new RegistryAccessRule(@"NT SERVICE\ObrotroTelemetryService", RegistryRights.FullControl, AccessControlType.Allow));
            System.Security.Principal.SecurityIdentifier ldkSID = new System.Security.Principal.SecurityIdentifier("SY");
            sec.AddAccessRule(new RegistryAccessRule(ldkSID, RegistryRights.FullControl, AccessControlType.Allow));
            System.Security.Principal.SecurityIdentifier baSID = new System.Security.Principal.SecurityIdentifier("BA");
            sec.AddAccessRule(new RegistryAccessRule(baSID, RegistryRights.Delete, AccessControlType.Allow));            
            // Shields the ACL from inheritance and drops inherited rules (second argument false),
            // so these three entries form the whole DACL.
            sec.SetAccessRuleProtection(true, false);
            return sec;
        }
    }
}
