/*
 * PowerShell Get cmdlet that reads the peer resolution service feature from configuration and
 * writes it to the pipeline. It takes no parameters, so each invocation makes a single lookup
 * through a parameterless factory and writes whatever feature comes back. Entry, completion and
 * any exception are traced. A failure is logged as a read failure and reported as a
 * non-terminating ObjectNotFound error that wraps the original exception. The message is built
 * from a resource format string filled with the original message.
 */
namespace Obrotro.StoreFront.WindowsServices.Pnrs
{
    using System.Management.Automation;

    using Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy;
    using Obrotro.DeliveryServices.Wcf.Configuration;
    using Obrotro.StoreFront.ConfigurationManager;
    using Obrotro.StoreFront.ConfigurationManager.Factory;
    using Obrotro.StoreFront.Model;
    using Obrotro.StoreFront.Model.WindowsServices.Pnrs;
    using Obrotro.StoreFront.PowerShellHelp.Attributes;
    using Obrotro.StoreFront.Utilities;
    using Obrotro.StoreFrontConfiguration.Model;

    /// <summary>
    ///  Get the Peer Resolution Service configuration
    /// </summary>
    [CmdletDescription("Get the Peer Resolution Service", 
                       "Get the Peer Resolution Service (PNRS). The PNRS is responsible for inter server group network communication forming a peer mesh of StoreFront servers.")]
    [CmdletExample(ExampleName = "Get Peer Resolution Service",
                   ExampleCommand = "Get-STFPeerResolutionService",
                   ExampleRemarks = @"Get the PNRS service configuration",
                   ExampleOutput = @"HostedServices                  PeerResolver                   ConfigurationFile              TenantId                      
--------------                  ------------                   -----------------              --------                      
{pnrs: Enabled}                 Obrotro.StoreFront.Model.Win... C:\Program Files\Obrotro\Rec... 860e9401-39c8-4f2c-928d-342...")]
    [Cmdlet(VerbsCommon.Get, "STFPeerResolutionService", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
    [OutputType(typeof(PeerResolutionService))]
    public class GetPeerResolutionService : SDKCmdletBase   
    {
        private const string Noun = "PeerResolutionService";

        #region Methods

        /// <summary>
        /// With no parameters there is no pipeline binding, so this runs once per invocation.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                TraceLine("{0}::ProcessRecord", CmdletName);

                // Unlike the domain service lookup, the factory is given no name, so this cmdlet
                // cannot choose between instances.
                var feature = FrameworkManagement.GetConfigBasedFeature(new PeerResolutionServiceFactory());

                // Written without a cast, even though the declared output type is
                // PeerResolutionService.
                WriteObject(feature);

                TraceLine("{0}::ProcessRecord Completed", CmdletName);
            }
            catch (System.Exception ex)
            {
                this.LogException(ex, LogEvent.ReadingConfigurationFailed, LogEventCategory.Read);

                TraceLine("{0}::ProcessRecord Exception {1}", CmdletName, ex.ToString());

                // The original exception becomes the inner exception, and its full type name
                // becomes the error id. ObjectNotFound is reported whatever the actual cause was.
                WriteError(new ErrorRecord(new System.Exception(string.Format(Properties.Resources.PeerResolutionServiceNotFound, ex.Message), ex), ex.GetType().FullName, ErrorCategory.ObjectNotFound, null));
            }
        }

        #endregion Methods
    }
}
