/*
 * Implements the Add-STFAuthenticationService PowerShell cmdlet, which creates an authentication
 * service at a given IIS virtual path and site. ProcessRecord first confirms through ShouldProcess
 * and checks that a deployment base URL exists and that the path is free. It then has an
 * AuthenticationServiceInstaller create the service and a ProtocolManagement add its default
 * protocols, and only after that writes the service to the pipeline. Any exception on this path is
 * logged, traced and reported as a non-terminating error; it is not rethrown.
 */
namespace Obrotro.StoreFront.Authentication.Cmdlets
{
    using System;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.StoreFront.Authentication.Protocols;
    using Obrotro.StoreFront.ConfigurationManager;
    using Obrotro.StoreFront.ConfigurationManager.Attributes;
    using Obrotro.StoreFront.Model.Authentication;
    using Obrotro.StoreFront.PowerShellHelp.Attributes;
    using System.Management.Automation;

    [CmdletDescription("Create a new Authentication service", "Create a new Authentication service for Store and Receiver for Web authentication.")]
    [CmdletExample(ExampleName = "Create a new Authentication service", ExampleCommand = @"Add-STFAuthenticationService /Obrotro/Authentication", ExampleRemarks = "Create a new Authentication service at the /Obrotro/Authentication virtual path." , ExampleOutput = @"
ProducerService         : Authentication Token Producer
ServiceTokenCertificate : ECC1138839039C2AE7DBA4B49CEA8984E0B4ABBD
TokenValidationService  : Default Token Validation Service
TokenIssuerUrl          : http://example.storefront.com/Obrotro/Authentication/auth/v1/token
AuthenticationOptions   : Logging Level:None, Hide Errors:False, Collect Evidence to send to FAS:False
Authentication          : TokenServiceId:0f2216a5-4f82-4560-a5a7-2b7dd4ac5593, Protocol Choices:7
AuthenticationProtocols : {[gallaVikAuthentication,
                          Obrotro.StoreFront.Model.Authentication.NetscalerAuthentication], [formsProtocol,
                          Obrotro.StoreFront.Model.Authentication.FormsProtocol], [explicitBL,
                          Obrotro.StoreFront.Model.Authentication.ExplicitAuthentication],
                          [delegatedDirectoryClaimFactory,
                          Obrotro.StoreFront.Model.Authentication.DelegatedDirectorySettings]}
PnaAuthentication       : Obrotro.StoreFront.Model.Authentication.PnaAuthentication
SiteId                  : 1
VirtualPath             : /Obrotro/Authentication
FriendlyName            : Authentication Service
Hmacs                   : {}
Certificates            : {ECC1138839039C2AE7DBA4B49CEA8984E0B4ABBD}
TokenManagers           : {Authentication Token Producer, Default Token Validation Service}
Routing                 : Authentication Service:http://example.storefront.com/
ServiceRef              : 1__Obrotro_Authentication
ConfigurationFile       : C:\inetpub\wwwroot\Obrotro\Authentication\web.config
TenantId                : 860e9401-39c8-4f2c-928d-34251102b840"
)]
    [CmdletRelatedCmdlets(typeof(RemoveAuthenticationService), typeof(GetAuthenticationService))]
    [Cmdlet(VerbsCommon.Add, "STFAuthenticationService", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Medium)]
    [OutputType(typeof(AuthenticationService))]
    public class AddAuthenticationService : SDKInstallCmdletBase
    {
        #region data
        private const string Noun = "AuthenticationService";
        // Holds the service returned by the installer, so the protocol step and WriteObject act on
        // the same instance; it is only set and read inside ProcessRecord.
        private AuthenticationService authenticationService;
        #endregion 

        #region properties
        /// <summary>
        /// Gets or sets the virtual path for the new Authentication service (e.g. '/Obrotro/Authentication1')
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = false, HelpMessage = "The IIS virtual path to use for the service")]
        [ValidateNotNull]
        [ValidateVirtualPath]
        public string VirtualPath { get; set; }

        /// <summary>
        /// Gets or sets the IIS site to configure the Authentication service for in
        /// </summary>
        [Parameter(Position = 1, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The IIS site to configure the Authentication service for")]
        public long SiteId { get; set; }

        /// <summary>
        /// Gets or sets the friendly name of the Authentication service
        /// </summary>
        [Parameter(Position = 2, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The friendly name the service should be known as")]
        [ValidateNotNull]
        public string FriendlyName { get; set; }

        #endregion

        public AddAuthenticationService()
        {
            // PowerShell binds parameters after the cmdlet is constructed, so this default taken
            // from the framework's IIS site is kept only when -SiteId is not supplied.
            this.SiteId = this.FrameworkManagement.GetDefaultIISSiteID();
        }

        protected override void ProcessRecord()
        {
            using (this.CreateCmdletTracer(this.CmdletName))
            {
                try
                {
                    // Runs before any check or change, so -WhatIf or a declined confirmation
                    // returns without touching anything.
                    if (!this.ShouldProcess(this.VirtualPath))
                    {
                        return;
                    }

                    // A null default host base URL ends the call with a warning only; no error
                    // record is written and nothing is created.
                    if (this.FrameworkManagement.GetDefaultHostBaseUrl() == null)
                    {
                        this.WriteWarning(Properties.Resources.DeploymentDoesNotExist);
                        return;
                    }

                    // Runs before the installer is constructed, so any exception raised by this
                    // check goes straight to the catch below and nothing is installed.
                    SDKCmdletBase.IisUtilities.VerifyVirtualPathFree(this.VirtualPath, this.SiteId);

                    TraceLine(string.Format("{0}::ProcessRecord VirtualPath: {1}, Site: {2}", this.CmdletName, this.VirtualPath, this.SiteId));

                    var installer = new AuthenticationServiceInstaller(this.FrameworkManagement, this.CertificateManagement, this.SecurityGroupManagement, SDKCmdletBase.IisUtilities);
                    // FriendlyName is passed as given; when -FriendlyName is omitted it stays
                    // null, because ValidateNotNull only runs on parameters that are actually
                    // bound.
                    this.authenticationService = installer.AddAuthenticationService(this.SiteId, this.VirtualPath, this.FriendlyName);

                    var protocolManager = new ProtocolManagement(this.FrameworkManagement);
                    // Protocols are added to the instance the installer returned, and only then is
                    // it written out. If this step throws, the service has already been created
                    // but is never written, and the catch still reports a creation error for the
                    // virtual path.
                    protocolManager.AddDefaultAuthenticationProtocols(this.authenticationService);
                    this.WriteObject(this.authenticationService);

                    TraceLine(string.Format("{0}::ProcessRecord Completed", this.CmdletName));
                }
                catch (Exception ex)
                {
                    this.LogException(ex, CmdletConstants.AuthenticationService, CmdletConstants.StoreFrontCategory);
                    TraceLine(string.Format("{0}::ProcessRecord Exception {1}", this.CmdletName, ex));

                    // The wrapped message combines the virtual path with the original message, and
                    // the error id is the exception's full type name. The original exception is
                    // kept as the inner exception, so callers inspecting $Error can still reach
                    // it.
                    this.WriteError(new ErrorRecord(new Exception(string.Format(Properties.Resources.AuthenticationServiceCreationError, this.VirtualPath, ex.Message), ex), ex.GetType().FullName, ErrorCategory.NotSpecified, null));
                }
            }
        }
    }
}
