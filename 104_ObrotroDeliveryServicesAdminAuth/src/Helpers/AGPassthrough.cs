/*
 * Binds the shared protocol helper to one fixed feature class id. The check and ensure calls pass
 * that id through, and the returned predicate matches protocols whose id equals it, ignoring case.
 */
using System;

namespace Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Interfaces.Helpers
{
    using System.ComponentModel;
    using Model;
    using Utils.IIS;

    [Localizable(false)]
    public static class AGPassthrough
    {
        /// <summary>
        /// Comparisons against this id ignore case, so a protocol that reports it in upper case
        /// still matches.
        /// </summary>
        public static readonly string FeatureClassId = "eb6311c8-3627-4df4-9b22-df66ebbbb492";

        public static bool IsDeployedAndEnabled(IISSiteDetails iisSiteDetails)
        {
            return AuthenticationProtocolHelper.IsDeployedAndEnabled(iisSiteDetails, FeatureClassId);
        }

        public static void EnsureDeployedAndEnabled(AuthenticationSiteSummary authSummary)
        {
            AuthenticationProtocolHelper.EnsureIsDeployedAndEnabled(authSummary, FeatureClassId);
        }
        
        public static Func<AuthenticationProtocol, bool> IsAGPassthroughProtocol()
        {
            return (protocol) => String.Compare(FeatureClassId, protocol.FeatureClassId, StringComparison.OrdinalIgnoreCase) == 0;
        }
    }
}
