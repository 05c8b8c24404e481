/*
 * Base for cmdlets that read values stored on a feature instance. The caller picks the instance
 * either by Guid or by passing the instance object, often through the pipeline, and
 * FeatureInstanceGuid resolves whichever was given. Derived cmdlets then call
 * GetVerifiedFeatureInstance with the framework controller to load the instance and fail early
 * when it does not exist.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Commands.Utilities;
using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Interfaces;


namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Feature
{
    /// <summary>
    /// Base for PowerShell Commands used to get and set Feature instance properties.
    /// </summary>
    public abstract class DSFeatureInstancePropertyBase : DSCmdletBase
    {
        #region Constants

        protected const string FeatureInstancePropertyNoun = "DSFeatureInstanceProperty";
        protected const string FeatureInstanceReadOnlyPropertyNoun = "DSFeatureInstanceReadOnlyProperty";

        /// <summary>
        /// Separate parameter sets keep FeatureInstanceId and FeatureInstance exclusive, since both
        /// claim position 0.
        /// </summary>
        protected const string ParameterSetGuid = "ParameterSetGuid";
        protected const string ParameterSetInstance = "ParameterSetInstance";

        #endregion

        #region Input Parameters

        /// <summary>
        /// A Guid id
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ParameterSetName = ParameterSetGuid)]
        [ValidateNotNullOrEmpty]
        public Guid FeatureInstanceId { get; set; }

        /// <summary>
        /// A FeatureInstance
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, ParameterSetName = ParameterSetInstance)]
        [ValidateNotNull]
        public IFeatureInstance FeatureInstance { get; set; }

        #endregion

        #region Private Methods

        protected Guid FeatureInstanceGuid
        {
            get
            {
                // A supplied instance object takes precedence over the Guid. If neither was bound,
                // the result is the default Guid.Empty.
                return this.FeatureInstance != null ? this.FeatureInstance.Id : this.FeatureInstanceId;
            }
        }

        #endregion

        protected IFeatureInstance GetVerifiedFeatureInstance(IFrameworkController fc)
        {
            // Even a piped instance is looked up again by its Id, so the returned object comes
            // from the controller, not from the caller.
            IFeatureInstance instance = fc.GetInstance(this.FeatureInstanceGuid);
            if (instance == null)
            {
                // A null lookup becomes FeatureInstanceNotFoundException carrying the Guid, which
                // the calling cmdlet's catch block reports as a non-terminating error.
                throw new FeatureInstanceNotFoundException(this.FeatureInstanceGuid);
            }
            return instance;
        }
    }
}
