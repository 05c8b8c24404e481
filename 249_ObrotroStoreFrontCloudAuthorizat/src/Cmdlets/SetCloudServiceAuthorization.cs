/*
 * Lets a cmdlet change the Cloud Service Authorization settings of one web application, taking the
 * settings object (usually piped from Get-STFCloudServiceAuthorization) and overwriting only the
 * fields whose parameters were given. ProcessRecord runs once per piped object: it asks
 * ShouldProcess first, then needs a default IIS site to exist, then copies each parameter into
 * AuthorizationSettings.Settings and saves. Any exception is logged and reported as an error
 * record.
 */
namespace Obrotro.StoreFront.Cloud.Authorization.Cmdlets
{
    using System;
    using System.Linq;
    using System.Management.Automation;

    using Obrotro.StoreFront.Cloud.Authorization.Model;

    using Obrotro.DeliveryServices.Configuration;
    using Obrotro.StoreFront.Cloud.Authorization.Properties;
    using Obrotro.StoreFront.PowerShellHelp.Attributes;
    using Obrotro.StoreFront.ConfigurationManager;
    using Obrotro.StoreFront.Cloud.Authorization.Validators;


    /// <summary>
    /// Modifies the configuration for a <see cref="CloudServiceAuthorizationSettings"/> web application.
    /// </summary>
    [CmdletDescription("Configure the StoreFront Obrotro Cloud Service Authorization feature", "Set the StoreFront configuration values required to permit a web application to access a Obrotro Cloud Service.")]
    [CmdletExample(ExampleName = "Configure Obrotro Cloud Service Authorization", ExampleCommand = "$settings = Get-STFCloudServiceAuthorization -SiteId 1 -VirtualPath '/Obrotro/Store'\r\nSet-STFCloudServiceAuthorization -AuthorizationSettings $settings -ServiceUrl 'https://the.cloud.service/path' -ServiceName 'SomeName'", ExampleRemarks = "Sets the Url and name for the Obrotro Cloud Service for which authorization is required to the specified values.")]
    [Cmdlet(VerbsCommon.Set, "STF" + Noun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    [CmdletRelatedCmdlets(typeof(AddCloudServiceAuthorization), typeof(RemoveCloudServiceAuthorization), typeof(GetCloudServiceAuthorization))]
    [OutputType(typeof(CloudServiceAuthorizationSettings))]
    public class SetCloudServiceAuthorization : SDKCmdletBase
    {
        #region Local Variables

        /// <summary>
        /// Appended to "STF" in the Cmdlet attribute, giving the command name
        /// Set-STFCloudServiceAuthorization.
        /// </summary>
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
                // Must match the toggle string used by the other cmdlets of this feature so that
                // they are all enabled or disabled together.
                return "Obrotro.StoreFront.Cloud.Authorization";
            }
        }
        
        #region Parameters

        /// <summary>
        /// Gets or sets the <see cref="CloudServiceAuthorizationSettings"/> for which attributes are being set.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The Cloud Service Authorization Settings")]
        [Alias("InputObject")]
        [ValidateNotNull]
        public CloudServiceAuthorizationSettings AuthorizationSettings { get; set; }
                
        /// <summary>
        /// Gets or sets the Enabled flag for configuration usage
        /// </summary>
        [Parameter(Mandatory = false, Position = 1, ValueFromPipeline = false, HelpMessage = "Flag indicating whether the configuration is enabled and active")]
        public bool Enabled { get; set; }

        /// <summary>
        /// Gets or sets a list of one or more URL of Cloud Service to be authorized 
        /// </summary>
        [ValidateNotNullOrEmpty]
        [ValidateCloudServiceUrl()]
        [Parameter(Mandatory = false, Position = 2, ValueFromPipeline = false, HelpMessage = "The absolute Url of the Cloud Service for which authorization is required")]
        public string[] ServiceUrl { get; set; }

        /// <summary>
        /// Gets or sets the name of the Cloud Service 
        /// </summary>
        [ValidateNotNullOrEmpty]
        [Parameter(Position = 3, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The name of the Cloud Service")]
        public string ServiceName { get; set; }

        /// <summary>
        /// Gets or sets the private key base64 encoded
        /// </summary>
        [ValidateNotNullOrEmpty]
        [ValidateBase64Value]
        [Parameter(Position = 4, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The Base64 encoded key to use when signing the Cloud Service authorization")]
        public string PrivateKey { get; set; }

        /// <summary>
        /// Gets or sets the hosting instance id 
        /// </summary>
        [ValidateNotNull]
        [Parameter(Position = 5, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The hosting instance identifier of the Cloud Service")]
        public string ServiceInstanceId { get; set; }
        
        #endregion

        /// <summary>
        /// Runs once for each settings object bound to AuthorizationSettings, from the pipeline or
        /// from the parameter.
        /// </summary>
        protected override void ProcessRecord()
        {
            using (CreateCmdletTracer(CmdletName))
            {
                // SupportsShouldProcess is true, so -WhatIf or a declined -Confirm returns here
                // before any setting is touched.
                if (!ShouldProcess(CmdletName))
                {
                    return;
                }

                try
                {
                    // The returned ID only serves as a gate: -1 means no deployment exists, and
                    // the cmdlet warns and returns without changing or saving anything.
                    long siteId = FrameworkManagement.GetDefaultIISSiteID();
                    if (siteId == -1)
                    {
                        WriteWarning(Resources.DeploymentNotConfigured);
                        return;
                    }

                    // Enabled is a plain bool whose default is false, so its value alone cannot
                    // show whether it was given; the parameter name is passed with it, and the
                    // current setting is passed as the third argument.
                    AuthorizationSettings.Settings.Enabled = GetParameterValueOrDefault("Enabled", Enabled, AuthorizationSettings.Settings.Enabled);

                    // Each call gets the parameter name, the value passed to the cmdlet and the
                    // value already stored, so a parameter left out does not blank an existing
                    // field.
                    AuthorizationSettings.Settings.InstanceId = GetParameterValueOrDefault("ServiceInstanceId", ServiceInstanceId, AuthorizationSettings.Settings.InstanceId);
                    AuthorizationSettings.Settings.PrivateKey = GetParameterValueOrDefault("PrivateKey", PrivateKey, AuthorizationSettings.Settings.PrivateKey);
                    AuthorizationSettings.Settings.ServiceName = GetParameterValueOrDefault("ServiceName", ServiceName, AuthorizationSettings.Settings.ServiceName);
                    // The array is turned into a list only when given; a null goes through as null
                    // rather than causing a NullReferenceException.
                    AuthorizationSettings.Settings.ServiceUrls = GetParameterValueOrDefault("ServiceUrl", ServiceUrl != null ? ServiceUrl.ToList() : null, AuthorizationSettings.Settings.ServiceUrls);
                    
                    // Persists all the field changes above in a single call.
                    AuthorizationSettings.Save();
                    TraceLine(string.Format("{0}::ProcessRecord CloudServiceAuthorization completed", CmdletName));
                }
                catch (Exception ex)
                {
                    // The failure is logged and then written as a non-terminating error, so the
                    // next piped settings object is still processed.
                    LogException(ex, CmdletConstants.DeploymentError, CmdletConstants.StoreFrontCategory);
                    WriteError(new ErrorRecord(
                                   new Exception(string.Format(Resources.AddCloudServiceAuthorizationError, ex.Message), ex),
                                   ex.GetType().FullName,
                                   ErrorCategory.NotSpecified,
                                   null));
                }
            }
        }
    }
}
