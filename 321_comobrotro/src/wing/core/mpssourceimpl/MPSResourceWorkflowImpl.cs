/*
 * Runs subscription actions, subscription-state queries and the workflow-support check for one
 * Resource through the FarmFacade of its MPSSourceImpl. The three subscription methods need the
 * access token stored in the Context under the source's name and fail with
 * AccessTokenRequiredException without it. Each call sends a TransactionStatusException through
 * handleTSException, which throws a source-level exception in its place.
 */
using System.Collections.Generic;
using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.core.xmlclient.types;
using com.obrotro.wing.types;
using com.obrotro.wing.util;
using com.obrotro.authentication.tokens;
using System;
using com.obrotro.wing.core.xmlclient.util;

namespace com.obrotro.wing.core.mpssourceimpl {

    public class MPSResourceWorkflowImpl : IMPSResourceWorkflow, Behavior {

        #region Members

        private readonly Resource resource;
        private readonly MPSSourceImpl mpsSource;

        #endregion

        #region Constructor(s)

        public MPSResourceWorkflowImpl( MPSSourceImpl mpsSource, Resource resource)
        {
            this.mpsSource = mpsSource;
            this.resource = resource;
        }

        #endregion

        #region Method(s)

        /// <summary>
        /// Perform a action on the resource subscription. 
        /// </summary>
        public SubscriptionEventResponse PerformSubscriptionAction(Context env, SubscriptionAction action, string userQuestionResponse = null)
        {
	        AccessToken accessToken = env.getAccessToken(mpsSource.Name);
	        if (accessToken == null) {
		        throw new AccessTokenRequiredException("Access token required for subscription event transaction", mpsSource.Name, mpsSource);
	        }
	        var appId = resource.GetIdAtSource();

	        try {
		        // userQuestionResponse is passed on as given, and is null when the caller leaves
		        // it out.
		        return mpsSource.FarmFacade.PerformSubscriptionAction(accessToken, appId, action, userQuestionResponse);
	        } catch (TransactionStatusException tse) {
	  	        handleTSException(tse, "subscription event transaction", accessToken);
		        // handleTSException always throws, so this rethrow only satisfies the compiler's
		        // rule that every path of a value-returning method must return or throw.
		        throw;
	        }
        }

	public SubscriptionState GetSubscriptionState(Context env)
	{
	    AccessToken accessToken = env.getAccessToken(mpsSource.Name);
	    if (accessToken == null) {
		    throw new AccessTokenRequiredException("Access token required for get subscription state transaction", mpsSource.Name, mpsSource);
	    }
	    var appId = resource.GetIdAtSource();

	    try {
		    return mpsSource.FarmFacade.GetSubscriptionState(accessToken, appId, null, null);

	    } catch (TransactionStatusException tse) {
		    handleTSException(tse, "subscription state transaction", accessToken);
		    throw;
	    }
        }

	/// <summary>
	/// Returns the farm's list for this resource's id. The token check and exception conversion
	/// match GetSubscriptionState.
	/// </summary>
	public List<SubscriptionState> GetSubscriptionStates(Context env)
	{
	    AccessToken accessToken = env.getAccessToken(mpsSource.Name);
	    if (accessToken == null) {
		    throw new AccessTokenRequiredException("Access token required for get subscription states transaction", mpsSource.Name, mpsSource);
	    }
	    var appId = resource.GetIdAtSource();

	    try {
		    return mpsSource.FarmFacade.GetSubscriptionStates(accessToken, appId);
	    } catch (TransactionStatusException tse) {
		    handleTSException(tse, "subscription states transaction", accessToken);
		    throw;
	    }
        }

	/// <summary>
	/// Convert any exceptions raised by the XMLClient framework.
	/// </summary>
	/// <param name="tse"></param>
	/// <param name="operation"></param>
	/// <param name="accessToken"></param>
	private void handleTSException(TransactionStatusException tse, string operation, AccessToken accessToken) {
		// Works like the desktop control's version without the desktop-unavailable mapping.
		// "OperationNotPermitted" comes first. Then "ResourceNotFound", "ResourceUnavailable" or
		// "AccessDeniedToUser" become NoSuchResourceException. Then come access-token errors, and
		// SourceIOException covers everything else.
		if (tse.ErrorId == "OperationNotPermitted") {
			throw new UnsupportedResourceOperationException("Resource does not permit this operation", resource.GetId(), tse);
		}

		if (tse.ErrorId == "ResourceNotFound" ||
			tse.ErrorId == "ResourceUnavailable" ||
			tse.ErrorId == "AccessDeniedToUser") {
			throw new NoSuchResourceException("Could not find resource", resource.GetId(), tse);
		}

		var ex = AccessStatusConverter.convertToException(tse, "Access token exception in " + operation, accessToken,
			mpsSource.Name, mpsSource, mpsSource);
		if (ex != null) {
			throw ex;
		}

		throw new SourceIOException(tse);
	}

        /// <summary>
        /// This check needs no access token. A failure goes through handleTSException with a null
        /// token.
        /// </summary>
        public bool IsWorkflowSupported()
        {
            try {
                return mpsSource.FarmFacade.IsWorkflowSupported();
            } catch (TransactionStatusException tse) {
                handleTSException(tse, "workflow supported transaction", null);
                throw;
            }   
        }

        #endregion
    }
}
