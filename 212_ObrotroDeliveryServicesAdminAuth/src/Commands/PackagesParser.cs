/*
 * Turns PSObject output into Package model objects. Parse keeps only PSObject items, and
 * GetPackage reads each object's IsAuthPackage flag to build either a plain Package or an
 * AuthenticationPackage; both paths end in SetPackageProperties, which fills the shared fields.
 * Authentication packages also get display names and usage text resolved through a localizer
 * created from the type name the object carries. The list is then sorted with ComparePackages,
 * which puts plain packages first and authentication packages after them in DisplayOrder.
 */
namespace Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Commands
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Admin.Authentication.Extensions.Interfaces;
    using Obrotro.DeliveryServices.Admin.Authentication.Model;
    using Obrotro.DeliveryServices.Framework.Install.ZipPackage;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    [Localizable(false)]
    public class PackagesParser : ParserBase
    {
        /// <summary>
        /// Member names looked up by exact string on every package PSObject.
        /// </summary>
        public const string PackagePropertyIdentifier = "Identifier";
        public const string PackagePropertyName = "Name";
        public const string PackagePropertyLocation = "Location";
        public const string PackagePropertyVersion = "Version";
        public const string PackagePropertyIsClassInstalled = "IsClassInstalled";
        public const string PackagePropertyParentFeatureId = "ParentFeatureId";
        public const string PackagePropertyDirectDependencies = "DirectDependencies";
        public const string PackagePropertyIndirectDependencies = "IndirectDependencies";

        /// <summary>
        /// Extra member names, read only for objects whose IsAuthPackage flag is true.
        /// </summary>
        public const string AuthPackagePropertyProtocolChoice = "ProtocolChoice";
        public const string AuthPackagePropertyLocalizerTypeName = "Localizer";
        public const string AuthPackagePropertyDisplayNameKey = "DisplayNameKey";
        public const string AuthPackagePropertyDisplayNameWithAccessModifierKey = "DisplayNameWithAccessModifierKey";
        public const string AuthPackagePropertyUsageInformationKey = "UsageInformationKey";
        public const string AuthPackagePropertyIsSelectedByDefault = "SelectedByDefault";
        public const string AuthPackagePropertyDisplayInConsole = "DisplayInConsole";
        public const string AuthPackagePropertyDisplayIndex = "DisplayIndex";
        public const string AuthProtocolDomainDependant = "DomainDependant";
        
        /// <summary>
        /// Nulls sort before non-null packages, and plain packages sort before authentication
        /// packages. Two plain packages compare equal, and two authentication packages compare by
        /// the difference of their DisplayOrder values: for example, 5 against 2 returns 3, which
        /// places x after y.
        /// </summary>
        public static int ComparePackages(Package x, Package y)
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

            if(!(x is AuthenticationPackage) && !(y is AuthenticationPackage))
            {
                return 0;
            }

            if((x is AuthenticationPackage) && !(y is AuthenticationPackage))
            {
                return 1;
            }

            if(!(x is AuthenticationPackage))
            {
                // x is not authentication package, but y is an authentication package
                return -1;
            }
            
            return ((AuthenticationPackage)x).DisplayOrder - ((AuthenticationPackage)y).DisplayOrder;
        }

        public static List<Package> Parse(IEnumerable<object> packagePowerShellObjects)
        {
            if(packagePowerShellObjects == null)
            {
                return null;
            }

            var packages = new List<Package>();
            // OfType silently drops items that are not PSObject, so the result can be shorter than
            // the input.
            packages.AddRange(packagePowerShellObjects.OfType<PSObject>().Select(GetPackage));
            // List.Sort is not stable, so plain packages, which all compare equal, may end up in
            // any order relative to each other.
            packages.Sort(ComparePackages);
            return packages;
        }

        public static List<PackageInfo> Parse(List<PackageInfo> packages)
        {
            var result = new List<PackageInfo>();
            return result;
        }

        private static Package GetPackage(PSObject psPackage)
        {
            // The flag only chooses which builder runs; both builders finish in
            // SetPackageProperties, so the common fields are filled the same way.
            bool isAuthPackage = psPackage.GetBoolMemberValue("IsAuthPackage");
            return isAuthPackage ? GetAuthPackage(psPackage) : GetSimplePackage(psPackage);
        }

        private static Package GetSimplePackage(PSObject psPackage)
        {
            var package = new Package();
            SetPackageProperties(package, psPackage);
            return package;
        }

        private static AuthenticationPackage GetAuthPackage(PSObject psPackage)
        {
            // The localizer is created first because all three localized strings below resolve
            // their keys through it.
            string localizerTypeName = psPackage.GetMemberValue(AuthPackagePropertyLocalizerTypeName).ToString();
            IAuthenticationLocalizer localizer = CreateLocalizerInstance(localizerTypeName);

            string displayNameKey = psPackage.GetMemberValue(AuthPackagePropertyDisplayNameKey).ToString();
            string choice = psPackage.GetMemberValue(AuthPackagePropertyProtocolChoice).ToString();
            // Read with GetStringMemberValue, unlike the keys around it, which call ToString on
            // the raw member value.
            string usageInformationKey = psPackage.GetStringMemberValue(AuthPackagePropertyUsageInformationKey);
            string displayName = GetLocalizedString(displayNameKey, localizer, choice);
            bool domainDependant = psPackage.GetBoolMemberValue(AuthProtocolDomainDependant);
            // Resolved after displayName because that value is passed in as the extra argument
            // here, just as the protocol choice is for displayName.
            string displayNameWithAccessModifier = GetLocalizedString(
                psPackage.GetMemberValue(AuthPackagePropertyDisplayNameWithAccessModifierKey).ToString(), 
                localizer, 
                displayName);

            // DisplayIndex is parsed from its string form, so a member value of "3" gives
            // DisplayOrder 3 and sets the package's place in the sort; a non-numeric value throws
            // FormatException.
            var package = new AuthenticationPackage
                              {
                                  ProtocolDisplayName = displayName,
                                  ProtocolDisplayNameWithAccessModifier = displayNameWithAccessModifier,
                                  IsSelected = psPackage.GetBoolMemberValue(AuthPackagePropertyIsSelectedByDefault),
                                  Display = psPackage.GetBoolMemberValue(AuthPackagePropertyDisplayInConsole),
                                  ProtocolChoice = choice,
                                  DisplayOrder = int.Parse(psPackage.GetMemberValue(AuthPackagePropertyDisplayIndex).ToString()),
                                  UsageInformation = GetLocalizedString(usageInformationKey, localizer),
                                  RequiresDomain = domainDependant
                              };

            // The shared fields are set after the authentication-specific ones, using the same
            // helper that fills plain packages.
            SetPackageProperties(package, psPackage);
            return package;
        }

        /// <summary>
        /// Fills the fields that every package has. The two dependency lists arrive as
        /// comma-separated strings and are unpacked by GetDependencies.
        /// </summary>
        private static void SetPackageProperties(Package package, PSObject psPackage)
        {
            package.FeatureClassId = psPackage.GetMemberValue(PackagePropertyIdentifier).ToString();
            package.Name = psPackage.GetMemberValue(PackagePropertyName).ToString();
            package.Location = psPackage.GetMemberValue(PackagePropertyLocation).ToString();
            package.Version = psPackage.GetMemberValue(PackagePropertyVersion).ToString();
            package.IsClassInstalled = psPackage.GetBoolMemberValue(PackagePropertyIsClassInstalled);
            package.ParentFeatureClassId = psPackage.GetStringMemberValue(PackagePropertyParentFeatureId);
            package.DirectDependencies = GetDependencies(psPackage.GetMemberValue(PackagePropertyDirectDependencies).ToString());
            package.IndirectDependencies = GetDependencies(psPackage.GetMemberValue(PackagePropertyIndirectDependencies).ToString());
        }

        /// <summary>
        /// Splits on commas without trimming or dropping empty entries. For example, "a,b" gives
        /// ["a","b"], "a, b" gives ["a"," b"], and a null or empty string gives an empty list.
        /// </summary>
        private static IList<string> GetDependencies(string packed)
        {
            var dependencies = new List<string>();
            if(!string.IsNullOrEmpty(packed))
            {
                dependencies.AddRange(packed.Split(','));
            }

            return dependencies;
        }
    }
}
