/*
 * Get-DSService cmdlet: collects the current Windows service status for each selected feature
 * instance. DsServiceBase.ProcessServices chooses the instances and calls the instance overload of
 * ServiceAction for each one, which adds an entry to serviceStatus. After all of them have run,
 * the whole dictionary is written as a single object.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Management.Automation;
using System.ServiceProcess;
using Obrotro.DeliveryServices.Framework.Commands.Utilities;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Utilities;

namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Feature
{
    [Cmdlet(VerbsCommon.Get, DsServiceNoun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class GetDsService : DsServiceBase
    {
        /// <summary>
        /// Belongs to the cmdlet object, so with piped input each record adds to the same
        /// dictionary, and each write includes the entries of earlier records. Add throws if the
        /// same instance is added twice.
        /// </summary>
        private readonly Dictionary<IFeatureInstance, ServiceControllerStatus> serviceStatus = new Dictionary<IFeatureInstance, ServiceControllerStatus>();
        
        protected override void ProcessRecord()
        {
            using (this.CreateCmdletTracer())
            {
                try
                {
                    Trace.WriteLine(String.Format("Get-DSService:ProcessRecord starts using Parameter set {0}", ParameterSetName));
                    ProcessServices();

                    WriteObject(this.serviceStatus);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex);
                    ErrorRecord er = new System.Management.Automation.ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null);
                    WriteError(er);
                }
            }
        }

        protected override void ServiceAction(IFeatureInstance serviceInstance)
        {
            this.GetServiceState(serviceInstance);
        }

        private void GetServiceState(IFeatureInstance serviceInstance)
        {
            Trace.WriteLine("Get-DSService:GetService");

            string name = serviceInstance.ReadOnlyData["WindowsServiceName"];

            try
            {
                using (var sc = ServiceUtilities.GetService(name))
                {
                    // A service that cannot be found is only traced and left out of the result.
                    if (sc != null)
                    {
                        this.serviceStatus.Add(serviceInstance, sc.Status);
                    }
                    else
                    {
                        Trace.WriteLine(String.Format("No Service found for name: {0}. No further action possible.", name));
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(String.Format("The service {0} could not have the status requested: {1}", name, ex));
                // Rethrowing keeps the original stack. ProcessRecord then reports it as a
                // non-terminating error and does not write the dictionary for that record.
                throw;
            }

            Trace.WriteLine("Get-DSService:GetServiceState ends");
        }
    }
}
