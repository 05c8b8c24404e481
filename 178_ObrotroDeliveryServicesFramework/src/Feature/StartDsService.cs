/*
 * Start-DSService cmdlet: starts the Windows services behind the selected feature instances, or a
 * named service, by giving ProcessServices the start action. Because ProcessServices runs
 * instances in order through List.ForEach, a failure on one leaves the later instances unstarted.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Utilities;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Utilities;

namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Feature
{
    [Cmdlet(VerbsLifecycle.Start, DsServiceNoun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Medium)]
    public class StartDsService : DsServiceBase
    {
        protected override void ProcessRecord()
        {
            using (this.CreateCmdletTracer())
            {
                try
                {
                    TraceLine(VerbsLifecycle.Start + "-" + DsServiceNoun + ": ProcessRecord starts using Parameter set {0}", ParameterSetName);

                    ProcessServices();
                }
                catch (Exception ex)
                {
                    TraceLine("Exception: {0}", ex);
                    ErrorRecord er = new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null);
                    WriteError(er);
                }
            }
        }

        protected override void ServiceAction(string serviceName, bool includeDependents)
        {
            // Only the named form passes the Dependents switch through to includeDependents.
            ServiceUtilities.StartService(serviceName, includeDependents);
        }

        protected override void ServiceAction(IFeatureInstance serviceInstance)
        {
            string name = serviceInstance.ReadOnlyData["WindowsServiceName"];
            // Feature instances are started without their dependents, using the service name
            // stored under WindowsServiceName in their read-only data.
            ServiceUtilities.StartService(name, false);
        }
    }
}
