/*
 * Implements the Add-STFCloudServiceAuthorization PowerShell cmdlet, which deploys cloud service
 * authorization settings under a web application chosen by IIS site id and virtual path. After the
 * ShouldProcess check, it stops if no default IIS site is configured. Next, a
 * CloudServiceAuthorizationFactory built from SiteId and VirtualPath checks for settings that
 * already exist and picks the parent web application instance. If settings already exist, they are
 * returned with a warning. Otherwise a CloudServiceAuthorizationInstaller creates the settings and
 * they are written to the pipeline. Any exception is logged under the deployment error type and
 * written as a non-terminating error.
 */
using Obrotro.DeliveryServices.Framework.Commands;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Commands.Utility;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Logging;
using Obrotro.StoreFront.Cloud.Authorization.Properties;
using Obrotro.StoreFront.Cloud.Authorization.Validators;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.ConfigurationManager.Attributes;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFrontConfiguration.Model;
using System;
using System.Linq;
using System.Management.Automation;

namespace Obrotro.StoreFront.Cloud.Authorization.Cmdlets
{
    /// <summary>
    /// Add the Obrotro.StoreFront.Cloud.Authorization feature to a PNA web application.
    /// </summary>
    [CmdletDescription("Deploy the StoreFront Obrotro Cloud Service Authorization feature", "Deploys the StoreFront configuration required to permit a web application to access a Obrotro Cloud Service.")]
    [CmdletExample(ExampleName = "Deploy Obrotro Cloud Service Authorization", ExampleCommand = "Add-STFCloudServiceAuthorization -SiteId 1 -VirtualPath '/Obrotro/Store' -Enabled $true -ServiceUrl 'https://the.cloud.service/path' -ServiceName 'SomeName' -InstanceId 'id-57-sauces' -PrivateKey 'abc='",
        ExampleOutput = "SiteId            : 1\r\nVirtualPath       : /Obrotro/Store\r\nSettings          : {\r\n                       Enabled     : true\r\n                       ServiceName : SomeName\r\n                       ServiceUrl  : https://the.cloud.service/path\r\n                       InstanceId  : id-57-sauces\r\n                       PrivateKey  : abc=\r\n                    }\r\nPhysicalPath      : C:\\inetpub\\wwwroot\\Obrotro\\Store\r\nRootInstanceId    : 05fb27e1-88e0-19dc-514a-bc590ff468e1\r\nFeatureInstanceId : fb29b9ca-2845-4322-a4cd-41b005844140\r\nConfigurationFile : C:\\inetpub\\wwwroot\\Obrotro\\Store\\web.config\r\nTenantId          : 860e9401-39c8-4f2c-928d-34251102b840"
        )]
    [Cmdlet(VerbsCommon.Add, "STF" + AddCloudServiceAuthorization.Noun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Medium)]
    [CmdletRelatedCmdlets(typeof(GetCloudServiceAuthorization),
        typeof(SetCloudServiceAuthorization),
        typeof(RemoveCloudServiceAuthorization))]
    [OutputType(typeof(CloudServiceAuthorizationSettings))]
    public class AddCloudServiceAuthorization : SDKInstallCmdletBase
    {
        // Joined with "STF" and the Add verb in the Cmdlet attribute, this gives the command name
        // Add-STFCloudServiceAuthorization.
        private const string Noun = "CloudServiceAuthorization";

        /// <summary>
        /// The name of this plugin that AddPlugin uses to enable the plugin in the config file.
        /// </summary>
        protected override string CmdletToggleName
        {
            // The same toggle string is returned by the Remove cmdlet, so both cmdlets act on one
            // plugin entry.
            get { return "Obrotro.StoreFront.Cloud.Authorization"; }
        }

        /// <summary>
        /// Id of the parent web application's IIS site
        /// </summary>
        [Parameter(Position = 0, ValueFromPipeline = false, Mandatory = true, HelpMessage = "The IIS site Id for the parent web application")]
        [ValidateRange(1, int.MaxValue)]
        public long SiteId
        { get; set; }

        /// <summary>
        /// Virtual path of the parent web application
        /// </summary>
        [Parameter(Position = 1, ValueFromPipeline = false, Mandatory = true, HelpMessage = "The virtual path to the parent web application")]
        [ValidateNotNullOrEmpty]
        [ValidateVirtualPath]
        public string VirtualPath
        { get; set; }

        /// <summary>
        /// Enable the functionality when it's installed.
        /// </summary>
        [Parameter(Position = 2, ValueFromPipeline = false, Mandatory = true, HelpMessage = "Flag indicating whether the configuration is enabled and active")]
        public bool Enabled
        { get; set; }

        /// <summary>
        /// The absolute URL of the Cloud Service(s) for which authorization is required
        /// </summary>
        [Parameter(Position = 3, ValueFromPipeline = false, Mandatory = false, HelpMessage = "The absolute Urls of the Cloud Service for which authorization is required")]
        [ValidateNotNullOrEmpty]
        [ValidateCloudServiceUrl]
        public string[] ServiceUrl
        { get; set; }

        /// <summary>
        /// The name to use for the Cloud Service when providing authorization to the service.
        /// </summary>
        [Parameter(Position = 4, ValueFromPipeline = false, Mandatory = true, HelpMessage = "The name of the Cloud Service")]
        [ValidateNotNullOrEmpty]
        public string ServiceName
        { get; set; }

