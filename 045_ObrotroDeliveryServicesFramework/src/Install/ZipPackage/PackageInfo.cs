using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.IO.Packaging;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Interfaces;
using Obrotro.DeliveryServices.Framework.Utilities;

namespace Obrotro.DeliveryServices.Framework.Install.ZipPackage
{
    /// <summary>
    /// Basic information about the package
    /// </summary>
    public class PackageInfo
    {
        /// <summary>
        /// Key used for the property cloudDeploy
        /// </summary>
        public const string CloudToggleKey = "cloudDeploy";

        /// <summary>
        /// Key used for the property onpremDeploy
        /// </summary>
        public const string OnPremToggleKey = "onpremDeploy";

        /// <summary>
        /// Key used for the property parent
        /// </summary>
        public const string ParentPropertyKey = "parent";

        /// <summary>
        /// Key used for the property directDependencies
        /// </summary>
        public const string DirectDependenciesKey = "directDependencies";

        /// <summary>
        /// Key used for the property indirectDependencies
        /// </summary>
        public const string IndirectDependenciesKey = "indirectDependencies";

        /// <summary>
        /// Property separator
        /// </summary>
        public const string PropertySeparator = ";";

        /// <summary>
        /// Key/value separator    
        /// </summary>
        public const string PropertyKeySeparator = "=";

        /// <summary>
        /// Value separator
        /// </summary>
        public const string PropertyValueSeparator = ",";

        /// <summary>
        /// Identifier of the package (equals to the identifier of the feature)
        /// </summary>
        public Guid Identifier { get; set; }

        /// <summary>
        /// Path to the file
        /// </summary>
        public FileInfo FileLocation { get; set; }

        /// <summary>
        /// Feature title obtained from the contents of the package
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Feature version obtained from the contents of the package
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// FeatureClass object obtained from adding the feature to the framework. Only set during installation (will be null otherwise).
        /// </summary>
        public FeatureClass FeatureClass { get; set; }

        /// <summary>
        /// Identifier of the parent (Guid.Empty if the package is not parented)
        /// </summary>
        public Guid ParentIdentifier { get; set; }

        /// <summary>
        /// Direct and indirect dependencies the feature has. 
        /// </summary>
        public IList<FeatureDependency> Dependencies { get; set; }

        /// <summary>
        /// Extra properties embedded inside the feature metadata for the <see cref="ZipPackage"/>
        /// </summary>
        public IDictionary<string, string> Properties { get; set; }

        /// <summary>
        /// Extracts package information from <paramref name="packageFileInfo"/>.
        /// </summary>
        /// <remarks>If the feature is currently installed, the package information returned will also contain the feature's class information.
        /// If the operation fails or the feature is not installed <code>FeatureClass</code> will be <c>null</c>. </remarks>
        /// <param name="packageFileInfo">File name to fetch information from</param>
        /// <param name="frameworkController">Instance of the framework controller</param>
        /// <returns>Instance of PackageInfo class with package's information. <c>null</c> if <paramref name="packageFileInfo"/> is not a valid package</returns>
        public static PackageInfo BuildPackageInfo(FileInfo packageFileInfo, IFrameworkController frameworkController)
        {
            // Null arguments throw, but a missing file returns null. Any exception from
            // Package.Open, such as one for a file that is not a valid package, is not caught and
            // reaches the caller.
            if (packageFileInfo == null)
            {
                throw new ArgumentNullException("packageFileInfo");
            }

            if (frameworkController == null)
            {
                throw new ArgumentNullException("frameworkController");
            }

            if (!packageFileInfo.Exists)
            {
                System.Diagnostics.Trace.WriteLine(String.Format("[PackageInfo::BuildPackageInfo] File not found: {0}", packageFileInfo.Name));
                return null;
            }

            System.Diagnostics.Trace.WriteLine(String.Format("[PackageInfo::BuildPackageInfo] File: {0}", packageFileInfo.Name));

            using (Package package = Package.Open(packageFileInfo.FullName, FileMode.Open, FileAccess.Read))
            {
                // Empty or missing keywords give a null dictionary, and GetParent and
                // GetDependencies both accept that.
                IDictionary<string, string> properties = BuildDictionaryFromKeywords(package.PackageProperties.Keywords);
                Guid parentIdentifier = GetParent(properties);
                IList<FeatureDependency> dependencies = GetDependencies(properties);

                // Initializers run in the order written, so the controller is queried before
                // Identifier is parsed. A missing or non-GUID identifier still makes new Guid
                // throw. The package is closed on return, and the result keeps no reference to it.
                return new PackageInfo
                {
                    Dependencies = dependencies,
                    FeatureClass = FindFeatureClass(frameworkController, package.PackageProperties.Identifier),
                    FileLocation = packageFileInfo,
                    Identifier = new Guid(package.PackageProperties.Identifier),
                    ParentIdentifier = parentIdentifier,
                    Properties = properties,
                    Title = package.PackageProperties.Title,
                    Version = package.PackageProperties.Version
                };
            }
        }

