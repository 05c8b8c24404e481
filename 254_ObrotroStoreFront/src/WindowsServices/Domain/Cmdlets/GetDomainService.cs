/*
 * PowerShell Get cmdlet that reads the domain service feature from configuration and writes it to
 * the pipeline. ProcessRecord passes the framework management lookup a factory that carries the
 * optional DomainServiceName. It writes whatever feature comes back and traces both entry and
 * completion. Any exception is logged as a read failure and traced in full. It is then turned into
 * a non-terminating ObjectNotFound error whose message embeds the original message, with the
 * original exception kept as the inner exception.
 */
namespace Obrotro.StoreFront.WindowsServices.Domain.Cmdlets
{
    using Obrotro.StoreFront.ConfigurationManager;
    using Obrotro.StoreFront.ConfigurationManager.Factory;
    using Obrotro.StoreFront.PowerShellHelp.Attributes;
    using Obrotro.StoreFront.Utilities;

    using System.Management.Automation;

    /// <summary>
    ///  Get's the Domain Service configuration
    /// </summary>
    [CmdletDescription("Get the Domain Service Service", "Get the Domain Service. The Domain Service is responsible for authentication with the Windows domain.")]
    [CmdletExample(ExampleName = "Get Domain Service", 
                   ExampleCommand = "Get-STFDomainService", 
                   ExampleRemarks = @"Get the Domain service configuration", 
                   ExampleOutput = @"Name              : DefaultDomainService
KerberosSettings  : DomainHint:
FeatureInstanceId : 9f3bbb87-3c15-4cd6-9d20-0b78682f7126
ConfigurationFile : C:\Program Files\Obrotro\Receiver StoreFront\Services\DefaultDomainServices\Obrotro.DeliveryServices.
                    DomainServices.ServiceHost.exe.config
TenantId          : 860e9401-39c8-4f2c-928d-34251102b840")]
    [Cmdlet(VerbsCommon.Get, "STFDomainService", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
    [CmdletRelatedCmdlets(typeof(SetDomainService))]
    [OutputType(typeof(Model.WindowsServices.Domain.DomainService))]
    public class GetDomainService : SDKCmdletBase   
    {
        private const string Noun = "DomainService";

        /// <summary>
        /// Gets or sets the Domain Service name
        /// </summary>
        [Parameter(Position = 0, Mandatory = false, ValueFromPipeline = true, HelpMessage = "The name of the domain service")]
        [ValidateNotNull]
        public string DomainServiceName { get; set; }

        /// <summary>
        /// DomainServiceName accepts pipeline input, so this runs once per piped name. When the
        /// parameter is omitted, the factory receives null.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                TraceLine("{0}::ProcessRecord", CmdletName);

                // The feature is written as returned, without a cast, so the pipeline object is
                // whatever the factory produces.
                var feature = FrameworkManagement.GetConfigBasedFeature(new DomainServicesServiceFactory { DomainServiceName = DomainServiceName });

                WriteObject(feature);

                TraceLine("{0}::ProcessRecord Completed", CmdletName);
            }
            catch (System.Exception ex)
            {
                this.LogException(ex, LogEvent.ReadingConfigurationFailed, LogEventCategory.Read);

                TraceLine("{0}::ProcessRecord Exception {1}", CmdletName, ex.ToString());

                // The failure is reported through WriteError rather than thrown, so the cmdlet
                // goes on to the next pipeline input. ObjectNotFound is used whatever the real
                // cause was, and the error id is the exception's full type name.
                WriteError(new ErrorRecord(new System.Exception(string.Format(Properties.Resources.DomainServiceNotFound, ex.Message), ex), ex.GetType().FullName, ErrorCategory.ObjectNotFound, null));
            }
        }
    }
}
