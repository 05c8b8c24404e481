/*
 * Gets the server group configuration. The cmdlet passes the host base URL of each configured site
 * to a cluster management factory, asks the framework for the matching feature and writes it to
 * the pipeline. A missing deployment becomes a warning, and any other failure is logged, traced
 * and reported as a non-terminating error.
 */
namespace Obrotro.StoreFront.ServerGroup.Cmdlets
{
    using System;
    using System.Linq;
    using System.Management.Automation;
    
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
    using Obrotro.StoreFront.ConfigurationManager;
    using Obrotro.StoreFront.ConfigurationManager.Factory;
    using Obrotro.StoreFront.Model.Cluster;
    using Obrotro.StoreFront.PowerShellHelp.Attributes;
    using Obrotro.StoreFront.Properties;

    /// <summary>
    /// A cmdlet for getting the BrabeTia server group configuration.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "STF" + Noun, SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low), OutputType(typeof(ClusterManagement))]
    [CmdletDescription("Get the Server Group members", "Get the server members that a part of the BrabeTia server group.")]
    [CmdletExample(ExampleName = "Get Server Group", ExampleCommand = "Get-STFServerGroup", ExampleRemarks = "Get the BrabeTia server group configuration", ExampleOutput = "ClusterMembers                            ConfigurationFile                         TenantId                                \r\n--------------                            -----------------                         --------                                \r\n{ServerA, ServerB}                        C:\\Program Files\\Obrotro\\Receiver Store... 860e9401-39c8-4f2c-928d-34251102b840")]
    public class GetServerGroup : SDKCmdletBase
    {
        #region SDKCmdletBase implementation

        /// <summary>
        /// Noun used by this cmdlet.
        /// </summary>
        private const string Noun = "ServerGroup";

        /// <summary>
        /// Identify the cmdlet to the base cmdlet handling
        /// </summary>
        protected override void ProcessRecord()
        {
            // The catch of FeatureInstanceNotFoundException sits before the general Exception
            // catch, since C# does not allow a derived-type catch after a catch of its base type.
            try
            {
                DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord", this.CmdletName));

                // Find the cluster management
                var cluster = FrameworkManagement.GetConfigBasedFeature(new ClusterManagementFactory(FrameworkManagement.GetSites().Select(site => site.HostbaseUrl).ToArray()));

                // Write out the results
                this.WriteObject(cluster);

                DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord Completed", this.CmdletName));
            }
            catch (FeatureInstanceNotFoundException)
            {
                // With no deployment the cmdlet only warns, so no error record is written and
                // nothing goes to the pipeline.
                WriteWarning(Resources.DeploymentDoesNotExist);
            }
            catch (Exception ex)
            {
                // The full exception is logged to the admin category before the user-facing error
                // is built.
                LogException(ex, LogCategory.Admin, LogEvent.GenericException);

                DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord Exception {1}", this.CmdletName, ex));

                // The original exception stays as the inner exception, the error id is its full
                // type name, the category is ObjectNotFound, and no target object is attached.
                WriteError(
                    new ErrorRecord(
                        new Exception(string.Format(Resources.ServerGroupNotFound, ex.Message), ex), 
                        ex.GetType().FullName,
                        ErrorCategory.ObjectNotFound, 
                        null));
            }
        }

        #endregion
    }
}
