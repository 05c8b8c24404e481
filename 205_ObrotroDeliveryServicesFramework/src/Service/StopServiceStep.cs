/*
 * Stops a Windows service through ServiceUtilities, waiting up to Timeout and optionally stopping
 * its dependents too. Failures are logged and rethrown. Rollback only reports the service's
 * current status and does not restart it.
 */
using System;
using System.Diagnostics;
using Obrotro.DeliveryServices.Framework.Utilities;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.Service
{
    public class StopServiceStep : DeploymentStep
    {
        public string ServiceName { get; protected set; }
        public TimeSpan Timeout { get; protected set; }
        public bool IncludeDependents { get; protected set; }

        /// <summary>
        /// Stops the service
        /// </summary>
        /// <param name="serviceName">name of the service</param>
        /// <param name="timeout">timeout to wait while stopping the service</param>
        /// <param name="includeDependents">Should the dependents also be stopped?</param>
        public StopServiceStep(string serviceName, TimeSpan timeout, bool includeDependents = false)
        {
            // Only the name is validated; Timeout and IncludeDependents are passed to
            // ServiceUtilities.StopService unchecked.
            if (string.IsNullOrEmpty(serviceName))
            {
                throw new ArgumentOutOfRangeException("serviceName");
            }

            ServiceName = serviceName;
            Timeout = timeout;
            IncludeDependents = includeDependents;
        }

        public override void Execute(System.Collections.Generic.IDictionary<string, object> notUsed)
        {
            Trace.WriteLine("[StopServiceStep::Execute] starts");
            try
            {
                ServiceUtilities.StopService(ServiceName, Timeout, IncludeDependents);
            }
            catch (Exception e)
            {
                Trace.WriteLine(string.Format("[StopServiceStep::Execute] The service {0} stop failed due to exception: {1}", ServiceName, e));
                throw;
            }
            Trace.WriteLine("[StopServiceStep::Execute] ends");
        }

        public override void RollBack()
        {
            // When GetService gives null, the status expression prints <unknown>, and a using
            // block on a null reference simply skips disposal.
            using (var controller = ServiceUtilities.GetService(ServiceName))
            {
                // Because nothing is restarted, a rolled-back deployment leaves the service in
                // whatever state the stop left it.
                Trace.WriteLine(string.Format("[StopServiceStep::Rollback] Nothing to do, service {0} is in state {1}", ServiceName, controller != null ? controller.Status.ToString() : "<unknown>"));
            }
        }
    }
}
