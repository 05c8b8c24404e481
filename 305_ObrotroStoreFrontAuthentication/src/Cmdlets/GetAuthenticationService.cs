/*
 * Implements Get-STFAuthenticationService, which writes authentication services to the pipeline
 * using one of three parameter sets. With a StoreService or a WebReceiverService, an
 * AuthenticationManager looks up the service linked to that object. Otherwise, in the default
 * VirtualPath set, an AuthenticationServiceFactory built from SiteId and an optional VirtualPath
 * is passed to FrameworkManagement.GetRootConfigBasedFeatures, and every match is written. A
 * lookup returning null or an empty result writes nothing and raises no error. Exceptions are
 * routed through the private LogException, and the constructor also registers LogException as the
 * framework's exception handler.
 */
namespace Obrotro.StoreFront.Authentication.Cmdlets
{
    using System;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.StoreFront.ConfigurationManager;
    using Obrotro.StoreFront.Model;
    using Obrotro.StoreFront.Model.Authentication;
    using Obrotro.StoreFront.Model.ReceiverForWeb;
    using Obrotro.StoreFront.Model.Store;
    using Obrotro.StoreFrontConfiguration.Model;
    using Obrotro.StoreFront.ConfigurationManager.Attributes;
    using Obrotro.StoreFront.ConfigurationManager.Factory;
    using Obrotro.StoreFront.PowerShellHelp.Attributes;
    using System.Management.Automation;

