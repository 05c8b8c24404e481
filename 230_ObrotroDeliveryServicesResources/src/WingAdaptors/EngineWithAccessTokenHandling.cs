/*
 * Forwards resource queries to a wrapped provider and turns an access-token rejection from it into
 * an outcome the web layer can report. The synchronous and asynchronous lookups share the same
 * mapping. An unlicensed reason becomes a Forbidden action result, account-state reasons become
 * BadAccountException, an expired secret or plain failure becomes BadPasswordException, and any
 * other reason becomes InvalidTokenException. Only AccessTokenInvalidException is intercepted;
 * every other exception and every successful result passes through untouched.
 */
using com.obrotro.wing;
using com.obrotro.wing.core;
using com.obrotro.wing.types;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
using Obrotro.DeliveryServices.Security.Claims.Specializations;
using Obrotro.DeliveryServices.WING.Adaptors;
using System;
using System.Net;
using System.Threading.Tasks;

namespace Obrotro.DeliveryServices.ResourcesCommon.WingWeb.WingAdaptors
{
    /// <summary>
    /// Wraps the provider given to the constructor, which the methods below reach through Provider.
    /// </summary>
    public class EngineWithAccessTokenHandling : BaseDelegatingProvider
    {
        public EngineWithAccessTokenHandling(IProvider baseProvider)
          : base(baseProvider)
        {
        }

        /// <summary>
        /// Returns the inner result unchanged on success. On a token rejection it never returns,
        /// but always throws one of four exceptions chosen from the reason, so callers see either a
        /// result or a mapped failure.
        /// </summary>
        public override QueryResult findResources(Query query, Context env)
        {
            try
            {
                return Provider.findResources(query, env);
            }
            catch (AccessTokenInvalidException ex)
            {
                TraceHelper.Tracer.WriteError("Access token error retrieving resources: reason:{0} {1}", ex.getReason(), ex);
                // The reason is compared against the known validation results in order, and the
                // first match decides which exception leaves this method.
                var reason = ex.getReason();

                TraceHelper.Tracer.WriteWarning("XML Service returned access token failure with reason: '{0}'", reason);

                if (AccessTokenValidationResult.FAILED_NOT_LICENSED.Equals(reason))
                {
                    ResourcesLogger.LogWingNotLicensedForRequest();
                    // Carries an HTTP 403 Forbidden result inside the exception, so the unlicensed
                    // case is reported as a status code rather than as an account or password
                    // failure.
                    throw new ControllerActionException(new HttpStatusActionResult(HttpStatusCode.Forbidden));
                }
                else if (AccessTokenValidationResult.FAILED_ACCOUNT_DISABLED.Equals(reason)
                  || AccessTokenValidationResult.FAILED_ACCOUNT_EXPIRED.Equals(reason)
                  || AccessTokenValidationResult.FAILED_ACCOUNT_LOCKED_OUT.Equals(reason)
                  || AccessTokenValidationResult.FAILED_OUTSIDE_LOGIN_HOURS.Equals(reason))
                {
                    // These four reasons describe the account's state rather than the credential,
                    // so they share one outcome; adding another account-state reason means
                    // extending this condition in both methods.
                    TraceHelper.Tracer.WriteError("Access token error treated as bad account");
                    throw new BadAccountException();
                }
                else if (AccessTokenValidationResult.FAILED_SECRET_EXPIRED.Equals(reason)
                  || AccessTokenValidationResult.FAILED.Equals(reason))
                {
                    TraceHelper.Tracer.WriteError("Access token error treated as bad password");
                    throw new BadPasswordException();
                }
                else
                {
                    // Any reason not listed in the branches above ends here.
                    TraceHelper.Tracer.WriteError("Access token error treated as invalid token");
                    throw new InvalidTokenException();
                }
            }
        }

        /// <summary>
        /// Mirrors findResources step for step; the two catch blocks must be kept identical, or
        /// sync and async callers will see different failures for the same reason.
        /// </summary>
        public override async Task<QueryResult> findResourcesAsync(Query query, Context env)
        {
            try
            {
                // Awaiting inside the try is what makes a faulted task raise
                // AccessTokenInvalidException here; returning the task without awaiting would let
                // the fault escape the catch.
                return await Provider.findResourcesAsync(query, env);
            }
            catch (AccessTokenInvalidException ex)
            {
                TraceHelper.Tracer.WriteError("Access token error retrieving resources: reason:{0} {1}", ex.getReason(), ex);
                var reason = ex.getReason();

                TraceHelper.Tracer.WriteWarning("XML Service returned access token failure with reason: '{0}'", reason);

                if (AccessTokenValidationResult.FAILED_NOT_LICENSED.Equals(reason))
                {
                    ResourcesLogger.LogWingNotLicensedForRequest();
                    throw new ControllerActionException(new HttpStatusActionResult(HttpStatusCode.Forbidden));
                }
                else if (AccessTokenValidationResult.FAILED_ACCOUNT_DISABLED.Equals(reason)
                  || AccessTokenValidationResult.FAILED_ACCOUNT_EXPIRED.Equals(reason)
                  || AccessTokenValidationResult.FAILED_ACCOUNT_LOCKED_OUT.Equals(reason)
                  || AccessTokenValidationResult.FAILED_OUTSIDE_LOGIN_HOURS.Equals(reason))
                {
                    TraceHelper.Tracer.WriteError("Access token error treated as bad account");
                    throw new BadAccountException();
                }
                else if (AccessTokenValidationResult.FAILED_SECRET_EXPIRED.Equals(reason)
                  || AccessTokenValidationResult.FAILED.Equals(reason))
                {
                    TraceHelper.Tracer.WriteError("Access token error treated as bad password");
                    throw new BadPasswordException();
                }
                else
                {
                    TraceHelper.Tracer.WriteError("Access token error treated as invalid token");
                    throw new InvalidTokenException();
                }
            }
        }
    }
}
