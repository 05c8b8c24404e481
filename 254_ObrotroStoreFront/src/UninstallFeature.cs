/*
 * A PowerShell cmdlet that uninstalls a feature class identified by its package file name. It
 * matches installed classes by comparing file names with extensions removed, ignoring case, so
 * "CustomAuthentication" and "customauthentication.zip" find the same class. A named privileged
 * service is stopped before uninstalling and started again in a finally block. That restart
 * happens after success, after failure and when no class matches. Failures are logged and reported
 * as a non-terminating NotInstalled error.
 */
using System;
using System.IO;
using System.Linq;
using System.Management.Automation;

using Obrotro.DeliveryServices.Framework;
using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
using Obrotro.DeliveryServices.Framework.Utilities;

using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.Configuration;
using Obrotro.StoreFront.Properties;

using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront
{
    /// <summary>
    /// Removes (uninstalls) a StoreFront Feature
    /// </summary>
    [CmdletDescription("Un-install a StoreFront Feature", "Un-install a StoreFront feature that is not installed by default as part of a new deployment or when joining an existing server group.")]
    [CmdletExample(ExampleName = "Uninstall a custom feature", ExampleCommand = @"Uninstall-STFFeature -PackageName CustomAuthentication", ExampleRemarks = "Uninstalls the feature named 'CustomAuthentication'.")]
    [CmdletRelatedCmdlets(typeof(InstallFeature))]
    [Cmdlet(VerbsLifecycle.Uninstall, "STF" + Noun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.High)]
    public class UninstallFeature : Obrotro.StoreFront.ConfigurationManager.SDKCmdletBase
    {
        /// <summary>
        /// Combined with the Uninstall verb in the Cmdlet attribute, giving Uninstall-STFFeature.
        /// </summary>
        public const string Noun = "Feature";

        /// <summary>
        /// Gets or sets the file paths for feature packages to uninstall
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = @"Name of the feature to uninstall. The name of the feature is usually the same as the package")]
        [ValidateNotNullOrEmpty]
        public string PackageName
        {
            // May be given with or without an extension, because both sides of the match are
            // stripped of it.
            get; set;
        }

        /// <summary>
        /// Windows service stopped around the uninstall and always restarted afterwards.
        /// </summary>
        private static readonly string possibleDependantService = "ObrotroPrivilegedService";

        /// <summary>
        /// Performs the uninstall feature operation
        /// </summary>
        protected override void ProcessRecord()
        {
            // The tracer is disposed when the record finishes, including on error.
            using (CreateCmdletTracer(CmdletName))
            { 
            try
                {
                    // retrieve the class we are trying to remove.
                    var cls = FrameworkManagement.FrameworkController.FeatureClasses.FirstOrDefault(
                        cls1 => RemoveExtension(cls1.PackageFilename).Equals(RemoveExtension(PackageName), StringComparison.OrdinalIgnoreCase));

                    // With no match, the exception is caught below, and the finally block still
                    // starts the service even though it was never stopped.
                    if (cls == null)
                    {
                        throw new FeatureClassNotFoundException(PackageName);
                    }

                    ServiceUtilities.StopService(possibleDependantService); // This service fails to uninstall if it's running.
                    // The class is uninstalled by its Type, not by the name used to find it.
                    FrameworkManagement.FrameworkController.UninstallFeatureClass(cls.Type);
                }
                catch (Exception e)
                {
                    // The exception is logged before it is written as an error record.
                    LogException(e, 5, 2852);

                    // Wraps the failure in a localized message and keeps the original exception as
                    // the inner exception.
                    WriteError(new ErrorRecord(
                        new Exception(String.Format(Resources.UninstallFailure, e.Message), e),
                        e.GetType().FullName,
                        ErrorCategory.NotInstalled,
                        null));
                }
                finally
                {
                    // Runs on every path, so the service is started whether or not the uninstall
                    // succeeded.
                    ServiceUtilities.StartService(possibleDependantService);
                }
            }
        }

        /// <summary>
        /// Semi-special method to deal with fact console adds '.zip' to package filename.
        /// </summary>
        private static string RemoveExtension(string packageFile)
        {
            // Path.GetFileNameWithoutExtension also drops any directory, so C:\Packages\Custom.zip
            // gives "Custom". Only the last extension is removed, so "a.b.zip" gives "a.b".
            return Path.GetFileNameWithoutExtension(packageFile);
        }
    }
}
