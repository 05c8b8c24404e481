/*
 * Static helpers that query the resource engine for sessions and run disconnect or log-off across
 * them. Lookups build a Query of rules from the parameters and run it through the request's Engine
 * with the request's Context, turning a SourceIOException into a logged FarmUnavailableException.
 * FindSessionsAsync removes duplicates by session id plus host id and can map the results to
 * Session models. FindSessionById filters by wrapper id and logs when more than one session
 * matches. Control operations enumerate current sessions separately, run the operation on every
 * session's control concurrently and combine the outcomes into one SessionResult status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.PerformanceCounters;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.ResourcesCommon.Models.SessionParameters;
using Obrotro.DeliveryServices.ResourcesCommon.Models.SessionResult;
using Obrotro.DeliveryServices.ResourcesCommon.Models.SessionState;
using Obrotro.DeliveryServices.ResourcesCommon.PerformanceCounters;
using com.obrotro.wing;
using com.obrotro.wing.core;
using com.obrotro.wing.core.mpssource;
using InternalAPI.MPSSourceApi;
using Session = Obrotro.DeliveryServices.ResourcesCommon.Models.SessionState.Session;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    public static class SessionUtilities
    {
        /// <summary>
        /// Delegates to the duplicate-removing overload below, then passes each resource through
        /// the caller's converter; the converter is checked first, so a null one fails before any
        /// query is sent.
        /// </summary>
        public static async Task<SessionState> FindSessionsAsync(
            IRequestWrapper request,
            SessionParameters sessionParams,
            Func<SessionResourceWrapper, Session> convertResourceWrapperToSession)
        {
            if (convertResourceWrapperToSession == null)
            {
                throw new ArgumentNullException("convertResourceWrapperToSession");
            }

            var queryResult = await SessionUtilities
                .FindSessionsAsync(request, sessionParams)
                .ConfigureAwait(false);

            // Select is lazy, so wrappers are created only when ToList enumerates them below.
            var sessionResourceWrappers = queryResult
                .Resources
                .Select(session =>
                {
                    return new SessionResourceWrapper(session);
                });

            return new SessionState
            {
                Sessions = sessionResourceWrappers
                    .Select(convertResourceWrapperToSession)
                    .ToList(),
                EnumerationType = queryResult.Status.ToEnumerationType()
            };
        }

        /// <summary>
        /// Runs the session query built from sessionParams and keeps the first resource of each id
        /// and host group, in the order in which the groups first appear.
        /// </summary>
        public static async Task<QueryResult> FindSessionsAsync(
            IRequestWrapper request, SessionParameters sessionParams)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }
            if (sessionParams == null)
            {
                throw new ArgumentNullException("sessionParams");
            }

            var queryResult = await SessionUtilities
                .EnumerateSessionsAsync(request, sessionParams)
                .ConfigureAwait(false);

            // Remove the sessions that have the same HostId+SessionId.
            // Multiple sessions can share the same SessionId but have different HostId, which means they
            // are the sessions in different machines.
            var nonDuplicatedSessions = (queryResult.Resources ?? Enumerable.Empty<Resource>())
                .GroupBy(session =>
                {
                    // The tab keeps id and host apart; for example, id "1" on host "23" and id
                    // "12" on host "3" form different keys instead of both becoming "123".
                    return session.GetSessionId() + "\t" + session.GetHostId();
                })
                .Select(group =>
                {
                    return group.First();
                })
                .ToList();

            return new QueryResult(
                resources: nonDuplicatedSessions,
                status: queryResult.Status
            );
        }

        /// <summary>
        /// Shares all enumeration and result handling with LogOffSessionsAsync; only the traced
        /// operation name and the control method called differ.
        /// </summary>
        public static async Task<SessionResult> DisconnectSessionsAsync(
            IRequestWrapper request, SessionParameters sessionParams)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }
            if (sessionParams == null)
            {
                throw new ArgumentNullException("sessionParams");
            }

            var sessionResult = await SessionUtilities
                .RunSessionControlOperationForEachSessionAsync(
                    request,
                    sessionParams,
                    "DisconnectSessions",
                    (sessionControl, context, tickets) =>
                    {
                        return sessionControl.DisconnectSessionsAsync(context, tickets);
                    })
                .ConfigureAwait(continueOnCapturedContext: false);

            return sessionResult;
        }

        public static async Task<SessionResult> LogOffSessionsAsync(
            IRequestWrapper request, SessionParameters sessionParams)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }
            if (sessionParams == null)
            {
                throw new ArgumentNullException("sessionParams");
            }

            var sessionResult = await SessionUtilities
                .RunSessionControlOperationForEachSessionAsync(
                    request,
                    sessionParams,
                    "LogOffSessions",
                    (sessionControl, context, tickets) =>
                    {
                        return sessionControl.LogoffSessionsAsync(context, tickets);
                    })
                .ConfigureAwait(continueOnCapturedContext: false);

            return sessionResult;
        }

        /// <summary>
        /// Runs the full session query under the FindSessionById operation timer, so the timing
        /// covers only the engine call. It then keeps the resources whose wrapper Id equals id
        /// under ordinal, case-sensitive string equality.
        /// </summary>
        public static ResourceWrapper FindSessionById(
            IRequestWrapper request, string id, SessionParameters sessionParams)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }
            if (id == null)
            {
                throw new ArgumentNullException("id");
            }
            if (sessionParams == null)
            {
                throw new ArgumentNullException("sessionParams");
            }

            QueryResult queryResult;
            using (SessionUtilities.FindSessionByIdCounter.GetOperationTimer())
            {
                queryResult = SessionUtilities.ExecuteFindResourcesWing(
                    request, SessionUtilities.BuildEnumerateSessionsQuery(sessionParams));
            }

            var resources = queryResult
                .Resources
                .Select(resource => new ResourceWrapper(resource))
                .Where(rw => rw.Id == id)
                .ToList();

            // More than one match is logged but not treated as an error; the first match in query
            // order is returned, or null when none match.
            if (resources.Count > 1)
            {
                ResourcesLogger.LogMultipleSessionsForId(id);
            }

            return resources.FirstOrDefault();
        }

        /// <summary>
        /// Same contract as FindSessionById; the timer is disposed only after the awaited engine
        /// call completes, so it includes the asynchronous wait.
        /// </summary>
        public static async Task<ResourceWrapper> FindSessionByIdAsync(
            IRequestWrapper request, string id, SessionParameters sessionParams)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }
            if (id == null)
            {
                throw new ArgumentNullException("id");
            }
            if (sessionParams == null)
            {
                throw new ArgumentNullException("sessionParams");
            }

            QueryResult queryResult;
            using (SessionUtilities.FindSessionByIdCounter.GetOperationTimer())
            {
                queryResult = await SessionUtilities.ExecuteFindResourcesWingAsync(
                    request, SessionUtilities.BuildEnumerateSessionsQuery(sessionParams));
            }

            var resources = queryResult
                .Resources
                .Select(resource => new ResourceWrapper(resource))
                .Where(rw => rw.Id == id)
                .ToList();

            if (resources.Count > 1)
            {
                ResourcesLogger.LogMultipleSessionsForId(id);
            }

            return resources.FirstOrDefault();
        }

        /// <summary>
        /// The sessions acted on come from the current-sessions query, not from the filters in
        /// sessionParams; sessionParams supplies only the tickets passed to every session's
        /// operation.
        /// </summary>
        private static async Task<SessionResult> RunSessionControlOperationForEachSessionAsync(
            IRequestWrapper request, SessionParameters sessionParams, string operationName,
            Func<MPSSessionControl, Context, System.Collections.Generic.IList<Ticket>, Task<bool>> sessionControlOperationAsync)
        {
            var queryResult = await SessionUtilities
                .EnumerateCurrentSessionsAsync(request)
                .ConfigureAwait(continueOnCapturedContext: false);

            // Select only describes the calls; Task.WhenAll enumerates it and starts every
            // per-session operation before awaiting any, so they run concurrently.
            var operationTasks = queryResult
                .Resources
                .Select(session =>
                {
                    return RunSessionControlOperationOnSessionAsync(
                        request.Context, sessionParams.Tickets, session,
                        operationName, sessionControlOperationAsync);
                });

            var sessionResults = await Task.WhenAll(operationTasks)
                .ConfigureAwait(continueOnCapturedContext: false);

            bool allOperationsFailed = sessionResults.All(res => res);
            bool allOperationsSucceeded = sessionResults.All(res => !res);

            var resultStatus = allOperationsFailed ? SessionResultStatus.Failure :
                               allOperationsSucceeded ? SessionResultStatus.Success :
                               SessionResultStatus.Partial;

            return new SessionResult
            {
                Status = resultStatus
            };
        }

        /// <summary>
        /// Reports one session's outcome as a bool and handles the expected failures: a false
        /// result, an AccessTokenException or a SourceIOException each give false plus a trace
        /// line. Any other exception propagates and faults the WhenAll in the caller.
        /// </summary>
        private static async Task<bool> RunSessionControlOperationOnSessionAsync(
            Context context, System.Collections.Generic.IList<Ticket> tickets, Resource session,
            string operationName,
            Func<MPSSessionControl, Context, System.Collections.Generic.IList<Ticket>, Task<bool>> sessionControlOperationAsync)
        {
            var sessionId = session.GetId();
            var sessionControl = session.GetSessionControl();
            // A session without a control object is skipped and reported as true, the same value a
            // completed operation gives.
            if (sessionControl == null)
            {
                SessionUtilities.Tracer.WriteInformation(
                    "Session control not available for session {1}. Ignored.", operationName, sessionId);
                return true;
            }

            bool success = true;
            try
            {
                var result = await sessionControlOperationAsync(sessionControl, context, tickets);
                if (!result)
                {
                    success = false;
                    SessionUtilities.Tracer.WriteInformation(
                        "Unsupported Error in executing {0} on the session {1}.", operationName, sessionId);
                }
            }
            catch (AccessTokenException accessTokenException)
            {
                success = false;
                SessionUtilities.Tracer.WriteInformation(
                    "Authorization Error in executing {0} on the session {1}.",
                    operationName, sessionId, accessTokenException);
            }
            catch (SourceIOException sourceIOException)
            {
                success = false;
                SessionUtilities.Tracer.WriteInformation(
                    "Error in executing {0} on the session {1}.",
                    operationName, sessionId, sourceIOException);
            }

            return success;
        }

        /// <summary>
        /// Applies the filters in sessionParams, unlike EnumerateCurrentSessionsAsync below, which
        /// takes none.
        /// </summary>
        private static async Task<QueryResult> EnumerateSessionsAsync(IRequestWrapper request, SessionParameters sessionParams)
        {
            var queryResult = await SessionUtilities.ExecuteFindResourcesWingAsync(
                request, SessionUtilities.BuildEnumerateSessionsQuery(sessionParams));

            return queryResult;
        }

        private static async Task<QueryResult> EnumerateCurrentSessionsAsync(IRequestWrapper request)
        {
            var queryResult = await SessionUtilities.ExecuteFindResourcesWingAsync(
                request, SessionUtilities.BuildEnumerateCurrentSessionsQuery());

            return queryResult;
        }

        /// <summary>
        /// Every engine query in this class goes through this method or its async counterpart, so
        /// callers see a FarmUnavailableException instead of the SourceIOException raised by the
        /// source.
        /// </summary>
        private static QueryResult ExecuteFindResourcesWing(IRequestWrapper request, Query query)
        {
            try
            {
                return request.Engine.findResources(query, request.Context);
            }
            catch (SourceIOException sourceIoException)
            {
                ResourcesLogger.LogNoFarmsAvailableError(sourceIoException);
                throw new FarmUnavailableException("Error performing query: ", sourceIoException);
            }
        }

        /// <summary>
        /// Only SourceIOException is translated; it is kept as the inner exception, and any other
        /// exception passes through unchanged.
        /// </summary>
        private static async Task<QueryResult> ExecuteFindResourcesWingAsync(
            IRequestWrapper request, Query query)
        {
            try
            {
                return await request.Engine.findResourcesAsync(query, request.Context);
            }
            catch (SourceIOException sourceIoException)
            {
                ResourcesLogger.LogNoFarmsAvailableError(sourceIoException);
                throw new FarmUnavailableException("Error performing query: ", sourceIoException);
            }
        }

        /// <summary>
        /// Each optional flag adds one rule to the same query, and every rule uses
        /// default(QueryOperator), the enum's zero value. For example, IncludeActiveSessions false
        /// with AppSessionsOnly true gives three rules: session type, disconnected state and
        /// application session type.
        /// </summary>
        private static Query BuildEnumerateSessionsQuery(SessionParameters sessionParams)
        {
            var query = new Query();
            query.Rules.Add(new QueryRule("Obrotro.ResourceType", default(QueryOperator),
                                          "Obrotro.MPS.Session"));
            if (!sessionParams.IncludeActiveSessions)
            {
                query.Rules.Add(new QueryRule("Obrotro.MPS.SessionState", default(QueryOperator),
                                              MPSSessionState.DISCONNECTED));
            }
            if (sessionParams.AppSessionsOnly)
            {
                query.Rules.Add(new QueryRule("Obrotro.MPS.SessionResourceType", default(QueryOperator),
                                              "Obrotro.MPS.Application"));
            }

            return query;
        }

        /// <summary>
        /// Queries a separate resource type with no state or application rules; only the disconnect
        /// and log-off path uses it.
        /// </summary>
        private static Query BuildEnumerateCurrentSessionsQuery()
        {
            var query = new Query();
            query.Rules.Add(new QueryRule("Obrotro.ResourceType", default(QueryOperator),
                                          "Obrotro.MPS.CurrentSessions"));
            return query;
        }

        private static readonly Tracer Tracer = Obrotro.DeliveryServices.WING.Adaptors.TraceHelper.Tracer;
        /// <summary>
        /// Shared by both FindSessionById overloads, so synchronous and asynchronous lookups feed
        /// the same counter.
        /// </summary>
        private static readonly FindSessionByIdCounter FindSessionByIdCounter = new FindSessionByIdCounter();
    }
}
