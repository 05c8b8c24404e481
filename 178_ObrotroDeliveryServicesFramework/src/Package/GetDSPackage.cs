/*
 * Lists the zip packages in the configured packages folder as PackageInfo objects and leaves out
 * any that PackageInfo reports as toggled off. ProcessRecord gets the registry and passes it to
 * BuildPackages, which reads the packages path and framework controller from it and builds one
 * PackageInfo per zip file. Any failure along the way produces a warning followed by a
 * non-terminating error.
 */
namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Package
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Framework.Administration.Properties;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.FileSystem;
    using Obrotro.DeliveryServices.Framework.Install;
    using Obrotro.DeliveryServices.Framework.Install.ZipPackage;

    /// <summary>
    /// Get Dinamycsites packages
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "DSPackage", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Medium)]
    public class GetDsPackage : DSCmdletBase
    {
        private const string Noun = "DSPackage";

        protected override void ProcessRecord()
        {
            try
            {              
                // Passing true enumerates the list, so each PackageInfo goes down the pipeline as
                // its own object rather than as one collection.
                this.WriteObject(BuildPackages(DSRegistry.GetRegistry()), true);
            }
            catch (Exception e)
            {
                // The resource warning comes before the error record, which carries the actual
                // exception.
                this.WriteWarning(Resources.GetPackageFile);
                var err = new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null);
                this.WriteError(err);
            }
        }

        private static IList<PackageInfo> BuildPackages(DSRegistry dsRegistry)
        {
            var dsPath = dsRegistry.Path;
            var frameworkController = dsRegistry.FrameworkController;

            // GetFiles with a pattern and no search option reads only the top level of the folder,
            // so zips in subfolders are ignored.
            var directoryInfo = new DirectoryInfo(dsPath.PackagesPath);
            return
                directoryInfo.GetFiles("*.zip")
                    .Select(zipFile => PackageInfo.BuildPackageInfo(zipFile, frameworkController))
                    .Where(pkg => !PackageInfo.IsPackageToggledOff(pkg))
                    .ToList();
        }        
    }
}
