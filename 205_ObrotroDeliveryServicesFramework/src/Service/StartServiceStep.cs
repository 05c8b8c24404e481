using System;
using System.Diagnostics;
using Obrotro.DeliveryServices.Framework.Utilities;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.Service
{
    public class StartServiceStep : DeploymentStep
    {
        /// <summary>
        /// Only set by the constructor that takes a remedial action. The other constructors leave
        /// it null, and then nothing extra runs on failure.
        /// </summary>
        private readonly Action serviceStartFailureAction;

        public string ServiceName { get; protected set; }
        public TimeSpan Timeout { get; protected set; }
        private bool ThrowExceptions { get; set; }
        public bool IncludeDependents { get; protected set; }

        /// <summary>
        /// Starts the service
        /// </summary>
        /// <param name="serviceName">name of the service</param>
        /// <param name="timeout">timeout to wait while starting the service</param>
        public StartServiceStep(string serviceName, TimeSpan timeout)
            : this(serviceName, timeout, true)
        {
        }

        /// <summary>
        /// Starts the service
        /// </summary>
        /// <param name="serviceName">name of the service</param>
        /// <param name="timeout">timeout to wait while starting the service</param>
        /// <param name="throwExceptions">Throws an exception when true</param>
        /// <param name="includeDependents">Includes dependents when true</param>
        public StartServiceStep(string serviceName, TimeSpan timeout, bool throwExceptions, bool includeDependents = false)
        {
            if (string.IsNullOrEmpty(serviceName))
            {
                throw new ArgumentOutOfRangeException("serviceName");
            }

            ThrowExceptions = throwExceptions;
            ServiceName = serviceName;
            Timeout = timeout;
            IncludeDependents = includeDependents;
        }

        /// <summary>
        /// Starts the service.
        /// </summary>
        /// <param name="serviceName">Service name.</param>
        /// <param name="timeout">Timeout.</param>
        /// <param name="throwExceptions">If set to <c>true</c> throw exceptions.</param>
        /// <param name="remedialAction">Action for remedializing a service start failure.</param>
        public StartServiceStep(string serviceName, TimeSpan timeout, bool throwExceptions, Action remedialAction)
        {
            if (string.IsNullOrEmpty(serviceName))
            {
                throw new ArgumentOutOfRangeException("serviceName");
            }

            serviceStartFailureAction = remedialAction;
            ThrowExceptions = throwExceptions;
            ServiceName = serviceName;
            Timeout = timeout;
        }

        public override void Execute(System.Collections.Generic.IDictionary<string, object> notUsed)
        {
            Trace.WriteLine("[StartServiceStep::Execute] starts");
            try
            {
                ServiceUtilities.StartService(ServiceName, Timeout, IncludeDependents);
            }
            catch (Exception e)
            {
                Trace.WriteLine(string.Format("[StartServiceStep::Execute] The service {0} start failed due to exception: {1}", ServiceName, e));

                // perform remedializing action
                if(serviceStartFailureAction != null)
                {
                    Trace.WriteLine("[StartServiceStep::Execute] Performing remedial action for service start failure.");
                    serviceStartFailureAction();
                }

                // With throwExceptions false, a start failure is only traced and the deployment
                // goes on as if the service had started.
                if (ThrowExceptions)
                {
                    throw;
                }
                else
                {
                    Trace.WriteLine(string.Format("[StartServiceStep::Execute] Exception for service {0} not rethrown", ServiceName));
                }
            }
            Trace.WriteLine("[StartServiceStep::Execute] ends");
        }

        /// <summary>
        /// Starting is not undone. This only logs the current state, and writes "&lt;unknown&gt;"
        /// when no controller is returned.
        /// </summary>
        public override void RollBack()
        {
            using (var controller = ServiceUtilities.GetService(ServiceName))
            {
                Trace.WriteLine(string.Format("[StartServiceStep::Rollback] Nothing to do, service {0} is in state {1}", ServiceName, controller != null ? controller.Status.ToString() : "<unknown>"));
            }
        }
    }
}
