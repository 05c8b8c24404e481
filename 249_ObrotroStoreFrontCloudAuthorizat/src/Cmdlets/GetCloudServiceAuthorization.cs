namespace Obrotro.StoreFront.Cloud.Authorization.Cmdlets
{
    using System;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Configuration;
    using Obrotro.StoreFront.Cloud.Authorization.Properties;
    using Obrotro.StoreFront.ConfigurationManager.Attributes;
    using Obrotro.StoreFront.PowerShellHelp.Attributes;
    using Obrotro.StoreFront.ConfigurationManager;


    /// <summary>
    /// Gets the <see cref="CloudServiceAuthorizationSettings"/> for a specified web application.
    /// </summary>
    [CmdletDescription("Get the StoreFront Obrotro Cloud Service Authorization feature settings", "Gets the settings configured into a StoreFront web application for authorizing access to a Obrotro Cloud Service.")]
    [CmdletExample(ExampleName = "Get Obrotro Cloud Service Authorization Settings", ExampleCommand = "Get-STFCloudServiceAuthorization -SiteId 1 -VirtualPath '/Obrotro/StoreAuth'", ExampleOutput = "SiteId            : 1\r\nVirtualPath       : /Obrotro/StoreAuth\r\nSettings          : {\r\n                       Enabled     : true\r\n                       ServiceName : SomeName\r\n                       ServiceUrl  : https://the.cloud.service/path\r\n                       InstanceId  : id-57-sauces\r\n                       PrivateKey  : abc=\r\n                    }\r\nPhysicalPath      : C:\\inetpub\\wwwroot\\Obrotro\\StoreAuth\r\nRootInstanceId    : 05fb27e1-88e0-19dc-514a-bc590ff468e1\r\nFeatureInstanceId : fb29b9ca-2845-4322-a4cd-41b005844140\r\nConfigurationFile : C:\\inetpub\\wwwroot\\Obrotro\\StoreAuth\\web.config\r\nTenantId          : 860e9401-39c8-4f2c-928d-34251102b840")]
    [Cmdlet(VerbsCommon.Get, "STF" + Noun, SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
    [CmdletRelatedCmdlets(typeof(AddCloudServiceAuthorization), typeof(RemoveCloudServiceAuthorization), typeof(SetCloudServiceAuthorization))]
    [OutputType(typeof(CloudServiceAuthorizationSettings))]
    public class GetCloudServiceAuthorization : SDKCmdletBase
    {
        #region Local Variables

        private const string Noun = "CloudServiceAuthorization";

        #endregion

        /// <summary>
        /// A toggle name to reference this SDK cmdlet.  The PowerShell host will check if the cmdlet is
        /// enabled before executing and will log a warning if it is disabled.
        /// </summary>
        protected override string CmdletToggleName
        {
            get
            {
                return "Obrotro.StoreFront.Cloud.Authorization";
            }
        }

        #region Parameters

        /// <summary>
        /// The IIS site ID for the parent web application.
        /// </summary>
        [ValidateRange(1, Int32.MaxValue)]
        [Parameter(Mandatory = true, Position = 0, ValueFromPipeline = false, HelpMessage = "The IIS site Id for the parent web application")]
        public long SiteId { get; set; }

        /// <summary>
        /// Gets or sets the virtual path for the parent web application.
        /// </summary>
        [ValidateNotNullOrEmpty]
        [ValidateVirtualPath]
        [Parameter(Mandatory = true, Position = 1, ValueFromPipeline = false, HelpMessage = "The virtual path to the parent web application")]
        public string VirtualPath { get; set; }

        #endregion

        #region Process Cmdlet methods

        /// <summary>
        /// Processes the record.  Write objects to pipeline using WriteObject(..)
        /// and log errors by WriteError(..). This will log an exception when detected.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                // The factory filters by this site id and case-insensitive virtual path, so at
                // most matching web applications are returned.
                var factory = new CloudServiceAuthorizationFactory(SiteId, VirtualPath, FrameworkManagement);
                // Each matching settings object is written separately; when none match, nothing is
                // written and no error is raised.
                FrameworkManagement.GetRootConfigBasedFeatures(factory).ForEach(WriteObject);
                TraceLine(string.Format("{0}::ProcessRecord CloudServiceAuthorization completed", CmdletName));
            }
            catch (Exception ex)
            {
                LogException(ex, CmdletConstants.DeploymentError, CmdletConstants.StoreFrontCategory);
                // Any failure is reported as ObjectNotFound with the requested site id and path in
                // the message.
                WriteError(new ErrorRecord(
                               new Exception(string.Format(Resources.GetCloudServiceAuthorizationError, SiteId, VirtualPath, ex.Message), ex),
                               ex.GetType().FullName,
                               ErrorCategory.ObjectNotFound,
                               null));
            }
        }

        #endregion
    }
}
