/*
 * Exposes a POST endpoint that takes a JSON body and either authenticates a user by username and
 * password or changes their password and then authenticates them with the new one. The constructor
 * resolves the dependencies from the service locator. The model binder fills a request holder, and
 * Authenticate picks the branch from whichever request it holds. Authenticate opens a per-request
 * counter in a using block, and the private handlers mark that counter, so they may only run
 * inside that block. Successful logins are enriched from a directory claim holding the user
 * principal name and group list, which CrackClaim unpacks into the JSON result.
 */
using Obrotro.DeliveryServices.Authentication.Explicit.Core;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Interfaces;
using Obrotro.DeliveryServices.Authentication.Explicit.ExplicitJson.Responses;
using Obrotro.DeliveryServices.Authentication.Explicit.ExplicitJson.Tracing;
using Obrotro.DeliveryServices.Authentication.Explicit.ExplicitJson.Utils;
using Obrotro.DeliveryServices.Authentication.Explicit.ExplicitJson.Model;
using Obrotro.DeliveryServices.Authentication.Explicit.ExplicitJson.Messages;
using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;
using Obrotro.DeliveryServices.Localisation.Interfaces;
using Obrotro.DeliveryServices.Mvc.Controllers;
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
using Obrotro.DeliveryServices.Mvc.Utilities;
using Obrotro.DeliveryServices.Security;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Security.Claims;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory;
using Obrotro.DeliveryServices.ServiceLocator;
using System;
using System.Web.Mvc;
using System.Web.SessionState;
using Obrotro.DeliveryServices.Diagnostics;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Framework.FeatureToggle;
using Obrotro.DeliveryServices.Authentication.Explicit.ExplicitJson.Logger;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.PerformanceCounters;
using System.Web.Hosting;
using Constants = Obrotro.DeliveryServices.Authentication.Explicit.ExplicitJson.Utils.Constants;
using TraceHelper = Obrotro.DeliveryServices.Authentication.Explicit.ExplicitJson.Tracing.TraceHelper;

namespace Obrotro.DeliveryServices.Authentication.Explicit.ExplicitJson.Controllers
{
    /// <summary>
    /// Request validation is off, session state is disabled so calls never wait on the session
    /// lock, and responses use the NoCache output-cache profile.
    /// </summary>
    [ValidateInput(false)]
    [SessionState(SessionStateBehavior.Disabled)]
    [OutputCache(CacheProfile = "NoCache")]
    public class ExplicitJsonController : BaseMvcController, IRequestContentTypeHolder
    {
        private const string FeatureToggleName = @"Obrotro.DeliveryServices.Authentication.Explicit.ExplicitJson";
        private const string IssuerName = "ExplicitJsonController";
        private const string UserPrincipalAttributeName = "userPrincipalName";
        private const string MemberOfAttributeName = "memberOf";

        private static readonly Tracer Tracer = TraceHelper.Tracer;
        /// <summary>
        /// The directory attributes requested for the claim; CrackClaim reads the same two names
        /// back out of the claim's properties.
        /// </summary>
        private static readonly List<string> AttributesToQuery = new List<string> { UserPrincipalAttributeName, MemberOfAttributeName };

        /// <summary>
        /// Required by IRequestContentTypeHolder; nothing in this class reads or assigns it.
        /// </summary>
        public string RequestContentType { get; set; }
        private ExplicitFactory ExplicitFactory { get; set; }
        private IExplicit Explicit { get; set; }
        private ExplicitSettings ExplicitSettings { get; set; }
        private IFeatureToggleState FeatureToggleState { get; set; }
        private IDirectoryClaimFactory DirectoryClaimFactory { get; set; }
        /// <summary>
        /// Set only inside Authenticate's using block and disposed at its end; the private handlers
        /// depend on it being set there.
        /// </summary>
        private ExplicitJsonCounter ExplicitJsonCounter { get; set; }
        public IApplicationHost ApplicationHost { get; set; }

        /// <summary>
        /// One factory supplies both the authenticator instance and the settings it was built with,
        /// so the two stay consistent.
        /// </summary>
        public ExplicitJsonController()
        {
            ApplicationHost = HostingEnvironment.ApplicationHost;
            this.ExplicitFactory = ServiceLocation.GetInstanceOrDefault<ExplicitFactory>();
            this.Explicit = this.ExplicitFactory.CreateInstance();
            this.ExplicitSettings = this.ExplicitFactory.Settings;
            this.FeatureToggleState = ServiceLocation.GetInstanceOrDefault<IFeatureToggleState>();
            this.DirectoryClaimFactory = ServiceLocation.GetInstanceOrDefault<IDirectoryClaimFactory>();
        }

