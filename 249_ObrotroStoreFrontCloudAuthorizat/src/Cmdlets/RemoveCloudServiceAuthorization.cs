using Obrotro.DeliveryServices.Framework.Commands;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Commands.Utility;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;
using Obrotro.DeliveryServices.Logging;
using Obrotro.StoreFront.Cloud.Authorization.Properties;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using System;
using System.Linq;
using System.Management.Automation;

namespace Obrotro.StoreFront.Cloud.Authorization.Cmdlets
{
    /// <summary>
    /// Remove the Obrotro.StoreFront.Cloud.Authorization feature from a PNA web application.
    /// </summary>
    [CmdletDescription("Remove the StoreFront Cloud Service Authorization feature", "Removes the StoreFront configuration required to permit a web application to access a Obrotro Cloud Service.")]
    [CmdletExample(ExampleName = "Remove Cloud Service Authorization", ExampleCommand = "Remove-STFCloudServiceAuthorization -SiteId 1 -VirtualPath /Obrotro/Store")]
    [Cmdlet(VerbsCommon.Remove, "STF" + RemoveCloudServiceAuthorization.Noun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.High)]
    [CmdletRelatedCmdlets(typeof(AddCloudServiceAuthorization),
        typeof(GetCloudServiceAuthorization),
        typeof(SetCloudServiceAuthorization))]
    public class RemoveCloudServiceAuthorization : SDKInstallCmdletBase
    {
        /// <summary>
        /// Shared with the cmdlet attribute to form the command name
        /// Remove-STFCloudServiceAuthorization.
        /// </summary>
        private const string Noun = "CloudServiceAuthorization";

        /// <summary>
        /// The name of this plugin that AddPlugin uses to enable the plugin in the config file.
        /// </summary>
        protected override string CmdletToggleName
        {
            // Must match the toggle name used by the Add cmdlet.
            get { return "Obrotro.StoreFront.Cloud.Authorization"; }
        }

        /// <summary>
        /// Id of the parent web application's IIS site
        /// </summary>
        [Parameter(Position = 0, ValueFromPipeline = false, Mandatory = true)]
        [ValidateRange(1, int.MaxValue)]
        public long SiteId
        { get; set; }

        /// <summary>
        /// Virtual path of the parent web application
        /// </summary>
        [Parameter(Position = 1, ValueFromPipeline = false, Mandatory = true)]
        [ValidateNotNullOrEmpty]
        public string VirtualPath
        { get; set; }

        /// <summary>
        /// Remove the cloud service authorization feature
        /// </summary>
        protected override void ProcessRecord()
        {
            // The tracer is disposed on every exit path.
            using (CreateCmdletTracer(CmdletName))
            {
                // ConfirmImpact is High, so PowerShell asks for confirmation at the default
                // preference. A decline, or -WhatIf, returns before any lookup.
                if (!ShouldProcess(CmdletName))
                {
                    return;
                }

                try
                {
                    // The match needs an equal SiteId and a case-insensitive equal VirtualPath, so
                    // '/obrotro/store' finds '/Obrotro/Store'. The Cast assumes every instance
                    // of the web application feature type is a WebApplicationInstance.
                    WebApplicationInstance parentWebAppSettings = FrameworkManagement.FrameworkController.FeatureInstances.Where(inst => inst.FeatureClass.Type == StoreFront.Model.FeatureConstants.WebApplicationFeatureType)
                        .Cast<WebApplicationInstance>().Where(inst => inst.SiteId == SiteId && inst.VirtualPath.Equals(VirtualPath, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                    // An unknown web application gives a warning, not an error.
                    if (parentWebAppSettings == null)
                    {
                        DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord CloudServiceAuthorization cannot find {1} {2}", CmdletName, SiteId, VirtualPath));
                        WriteWarning(Resources.WebApplicationNotFound, SiteId, VirtualPath);
                    }
                    else
                    {
                        // Get installer
                        CloudServiceAuthorizationInstaller CSAInstaller = new CloudServiceAuthorizationInstaller(FrameworkManagement, CertificateManagement, SecurityGroupManagement);

                        // Get the instance of the requested service settings by filtering the service settings of the requested type.
                        IFeatureInstance settings = FrameworkManagement.FrameworkController.GetDescendentInstancesOfClass(parentWebAppSettings, CloudServiceAuthorizationInstaller.FeatureTypeGuid).FirstOrDefault();
                        // Only the first descendant of the feature type is removed. If none
                        // exists, nothing changes and only a trace line is written, so removal can
                        // be repeated without error.
                        if (settings != null)
                        {
                            CSAInstaller.Remove(settings.Id);
                        }
                        else
                        {
                            DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord CloudServiceAuthorization instance not found at {1} {2}", CmdletName, SiteId, VirtualPath));
                        }
                    }

                    // This is reached whether or not anything was removed.
                    DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord CloudServiceAuthorization completed", CmdletName));
                }
                catch (Exception ex)
                {
                    // The exception is logged under RemovalError, which keeps it apart from Add
                    // failures in the same category.
                    LogException(ex, CmdletConstants.RemovalError, CmdletConstants.StoreFrontCategory);
                    // The exception is wrapped with the original as inner, and its full type name
                    // becomes the error id.
                    WriteError(new ErrorRecord(new Exception(String.Format(Resources.RemoveCloudServiceAuthorizationError, ex.Message), ex), ex.GetType().FullName, ErrorCategory.NotSpecified, null));
                }
            }
        }
    } // end RemoveCloudServiceAuthorization class
}
