using com.obrotro.authentication.tokens;
using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.types;
using System.Collections.Generic;

namespace com.obrotro.wing.core.mpssource
{
    /// <summary>
    /// Interface to be implemented by Mobility Pack Resources supporting a workflow.
    /// May be implemented by the Resource itself, or attached using setWorkflow()
    /// </summary>
    public interface IMPSResourceWorkflow : Behavior
    {
        /// <summary>
        /// Performs the specified action for a user's resource subscription state.
        /// </summary>
        /// <param name="env">resource-type specific access tokens</param>
        /// <param name="action">action to perform on the subscription</param>
        /// <param name="userWorkflowAnswer">user's answer to previous workflow default parameters audit. Expect null as input while processing sign-up initiation</param>
        /// <returns>whether the action resulted in any changes to subscription states</returns>
        SubscriptionEventResponse PerformSubscriptionAction(Context env, SubscriptionAction action, string userWorkflowAnswer = null);

        /// <summary>
        /// Returns the workflow state for a user's subscription for this resource
        /// </summary>
        /// <param name="env">resource-type specific access tokens</param>
        SubscriptionState GetSubscriptionState(Context env);

        /// <summary>
        /// Returns the workflow state for a user's subscription for this resource
        /// </summary>
        /// <param name="env">resource-type specific access tokens</param>
        /// <returns>list of all subscription states supported for this resource</returns>
        List<SubscriptionState> GetSubscriptionStates(Context env);

        /// <summary>
        /// Returns whether workflow is supported for unsubscribed resources
        /// </summary>
        /// <returns>true if the workflow is supported, false otherwise</returns>
        bool IsWorkflowSupported();
    }
}
