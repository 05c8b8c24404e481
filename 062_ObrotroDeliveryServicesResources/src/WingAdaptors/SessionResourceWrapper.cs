/*
 * Wraps a session resource and records two facts about the app that started it: its initial app
 * resource ID and whether that app was aggregated. Both are read once at construction and exposed
 * as read-only properties.
 */
using com.obrotro.wing.core;
using com.obrotro.wing.core.mpssource;
using InternalAPI.MPSSourceApi;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    public class SessionResourceWrapper : ResourceWrapper
    {
        #region Private Members
        private readonly string initialAppResourceId;
        private readonly bool initialAppResourceAggregated;
        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Values are read only here and kept in fields, so later changes to the resource's
        /// attributes do not show in the properties.
        /// </summary>
        public SessionResourceWrapper(Resource sessionResource) : base(sessionResource)
        {
            initialAppResourceAggregated = sessionResource.GetInitialAppResourceAggregated();
            initialAppResourceId = sessionResource.GetInitialAppResourceId();
        }

        #endregion

        public string InitialAppResourceId
        {
            get
            {
                return initialAppResourceId;
            }
        }

        public bool InitialAppResourceAggregated
        {
            get
            {
                return initialAppResourceAggregated;
            }
        }
    }
}
