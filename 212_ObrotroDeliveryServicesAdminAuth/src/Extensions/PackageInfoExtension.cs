/*
 * Converts package metadata (PackageInfo) into the Package model. The list overload maps each item
 * through the single-item ToPackage, drops nulls and sorts the result. Non-authentication packages
 * come first, then authentication packages ordered by display index. A package counts as an
 * authentication package when its Properties dictionary has authProtocol parsing as true; these
 * become AuthenticationPackage with localized display names, usage text and flags. Every package
 * gets identity, location, version and dependency lists from SetPackageProperties. Property
 * helpers turn missing or unparseable strings into empty, false or zero.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.Interfaces;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Commands;
using Obrotro.DeliveryServices.Framework.Install.ZipPackage;

namespace Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Extensions
{
    /// <summary>
    /// Defines the class to have extension methods to convert a Obrotro.DeliveryServices.Framework.Install.ZipPackage.PackageInfo object
    /// to Obrotro.DeliveryServices.Admin.Authentication.Model.Package
    /// </summary>
    public static class PackageInfoExtension
    {
        #region Constants

        /// <summary>
        /// Keys looked up in PackageInfo.Properties; every value is a string, parsed to bool or int
        /// where a field needs it.
        /// </summary>
        private const string PropertyKeyParentFeatureId = "parent";
        private const string PropertyKeyDirectDependencies = "directDependencies";
        private const string PropertyKeyIndirectDependencies = "indirectDependencies";
        private const string PropertyKeyIsAuthProtocol = "authProtocol";
        private const string PropertyKeyLocalizer = "authProtocolLocalizer";
        private const string PropertyKeyUsageInfoKey = "authProtocolUsageInformationKey";
        private const string PropertyKeyProtocolChoice = "protocolChoice";
        private const string PropertyKeyDisplayNameKey = "authProtocolDisplayNameKey";
        private const string PropertyKeyDisplayNameWithAccessModifierKey = "authProtocolDisplayNameWithAccessModifierKey";
        private const string PropertyKeyDeployedByDefault = "authProtocolDeployDefault";
        private const string PropertyKeyDisplayInConsole = "authProtocolConsoleDisplay";
        private const string PropertyKeyDisplayOrder = "authProtocolDisplayIndex";
        private const string PropertyKeyDomainRequired = "authProtocolDomainDependant";  

        #endregion

        /// <summary>
        /// Translate PackageInfo to AuthPackage object.
        /// </summary>
        /// <param name="packageInfo">packageInfo object to be translated</param>
        public static Package ToPackage(this PackageInfo packageInfo)
        {
            // A null item yields null, which the list overload filters out.
            if (packageInfo == null)
            {
                return null;
            }

            // Packages not flagged as authentication protocols get only the common fields.
            if (!IsAuthPackage(packageInfo))
            {
                return GetSimplePackage(packageInfo);
            }

            return GetAuthPackage(packageInfo);
        }

        /// <summary>
        /// Translate list of PackageInfos to List of AuthPackages objects.
        /// </summary>
        /// <param name="packageInfos">packageInfo list to be converted</param>
        /// <returns>list of AuthPackages</returns>
        public static List<Package> ToPackage(this IEnumerable<PackageInfo> packageInfos)
        {
            // A null sequence is treated as empty, so the returned list is never null.
            IEnumerable<PackageInfo> packages = packageInfos ?? new List<PackageInfo>();
            // The Where drops the nulls that ToPackage returns for null input items; non-null
            // items always convert to a package.
            var ret =
                !packages.Any() ? new List<Package>() :
                packages
                .Select(package => package.ToPackage())
                .Where(authPkg => authPkg != null)
                .ToList();

            // List.Sort is not stable, so items the comparer rates equal, such as two plain
            // packages or two with the same DisplayOrder, may come out in any relative order.
            ret.Sort(ComparePackages);

            return ret;
        }

        #region private

        private static AuthenticationPackage GetAuthPackage(PackageInfo packageInfo)
        {
            var package = new AuthenticationPackage();
            var properties = packageInfo.Properties;
            // Without Properties the package keeps its defaults, and no authentication-specific
            // field is set.
            if (properties != null)
            {
                string strLocalizerType = GetValue(properties, PropertyKeyLocalizer);
                string usageInfoKey = GetValue(properties, PropertyKeyUsageInfoKey);
                // One localizer serves all three localized strings; if it cannot be created, each
                // string falls back to its default.
                IAuthenticationLocalizer authLocalizer = CreateLocalizerInstance(strLocalizerType);
                // protocolChoice is stored as is and also serves as the fallback display name. The
                // access-modifier variant then falls back to that display name, so it must be
                // computed second. Example: with no localizer and protocolChoice X, both names
                // become X. IsSelected is false unless authProtocolDeployDefault parses as true.
                // Display is true when its key is absent.
                string protocolChoice = GetValue(properties, PropertyKeyProtocolChoice);
                package.ProtocolDisplayName = GetLocalizedString(GetValue(properties, PropertyKeyDisplayNameKey), authLocalizer, protocolChoice);
                package.ProtocolDisplayNameWithAccessModifier = GetLocalizedString(GetValue(properties, PropertyKeyDisplayNameWithAccessModifierKey), authLocalizer, package.ProtocolDisplayName);
                package.IsSelected = GetValueAsBool(properties, PropertyKeyDeployedByDefault);
                package.Display = GetValueAsBool(properties, PropertyKeyDisplayInConsole, true);
                package.ProtocolChoice = protocolChoice;
                package.DisplayOrder = GetValueAsInt(properties, PropertyKeyDisplayOrder);
                package.UsageInformation = GetLocalizedString(usageInfoKey, authLocalizer, null);
                package.RequiresDomain = GetValueAsBool(properties, PropertyKeyDomainRequired);
            }

            // Common fields are filled for authentication packages too, so they carry the same
            // identity and dependency data as a simple Package.
            SetPackageProperties(packageInfo, package);

            return package;
        }

        private static Package GetSimplePackage(PackageInfo packageInfo)
        {
            var package = new Package();
            SetPackageProperties(packageInfo, package);
            return package;
        }
        
        /// <summary>
        /// Fills the fields every package has. IsClassInstalled is true only when FeatureClass is
        /// non-null, and FileLocation must be non-null or reading its Name throws.
        /// </summary>
        private static void SetPackageProperties(PackageInfo packageInfo, Package package)
        {
            package.IsClassInstalled = packageInfo.FeatureClass != null;
            package.FeatureClassId = packageInfo.Identifier.ToString();
            package.Location = packageInfo.FileLocation.Name;
            package.Version = packageInfo.Version;
            package.Name = packageInfo.Title;

            var properties = packageInfo.Properties;
            // Without Properties, the parent id and both dependency lists keep their defaults.
            if (properties != null)
            {
                package.ParentFeatureClassId = GetValue(properties, PropertyKeyParentFeatureId);
                package.DirectDependencies = GetDependencies(GetValue(properties, PropertyKeyDirectDependencies));
                package.IndirectDependencies = GetDependencies(GetValue(properties, PropertyKeyIndirectDependencies));
            }
        }

        /// <summary>
        /// A missing key, or a value Boolean.TryParse cannot read, means not an authentication
        /// package.
        /// </summary>
        private static bool IsAuthPackage(PackageInfo packageInfo)
        {
            var isAuthPkg = false;
            if (packageInfo.Properties != null)
            {
                isAuthPkg = GetValueAsBool(packageInfo.Properties, PropertyKeyIsAuthProtocol);
            }
            return isAuthPkg;
        }

        #region Helper methods

        /// <summary>
        /// Same resolution as in ParserBase. An empty name, an unresolved type or a type not
        /// implementing IAuthenticationLocalizer gives null, while a type without a parameterless
        /// constructor makes CreateInstance throw.
        /// </summary>
        private static IAuthenticationLocalizer CreateLocalizerInstance(string authLocalizerTypeName)
        {
            if (string.IsNullOrEmpty(authLocalizerTypeName))
            {
                return null;
            }

            var authLocalizerType = Type.GetType(authLocalizerTypeName);
            if (authLocalizerType == null)
            {
                return null;
            }

            var localizer = Activator.CreateInstance(authLocalizerType) as IAuthenticationLocalizer;
            if (localizer == null)
            {
                return null;
            }

            return localizer;
        }

        /// <summary>
        /// Falls back to defaultValue only when the key is empty or there is no localizer;
        /// otherwise the localizer's result is used even if null.
        /// </summary>
        private static string GetLocalizedString(string key, IAuthenticationLocalizer authLocalizer, string defaultValue)
        {
            if (string.IsNullOrEmpty(key))
            {
                return defaultValue;
            }

            if (authLocalizer == null)
            {
                return defaultValue;
            }

            return authLocalizer.GetResource(key, CultureInfo.CurrentUICulture);
        }

        /// <summary>
        /// Parses a comma-separated property value into a list of feature ids.
        /// </summary>
        private static IList<string> GetDependencies(string packed)
        {
            var dependencies = new List<string>();

            // A missing key arrives here as String.Empty from GetValue, giving an empty list.
            if (!string.IsNullOrEmpty(packed))
            {
                // Splits on commas without trimming or removing empties: "a,b" gives a and b, "a,
                // b" gives a and " b", "a," gives a and an empty string.
                dependencies.AddRange(packed.Split(new [] {','}));
            }

            return dependencies;
        }

        /// <summary>
        /// Orders nulls first, then plain packages, then authentication packages by ascending
        /// DisplayOrder. Two plain packages compare equal.
        /// </summary>
        private static int ComparePackages(Package x, Package y)
        {
            if (x == null)
            {
                if (y != null)
                {
                    return -1;
                }

                return 0;
            }
            if (y == null)
            {
                return 1;
            }
            if (!(x is AuthenticationPackage) && !(y is AuthenticationPackage))
            {
                return 0;
            }
            if (x is AuthenticationPackage && !(y is AuthenticationPackage))
            {
                return 1;
            }
            if (!(x is AuthenticationPackage))
            {
                return -1;
            }

            var xAuth = (AuthenticationPackage)x;
            var yAuth = (AuthenticationPackage)y;

            // Example: display orders 3 and 1 return 2, so the first package sorts after the
            // second.
            return xAuth.DisplayOrder - yAuth.DisplayOrder;
        }

        /// <summary>
        /// A missing key yields String.Empty rather than null; a present key is returned with its
        /// stored value.
        /// </summary>
        private static string GetValue(IDictionary<string, string> properties, string lookUpKey)
        {
            string value;
            var isSuccessGet = properties.TryGetValue(lookUpKey, out value);
            if (!isSuccessGet)
            {
                return String.Empty;
            }

            return value;
        }

        /// <summary>
        /// A missing key gives defaultValue, while a present but unparseable value gives false
        /// whatever the default. Example: authProtocolConsoleDisplay absent gives true, set to yes
        /// gives false.
        /// </summary>
        private static bool GetValueAsBool(IDictionary<string, string> properties, string lookUpKey, bool defaultValue = false)
        {
            string value;
            bool boolValue;
            // Starts true so that the missing-key branch skips the reset to false below.
            bool parseResult = true;

            var isSuccessGet = properties.TryGetValue(lookUpKey, out value);
            if (isSuccessGet)
            {
                parseResult = Boolean.TryParse(value, out boolValue);
            }
            else
            {
                boolValue = defaultValue;
            }
            if (!parseResult)
            {
                boolValue = false;
            }
            return boolValue;
        }

        /// <summary>
        /// A missing key or unparseable text both give 0: "5" gives 5, "five" gives 0.
        /// </summary>
        private static int GetValueAsInt(IDictionary<string, string> properties, string lookUpKey)
        {
            string value;
            int intValue = 0;

            var isSuccessGet = properties.TryGetValue(lookUpKey, out value);
            if (!isSuccessGet)
            {
                return intValue;
            }
            // TryParse sets intValue to 0 on failure, so its return value need not be checked.
            Int32.TryParse(value, out intValue);
            return intValue;
        }
 
        #endregion

        #endregion
    }
}
