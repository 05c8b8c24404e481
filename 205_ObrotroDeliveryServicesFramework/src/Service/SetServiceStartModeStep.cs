/*
 * Sets the start mode of a Windows service by passing ServiceUtilities the name of a
 * ServiceStartMode member; failures are logged with their stack trace and rethrown.
 */
using System;
using System.Diagnostics;
using Obrotro.DeliveryServices.Framework.Utilities;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.Service
{
    public class SetServiceStartModeStep : DeploymentStep
    {
        protected string ServiceName { get; set; }
        protected string StartMode { get; set; }

        public enum ServiceStartMode
        {
            Boot,
            System,
            Automatic,
            Manual,
            Disabled,
            AutomaticDelayed
        }

        public SetServiceStartModeStep(String serviceName, ServiceStartMode startMode)
        {
            if (string.IsNullOrEmpty(serviceName))
            {
                throw new ArgumentOutOfRangeException("serviceName");
            }

            ServiceName = serviceName;
            // The enum is stored by its name, so AutomaticDelayed becomes the string
            // "AutomaticDelayed"; an undefined value cast to the enum, such as 9, becomes "9".
            StartMode = startMode.ToString();
        }

        public override void Execute(System.Collections.Generic.IDictionary<string, object> notUsed)
        {
            Trace.WriteLine(String.Format("SetServiceStartModeStep: Attempting to set start mode to {0} for service {1}...", StartMode, ServiceName));
            try
            {
                // ServiceName is passed as given; the constructor only rejects null or empty.
                ServiceUtilities.SetServiceStartMode(ServiceName, StartMode);
            }
            catch (Exception e)
            {
                Trace.WriteLine(String.Format("Could not change the start mode of the service: {0} due to exception: {1}", ServiceName, e));
                Trace.WriteLine(e.StackTrace);
                throw;
            }
            
            Trace.WriteLine("SetServiceStartModeStep:ends");
        }
    }
}
