/*
 * A PowerShell cmdlet that installs feature packages from archive files. Input is either full file
 * paths or bare package names, which are resolved against the packages folder read from the
 * registry. Every resulting path is checked for existence before any install starts. Each package
 * is then installed unless a feature class with the same name, meaning the file name without its
 * extension, already exists. With PassThru, the feature class for each package is written to the
 * pipeline whether it was just installed or already present. Failures are logged and reported as a
 * non-terminating NotInstalled error.
 */
using System;
using System.IO;
using System.Linq;
using System.Management.Automation;

using Obrotro.DeliveryServices.Framework;
using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
using Obrotro.DeliveryServices.Framework.Install;
using ZipPackage = Obrotro.DeliveryServices.Framework.Install.ZipPackage;
using Obrotro.DeliveryServices.Framework.Utilities;

using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.Configuration;
using Obrotro.StoreFront.Properties;

using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront
{
    /// <summary>
    /// Installs a StoreFront Feature
    /// </summary>
    [CmdletDescription("Install a StoreFront feature", "Install a StoreFront feature that is not installed by default as part of a new deployment or when joining an existing server group.")]
    [CmdletExample(ExampleName = "Install a custom feature", ExampleCommand = @"Install-STFFeature -FileLocation C:\Files\CustomAuthentication.zip", ExampleRemarks = "Installs a custom feature named CustomAuthentication.zip.")]
    [CmdletRelatedCmdlets(typeof(UninstallFeature))]
    [Cmdlet(VerbsLifecycle.Install, "STF" + Noun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Medium)]
    public class InstallFeature : Obrotro.StoreFront.ConfigurationManager.SDKCmdletBase
    {
        /// <summary>
        /// Combined in the Cmdlet attribute with the Install verb, giving Install-STFFeature.
        /// </summary>
        public const string Noun = "Feature";

        /// <summary>
        /// Both parameter sets have a mandatory parameter, so a call supplies either PackageName or
        /// FileLocation.
        /// </summary>
        private const string ParameterSetNamePackage = "ParamSetPackage";
        /// <summary>
        /// Parameter set that takes full archive paths directly.
        /// </summary>
        private const string ParameterSetNameLocation = "ParamSetFileLocation";

        /// <summary>
        /// Gets or sets the file paths for feature packages to install
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, ParameterSetName = ParameterSetNameLocation, HelpMessage = "Path of the feature packages to install. StoreFront feature packages are compressed archives containing all the files and data required for a single feature.")]
        [ValidateNotNullOrEmpty]
        public string[] FileLocation
        {
            // In the package-name set this is overwritten by ProcessRecord with the resolved
            // paths, so the later loops always read this array.
            get; set;
        }

        /// <summary>
        /// Name of the package file to install from default folder
        /// </summary>
        [Parameter(Position = 2, Mandatory = true, ValueFromPipeline = false, ParameterSetName = ParameterSetNamePackage, HelpMessage = @"The name of the packages to install from the default StoreFront <install folder>\FeaturePackages.")]
        [ValidateNotNullOrEmpty]
        public string[] PackageName
        {
            // Bare names or names with an extension, resolved against the registry packages path.
            get; set;
        }

        /// <summary>
        /// Specifies whether or not the installed feature class object should be outputted
        /// </summary>
        [Parameter(Position = 3, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Output the installed feature class.")]
        public SwitchParameter PassThru
        {
            // When set, the feature class of every processed package is written as output.
            get; set;
        }

        /// <summary>
        /// Performs the install feature operation
        /// </summary>
        protected override void ProcessRecord()
        {
            // The tracer is disposed when the record finishes, including on error.
            using (CreateCmdletTracer(CmdletName))
            { 
                try
                {
                    // Form the file locations for the package names provided
                    if (ParameterSetName.Equals(ParameterSetNamePackage))
                    {
                        // Base folder for package names, read from the delivery services registry
                        // settings.
                        var packagePath = DSRegistry.GetRegistry().Path.PackagesPath;
                        // A name without an extension gets ".zip", so "CustomAuthentication"
                        // becomes packagePath\CustomAuthentication.zip. A name with any extension,
                        // such as "Custom.zip", is combined unchanged.
                        FileLocation = PackageName.Select(pkgName => Path.Combine(packagePath, Path.HasExtension(pkgName) ? pkgName : String.Format("{0}.zip", pkgName))).ToArray();
                    }

                    // Check if Packages exist
                    foreach (var file in FileLocation.Where(file => !File.Exists(file)))
                    {
                        // The first missing file throws and the catch below reports it, so within
                        // one record nothing is installed if any path is missing.
                        throw new FileNotFoundException(file);
                    }

                    // Install the packages
                    foreach (var pkg in FileLocation)
                    {
                        // For example, C:\Files\CustomAuthentication.zip gives
                        // "CustomAuthentication", which is compared with the installed class
                        // names.
                        var packageName = Path.GetFileNameWithoutExtension(pkg);

                        // Install the package if its not already installed
                        if (!FrameworkManagement.FrameworkController.FeatureClasses.Any(cls => cls.Name.Equals(packageName)))
                        {
                            FrameworkManagement.FrameworkController.InstallFeatureClassFromFile(pkg);
                        }
                        else
                        {
                            // An existing package is reported only as debug output, not as an
                            // error.
                            WriteDebug($"Package {packageName} already installed.");
                        }

                        // Is required for Install-STFRootWeb.
                        if (PassThru)
                        {
                            // Package info is rebuilt from the archive to get its identifier,
                            // which is then used to look up the class for output.
                            var packageInfo = ZipPackage.PackageInfo.BuildPackageInfo(new FileInfo(pkg), FrameworkManagement.FrameworkController);
                            WriteObject(FrameworkManagement.FrameworkController.GetClass(packageInfo.Identifier));
                        }
                    }
                }
                catch (Exception e)
                {
                    // The exception is logged before it is written as an error record.
                    LogException(e, 5, 2852);

                    // Wraps the failure in a localized message, keeps the original exception as
                    // the inner exception and uses NotInstalled as the category.
                    WriteError(new ErrorRecord(new Exception(string.Format(Resources.InstallFailure, e.Message), e), e.GetType().FullName, ErrorCategory.NotInstalled, null));
                }
            }
        }
    }
}
