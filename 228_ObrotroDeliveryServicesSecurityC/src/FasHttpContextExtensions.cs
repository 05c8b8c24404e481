#region

using System.Web;
using Obrotro.DeliveryServices.Authentication.Fas;

#endregion

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Fas
{
    /// <summary>
    ///   Extensions for manipulating Http Context objects related to the process of Trusted Authentication.
    /// </summary>
    public static class FasHttpContextExtensions
    {
        /// <summary>
        ///   The Fas logon evidence key name.
        /// </summary>
        public const string FasLogonEvidenceKeyName = @"Obrotro.DeliveryServices.Fas.LogonEvidence";

        /// <summary>
        ///   Sets the logon evidence.
        /// </summary>
        /// <param name="httpContext"> The http context. </param>
        /// <param name="logonEvidence"> The logon evidence. </param>
        public static void SetLogonEvidence(this HttpContextBase httpContext, LogonEvidence logonEvidence)
        {
            // The value is kept in the per-request Items collection, so it lasts only for the
            // current HTTP request, and a second call within that request replaces the first.
            httpContext.Items[FasLogonEvidenceKeyName] = logonEvidence;
        }

        /// <summary>
        ///   Gets the logon evidence.
        /// </summary>
        /// <param name="httpContext"> The http context. </param>
        /// <returns> </returns>
        public static LogonEvidence GetLogonEvidence(this HttpContextBase httpContext)
        {
            // This returns null both when the key was never set and when the stored value is not a
            // LogonEvidence, so callers cannot tell those two cases apart.
            return httpContext.Items.Contains(FasLogonEvidenceKeyName)
                       ? (httpContext.Items[FasLogonEvidenceKeyName] as LogonEvidence)
                       : null;
        }
    }
}
