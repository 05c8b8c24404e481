/*
 * Exposes an explicit (non-Windows) authenticator as a WCF service that authenticates users,
 * unlocks accounts, and changes or resets passwords. The constructor picks the named
 * ServiceControlSettings and creates the authenticator of type TExplicitAuthenticator, sharing the
 * ExplicitTracer tracer with it. OnServiceHostCreated adds the endpoint and, only when the
 * settings are enabled, builds the AccessRole that Authorize checks. Each public operation follows
 * the same path: authorize, validate arguments, run inside a performance counter scope, delegate
 * to the authenticator, trace, log according to AuthenticationSettings.LoggingLevel, and turn any
 * exception thrown inside that scope into an InternalError result.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.ServiceModel;
using Obrotro.DeliveryServices.Authentication.Explicit.Delegated;
using Obrotro.DeliveryServices.Authentication.Explicit.Diagnostics;
using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Explicit.Delegated.Server.Counters;
using Obrotro.DeliveryServices.Explicit.Delegated.Server.Diagnostics;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Security.Authentication.Configuration;
using Obrotro.DeliveryServices.Security.Authorization.Abstractions;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
using Obrotro.DeliveryServices.Wcf.Configuration;
using Obrotro.DeliveryServices.Wcf.Configuration.Helpers;

namespace Obrotro.DeliveryServices.Explicit.Delegated.Server
{
    /// <summary>
    /// The new() constraint lets the constructor build the authenticator itself, and
    /// IAuthenticationTracerHolder lets it hand that authenticator a tracer. Each instance owns
    /// exactly one authenticator for its lifetime.
    /// </summary>
    public class DelegatedExplicitAutenticatorBase<TExplicitAuthenticator> : IDelegatedExplicitAuthenticator, IWcfServiceControl where TExplicitAuthenticator : class, IExplicitAuthenticator, IAuthenticationTracerHolder, new()
    {
        /// <summary>
        /// Constructor
        /// </summary>        
        public DelegatedExplicitAutenticatorBase(AuthenticationSettings authenticationSettings, System.Collections.Generic.IEnumerable<ServiceControlSettings> serviceControlsSettings, string settingsName)
        {
            // Checked before the settings lookup, so an empty name fails fast with
            // ArgumentNullException even though the value is not null.
            if (string.IsNullOrEmpty(settingsName))
            {
                throw new ArgumentNullException("settingsName");
            }

            // string.Equals(string) is an ordinal, case-sensitive comparison, so "Auth" does not
            // match "auth". If several entries share the name, the first one wins. A null
            // collection makes FirstOrDefault throw ArgumentNullException.
            var serviceControlSettings = serviceControlsSettings.FirstOrDefault(s => s.Name.Equals(settingsName));
            if (serviceControlSettings == null)
            {
                throw new ArgumentOutOfRangeException("serviceControlsSettings");
            }

            Settings = serviceControlSettings;

            // Equivalent to new TExplicitAuthenticator() under the new() constraint, and it runs
            // only after the settings were found.
            Authenticator = Activator.CreateInstance<TExplicitAuthenticator>();
            // Gives the authenticator the same tracer that this class writes to, so its verbose
            // output appears alongside the traces written here.
            Authenticator.AuthenticationTracer = ExplicitTracer.Tracer;

            // A null settings object becomes LogLevel.None. That means the LoggingLevel switches
            // in every operation can read AuthenticationSettings without a null check, and they
            // log nothing.
            AuthenticationSettings = authenticationSettings ??
                                     new AuthenticationSettings {LoggingLevel = AuthenticationSettings.LogLevel.None};
        }

        /// <summary>
        /// Access Role
        /// </summary>
        protected Authorizer AccessRole { get; set; }

        /// <summary>
        /// Authenticator
        /// </summary>
        protected TExplicitAuthenticator Authenticator { get; set; }

        /// <summary>
        /// Authentication Settings
        /// </summary>
        protected AuthenticationSettings AuthenticationSettings { get; set; }

        /// <summary>
        /// Authorizes the access config.
        /// 
        /// It will throw an exception if the caller is not authorized and
        /// not return a value if it is.
        /// </summary>
        protected virtual void Authorize()
        {
            // AccessRole is assigned only in OnServiceHostCreated, and only when Settings.Enabled
            // is true. Authorization therefore depends on that call having run for an enabled
            // endpoint.
            AuthorizationManagerBase.DemandAuthorizationObject(AccessRole);
            AccessRole.Demand();
        }

        /// <summary>
        /// Authenticates a user who isn't using windows authentication
        /// </summary>
        /// <param name="userInfo">User credentials to use to authenticate against Active directory</param>
        /// <param name="obtainExpiryInformation">If set we should obtain expiry information even at the cost of speed</param>
        /// <returns>An object containing the authentication status and other pertinent details</returns>
        public virtual AuthenticationResult Authenticate(UserInfo userInfo, bool obtainExpiryInformation)
        {
            // Runs before argument validation and outside the try block. An authorization failure
            // therefore propagates to the caller as an exception, not as an InternalError result,
            // and an unauthorized caller never reaches the null checks.
            Authorize();

            if (userInfo == null)
            {
                throw new ArgumentNullException("userInfo");
            }

            // The counter is disposed on both the return path and the catch path, so its scope
            // covers the whole attempt, including failures.
            using (new DelegatedExplicitAuthenticateCounter())
            {
                try
                {
                    ExplicitTracer.Tracer.WriteVerbose("Authentication Attempt for user: {0}", userInfo.Username);
                    AuthenticationResult result = Authenticator.Authenticate(userInfo, obtainExpiryInformation);
                    ExplicitTracer.Tracer.WriteVerbose("Authentication Result was: {0}", result.AuthenticationStatus);

                    // TraceVerbose is tested first so the expiry details are only read and
                    // formatted when verbose tracing is on. The null checks cover results where no
                    // expiry warning came back.
                    if (ExplicitTracer.Tracer.TraceVerbose && obtainExpiryInformation && result.PasswordInfo != null && result.PasswordInfo.PasswordExpiryWarning != null)
                    {
                        ExplicitTracer.Tracer.WriteVerbose("Expiry Information obtained was: Warning Required, Days until password Expires [{0}] Password Expiry Time [{1}]", result.PasswordInfo.PasswordExpiryWarning.DaysUntilExpiry, result.PasswordInfo.PasswordExpiryWarning.ExpiryTime);
                    }

                    // Failures logs only unsuccessful results, and All logs every result. Any
                    // other level, such as None, matches no case and logs nothing.
                    switch (AuthenticationSettings.LoggingLevel)
                    {
                        case AuthenticationSettings.LogLevel.Failures:
                            if (!result.IsSuccess())
                            {
                                ExplicitLogger.AuthenticationAttempt(userInfo, obtainExpiryInformation, result);
                            }
                            break;
                        case AuthenticationSettings.LogLevel.All:
                            ExplicitLogger.AuthenticationAttempt(userInfo, obtainExpiryInformation, result);
                            break;
                    }

                    return result;

                }
                catch (Exception e)
                {
                    ExplicitLogger.AuthenticationThrewException(userInfo, e);
                    // Any exception from the authenticator, the tracing or the logging above ends
                    // here. The caller gets an InternalError result that still carries the
                    // original userInfo, not a fault.
                    return new AuthenticationResult { AuthenticationStatus = AuthenticationStatus.InternalError, UserInfo = userInfo };
                }

            }

        }


        /// <summary>
        /// Unlocks a user's account.
        /// </summary>
        /// <param name="userInfo">User credentials to use to unlock the user account.  Must contain a non-null UserIdentity which is the user's UPN</param>
        /// <returns>An object containing the unlock status and other pertinent details</returns>
        public virtual UnlockAccountResult UnlockAccount(UserInfo userInfo)
        {
            Authorize();

            if (userInfo == null)
            {
                throw new ArgumentNullException("userInfo");
            }

            // Unlock identifies the account by UserIdentity rather than Username. A null, empty or
            // whitespace-only identity, e.g. "  ", is rejected with ArgumentOutOfRangeException
            // before any counter or authenticator work.
            if (string.IsNullOrWhiteSpace(userInfo.UserIdentity))
            {
                throw new ArgumentOutOfRangeException("userInfo");
            }

            // Unlock attempts are counted in the same counter as authentications.
            using (new DelegatedExplicitAuthenticateCounter())
            {
                try
                {
                    ExplicitTracer.Tracer.WriteVerbose("Unlock Attempt for user: {0}", userInfo.UserIdentity);
                    UnlockAccountResult result = Authenticator.UnlockAccount(userInfo);
                    ExplicitTracer.Tracer.WriteVerbose("Unlock account result was: {0}", result.UnlockAccountStatus);
                    
                    switch (AuthenticationSettings.LoggingLevel)
                    {
                        case AuthenticationSettings.LogLevel.Failures:
                            if (!result.IsSuccess())
                            {
                                ExplicitLogger.UnlockAccountAttempt(userInfo, result);
                            }
                            break;
                        case AuthenticationSettings.LogLevel.All:
                            ExplicitLogger.UnlockAccountAttempt(userInfo, result);
                            break;
                    }

                    return result;
                }
                catch (Exception e)
                {
                    ExplicitLogger.UnlockAccountThrewException(userInfo, e);
                    // This error result carries only the status; UserInfo is left unset.
                    return new UnlockAccountResult { UnlockAccountStatus = UnlockAccountStatus.InternalError};
                }

            }
        }

        /// <summary>
        /// Change password
        /// </summary>
        /// <param name="userInfo">User credentials to use to authenticate against Active directory</param>
        /// <param name="oldPassword">the current password</param>
        /// <param name="newPassword">the desired new password</param>
        /// <returns>An object containing the change password status and other pertinent details</returns>
        public virtual ChangePasswordResult ChangePassword(UserInfo userInfo, string oldPassword, string newPassword)
        {
            Authorize();

            if (userInfo == null)
            {
                throw new ArgumentNullException("userInfo");
            }

            // Only null is rejected, so an empty old or new password is passed through to the
            // authenticator, which decides how to handle it.
            if (oldPassword == null)
            {
                throw new ArgumentNullException("oldPassword");
            }

            if (newPassword == null)
            {
                throw new ArgumentNullException("newPassword");
            }

            // Uses its own ChangePasswordCounter, so password changes are counted separately from
            // authentications, unlocks and resets.
            using (new ChangePasswordCounter())
            {
                try
                {
                    ExplicitTracer.Tracer.WriteVerbose("Change Password Attempt for user: {0}", userInfo.Username);
                    ChangePasswordResult result = Authenticator.ChangePassword(userInfo, oldPassword, newPassword);
                    ExplicitTracer.Tracer.WriteVerbose("Change Password Result was: {0}", result.ChangePasswordStatus);

                    switch (AuthenticationSettings.LoggingLevel)
                    {
                        case AuthenticationSettings.LogLevel.Failures:
                            if (!result.IsSuccess())
                            {
                                ExplicitLogger.ChangePasswordAttempt(userInfo, result);
                            }
                            break;
                        case AuthenticationSettings.LogLevel.All:
                            ExplicitLogger.ChangePasswordAttempt(userInfo, result);
                            break;
                    }
                    
                    return result;

                }
                catch (Exception e)
                {
                    ExplicitLogger.ChangePasswordThrewException(userInfo, e);
                    return new ChangePasswordResult { ChangePasswordStatus = ChangePasswordStatus.InternalError, UserInfo = userInfo };
                }
            }
        }

        /// <summary>
        /// Reset password
        /// 
        /// Currently the only supported scenario is a back end integration whereby the back end performs 
        /// pre-authentication of the user then needs to reset their password
        /// </summary>
        /// <param name="userInfo">User credentials to use to authenticate against Active directory</param>
        /// <param name="newPassword">the desired new password</param>
        /// <returns>An object containing the change password status and other pertinent details</returns>
        public ChangePasswordResult ResetPassword(UserInfo userInfo, string newPassword)
        {
            // Unlike the other operations, this method is not virtual, so derived classes cannot
            // replace the reset flow.
            Authorize();

            if (userInfo == null)
            {
                throw new ArgumentNullException("userInfo");
            }

            // Like UnlockAccount, this requires a non-blank UserIdentity, and it traces that
            // identity rather than Username.
            if (string.IsNullOrWhiteSpace(userInfo.UserIdentity))
            {
                throw new ArgumentOutOfRangeException("userInfo");
            }

            // Resets are counted in the authenticate counter, not in ChangePasswordCounter.
            using (new DelegatedExplicitAuthenticateCounter())
            {
                try
                {
                    ExplicitTracer.Tracer.WriteVerbose("Password reset attempt for user: {0}", userInfo.UserIdentity);
                    ChangePasswordResult result = Authenticator.ResetPassword(userInfo, newPassword);
                    ExplicitTracer.Tracer.WriteVerbose("Password reset result was: {0}", result.ChangePasswordStatus);

                    switch (AuthenticationSettings.LoggingLevel)
                    {
                        case AuthenticationSettings.LogLevel.Failures:
                            if (!result.IsSuccess())
                            {
                                ExplicitLogger.ResetPasswordAttempt(userInfo, result);
                            }
                            break;
                        case AuthenticationSettings.LogLevel.All:
                            ExplicitLogger.ResetPasswordAttempt(userInfo, result);
                            break;
                    }

                    return result;
                }
                catch (Exception e)
                {
                    ExplicitLogger.ResetPasswordThrewException(userInfo, e);
                    // The error result carries only the status, without userInfo.
                    return new ChangePasswordResult { ChangePasswordStatus = ChangePasswordStatus.InternalError};
                }

            }
        }

        /// <summary>
        /// Current settings
        /// </summary>
        public ServiceControlSettings Settings { get; protected set; }

        /// <summary>
        /// Called when [created].
        /// </summary>
        /// <param name="serviceControlSettings">The service control settings.</param>
        public virtual void OnCreated(ServiceControlSettings serviceControlSettings)
        {
            ExplicitTracer.Tracer.WriteVerbose("DelegatedExplicitAuthenticatorBase.OnCreated");
            // A null argument keeps the settings chosen in the constructor instead of clearing
            // them.
            if (serviceControlSettings == null)
            {
                return;
            }

            Settings = serviceControlSettings;
        }

        /// <summary>
        /// Called when [stopping].
        /// </summary>
        public virtual void OnStopping()
        {
            ExplicitTracer.Tracer.WriteVerbose("DelegatedExplicitAuthenticatorBase.OnStopping");
        }

        /// <summary>
        /// Called when [service host created].
        /// </summary>
        /// <param name="host">The host.</param>
        [Localizable(false)]
        public virtual void OnServiceHostCreated(ServiceHost host)
        {
            // The format inserts " not" when the service is disabled, producing "WCF service is
            // not enabled"; otherwise it inserts an empty string, producing "WCF service is
            // enabled".
            ExplicitTracer.Tracer.WriteVerbose("DelegatedExplicitAuthenticatorBase.OnServiceHostCreated: WCF service is{0} enabled", Settings.Enabled ? "" : " not");
            // The endpoint is added, and throttling is applied below, whether or not the service
            // is enabled. Only the AccessRole creation depends on Enabled.
            host.AddServiceEndpoint(typeof(IDelegatedExplicitAuthenticator), Settings.Endpoint.GetBinding(), Settings.Endpoint.Uri);

            // Keeps exception details out of the faults returned to clients.
            host.IncludeExceptionDetailInFaults(false);
            host.ApplyThrottling(Settings.Endpoint.ThrottlingSettings);
            // When the service is disabled, AccessRole stays unset, and Authorize then passes that
            // value to DemandAuthorizationObject.
            if (!Settings.Enabled)
            {
                 return;
            }

            ExplicitTracer.Tracer.WriteVerbose("DelegatedExplicitAuthenticatorBase.OnServiceHostCreated: Creating Access Role");
            // Builds the authorizer from the endpoint settings, keyed by "allowAuthentication".
            // Authorize demands it on every call.
            AccessRole = new Authorizer(Settings.Endpoint, "allowAuthentication");
        }
    }
}
