using System;
using System.Diagnostics;
using Obrotro.DeliveryServices.Framework.Deployment.Utilities.Exceptions;
using Obrotro.DeliveryServices.Framework.Utilities;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.Service
{
    /// <summary>
    /// Fails the deployment if the service already exists. The check runs once, either in the
    /// prerequisite phase or in Execute, depending on checkAsPrerequisite.
    /// </summary>
    public class EnsureServiceNotInstalledStep : DeploymentStep
    {
        protected string ServiceName { get; set; }
        protected bool CheckAsPrerequisite { get; set; }

        /// <summary>
        /// Makes sure that a service is not already installed, checked at the step's place in the sequence.
        /// </summary>
        /// <param name="serviceName">Name of the service.</param>
        public EnsureServiceNotInstalledStep(String serviceName)
            : this(serviceName, false)
        {
        }

        /// <summary>
        /// Makes sure that a service is not already installed.
        /// </summary>
        /// <param name="serviceName">Name of the service.</param>
        /// <param name="checkAsPrerequisite">if <c>true</c>, the check is done in prequisites.</param>
        public EnsureServiceNotInstalledStep(String serviceName, bool checkAsPrerequisite)
        {
            if (string.IsNullOrEmpty(serviceName))
            {
                throw new ArgumentNullException("serviceName");
            }
            ServiceName = serviceName;
            CheckAsPrerequisite = checkAsPrerequisite;
        }

        public override void CheckPrerequisites()
        {
            Trace.WriteLine("EnsureServiceNotInstalledStep:CheckPrerequisites starts");
            // Checking here fails the deployment before any step has made a change.
            if (CheckAsPrerequisite)
            {
                if (ServiceUtilities.IsServiceInstalled(ServiceName))
                {
                    throw new ServiceAlreadyInstalledException
                    {
                        ServiceName = ServiceName
                    };
                }   
            }
            
            Trace.WriteLine("EnsureServiceNotInstalledStep:CheckPrerequisites ends");
        }

        public override void Execute(System.Collections.Generic.IDictionary<string, object> notUsed)
        {
            Trace.WriteLine("EnsureServiceNotInstalledStep:Execute starts");
            // Checking here instead runs at this step's place in the sequence, after earlier steps
            // have run, so the result can reflect changes they made.
            if (!CheckAsPrerequisite)
            {
                if (ServiceUtilities.IsServiceInstalled(ServiceName))
                {
                    throw new ServiceAlreadyInstalledException
                    {
                        ServiceName = ServiceName
                    };
                }
            }
            Trace.WriteLine("EnsureServiceNotInstalledStep:Execute ends");
        }
    }
}
