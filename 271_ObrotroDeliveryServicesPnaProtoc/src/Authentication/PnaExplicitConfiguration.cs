/*
 * Carries explicit-logon settings. Authenticator consults HideAccountErrors to decide whether
 * failure reasons are passed through.
 */
using Obrotro.DeliveryServices.PnaProtocol.Resources.Configuration;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources.Authentication
{
    internal class PnaExplicitConfiguration
    {
        public bool HideAccountErrors { get; set; }
        public bool RequireAccountSIDs { get; set; }
        public ChangePasswordAllowedValue AllowUserPasswordChange { get; set; }
    }
}
