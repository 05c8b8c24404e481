/*
 * Implements Get-STFPackage, which lists the feature packages stored as zip files in the
 * registry's packages folder and writes one PackageInfo per package. A public static list,
 * cannedPackages, can take the place of the disk scan: when it is set, it is written as it stands
 * and the disk is not read. Otherwise BuildPackages builds metadata for each zip through the
 * framework controller and drops the packages that PackageInfo reports as toggled off.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Install.ZipPackage;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront
{
    [CmdletDescription("Get the details of the Storefront packages on the system",
        "Get the details of the Storefront packages on the system. This includes, the package location, exposed properties and Feature class details.")]
    [CmdletExample(ExampleName = "Get all feature packages", ExampleCommand = "Get-STFPackage",
        ExampleRemarks = "Get all on disk feature packages.", ExampleOutput =
            "Identifier       : f604acd2-dba2-4ea9-9f30-b12a5fdfad32\r\nFileLocation     : AGDiscover.zip\r\nTitle            : AGDiscover\r\nVersion          : 3.5.0.0\r\nFeatureClass     : Obrotro.DeliveryServices.Framework.Feature.FeatureClass\r\nParentIdentifier : 1a6f66d6-1128-4c79-ad96-a7a0589f2d58\r\nDependencies     : {}\r\nProperties       : {[parent, 1a6f66d6-1128-4c79-ad96-a7a0589f2d58]}\r\n\r\nIdentifier       : 3722c484-d4a6-4bc1-84a6-270d74f9704a\r\nFileLocation     : AnonymousStore.zip\r\nTitle            : AnonymousStore\r\nVersion          : 3.5.0.0\r\nFeatureClass     : Obrotro.DeliveryServices.Framework.Feature.FeatureClass\r\nParentIdentifier : 5af80ac4-488f-43bb-a162-3cfef90ea5ff\r\nDependencies     : {}\r\nProperties       : {[parent, 5af80ac4-488f-43bb-a162-3cfef90ea5ff]}\r\n...")]
    [Cmdlet(VerbsCommon.Get, "STFPackage",
        SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.None)]
    [OutputType(typeof(PackageInfo))]
    public class GetPackage : SDKCmdletBase
    {
        private const string Noun = "Package";

        /// <summary>
        /// Because the field is static and public, any code in the same process can set it. It then
        /// applies to every later invocation of this cmdlet until it is set back to null.
        /// </summary>
        public static IList<PackageInfo> cannedPackages;

        protected override void ProcessRecord()
        {
            try
            {
                DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord", CmdletName));
                            
                if (cannedPackages != null)
                {
                    // Passing true for enumeration writes each list item as its own pipeline
                    // object. The early return also means the completion trace is not written on
                    // this path.
                    WriteObject(cannedPackages, true); 
                    return;
                }
                else
                {
                    WriteObject(BuildPackages(DSRegistry.GetRegistry()), true);
                }

                DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord completed", CmdletName));
            }
            catch (Exception e)
            {
                LogException(e, 5, 2852, false);
                WriteError(new ErrorRecord(
                        new Exception(String.Format(Properties.Resources.GetPackagesError, e.Message), e),
                        e.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }

        /// <summary>
        /// Get the packages on the disk and pull out the meta data.
        /// </summary>
        /// <returns></returns>
        private IList<PackageInfo> BuildPackages(DSRegistry dsRegistry)
        {
            DSPath dsPath = dsRegistry.Path;
            // GetFiles with only a pattern searches just the top level of PackagesPath. A missing
            // folder makes it throw, and that exception lands in ProcessRecord's catch.
            var diskPackages = new DirectoryInfo(dsPath.PackagesPath);
            // Building and filtering are both done per file. ToList forces them to run here, so an
            // exception from BuildPackageInfo surfaces inside ProcessRecord's try before anything
            // is written.
            var packages = diskPackages.GetFiles("*.zip").
                    Select(zipFile => PackageInfo.BuildPackageInfo(zipFile, FrameworkManagement.FrameworkController)).Where(pkg => !PackageInfo.IsPackageToggledOff(pkg)).ToList();
                return packages;
        }
    }
}