        /// <summary>
        /// Base64 encoded key that will be used when signing the Cloud Service authorization.
        /// </summary>
        [Parameter(Position = 5, ValueFromPipeline = false, Mandatory = true, HelpMessage = "The Base64 encoded key to use when signing the Cloud Service authorization")]
        [ValidateNotNullOrEmpty]
        [ValidateBase64Value]
        public string PrivateKey
        { get; set; }

        /// <summary>
        /// Hosting instance identifier the authorized Cloud Service
        /// </summary>
        [Parameter(Position = 6, ValueFromPipeline = false, Mandatory = false, HelpMessage = "The hosting instance identifier of the Cloud Service. Can be omitted if the PrivateKey is multi-tenant")]
        [ValidateNotNull]
        public string ServiceInstanceId
        { get; set; }

        /// <summary>
        /// Deploy the cloud connections feature
        /// </summary>
        protected override void ProcessRecord()
        {
            // The tracer is disposed when the using block ends, so the trace scope also covers the
            // early returns below.
            using (CreateCmdletTracer(CmdletName))
            {
                // ShouldProcess honours -WhatIf and -Confirm; with ConfirmImpact.Medium a prompt
                // appears when $ConfirmPreference is Medium or lower.
                if (!ShouldProcess(CmdletName))
                {
                    // A declined or -WhatIf run writes no object and no completion trace.
                    return;
                }

                // Failures from the lookups or the installer are caught below and reported as a
                // non-terminating error rather than thrown.
                try
                {
                    long webAppId = FrameworkManagement.GetDefaultIISSiteID();
                    // A -1 result is treated as "deployment not configured": the cmdlet warns and
                    // stops before any feature lookup.
                    if (webAppId == -1)
                    {
                        WriteWarning(Resources.DeploymentNotConfigured);
                        return;
                    }

                    // Check if the feature with these values is already installed
                    CloudServiceAuthorizationFactory factory = new CloudServiceAuthorizationFactory(SiteId, VirtualPath, FrameworkManagement);
                    // The factory limits the root config-based features to this SiteId and
                    // VirtualPath, so the first match means the feature is already deployed there.
                    ConfigBasedFeature settings = FrameworkManagement.GetRootConfigBasedFeatures(factory).FirstOrDefault();
                    if (settings != null)
                    {
                        // Warn and return existing settings.
                        DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord CloudServiceAuthorization already added {1} {2}", CmdletName, SiteId, VirtualPath));
                        // Adding the feature a second time is not an error; the existing settings
                        // are kept unchanged.
                        WriteWarning(Resources.AlreadyAdded);
                        // The existing settings are still written, so the caller receives a
                        // settings object whether or not anything was added.
                        WriteObject(settings);
                    }
                    else
                    {
                        // Get an instance of the web application feature type
                        IFeatureInstance webApp = FrameworkManagement.FrameworkController.FeatureInstances.FirstOrDefault(inst => inst.FeatureClass.Type == StoreFront.Model.FeatureConstants.WebApplicationFeatureType
                            && factory.ShouldProcess(inst));
                        // The lookup gives null when no instance of the web application feature
                        // type passes the factory's ShouldProcess for this site and path; no
                        // object is written in that case.
                        if (webApp == null)
                        {
                            DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord CloudServiceAuthorization cannot find web application {1} {2}", CmdletName, SiteId, VirtualPath));
                            WriteWarning(Resources.WebApplicationNotFound, SiteId, VirtualPath);
                        }
                        else
                        {
                            // Get installer
                            CloudServiceAuthorizationInstaller installer = new CloudServiceAuthorizationInstaller(FrameworkManagement, CertificateManagement, SecurityGroupManagement);

                            // Construct the settings instance
                            settings = installer.AddCloudServiceAuthorization(webApp, Enabled, (ServiceUrl == null ? null : ServiceUrl.Select(itm => new Uri(itm)).ToList()), ServiceName, (ParameterIsPresent("ServiceInstanceId") ? ServiceInstanceId : string.Empty), PrivateKey);
                            // Before this write, an omitted ServiceUrl reaches the installer as
                            // null and each given URL is parsed with new Uri, which throws on a
                            // malformed string and so ends in the catch. An omitted
                            // ServiceInstanceId is passed as an empty string, because
                            // ParameterIsPresent tells omission apart from a supplied value.
                            WriteObject(settings);
                        }
                    }

                    // Reached after all three outcomes (already added, web application not found,
                    // newly added), but not after an early return or an exception.
                    DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord CloudServiceAuthorization completed", CmdletName));
                }
                catch (Exception ex)
                {
                    // Logged with DeploymentError (1) in the StoreFront category (2872); the
                    // Remove cmdlet uses RemovalError instead.
                    LogException(ex, CmdletConstants.DeploymentError, CmdletConstants.StoreFrontCategory);
                    // The new exception puts ex.Message into the resource text and keeps ex as its
                    // inner exception. The error id is the original exception's full type name,
                    // for example System.UriFormatException for a bad ServiceUrl, and no target
                    // object is given.
                    WriteError(new ErrorRecord(new Exception(String.Format(Resources.AddCloudServiceAuthorizationError, ex.Message), ex), ex.GetType().FullName, ErrorCategory.NotSpecified, null));
                }
            }
        }
    } // end AddCloudServiceAuthorization class
}
