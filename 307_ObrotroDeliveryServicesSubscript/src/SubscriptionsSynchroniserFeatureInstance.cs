namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.FeatureInstance
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Security.Principal;
    using System.ServiceProcess;
    using Obrotro.DeliveryServices.Framework.Deployment;
    using Obrotro.DeliveryServices.Framework.Deployment.Utilities;
    using Obrotro.DeliveryServices.Framework.Feature;
    using Obrotro.DeliveryServices.Framework.Feature.Abstractions;
    using Obrotro.DeliveryServices.Framework.Feature.Data;
    using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
    
    /// <summary>
    /// The Subscriptions Synchronisation FeatureInstance
    /// </summary>
    public class SubscriptionsSynchroniserFeatureInstance : FeatureInstanceBase
    {
        /// <summary>
        /// The required user account.
        /// </summary>
        public static readonly NTAccount RequiredAccount = new NTAccount(string.Format("NT SERVICE\\{0}", Constants.SubscriptionStoreWindowsServiceName));

        /// <summary>
        /// Initializes a new instance of the <see cref="SubscriptionsSynchroniserFeatureInstance" /> class.
        /// </summary>
        /// <param name="instanceId">The instance id.</param>
        /// <param name="classId">The class id.</param>
        /// <param name="parentInstanceId">The parent instance id.</param>
        /// <param name="data">The instance data.</param>
        /// <param name="deployed">if set to <c>true</c> [deployed].</param>
        /// <param name="additionalDependencies">The additional dependencies.</param>
        public SubscriptionsSynchroniserFeatureInstance(Guid instanceId, Guid classId, Guid parentInstanceId, InstanceProperties data, bool deployed, IList<FeatureDependency> additionalDependencies)
            : base(instanceId, classId, parentInstanceId, data, deployed, additionalDependencies)
        {
        }

        /// <summary>
        /// Deploys the specified installed template.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="data">The data.</param>
        /// <param name="isUpgrade">if set to <c>true</c> denotes that the call to is as part of an upgrade.</param>
        public override void Deploy(IFeatureInstance parent, InstanceProperties data, bool isUpgrade)
        {
            // Starts as Stopped so that if the shutdown itself throws, the finally block does not
            // try to restart the service.
            Nullable<ServiceControllerStatus> initialStatus = ServiceControllerStatus.Stopped;
            try
            {
                // The store is stopped before the data check, so a null data argument still stops
                // the service; the finally block restarts it if it had been running.
                initialStatus = ShutDownSubscriptionStore();
                
                if (data == null)
                {
                    throw new ArgumentNullException("data");
                }

                var deployer = new Deployer(this);
                deployer.Steps = deployer.CreateDeploymentSteps();
                
                deployer.Execute();
                // Set only after every step succeeds, so a failed deploy leaves the instance
                // marked as not deployed.
                this.IsDeployed = true;
            }
            catch (Exception e)
            {
                Trace.WriteLine(string.Format("SubscriptionsStoreSynchroniserFeatureInstance: Deploy failed due to exception: {0}", e));
                // The exception is rethrown unchanged after tracing, and the finally block still
                // runs.
                throw;
            }
            finally
            {
                // Restart the Subscriptions Store if it was running, but not during an upgrade
                if (initialStatus.HasValue && initialStatus.Value == ServiceControllerStatus.Running && !isUpgrade)
                {
                    // A failed restart is only traced, so it never hides the deploy result or a
                    // deploy exception.
                    try
                    {
                        WindowsServiceExtensions.StartService(Constants.SubscriptionStoreWindowsServiceName, Constants.StartTimeoutPeriod);
                    }
                    catch (Exception e)
                    {
                        Trace.WriteLine(string.Format("SubscriptionsStoreSynchroniserFeatureInstance: Restart of Subscription Store failed due to exception: {0}", e));
                    }
                }
            }
        }

        /// <summary>
        /// Retracts this instance.
        /// </summary>
        /// <param name="isUpgrade">if set to <c>true</c> denotes that the call to is as part of an upgrade.</param>
        public override void Retract(bool isUpgrade)
        {
            // Same starting value as in Deploy: no restart happens if the shutdown throws.
            Nullable<ServiceControllerStatus> initialStatus = ServiceControllerStatus.Stopped;
            try
            {
                initialStatus = ShutDownSubscriptionStore();
                
                var deployer = new Deployer(this);
                deployer.Steps = deployer.CreateRetractSteps();
                
                deployer.Execute();
                this.IsDeployed = false;
            }
            catch (Exception e)
            {
                Trace.WriteLine(string.Format("SubscriptionsStoreSynchroniserFeatureInstance: Retract failed due to exception: {0}", e));
                throw;
            }
            finally
            {
                // restart the Subscriptions Store if it was running
                if (initialStatus.HasValue && initialStatus.Value == ServiceControllerStatus.Running)
                {
                    // Exceptions are caught inside this call, so a failed start cannot replace an
                    // exception from the retract steps.
                    StartSubscriptionStore();
                }
            }
        }

        /// <summary>
        /// Shuts down the subscriptions store windows service.
        /// </summary>
        /// <returns>
        /// The subscriptions store windows service status, or null if it couldn't be found
        /// </returns>
        private static Nullable<ServiceControllerStatus> ShutDownSubscriptionStore()
        {
            // A null status means the service is not installed. It is returned as null, and the
            // callers then skip the restart.
            var initialStatus = WindowsServiceExtensions.GetServiceStatus(Constants.SubscriptionStoreWindowsServiceName);

            if (initialStatus.HasValue)
            {
                // Shutdown is requested for any installed state, including a service that is
                // already stopped; the status read beforehand decides whether it is restarted
                // later.
                WindowsServiceExtensions.ShutDownService(Constants.SubscriptionStoreWindowsServiceName, Constants.ShutdownTimeoutPeriod);
            }

            return initialStatus;
        }

        /// <summary>
        /// Starts the subscription store.
        /// </summary>
        private static void StartSubscriptionStore()
        {
            try
            {
                WindowsServiceExtensions.StartService(Constants.SubscriptionStoreWindowsServiceName, Constants.StartTimeoutPeriod);
            }
            catch (Exception re)
            {
                Trace.WriteLine("SubscriptionsStoreSynchroniserFeatureInstance: Restart of Subscription Store failed due to exception: ");
                Trace.WriteLine(re.ToString());
            }
        }
    }
}
