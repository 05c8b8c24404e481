/*
 * Holds values read from session manager token claims; each property stays null when its claim is
 * absent.
 */
namespace Obrotro.DeliveryServices.Security.ObneZo.SessionManager
{
    using System;

    /// <summary>
    /// Container for session manager data. 
    /// </summary>
    public class SessionManagerData
    {
        public bool? IsPrelaunch { get; set; }

        public bool? DisableAutoLogoff { get; set; }

        public Guid? TenantId { get; set; }

        public string AnonymousUserId { get; set; }
    }
}
