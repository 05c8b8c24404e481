/*
 * Replaces the dependency list of an existing Windows service through
 * Native.SetServiceDependencies, logging the intended list first. A false return is turned into an
 * exception with a resource-formatted message, and every failure is logged and rethrown. Rollback
 * does nothing, so the previous dependencies are not restored.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
using Obrotro.DeliveryServices.Framework.Utilities;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.Service
{
    public class SetServiceDependencyStep : DeploymentStep
    {
        protected string ServiceName { get; set; }
        protected IEnumerable<string> Dependencies { get; set; }

        public SetServiceDependencyStep(string serviceName, IEnumerable<string> dependencies)
        {
            if (string.IsNullOrEmpty(serviceName))
            {
                throw new ArgumentOutOfRangeException("serviceName");
            }

            ServiceName = serviceName;
            // Dependencies is not checked; null and an empty sequence both take the "no
            // dependencies" branch of the log and are passed as given to SetServiceDependencies.
            Dependencies = dependencies;
        }

        public override void Execute(IDictionary<string, object> notUsed)
        {
            Trace.WriteLine("SetServiceDependencyStep:Execute...");
            try
            {
                Trace.WriteLine(string.Format("SetServiceDependencyStep:Attempting to modify service: {0}", ServiceName));
                if (Dependencies != null && Dependencies.Any())
                {
                    Trace.WriteLine("Service to have dependencies;");

                    foreach (var dependency in Dependencies)
                    {
                        Trace.WriteLine(string.Format ("\t{0}", dependency));
                    }
                }
                else
                {
                    Trace.WriteLine("\tService to have no dependencies");
                }

                bool success = Framework.Utilities.Native.SetServiceDependencies(ServiceName, Dependencies);
                if (!success)
                {
                    // This exception is raised inside the try, so the catch below logs it like any
                    // other failure before it leaves the method.
                    throw new Exception(
                        string.Format(FrameworkStepsResources.WindowsServiceNotModifiedFormat, ServiceName));
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(string.Format("The service: {0} failed to be modified due to exception: {1}", ServiceName, e));
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
            Trace.WriteLine("SetServiceDependencyStep: End Execution");
        }

        public override void RollBack()
        {
            Trace.WriteLine("SetServiceDependencyStep:Rollback nothing to do");
        }
    }

}
