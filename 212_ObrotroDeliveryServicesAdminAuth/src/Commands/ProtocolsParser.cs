/*
 * Turns PSObject output into AuthenticationProtocol objects sorted by DisplayOrder. Parse keeps
 * only PSObject items and maps each one through GetProtocol, which reads the flags, feature class
 * and dependency list directly from the object. GetProtocol then creates a localizer from the type
 * name the object carries and uses it for the display name and usage text. CompareProtocols puts
 * nulls first and otherwise orders by DisplayOrder difference.
 */
namespace Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Commands
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Admin.Authentication.Extensions.Interfaces;
    using Obrotro.DeliveryServices.Admin.Authentication.Model;
    using Obrotro.DeliveryServices.Framework.Feature;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    [Localizable(false)]
    public class ProtocolsParser : ParserBase
    {
        /// <summary>
        /// For example, DisplayOrder 1 against 4 gives -3, which places x first.
        /// </summary>
        public static int CompareProtocols(AuthenticationProtocol x, AuthenticationProtocol y)
        {
            if(x == null)
            {
                if(y != null)
                {
                    return -1;
                }

                return 0;
            }

            if(y == null)
            {
                return 1;
            }

            return x.DisplayOrder - y.DisplayOrder;
        }

        public static List<AuthenticationProtocol> Parse(IEnumerable<object> protocolPowerShellObjects)
        {
            if(protocolPowerShellObjects == null)
            {
                return null;
            }

            var protocols = new List<AuthenticationProtocol>();
            // Items that are not PSObject are dropped here, as in PackagesParser.
            protocols.AddRange(protocolPowerShellObjects.OfType<PSObject>().Select(GetProtocol));
            protocols.Sort(CompareProtocols);
            return protocols;
        }

        private static AuthenticationProtocol GetProtocol(PSObject psProtocol)
        {
            string protocolName = psProtocol.GetMemberValue("Choice").ToString();
            // The casts require DisplayInConsole to be a bool, Enabled to be a PSObject wrapping a
            // bool, and Dependencies to be an object array; any other shape throws.
            var protocol = new AuthenticationProtocol
                               {
                                   Display = (bool)psProtocol.GetMemberValue("DisplayInConsole"),
                                   Enabled = (bool)((PSObject)psProtocol.GetMemberValue("Enabled")).BaseObject,
                                   Dependencies = GetDependencies((object[])psProtocol.GetMemberValue("Dependencies")),
                                   FeatureClassId = psProtocol.GetMemberValue("FeatureClass").ToString(),
                                   ProtocolChoice = protocolName,
                                   DisplayOrder = int.Parse(psProtocol.GetMemberValue("DisplayOrder").ToString())
                               };

            string nameKey = psProtocol.GetMemberValue("NameKey").ToString();
            string localizer = psProtocol.GetMemberValue("Localizer").ToString();
            // Localization runs after the object is built because it needs this localizer. The
            // protocol choice is passed into the name lookup.
            IAuthenticationLocalizer localizerInstance = CreateLocalizerInstance(localizer);
            string usageInformationKey = psProtocol.GetStringMemberValue("UsageInformationKey");
            
            protocol.DisplayName = GetLocalizedString(nameKey, localizerInstance, protocolName);
            protocol.UsageInformation = GetLocalizedString(usageInformationKey, localizerInstance);

            return protocol;
        }

        private static IList<string> GetDependencies(IEnumerable<object> dependenciesPsObject)
        {
            // Each element must be a FeatureDependency. The dependent ids come out as strings in
            // input order.
            return dependenciesPsObject.Cast<FeatureDependency>().Select(dep => dep.DependentId.ToString()).ToList();
        }
    }
}
