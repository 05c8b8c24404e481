/*
 * Reads the identity and ticketing service addresses from the local machine registry. It always
 * uses the 64-bit view, so a 32-bit process reads the same key as a 64-bit one. A missing key
 * gives settings with both locations null.
 */
using Obrotro.DeliveryServices.Authentication.Cloud.Configuration;

using Microsoft.Win32;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.IdentityService
{
    public class IdentityServiceSettingsRegistryFactory
    {
        private const string IdentityRegistryKey = @"SOFTWARE\Obrotro\Identity\Cws";

        public static IdentityServiceSettings Create()
        {
            using (var registryModel64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            {
                using (var identityRegistryKey = registryModel64.OpenSubKey(IdentityRegistryKey))
                {
                    return new IdentityServiceSettings
                    {
                        Location = identityRegistryKey != null ? (string)identityRegistryKey.GetValue("IdentityUri") : null,
                        TicketingServiceLocation = identityRegistryKey != null ? (string)identityRegistryKey.GetValue("TicketingUri") : null,
                    };
                }
            }
        }
    }
}