        /// <summary>
        /// Only POST is accepted, the request body must be JSON, and the client must accept JSON
        /// for the response.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        [AcceptRequestContentTypes(Constants.JsonMediaType)]
        [AcceptResponseContentTypes(Constants.JsonMediaType, ClientMustAcceptAllTypes = true)]
        public ActionResult Authenticate([ModelBinder(typeof(JsonModelBinder))] JsonRequestHolder holder)
        {
            try
            {
                string siteId = this.ApplicationHost.GetSiteID();
                string virtualPath = this.ApplicationHost.GetVirtualPath();
                // Site ID and virtual path come from the hosting environment and identify this
                // application's counter instance, which is disposed when the request ends.
                using (ExplicitJsonCounter = new ExplicitJsonCounter(siteId, virtualPath))
                {
                    // The disabled-service reply still marks the counter as a success, because the
                    // request was handled as intended.
                    if (!IsFeatureEnabled())
                    {
                        ExplicitJsonCounter.MarkOperationSuccess();
                        return new FailureJsonActionResponse(Localiser.GetString(LocalisationKeys.ExplictJsonServiceNotEnabled), VpnErrCode.LoginNotPermitted);
                    }

                    // A username/password request wins over a change-password request if the
                    // binder filled both.
                    if (holder.UsernamePasswordRequest != null)
                    {
                        return AuthenticateUsernamePassword(holder.UsernamePasswordRequest);
                    }
                    else if (holder.ChangePasswordRequest != null)
                    {
                        return ChangePassword(holder.ChangePasswordRequest);
                    }
                    else if (holder.Exception != null)
                    {
                        Tracer.WriteWarning("The model binder encountered an error parsing the JSON request: {0} '{1}' StackTrace: {2}",
                            holder.Exception.GetType().Name, holder.Exception.Message, holder.Exception.StackTrace);
                    }

                    return new FailureJsonActionResponse (Localiser.GetString (LocalisationKeys.CouldNotParseJsonRequest) , VpnErrCode.SystemError);
                }
            } catch (Exception ex) {
                ExplicitJsonLogger.LogUnexpectedException(ex);
                var message = Localiser.GetString (LocalisationKeys.UnhandledExceptionOccurred, ex . GetType () . Name,
                                                   ex . Message , ex . StackTrace) ;
                Tracer . WriteError (message) ;

                return new FailureJsonActionResponse (VpnErrCode . SystemError) ;
            }
        }

        private ActionResult AuthenticateUsernamePassword(UsernamePasswordRequest upr)
        {
            Tracer.WriteVerbose("ExplicitJsonController AuthenticateUsernamePassword called");

            Obrotro.DeliveryServices.Security.Authentication.UserInfo userInfo;
            try
            {
                // Any exception while splitting the username against the configured default domain
                // is reported as BadUserFormat, and the counter is not marked.
                userInfo = Security.Authentication.UserInfo.Parse(upr.Username, null, ExplicitSettings.DefaultDomain, password: upr.Password);
            }
            catch
            {
                return new FailureJsonActionResponse(VpnErrCode.BadUserFormat);
            }

            var authenticationResult = Explicit.Authenticate(userInfo.Username, userInfo.Domain, userInfo.Password);

            authenticationResult.TraceVerbose();
            // On success, the user's SID and domain are used to build a claim carrying all of
            // their groups, with the controller name as both issuer arguments and the request's
            // searchGC flag passed through.
            if (authenticationResult.IsSuccess())
            {
                string upn;
                string[] groups;
                var claim = this.DirectoryClaimFactory.CreateDirectoryClaimForAllUserGroups(
                    authenticationResult.UserInfo.UserSecurityIdentifier,
                    authenticationResult.UserInfo.Domain,
                    ExplicitJsonController.IssuerName,
                    ExplicitJsonController.IssuerName,
                    ExplicitJsonController.AttributesToQuery,
                    upr.SearchGC);

                ExplicitJsonController.CrackClaim(claim, out upn, out groups);
                ExplicitJsonCounter.MarkOperationSuccess();
                return new SuccessJsonActionResult(authenticationResult, ExplicitSettings, upn, groups);
            }

            // A rejected login still counts as a handled operation; the failure response is built
            // from the authentication result itself.
            ExplicitJsonCounter.MarkOperationSuccess();
            return new FailureJsonActionResponse(authenticationResult);
        }

