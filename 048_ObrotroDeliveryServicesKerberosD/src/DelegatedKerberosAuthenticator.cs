/*
 * Exposes Kerberos authentication as a WCF service that checks either a user principal name with a
 * client realm or a certificate's raw bytes, and hands the work to a KerberosAuthenticator. The
 * constructor picks the service control settings named "kerberosAuthentication" and fills in
 * defaults for missing settings. OnServiceHostCreated adds the endpoint and applies throttling,
 * and it creates AccessRole only when those settings are enabled. Authorize demands AccessRole at
 * the start of both operations, so each call relies on the host hook having run first. Each
 * attempt runs inside a counter scope, is traced, and is logged through KerberosLogger according
 * to the configured logging level. Any exception thrown during the attempt becomes a Failed result
 * instead of reaching the caller.
 */
namespace Obrotro.DeliveryServices.Kerberos.Delegated.Server
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Cryptography.X509Certificates;
    using System.ServiceModel;

    using Obrotro.DeliveryServices.Authentication.Kerberos;
    using Obrotro.DeliveryServices.Authentication.Kerberos.Delegated;
    using Obrotro.DeliveryServices.Authentication.Kerberos.Diagnostics;
    using Obrotro.DeliveryServices.Kerberos.Delegated.Server.Counters;
    using Obrotro.DeliveryServices.Kerberos.Delegated.Server.Diagnostics;
    using Obrotro.DeliveryServices.Security.Authentication;
    using Obrotro.DeliveryServices.Security.Authentication.Configuration;
    using Obrotro.DeliveryServices.Security.Authorization.Abstractions;
    using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
    using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
    using Obrotro.DeliveryServices.Wcf.Configuration;
    using Obrotro.DeliveryServices.Wcf.Configuration.Helpers;
    using Obrotro.StoreFront.Model.WindowsServices.Domain;

    using Authorizer = Obrotro.DeliveryServices.Wcf.Configuration.Authorizer;

    /// <summary>
    /// A single instance serves every call and calls may run concurrently, so Settings, AccessRole
    /// and the other properties are shared across request threads. Calls are not marshalled onto a
    /// captured synchronization context.
    /// </summary>
    [ServiceBehavior(UseSynchronizationContext = false, InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class DelegatedKerberosAuthenticator : IDelegatedKerberosAuthenticator, IWcfServiceControl
    {
        /// <summary>
        /// The constructor compares this name to ServiceControlSettings.Name with string.Equals,
        /// which is ordinal and case-sensitive.
        /// </summary>
        public const string ServiceSettingsName = "kerberosAuthentication";

        protected Authorizer AccessRole { get; set; }

        protected IKerberosAuthenticator Authenticator { get; set; }

        public ServiceControlSettings Settings { get; protected set; }

        public DelegatedKerberosAuthenticator(
            AuthenticationSettings authenticationSettings,
            KerberosSettings kerberosSettings,
            IEnumerable<ServiceControlSettings> serviceControlsSettings)
        {
            // A null list throws ArgumentNullException. A list with no entry of the expected name
            // throws ArgumentOutOfRangeException. If several entries share that name,
            // FirstOrDefault takes the first.
            if (serviceControlsSettings == null)
            {
                throw new ArgumentNullException("serviceControlsSettings");
            }

            var serviceKerberosSettings =
                serviceControlsSettings.FirstOrDefault(s => s.Name.Equals(ServiceSettingsName));
            if (serviceKerberosSettings == null)
            {
                throw new ArgumentOutOfRangeException("serviceControlsSettings");
            }

            Settings = serviceKerberosSettings;
            // The authenticator receives the two settings arguments as they were passed, before
            // the null defaults on the next two lines are applied.
            Authenticator = new KerberosAuthenticator(kerberosSettings, authenticationSettings);
            // Null authentication settings mean LoggingLevel None, so the switches in both
            // operations log no attempts.
            AuthenticationSettings = authenticationSettings ?? new AuthenticationSettings { LoggingLevel = AuthenticationSettings.LogLevel.None };
            // Null Kerberos settings give an empty DomainHint. KerberosLogger then shows that
            // realm as "<unknown>".
            KerberosSettings = kerberosSettings ?? new KerberosSettings { DomainHint = string.Empty };
        }

        protected AuthenticationSettings AuthenticationSettings { get; set; }

        protected KerberosSettings KerberosSettings { get; set; }

        /// <summary>
        /// Both operations call this before they validate arguments, so the access check on the
        /// caller comes ahead of any input checks.
        /// </summary>
        protected virtual void Authorize()
        {
            AuthorizationManagerBase.DemandAuthorizationObject(AccessRole);
            AccessRole.Demand();
        }

        /// <summary>
        /// Host-supplied settings replace the ones chosen in the constructor. A null argument keeps
        /// the constructor's choice.
        /// </summary>
        public virtual void OnCreated(ServiceControlSettings serviceControlSettings)
        {
            KerberosTracer.Tracer.WriteVerbose("DelegatedKerberosAuthenticator.OnCreated");

            if (serviceControlSettings == null)
            {
                return;
            }

            Settings = serviceControlSettings;
        }

        public virtual void OnStopping()
        {
            KerberosTracer.Tracer.WriteVerbose("DelegatedKerberosAuthenticator.OnStopping");
        }

        [System.ComponentModel.Localizable(false)]
        public virtual void OnServiceHostCreated(ServiceHost host)
        {
            KerberosTracer.Tracer.WriteVerbose(
                "DelegatedKerberosAuthenticatorBase.OnServiceHostCreated: WCF service is{0} enabled", Settings.Enabled ? "" : " not");

            // The endpoint is added whether or not Settings.Enabled is set. Only the creation of
            // AccessRole depends on that flag.
            host.AddServiceEndpoint(typeof(IDelegatedKerberosAuthenticator), Settings.Endpoint.GetBinding(), Settings.Endpoint.Uri);
            host.IncludeExceptionDetailInFaults(false);
            host.ApplyThrottling(Settings.Endpoint.ThrottlingSettings);

            if (Settings.Enabled)
            {
                KerberosTracer.Tracer.WriteVerbose("DelegatedKerberosAuthenticatorBase.OnServiceHostCreated: Creating Access Role");
                // "allowAuthentication" is the role name that the Authorizer reads from the
                // endpoint settings.
                AccessRole = new Authorizer(Settings.Endpoint, "allowAuthentication");
            }
        }

        public AuthenticationResult Authenticate(string userPrincipalName, string clientRealm)
        {
            Authorize();

            // A null or empty name throws ArgumentNullException outside the try block. The caller
            // therefore gets an exception here, not a Failed result.
            if (string.IsNullOrEmpty(userPrincipalName))
            {
                throw new ArgumentNullException("userPrincipalName");
            }

            // The counter is disposed when the block exits, whether it returns a result or the
            // catch converts an exception.
            using (DelegatedKerberosAuthenticateCounter counter = new DelegatedKerberosAuthenticateCounter())
            {
                try
                {
                    KerberosTracer.Tracer.WriteVerbose(
                        "Authentication Attempt for user: {0}", 
                        userPrincipalName);
                    var result = Authenticator.Authenticate(userPrincipalName, clientRealm);
                    KerberosTracer.Tracer.WriteVerbose(
                        "Authentication Result was: {0}", 
                        result.AuthenticationStatus);
                    string userIdentity = null;
                    if (result.IsSuccess())
                    {
                        userIdentity = result.UserInfo.UserPrincipalName;
                    }

                    // None logs nothing, Failures logs only unsuccessful results, and All logs
                    // every result. For example, with Failures set, a success writes no log entry
                    // and a failed attempt writes one. A level outside these three cases also logs
                    // nothing.
                    switch (AuthenticationSettings.LoggingLevel)
                    {
                        case AuthenticationSettings.LogLevel.None:
                            break;
                        case AuthenticationSettings.LogLevel.Failures:
                            if (!result.IsSuccess())
                            {
                                KerberosLogger.AuthenticationAttempt(
                                    userPrincipalName,
                                    clientRealm,
                                    result);
                            }
                            break;
                        case AuthenticationSettings.LogLevel.All:
                            KerberosLogger.AuthenticationAttempt(
                                userPrincipalName,
                                clientRealm,
                                result);
                            break;
                    }

                    return result;
                }
                catch (Exception ex)
                {
                    // This catch covers the authenticator and the logging calls above it. The
                    // exception is logged, and the caller receives a Failed result whose
                    // UserIdentity is the requested name.
                    KerberosLogger.AuthenticationThrewException(
                        userPrincipalName,
                        clientRealm,
                        ex);
                    return new AuthenticationResult
                    {
                        AuthenticationStatus = AuthenticationStatus.Failed,
                        UserInfo = new UserInfo { UserIdentity = userPrincipalName }   
                    };
                }
            }
        }

        public AuthenticationResult AuthenticateCertificate(byte[] userCertificate)
        {
            Authorize();

            // A null or zero-length array is reported as ArgumentNullException in both cases.
            if (userCertificate == null || userCertificate.Length == 0)
            {
                throw new ArgumentNullException("userCertificate");
            }

            using (DelegatedKerberosAuthenticateCounter counter = new DelegatedKerberosAuthenticateCounter())
            {
                try
                {
                    // Parsing happens inside the try block, so bytes that X509Certificate2 rejects
                    // produce a Failed result rather than an exception.
                    X509Certificate2 x509Certificate = new X509Certificate2(userCertificate);
                    KerberosTracer.Tracer.WriteVerbose(
                        "Authentication Attempt for certificate with subject name: {0}",
                        x509Certificate.SubjectName.ToString());
                    // The configured DomainHint takes the place of a client realm, and the third
                    // argument is passed as null.
                    var result = Authenticator.Authenticate(x509Certificate, KerberosSettings.DomainHint, null);
                    KerberosTracer.Tracer.WriteVerbose(
                        "Authentication Result was: {0}",
                        result.AuthenticationStatus);
                    string userIdentity = null;
                    if (result.IsSuccess())
                    {
                        userIdentity = result.UserInfo.UserPrincipalName;
                    }

                    switch (AuthenticationSettings.LoggingLevel)
                    {
                        case AuthenticationSettings.LogLevel.None:
                            break;
                        case AuthenticationSettings.LogLevel.Failures:
                            if (!result.IsSuccess())
                            {
                                // The certificate's subject distinguished name is logged as the
                                // user and DomainHint as the realm.
                                KerberosLogger.AuthenticationAttempt(
                                    x509Certificate.SubjectName.Name,
                                    KerberosSettings.DomainHint,
                                    result);
                            }
                            break;
                        case AuthenticationSettings.LogLevel.All:
                            KerberosLogger.AuthenticationAttempt(
                                x509Certificate.SubjectName.Name,
                                KerberosSettings.DomainHint,
                                result);
                            break;
                    }

                    return result;
                }
                catch (Exception ex)
                {
                    // The user is passed as null because the certificate may not have parsed, so
                    // the log shows "<unknown>" for it.
                    KerberosLogger.AuthenticationThrewException(
                        null,
                        KerberosSettings.DomainHint,
                        ex);
                    return new AuthenticationResult
                    {
                        AuthenticationStatus = AuthenticationStatus.Failed,
                        UserInfo = new UserInfo()
                    };
                }
            }
        }
    }
}
