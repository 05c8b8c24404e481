/*
 * Carries out power-off and desktop-assignment requests for one Resource through the FarmFacade of
 * the MPSSourceImpl it was built with. Each operation first takes the access token stored in the
 * Context under the source's name. If there is none, it throws AccessTokenRequiredException before
 * any farm call. Farm failures arrive as TransactionStatusException and go through
 * handleTSException. That method turns each error id into a source-level exception, using
 * ERROR_TYPE_MAP for the desktop-unavailable cases.
 */
using System.Collections.Generic;
using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.core.xmlclient.types;
using com.obrotro.wing.types;
using com.obrotro.wing.util;
using com.obrotro.authentication.tokens;
using System;
using com.obrotro.wing.core.xmlclient.util;
using Obrotro.DeliveryServices.CoreUtilities;

namespace com.obrotro.wing.core.mpssourceimpl 
{

    public class MPSDesktopControlImpl : MPSDesktopControl, Behavior 
    {

        #region Static Members

        /// <summary>
        /// Both "NoAvailableWorkstation" and "NoMachineFoundForUser" map to
        /// NO_AVAILABLE_WORKSTATION, so four ids give three types. Keys use the default
        /// case-sensitive string comparison.
        /// </summary>
        private static readonly Dictionary<string, DesktopUnavailableErrorType> ERROR_TYPE_MAP;

        #endregion

        #region Static Constructor

        static MPSDesktopControlImpl() {
            ERROR_TYPE_MAP = new Dictionary<string, DesktopUnavailableErrorType>();

            ERROR_TYPE_MAP["NoAvailableWorkstation"] = DesktopUnavailableErrorType.NO_AVAILABLE_WORKSTATION;
            ERROR_TYPE_MAP["NoMachineFoundForUser"] = DesktopUnavailableErrorType.NO_AVAILABLE_WORKSTATION;
            ERROR_TYPE_MAP["OperationInProgress"] = DesktopUnavailableErrorType.OPERATION_IN_PROGRESS;
            ERROR_TYPE_MAP["WorkstationInMaintenancePowerOff"] = DesktopUnavailableErrorType.WORKSTATION_IN_MAINTENANCE;
        }

        #endregion

        #region Members

        private readonly Resource resource;
        private readonly MPSSourceImpl mpsSource;

        #endregion

        #region Constructor(s)

        public MPSDesktopControlImpl( MPSSourceImpl mpsSource, Resource resource)
        {
            this.mpsSource = mpsSource;
            this.resource = resource;
        }

        #endregion

        #region Method(s)

        public void powerOff(Context env)
        {
            AccessToken accessToken = env.getAccessToken(mpsSource.Name);
            if(accessToken == null) {
                throw new AccessTokenRequiredException("Access token required for power off transaction", mpsSource.Name, mpsSource);
            }
            // The farm call needs both the id the source uses for the desktop and its display
            // name.
            var appId = resource.GetIdAtSource();
            var desktopName = resource.GetDisplayName();

            try {
                mpsSource.FarmFacade.PowerOffDesktop(env, accessToken, appId, desktopName);

            } catch (TransactionStatusException tse) {
                handleTSException(tse, "power off transaction", accessToken);
            }
        }

        /// <summary>
        /// Runs the same checks as powerOff; an exception from the awaited farm task is caught and
        /// converted the same way.
        /// </summary>
        public async System.Threading.Tasks.Task powerOffAsync(Context env)
        {
            AccessToken accessToken = env.getAccessToken(mpsSource.Name);
            if(accessToken == null) {
                throw new AccessTokenRequiredException("Access token required for power off transaction", mpsSource.Name, mpsSource);
            }
            var appId = resource.GetIdAtSource();
            var desktopName = resource.GetDisplayName();

            try {
                await mpsSource.FarmFacade.PowerOffDesktopAsync( env, accessToken, appId, desktopName);

            } catch (TransactionStatusException tse) {
                handleTSException(tse, "power off transaction", accessToken);
            }
        }

        public string assign(Context env)
        {
            AccessToken accessToken = env.getAccessToken(mpsSource.Name);
            if (accessToken == null)
            {
                throw new AccessTokenRequiredException("Access token required for assign desktop transaction", mpsSource.Name, mpsSource);
            }

            var appId = resource.GetIdAtSource();
            var desktopName = resource.GetDisplayName();
            string zoneid = null;

            try {
                // On success, the zone id returned by the farm goes back to the caller.
                zoneid = mpsSource.FarmFacade.AssignDesktop( env, accessToken, appId, desktopName);
                return zoneid;
            } catch (TransactionStatusException tse) {
                handleTSException(tse, "desktop assignment transaction", accessToken);
            }
            return zoneid;
        }

        /// <summary>
        /// Every path ends in a throw. The checks run in order: a not-permitted operation, then ids
        /// meaning the resource is missing, unavailable or denied, then desktop-unavailable ids,
        /// then access-token errors. Anything left becomes a SourceIOException. For example,
        /// "OperationInProgress" passes the first two checks and becomes a
        /// DesktopUnavailableException with OPERATION_IN_PROGRESS.
        /// </summary>
        private void handleTSException(TransactionStatusException tse, string operation, AccessToken accessToken) {
            if (tse.ErrorId == "OperationNotPermitted") {
                throw new UnsupportedResourceOperationException("Resource does not permit this operation", resource.GetId(), tse);
            }

            if (tse.ErrorId == "ResourceNotFound" || 
                tse.ErrorId == "ResourceUnavailable" ||
                tse.ErrorId == "AccessDeniedToUser") {
                throw new NoSuchResourceException("Could not find resource", resource.GetId(), tse);
            }

            var desktopEx = convertToDesktopException(tse);
            if (desktopEx != null)
            {
                throw desktopEx;
            }

            // A null result means the error is not about the access token, and the error then
            // falls through to SourceIOException.
            var ex = AccessStatusConverter.convertToException(tse, "Access token exception in " + operation, accessToken,
                mpsSource.Name, mpsSource, mpsSource);
            if (ex != null)
            {
                throw ex;
            }

            throw new SourceIOException(tse);
        }

        private static DesktopUnavailableException convertToDesktopException(TransactionStatusException tse)
        {
            // An id with no entry in the map gives null here, so handleTSException moves on to the
            // access-token check.
            DesktopUnavailableErrorType errorType = ERROR_TYPE_MAP.GetOrDefault(tse.ErrorId);
            if (errorType != null)
            {
                return new DesktopUnavailableException(errorType, tse);
            }
            return null;
        }

        #endregion
    }
}
