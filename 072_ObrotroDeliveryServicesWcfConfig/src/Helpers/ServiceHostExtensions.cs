/*
 * Extension methods that adjust a WCF ServiceHost's description: one sets whether exception
 * details go into faults, and the other applies ThrottlingSettings. Both look up an existing
 * behavior of the needed type and change it, or add a new one when none exists, so these calls
 * never add a second behavior of the same type. They work on the description, so they must run
 * before the host is opened.
 */
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;
using Obrotro.DeliveryServices.Wcf.Configuration.Properties;

namespace Obrotro.DeliveryServices.Wcf.Configuration.Helpers
{
    using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;

    public static class ServiceHostExtensions
    {
        public static void IncludeExceptionDetailInFaults(
            this ServiceHost host,
            bool includeExceptionDetails)
        {
            ServiceDebugBehavior debugBehavior = host.Description.Behaviors.Find<ServiceDebugBehavior>();

            if (debugBehavior == null)
            {
                host.Description.Behaviors.Add(
                    new ServiceDebugBehavior {IncludeExceptionDetailInFaults = includeExceptionDetails});
            }
            else
            {
                // Only a false value is changed: if exception detail is already on, passing false
                // does not turn it off.
                if (!debugBehavior.IncludeExceptionDetailInFaults)
                {

                    debugBehavior.IncludeExceptionDetailInFaults = includeExceptionDetails;
                }
            }
        }

        public static void ApplyThrottling(this ServiceHost host, ThrottlingSettings settings)
        {
            // Null settings, which BuildThrottlingSettings returns when no limit is positive,
            // leave the host unchanged.
            if (settings == null) 
                return;

            var throttlingBehavior = host.Description.Behaviors.Find<ServiceThrottlingBehavior>();
            if (throttlingBehavior == null)
            {
                throttlingBehavior = new ServiceThrottlingBehavior();
                ApplyThrottlingValues(throttlingBehavior, settings);
                host.Description.Behaviors.Add(throttlingBehavior);
            }
            else
            {
                ApplyThrottlingValues(throttlingBehavior, settings);
            }
        }

        private static void ApplyThrottlingValues(
            ServiceThrottlingBehavior throttlingBehavior, 
            ThrottlingSettings settings)
        {
            // Only limits that are set overwrite the behavior; null ones keep its current or
            // default value.
            if (settings.MaxConcurrentCalls != null)
                throttlingBehavior.MaxConcurrentCalls = (int)settings.MaxConcurrentCalls;
            if (settings.MaxConcurrentInstances != null)
                throttlingBehavior.MaxConcurrentInstances = (int)settings.MaxConcurrentInstances;
            if (settings.MaxConcurrentSessions != null)
                throttlingBehavior.MaxConcurrentSessions = (int)settings.MaxConcurrentSessions;
        }
    }
}
