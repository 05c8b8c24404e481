/*
 * Implements the PowerShell cmdlet that reports the deployments found on the current server.
 * ProcessRecord first asks FrameworkManagement, inherited from DeploymentBase, for the default
 * host base URL. A null result means no deployment exists, so it writes a warning and stops.
 * Otherwise it lists the sites, keeps those whose id equals SiteId (or all of them when SiteId is
 * -1), and writes one StoreFrontDeployment per site. Any exception is logged and reported as a
 * non-terminating error.
 */
using Obrotro.StoreFront.Model;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using System;
using System.Linq;
using System.Management.Automation;

namespace Obrotro.StoreFront
{
    [CmdletDescription("Get details of an existing deployment", "Get details of the StoreFront deployment on the current server.")]
    [CmdletExample(
        ExampleName = "Get the StoreFront deployment",
        ExampleCommand = "Get-STFDeployment",
        ExampleRemarks = "Get the StoreFront deployment details",
        ExampleOutput = @"HostbaseUrl             : http://example.storefront.com
IISSiteId               : 1
DeploymentExists        : True
InstalledFeatureClasses : {WebApplication, WING, XmlServiceAuthentication, ResourcesCommon...}
FeatureClassInstances   : {82545fc5-2809-4d69-941f-21163d8bca30, a56e0a1b-661b-4cd9-8802-89e34c0e989f,
                          64058d2a-15d7-4b0e-943b-ab05b7bb5cc3, 0b771665-9eb0-453f-a9bc-70df7db6f847...}"
    )]
    [CmdletRelatedCmdlets(typeof(AddDeployment), typeof(ClearDeployment), typeof(SetDeployment))]
    [Cmdlet(VerbsCommon.Get, "STFDeployment", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
    [OutputType(typeof(StoreFrontDeployment[]))]
    public class GetDeployment : DeploymentBase
    {
        [Parameter(Position = 1, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The IIS site id of the deployment")]
        public long SiteId { get; set; }

        /// <summary>
        /// -1 means "every site". PowerShell replaces it only when -SiteId is bound. With no
        /// parameter every site is returned; with -SiteId 1 only site 1 is returned, and nothing is
        /// written if no site has that id.
        /// </summary>
        public GetDeployment() { SiteId = -1; }

        /// <summary>
        /// Processes records from the input pipeline.
        /// This method will be called for each input received from the pipeline for this cmdlet. 
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                Uri hostBaseUrl = this.FrameworkManagement.GetDefaultHostBaseUrl();

                // A missing default host base URL is treated as "no deployment", so no site query
                // is made.
                if (hostBaseUrl == null)
                {
                    WriteWarning(Properties.Resources.DeploymentDoesNotExist);
                    return;
                }
                FrameworkManagement.GetSites().Where(itm => ((itm.SiteId == this.SiteId) || (this.SiteId == -1))).ToList().ForEach(site => WriteObject(new StoreFrontDeployment(this.FrameworkManagement.FrameworkController, site.SiteId, site.HostbaseUrl)));
            }
            catch (Exception ex)
            {
                // WriteError is non-terminating, so PowerShell keeps processing further input
                // after a failure. The exception's full type name serves as the error id.
                LogException(ex, 4, 2852, false);
                WriteError(new ErrorRecord(
                        ex,
                        ex.GetType().FullName,
                        ErrorCategory.NotSpecified,
                        null));
            }
        }
    }
}
