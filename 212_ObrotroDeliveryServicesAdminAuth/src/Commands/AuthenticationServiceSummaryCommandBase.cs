/*
 * Base for commands whose cmdlet output describes an authentication site. Subclasses supply the
 * cmdlet name and SetResult, and call CreateSummary on each returned PSObject to map its members
 * into an AuthenticationSiteSummary. String, bool and certificate members are read through
 * PowerShellObjectUtils, and certificates are wrapped in Certificate only when present. Protocols
 * go through ProtocolsParser, and merchandising server URLs are converted to strings and appended
 * to the summary's list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Certificates;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Commands
{
    [Localizable(false)]
    public abstract class AuthenticationServiceSummaryCommandBase : PowerShellCommandBase, IPowerShellCommand
    {
        #region IPowerShellCommand Members

        public abstract string CommandText { get; }
        public abstract void SetResult(Collection<PSObject> results);

        #endregion

        #region Protected Methods

        protected AuthenticationSiteSummary CreateSummary(PSObject psObject)
        {
            // Both certificates are read up front so each can be checked for null before wrapping;
            // a missing certificate leaves the matching summary property null.
            var iisCert = PowerShellObjectUtils.GetCertificateMemberValue(psObject, "IISCertificate");
            var tokenCert = PowerShellObjectUtils.GetCertificateMemberValue(psObject, "ServiceTokenCertificate");

            AuthenticationSiteSummary summary = new AuthenticationSiteSummary
            {
                Url = PowerShellObjectUtils.GetStringMemberValue(psObject, "Url") ,
                ServiceTokenIssuerUrl = PowerShellObjectUtils.GetStringMemberValue(psObject, "TokenIssuerUrl"),
                IISSiteDetails = IISUtils.GetIISSiteDetails(psObject),
                ServiceId = PowerShellObjectUtils.GetStringMemberValue(psObject, "ServiceId"),
                ServiceTokenCertificate = tokenCert != null ? new Certificate(tokenCert) : null,
                ServiceTokenCertificateId = PowerShellObjectUtils.GetStringMemberValue(psObject, "ServiceTokenCertificateId"),
                IISCertificate = iisCert != null ? new Certificate(iisCert) : null,
                Protocols = GetProtocols(psObject),
                UseHttps = PowerShellObjectUtils.GetBoolMemberValue(psObject, "UseHttps"),
            };

            // AddRange is called on the list the summary already holds rather than assigning a new
            // one, so that list must be non-null after construction.
            summary.MerchandisingServers.AddRange(GetMerchandisingServers(psObject));

            return summary;
        }

        private static List<AuthenticationProtocol> GetProtocols(PSObject psObject)
        {
            // The Protocols member is cast directly to object[]; a value of any other array or
            // element type throws InvalidCastException.
            return ProtocolsParser.Parse((object[])PowerShellObjectUtils.GetMemberValue(psObject, "Protocols"));
        }

        private static IEnumerable<string> GetMerchandisingServers(PSObject psObject)
        {
            object[] servers = (object[])PowerShellObjectUtils.GetMemberValue(psObject, "MerchandisingServerUrls");
            // Each entry is turned into text with ToString, keeping input order: an array of two
            // URL values yields two strings. A null array or a null entry throws here.
            return servers.ToList().Select(server => server.ToString()).ToList();
        }

        #endregion
    }
}
