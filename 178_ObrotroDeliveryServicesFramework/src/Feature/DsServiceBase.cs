using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Commands.Utilities;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;

namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Feature
{
    /// <summary>
    /// Base Class for Feature Instace service oerations
    /// </summary>
    public abstract class DsServiceBase : DSCmdletBase
    {
        #region Constants

        protected const string ParameterSetInstance = "Instance";
        protected const string ParameterSetGuid = "Guid";
        protected const string ParameterSetNamed = "Named";
        protected const string DsServiceNoun = "DSService";

        #endregion

        #region Input Parameters

        /// <summary>
        /// One or more FeatureInstance Guid ids 
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ParameterSetName = ParameterSetGuid)]
        [ValidateNotNullOrEmpty]
        public Guid[] FeatureInstanceIds { get; set; }

        /// <summary>
        /// A FeatureInstance 
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ParameterSetName = ParameterSetInstance, ValueFromPipeline = true)]
        [ValidateNotNull]
        public IFeatureInstance FeatureInstance { get; set; }

        /// <summary>
        /// A name of a service
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ParameterSetName = ParameterSetNamed, ValueFromPipeline = true)]
        [ValidateNotNullOrEmpty]
        public string Name { get; set; }

        /// <summary>
        /// Indicate of if the dependent services should also be included in this operation
        /// Used as a switch
        /// </summary>
        [Parameter(Mandatory = false, ParameterSetName = ParameterSetNamed)]
        public SwitchParameter Dependents { get; set; }

        #endregion

        #region Action Methods

        /// <summary>
        /// Performs the actionon the given feature instance
        /// </summary>
        /// <param name="serviceInstance"></param>
        protected virtual void ServiceAction(IFeatureInstance serviceInstance)
        {
            // Subclasses that accept instances must override this, or those parameter sets fail at
            // run time.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Performs action on the service
        /// </summary>
        /// <param name="serviceName"></param>
        /// <param name="includeDependents"></param>
        protected virtual void ServiceAction(string serviceName, bool includeDependents)
        {
            // Subclasses that support the Named parameter set must override this, or it fails at
            // run time.
            throw new NotSupportedException();
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Chooses the targets from whichever parameter set is bound: one piped instance, the
        /// instances whose ids are listed, a named service, or every Windows service instance when
        /// nothing is given. A null instance list is what routes the call to the named-service
        /// overload.
        /// </summary>
        protected void ProcessServices()
        {
            TraceLine("DSServiceBase: ProcessServices - Processing services");

            ReadOnlyCollection<IFeatureInstance> instances = null;
            string target;

            if (FeatureInstance != null)
            {
                instances = new List<IFeatureInstance> { FeatureInstance }.AsReadOnly();
                target = FeatureInstance.Id.ToString();
            }
            else if (FeatureInstanceIds != null)
            {
                // Ids that match no installed service instance are dropped without notice, so the
                // count in the confirmation text can be lower than the number of ids given.
                instances = GetDsServices(FeatureInstanceIds);
                target = String.Format(Properties.Resources.ServiceFeaturesConfirmation, instances.Count);
            }
            else if (Name != null)
            {
                // We are expecting a Name service - don't do anything here
                target = Name;
            }
            else
            {
                // Reached only when no parameter is bound; this acts on every Windows service
                // instance the controller reports.
                instances = GetDsServices();
                target = String.Format(Properties.Resources.ServiceFeaturesConfirmation, instances.Count);
            }

            // A single confirmation covers the whole batch, so declining skips every instance
            // rather than one at a time.
            if (ShouldProcess(target))
            {
                // Only the Named set leaves the list null; an empty list from unmatched ids takes
                // the other branch and does nothing.
                if (instances == null)
                {
                    ServiceAction(Name, Dependents.IsPresent);
                }
                else
                {
                    // Instances are handled in order and the first exception stops the rest,
                    // leaving earlier services already changed.
                    instances.ToList().ForEach(ServiceAction);
                }
            }
        }


        /// <summary>
        /// Gets all services installed
        /// </summary>
        /// <returns></returns>
        static private ReadOnlyCollection<IFeatureInstance> GetDsServices()
        {
            TraceLine("DSServiceBase: GetDSServices - Get all services");
            var fc = Install.DSRegistry.GetRegistry().FrameworkController;

            var serviceInstances = fc.GetWindowsServiceInstances();

            return serviceInstances;
        }

        /// <summary>
        /// Gets one or more services from the feature instance id list given
        /// </summary>
        /// <param name="instanceId"></param>
        /// <returns></returns>
        static private ReadOnlyCollection<IFeatureInstance> GetDsServices(IEnumerable<Guid> instanceId)
        {
            TraceLine("DSServiceBase: GetDSServices - Get services");
            
            // Contains walks the id list once per instance, so cost grows with instances times
            // ids.
            var serviceInstances = GetDsServices().Where(inst => instanceId.Contains(inst.Id)).ToList();

            return serviceInstances.AsReadOnly();
        }
        #endregion
    }
}
