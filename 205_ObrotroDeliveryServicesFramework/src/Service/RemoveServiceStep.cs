namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.Service
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using Obrotro.DeliveryServices.Framework.Utilities;

    /// <summary>
    /// Stops and removes a Windows service; a service that is not installed is no error. Windows
    /// only: elsewhere the prerequisite check fails with PlatformNotSupportedException.
    /// </summary>
    public class RemoveServiceStep : DeploymentStep
    {
        protected string ServiceName { get; set; }

        public RemoveServiceStep(string serviceName)
        {
            if (string.IsNullOrEmpty(serviceName))
            {
                throw new ArgumentNullException("serviceName");
            }

            ServiceName = serviceName;
        }

        public override void CheckPrerequisites()
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                throw new PlatformNotSupportedException(string.Format("RemoveServiceStep: the service {0} cannot be removed: there is no Windows service control manager on this system.", ServiceName));
            }
        }

        public override void Execute(IDictionary<string, object> notUsed)
        {
            Trace.WriteLine(string.Format("RemoveServiceStep:Execute starts for {0}", ServiceName));
            if (!ServiceUtilities.RemoveService(ServiceName))
            {
                throw new InvalidOperationException(string.Format("RemoveServiceStep: the service {0} could not be removed.", ServiceName));
            }

            Trace.WriteLine("RemoveServiceStep:Execute ends");
        }
    }
}