        /// <summary>
        /// Verifies if the given feature is set to be installed/upgraded on the current platform.
        /// </summary>
        /// <param name="packageInfo">Package information</param>
        /// <returns><c>true</c> if the feature is toggled off on the current platform, <c>false</c> otherwise.</returns>
        public static bool IsPackageToggledOff(PackageInfo packageInfo)
        {
            // A FeatureToggleName property decides alone. Otherwise only the key for the current
            // platform, cloudDeploy or onpremDeploy, is read. A missing key or an empty value
            // means not toggled off.
            string featureToggleName;
            var featureToggleState = new FeatureToggle.FeatureToggleState();

            // Keys built by BuildDictionaryFromKeywords compare case-sensitively, so
            // FeatureToggleName must match exactly.
            if (packageInfo.Properties != null && packageInfo.Properties.TryGetValue("FeatureToggleName", out featureToggleName))
            {
                return !featureToggleState.IsEnabled(featureToggleName);
            }

            if (ServerInfo.LocalServer.IsCloudServer)
            {
                string cloudToggleValue;
                if (packageInfo.Properties != null && packageInfo.Properties.TryGetValue(CloudToggleKey, out cloudToggleValue))
                {
                    if (String.IsNullOrEmpty(cloudToggleValue))
                    {
                        return false;
                    }

                    // Convert.ToBoolean accepts True or False in any case, with surrounding
                    // spaces. Any other text throws FormatException.
                    return !Convert.ToBoolean(cloudToggleValue);
                }
            }
            else
            {
                string onpremToggleValue;
                if (packageInfo.Properties != null && packageInfo.Properties.TryGetValue(OnPremToggleKey, out onpremToggleValue))
                {
                    if (String.IsNullOrEmpty(onpremToggleValue))
                    {
                        return false;
                    }

                    return !Convert.ToBoolean(onpremToggleValue);
                }
            }

            return false;
        }

        /// <summary>
        /// Fetches the parent identifier from the property bag.
        /// </summary>
        /// <param name="properties">Properties dictionary</param>
        /// <returns>Parent's identifier (<see cref="Guid.Empty"/> if not specified)</returns>
        private static Guid GetParent(IDictionary<string, string> properties)
        {
            if (properties == null || !properties.ContainsKey(ParentPropertyKey))
            {
                return Guid.Empty;
            }

            // A parent value that is not a GUID string throws FormatException.
            return new Guid(properties[ParentPropertyKey]);
        }

        /// <summary>
        /// Fetches the dependencies from the property bag.
        /// </summary>
        /// <param name="properties">Properties dictionary</param>
        /// <returns>A list with the dependencies (empty list if none specified)</returns>
        private static IList<FeatureDependency> GetDependencies(IDictionary<string, string> properties)
        {
            var dependencies = new List<FeatureDependency>();
            if (properties != null)
            {
                if (properties.ContainsKey(DirectDependenciesKey))
                {
                    // Values are comma-separated with empty entries dropped, e.g. g1,,g2, gives
                    // two direct dependencies. Each entry must parse as a GUID or the call throws.
                    // Direct entries come first, and an id present in both lists appears twice.
                    string[] directs = properties[DirectDependenciesKey].Split(new [] {PropertyValueSeparator}, StringSplitOptions.RemoveEmptyEntries);
                    dependencies.AddRange(directs.Select(dependency => new FeatureDependency {DependentId = new Guid(dependency), IsDirect = true}));
                }

                if (properties.ContainsKey(IndirectDependenciesKey))
                {
                    string[] indirects = properties[IndirectDependenciesKey].Split(new[] { PropertyValueSeparator }, StringSplitOptions.RemoveEmptyEntries);
                    dependencies.AddRange(indirects.Select(dependency => new FeatureDependency {DependentId = new Guid(dependency), IsDirect = false}));
                }
            }

            return dependencies;
        }

        /// <summary>
        /// Find the current FeatureClass with aid of the framework controller. 
        /// </summary>
        /// <remarks>This operation will only succeed if the feature is already installed. If it is new, it will returned <c>null</c></remarks>
        /// <param name="frameworkController">Framework controller</param>
        /// <param name="featureId">Feature identified</param>
        /// <returns>FeatureClass object with the information about the feature class</returns>
        private static FeatureClass FindFeatureClass(IFrameworkController frameworkController, string featureId)
        {
            // An empty identifier returns null without asking the controller.
            if (String.IsNullOrEmpty(featureId))
            {
                return null;
            }
            return frameworkController.GetClass(new Guid(featureId));
        }

        /// <summary>
        /// Builds the dictionary with all key/value pairs on a given string (separated by the property <code>PropertySeparator</code>.
        /// </summary>
        /// <param name="packageKeywords">String with key-value pairs</param>
        /// <returns>IDictionary object with all key/value pairs in <paramref name="packageKeywords"/>. <c>null</c> if the string is empty.</returns>
        private static IDictionary<string, string> BuildDictionaryFromKeywords(string packageKeywords)
        {
            if (string.IsNullOrEmpty(packageKeywords))
            {
                return null;
            }

            // Keywords look like parent=g1;directDependencies=g2,g3;cloudDeploy=true. Entries are
            // split on ; and then on =, dropping empty pieces, so a==b still gives a→b while a=b=c
            // and =b are skipped. Keys and values are not trimmed and compare case-sensitively. A
            // repeated key makes ToDictionary throw ArgumentException. Text with no valid pair
            // gives an empty dictionary, not null.
            string[] parts = packageKeywords.Split(new[] { PropertySeparator }, StringSplitOptions.RemoveEmptyEntries);
            return parts.Select(keyword => keyword.Split(new[] { PropertyKeySeparator }, StringSplitOptions.RemoveEmptyEntries))
                .Where(parts2 => parts2.Length == 2 && !string.IsNullOrEmpty(parts2[0]) && !string.IsNullOrEmpty(parts2[1]))
                .ToDictionary(parts2 => parts2[0], parts2 => parts2[1]);
        }
    }
}