        private ActionResult ChangePassword(ChangePasswordRequest cpr)
        {
            Tracer.WriteVerbose("ExplicitJsonController ChangePassword called");

            Obrotro.DeliveryServices.Security.Authentication.UserInfo userInfo;
            try
            {
                userInfo = Security.Authentication.UserInfo.Parse(cpr.Username, null, ExplicitSettings.DefaultDomain, password: cpr.Password);
            }
            catch
            {
                return new FailureJsonActionResponse(VpnErrCode.BadUserFormat);
            }

            // The current password is verified first, so a change can only follow proof of the old
            // password, or the expired-password case below.
            var authenticationResult = Explicit.Authenticate(userInfo.Username, userInfo.Domain, userInfo.Password);

            authenticationResult.TraceVerbose();

            ChangePasswordResult changeResult;
            if(authenticationResult.IsSuccess())
            {
                changeResult = Explicit.ChangePasswordForUser(userInfo, cpr.Password, cpr.NewPassword);
                changeResult.TraceVerbose();
            }
            else if(authenticationResult.AuthenticationStatus == AuthenticationStatus.FailedChangeExpiredSecret && authenticationResult.UserInfo.PasswordExpired )
            { 
                changeResult = Explicit.ChangeExpiredPassword(cpr.Password, cpr.NewPassword);
                changeResult.TraceVerbose();
            }
            else
            {
                // This path returns without marking the counter, unlike the other failure paths.
                Tracer.WriteWarning(string.Format("ChangePassword failed to authenticate the user '{0}' and did not get expired password result: AuthenticationStatus ({1}) UserInfo.PasswordExpired({2})",
                    cpr.Username, authenticationResult.AuthenticationStatus, authenticationResult.UserInfo.PasswordExpired));

                return new FailureJsonActionResponse(authenticationResult);
            }

            // Only a Success status continues; any other change status is returned as a failure
            // built from the change result.
            if(changeResult.ChangePasswordStatus != ChangePasswordStatus.Success)
            {
                ExplicitJsonCounter.MarkOperationSuccess();
                return new FailureJsonActionResponse(changeResult);
            }

            //  We successfully changed the password so now authenticate them
            UsernamePasswordRequest upr = cpr.ToUsernamePasswordRequestWithNewPassword();
            // After the change, the user is logged in again with the new password, so a successful
            // change returns the same success result, groups included, as a normal login.
            return AuthenticateUsernamePassword(upr);
        }

        public bool IsFeatureEnabled()
        {
            // All three conditions must hold: the settings flag, a resolved toggle state, and the
            // named toggle being on; a missing toggle service counts as disabled.
            return this.ExplicitSettings.JsonServiceEnabled &&
                   this.FeatureToggleState != null && 
                   this.FeatureToggleState.IsEnabled(FeatureToggleName);
        }

        /// <summary>
        /// Outputs start as null, so a claim that lacks either attribute yields null for it rather
        /// than an empty value.
        /// </summary>
        public static void CrackClaim(Claim claim, out string upn, out string[] groups)
        {
            upn = null;
            groups = null;

            if (claim == null)
            {
                throw new ArgumentNullException("claim");
            }

            if (claim.Properties.ContainsKey(UserPrincipalAttributeName))
            {
                upn = claim.Properties[UserPrincipalAttributeName];
            }

            if (claim.Properties.ContainsKey(MemberOfAttributeName))
            {
                string rawGroups = claim.Properties[MemberOfAttributeName];
                // The memberOf property holds a JSON array encoded as a string, which is decoded
                // into the group names.
                groups = JsonUtils.DeserializeJsonStringArray(rawGroups);
            }
        }

        // Return a localizer that will choose the best language to display
        public ILocaliser Localiser
        {
            get
            {
                // Every access builds a new localiser from the request's Accept-Language list, so
                // it needs a live Request.
                var userLanguages = UserLanguageParser.ParseUserLanguages(Request.UserLanguages);
                return ServiceLocation.GetInstanceOrDefault<ILocaliserFactory>().Create(userLanguages);
            }
        }
    }
}
