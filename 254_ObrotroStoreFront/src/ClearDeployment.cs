/*
 * A PowerShell cmdlet that removes either all deployed configuration or one IIS site's deployment.
 * It reads the configured sites and warns and stops when there are none. It asks for confirmation
 * through ShouldProcess, which this cmdlet's ConfirmImpact High makes prompt by default, and then
 * calls one of the base class RemoveConfiguration overloads. Any failure is logged and reported as
 * a non-terminating error record.
 */
using System;
using System.Linq;
using System.Management.Automation;

using Obrotro.DeliveryServices.Framework.Tenant;

using Obrotro.StoreFront.Properties;

using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFront.ConfigurationManager;


namespace Obrotro.StoreFront
{
    /// <summary>
    /// Clears the StoreFront deployment
    /// </summary>
    [CmdletDescription("Clear the existing deployment", "Removes the deployed StoreFront configuration from the server.")]
    [CmdletExample(ExampleName = "Clear All Configuration", ExampleCommand = "Clear-STFDeployment", ExampleRemarks = "Removes all configured StoreFront features from the server")]
    [CmdletRelatedCmdlets(typeof(AddDeployment), typeof(GetDeployment), typeof(SetDeployment))]
    [Cmdlet(VerbsCommon.Clear, "STF" + DeploymentBase.Noun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.High)]
    public class ClearDeployment : DeploymentBase
    {
        /// <summary>
        /// The IIS site id of the deployment to remove
        /// </summary>
        [Parameter(Position = 1, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The IIS site id of the deployment to remove")]
        public Int64 SiteId
        {
            // Only read when the parameter was actually bound, so the default 0 never selects a
            // site.
            get;
            set;
        }

        protected override void ProcessRecord()
        {
            try
            {
                var sites = FrameworkManagement.GetSites();
                
                // An empty site list ends the cmdlet with a warning and no changes.
                if (!sites.Any())
                {
                    WriteWarning("No deployments configured");
                    return;
                }

                // With a single site, any SiteId passed is ignored and everything is removed, even
                // if the id does not match that site.
                if (!this.ParameterIsPresent(nameof(SiteId)) || sites.Count == 1)
                {
                    // SiteId parameter not specified or only one site exist
                    if (!this.ShouldProcess(string.Join(",", sites.Select(hb => $"{hb.SiteId}:{hb.HostbaseUrl.AbsoluteUri}").ToArray()))) return;

                    RemoveConfiguration();
                }
                else
                {
                    // Deployment for specified SiteId, remove it
                    var site = sites.FirstOrDefault(siteItem => siteItem.SiteId == this.SiteId);

                    // FirstOrDefault yields null when no configured site has the requested id.
                    if (site == null)
                    {
                        WriteWarning($"No StoreFront deployment configured for site {this.SiteId}");
                        return;
                    }

                    if (!this.ShouldProcess($"{site.SiteId}:{site.HostbaseUrl}")) return;

                    RemoveConfiguration(this.SiteId);
                }
            }
            catch (Exception e)
            {
                // The exception is logged before it is written to the pipeline.
                LogException(e, 4, 2852);

                // The original exception is kept as the inner exception, and its full type name
                // becomes the error id.
                WriteError(new ErrorRecord(
                    new Exception(string.Format(Resources.ClearDeploymentFailure, e.Message), e),
                      e.GetType().FullName,
                      ErrorCategory.NotSpecified,
                      null));
            }
            
        }
    }
}