    /// <summary>
    /// Powershell cmdlet to get an <see cref="AuthenticationService"/>
    /// </summary>
    [CmdletDescription("Get a StoreFront Authentication service.", "Gets an Authentication service that matches the supplied criteria. An Authentication service can be retrieved by supplying a linked StoreFront service or service details.")]
    [CmdletExample(ExampleName = "Get all Authentication services", ExampleCommand = @"Get-STFAuthenticationService", ExampleRemarks = "Get all configured Authentication services.", ExampleOutput = @"
ProducerService         : Authentication Token Producer
ServiceTokenCertificate : BD1A9D3C2948EC8EFAA153EFEEDB23351F8B80D1
TokenValidationService  : Default Token Validation Service
TokenIssuerUrl          : http://example.storefront.com/Obrotro/StoreAuth/auth/v1/token
AuthenticationOptions   : Logging Level:None, Hide Errors:False, Collect Evidence to send to FAS:False
Authentication          : TokenServiceId:707a864e-90d2-408a-9111-404e1e705d10, Protocol Choices:7
AuthenticationProtocols : {[gallaVikAuthentication,
                          Obrotro.StoreFront.Model.Authentication.NetscalerAuthentication], [formsProtocol,
                          Obrotro.StoreFront.Model.Authentication.FormsProtocol], [explicitBL,
                          Obrotro.StoreFront.Model.Authentication.ExplicitAuthentication],
                          [delegatedDirectoryClaimFactory,
                          Obrotro.StoreFront.Model.Authentication.DelegatedDirectorySettings]}
PnaAuthentication       : Obrotro.StoreFront.Model.Authentication.PnaAuthentication
SiteId                  : 1
VirtualPath             : /Obrotro/StoreAuth
FriendlyName            : StoreAuth
Hmacs                   : {}
Certificates            : {BD1A9D3C2948EC8EFAA153EFEEDB23351F8B80D1, A02C8391926A23C3547D8D34EB654240FE9BC3FA,
                          333131FF3C2F74E4F786BD3CCBB6967FDFA30795}
TokenManagers           : {Authentication Token Producer, Default Token Validation Service}
Routing                 : StoreAuth:http://example.storefront.com/
ServiceRef              : 1__Obrotro_StoreAuth
ConfigurationFile       : C:\inetpub\wwwroot\Obrotro\StoreAuth\web.config
TenantId                : 860e9401-39c8-4f2c-928d-34251")]
    [CmdletExample(ExampleName = "Get an authentication service", ExampleCommand = @"Get-STFAuthenticationService -VirtualPath /Obrotro/StoreAuth", ExampleRemarks = "Get an Authentication service configured at a specific virtual path.", ExampleOutput = @"
ProducerService         : Authentication Token Producer
ServiceTokenCertificate : BD1A9D3C2948EC8EFAA153EFEEDB23351F8B80D1
TokenValidationService  : Default Token Validation Service
TokenIssuerUrl          : http://example.storefront.com/Obrotro/StoreAuth/auth/v1/token
AuthenticationOptions   : Logging Level:None, Hide Errors:False, Collect Evidence to send to FAS:False
Authentication          : TokenServiceId:707a864e-90d2-408a-9111-404e1e705d10, Protocol Choices:7
AuthenticationProtocols : {[gallaVikAuthentication,
                          Obrotro.StoreFront.Model.Authentication.NetscalerAuthentication], [formsProtocol,
                          Obrotro.StoreFront.Model.Authentication.FormsProtocol], [explicitBL,
                          Obrotro.StoreFront.Model.Authentication.ExplicitAuthentication],
                          [delegatedDirectoryClaimFactory,
                          Obrotro.StoreFront.Model.Authentication.DelegatedDirectorySettings]}
PnaAuthentication       : Obrotro.StoreFront.Model.Authentication.PnaAuthentication
SiteId                  : 1
VirtualPath             : /Obrotro/StoreAuth
FriendlyName            : StoreAuth
Hmacs                   : {}
Certificates            : {BD1A9D3C2948EC8EFAA153EFEEDB23351F8B80D1, A02C8391926A23C3547D8D34EB654240FE9BC3FA,
                          333131FF3C2F74E4F786BD3CCBB6967FDFA30795}
TokenManagers           : {Authentication Token Producer, Default Token Validation Service}
Routing                 : StoreAuth:http://example.storefront.com/
ServiceRef              : 1__Obrotro_StoreAuth
ConfigurationFile       : C:\inetpub\wwwroot\Obrotro\StoreAuth\web.config
TenantId                : 860e9401-39c8-4f2c-928d-34251"
)]
    [CmdletExample(ExampleName = "Get a Stores Authentication service", ExampleCommand = @"$store = Get-STFStoreService
Get-STFAuthenticationService -StoreService $storeService", ExampleRemarks = "Get the Authentication service responsible for authenticating a store.", ExampleOutput = @"
ProducerService         : Authentication Token Producer
ServiceTokenCertificate : BD1A9D3C2948EC8EFAA153EFEEDB23351F8B80D1
TokenValidationService  : Default Token Validation Service
TokenIssuerUrl          : http://example.storefront.com/Obrotro/StoreAuth/auth/v1/token
AuthenticationOptions   : Logging Level:None, Hide Errors:False, Collect Evidence to send to FAS:False
Authentication          : TokenServiceId:707a864e-90d2-408a-9111-404e1e705d10, Protocol Choices:7
AuthenticationProtocols : {[gallaVikAuthentication,
                          Obrotro.StoreFront.Model.Authentication.NetscalerAuthentication], [formsProtocol,
                          Obrotro.StoreFront.Model.Authentication.FormsProtocol], [explicitBL,
                          Obrotro.StoreFront.Model.Authentication.ExplicitAuthentication],
                          [delegatedDirectoryClaimFactory,
                          Obrotro.StoreFront.Model.Authentication.DelegatedDirectorySettings]}
PnaAuthentication       : Obrotro.StoreFront.Model.Authentication.PnaAuthentication
SiteId                  : 1
VirtualPath             : /Obrotro/StoreAuth
FriendlyName            : StoreAuth
Hmacs                   : {}
Certificates            : {BD1A9D3C2948EC8EFAA153EFEEDB23351F8B80D1, A02C8391926A23C3547D8D34EB654240FE9BC3FA,
                          333131FF3C2F74E4F786BD3CCBB6967FDFA30795}
TokenManagers           : {Authentication Token Producer, Default Token Validation Service}
Routing                 : StoreAuth:http://example.storefront.com/
ServiceRef              : 1__Obrotro_StoreAuth
ConfigurationFile       : C:\inetpub\wwwroot\Obrotro\StoreAuth\web.config
TenantId                : 860e9401-39c8-4f2c-928d-34251102b840"
)]
    [CmdletRelatedCmdlets(typeof(AddAuthenticationService), typeof(RemoveAuthenticationService))]
    [Cmdlet(VerbsCommon.Get, "STFAuthenticationService", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low, DefaultParameterSetName = VirtualPathParamSet)]
    [OutputType(typeof(AuthenticationService))]
    public class GetAuthenticationService : SDKCmdletBase
    {
        #region data

        // Parameter set names. The Cmdlet attribute and the Parameter attributes bind by these
        // strings, and ProcessRecord compares ParameterSetName against them to choose its lookup,
        // so binding and branching stay in step through these constants.
        private const string StoreParamSet = "Store";
        private const string VirtualPathParamSet = "VirtualPath";
        private const string ReceiverParamSet = "Receiver";
        private const string Noun = "AuthenticationService";

        #endregion 

        /// <summary>
        /// Initializes a new instance of the <see cref="GetAuthenticationService"/> class.
        /// </summary>
        public GetAuthenticationService()
        {
            // -1 is what AuthenticationServiceFactory receives when -SiteId is not given.
            // Parameter binding happens after construction, so a supplied -SiteId replaces this
            // value before ProcessRecord runs.
            this.SiteId = -1;
            // Set in the constructor so the handler is already in place before ProcessRecord makes
            // any framework call.
            this.FrameworkManagement.ExceptionHandler = this.LogException;
        }

        #region properties used to determine which services to return

        /// <summary>
        /// The virtual path of the service to find
        /// </summary>
        [Parameter(Position = 0, Mandatory = false, ValueFromPipeline = false, ParameterSetName = VirtualPathParamSet, HelpMessage = "Virtual path to the Authentication service website. Excluding the parameter will match on any virtual path")]
        [ValidateNotNull]
        [ValidateVirtualPath]
        public string VirtualPath { get; set; }

        /// <summary>
        /// Gets or sets the site ID the service is in
        /// -1 matches all sites
        /// </summary>
        [Parameter(Position = 1, Mandatory = false, ValueFromPipeline = false, ParameterSetName = VirtualPathParamSet, HelpMessage = "IIS site id of the web site in which the Autentication service is hosted")]
        public long SiteId { get; set; }

        /// <summary>
        /// Gets or sets a store supported by the Authentication service
        /// </summary>
        [Parameter(Position = 2, Mandatory = true, ValueFromPipeline = true, ParameterSetName = StoreParamSet, HelpMessage = "The Store used by the Authentication service")]
        [ValidateNotNull]
        public StoreService StoreService { get; set; }

        /// <summary>
        /// Gets or sets an Web Receiver supported by the Authentication service
        /// </summary>
        [Parameter(Position = 3, Mandatory = true, ValueFromPipeline = false, ParameterSetName = ReceiverParamSet, HelpMessage = "The Web Receiver used by the Authentication service")]
        [ValidateNotNull]
        public WebReceiverService WebReceiverService { get; set; }

        #endregion

        protected override void ProcessRecord()
        {
            try
            {
                // Traces VirtualPath and SiteId in every parameter set, even where they play no
                // part. For example, with only -StoreService bound, the line ends in "VirtualPath:
                // , Site: -1", because a null path formats as empty and SiteId keeps its
                // constructor default.
                TraceLine(string.Format("{0}::ProcessRecord VirtualPath: {1}, Site: {2}", this.CmdletName, this.VirtualPath, this.SiteId));

                // If the StoreService parameter was specified, get the associated Authentication service
                if (base.ParameterSetName.Equals(GetAuthenticationService.StoreParamSet))
                {
                    // A StoreService piped into the cmdlet also lands in this branch, because
                    // StoreService is the only parameter here that takes pipeline input, so
                    // binding it selects the Store set.
                    var authenticationManager = new AuthenticationManager(this.FrameworkManagement);
                    var authenticationService = authenticationManager.GetStoreAuthenticationService(this.StoreService);
                    // A null result writes nothing and raises no error, so a store without a
                    // linked service just produces no output.
                    if (authenticationService != null)
                    {
                        this.WriteObject(authenticationService);
                    }
                }
                // If the WebReceiverService parameter was specified, get the associated Authentication service
                else if (base.ParameterSetName.Equals(GetAuthenticationService.ReceiverParamSet))
                {
                    // WebReceiverService is not pipeline-bound, so this branch is only reached
                    // with an explicit -WebReceiverService argument.
                    var authenticationManager = new AuthenticationManager(this.FrameworkManagement);
                    var authenticationService = authenticationManager.GetWebReceiverAuthenticationService(this.WebReceiverService);
                    // As in the store branch, a null result is skipped silently and no error is
                    // written.
                    if (authenticationService != null)
                    {
                        this.WriteObject(authenticationService);
                    }
                }
                // Otherwise search using the supplied parameters
                else
                {
                    // The factory receives SiteId at construction: -1 unless -SiteId was supplied,
                    // or the given IIS site id otherwise.
                    var factory = new AuthenticationServiceFactory(this.SiteId);
                    // Only a non-empty path is copied onto the factory. When -VirtualPath is
                    // omitted, the factory's own VirtualPath is left unchanged.
                    if (!String.IsNullOrEmpty(this.VirtualPath))
                    {
                        factory.VirtualPath = this.VirtualPath;
                    }

                    // Each service found for the factory is written as a separate pipeline object,
                    // so a search with no matches writes nothing.
                    this.FrameworkManagement.GetRootConfigBasedFeatures(factory).ForEach(this.WriteObject);
                }

                // Reached only when no exception occurred in whichever branch ran.
                TraceLine(string.Format("{0}::ProcessRecord Completed", this.CmdletName));
            }
            catch (Exception ex)
            {
                // Failures in every parameter set go through the same handler, which writes a
                // not-found error.
                this.LogException(ex);
            }
        }

        /// <summary>
        /// Log an exception that occured when processing
        /// </summary>
        /// <param name="ex">Exception to handle</param>
        private void LogException(Exception ex)
        {
            // Logs under the authentication service and StoreFront categories before tracing, so
            // both the log and the trace record the full exception.
            this.LogException(ex, CmdletConstants.AuthenticationService, CmdletConstants.StoreFrontCategory);
            TraceLine(string.Format("{0}::ProcessRecord Exception {1}", this.CmdletName, ex));
            // Every exception is categorised as ObjectNotFound, with the exception's full type
            // name as the error id. The message is formatted from SiteId and the original message,
            // so a lookup by store or receiver still reports -1, and the original exception is
            // kept as the inner exception.
            this.WriteError(new ErrorRecord(new Exception(string.Format(Properties.Resources.AuthenticationServicesNotFound, this.SiteId, ex.Message), ex), ex.GetType().FullName, ErrorCategory.ObjectNotFound, null));
        }
    }
}
