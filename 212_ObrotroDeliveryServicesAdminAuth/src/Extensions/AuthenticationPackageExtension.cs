using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Commands;

namespace Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Extensions
{
    /// <summary>
    /// Turns the packages matched to a service's protocol choices into its protocols: a package's
    /// IsSelected holds whether its choice is enabled. Choices without a package (null) are left out.
    /// </summary>
    public static class AuthenticationPackageExtension
    {
        public static IList<AuthenticationProtocol> ToAuthenticationProtocol(this IEnumerable<AuthenticationPackage> packages)
        {
            var protocols = packages.Where(package => package != null).Select(package => new AuthenticationProtocol
            {
                FeatureClassId = package.FeatureClassId,
                ProtocolChoice = package.ProtocolChoice,
                Enabled = package.IsSelected,
                DisplayName = package.ProtocolDisplayName,
                UsageInformation = package.UsageInformation,
                Display = package.Display,
                DisplayOrder = package.DisplayOrder,
                Dependencies = package.Dependencies
            }).ToList();
            protocols.Sort(ProtocolsParser.CompareProtocols);
            return protocols;
        }
    }
}
