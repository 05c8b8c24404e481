using System.Collections.Generic;
using com.obrotro.authentication.tokens;
using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.types;

namespace com.obrotro.wing.core.mpssource
{
    /// <summary>
    /// Interface to be implemented by Mobility Pack Sources supporting a workflow.
    /// </summary>
    public interface IMPSWorkflow
    {
        /// <summary>
        /// Returns whether workflow is supported for MPSSource 
        /// </summary>
        /// <returns>true if the workflow is supported, false otherwise</returns>
        bool GetWorkflowSupported();

        /// <summary>
        /// Returns the workflow state for a user's subscription for all resources part of this source
        /// </summary>
        /// <param name="accessToken">user's resource access token</param>
        /// <returns>list of all subscription states supported for this source</returns>
        List<SubscriptionState> GetSubscriptionStates(AccessToken accessToken);
    }
}
