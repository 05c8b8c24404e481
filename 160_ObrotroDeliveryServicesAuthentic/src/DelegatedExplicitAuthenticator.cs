/*
 * Authenticates users and manages their accounts by calling a delegated authenticator over WCF.
 * Clients come from a pool whose factory builds a DelegatedExplicitAuthenticationClientProxy for
 * the endpoint in the settings. Each public operation goes through CallProxy, which takes a proxy,
 * opens it if needed, makes the call and returns the proxy to the pool only if the call succeeds.
 * A closed-pipe communication error retries with another proxy, and other non-WCF errors are
 * logged and yield a null result. Each public method turns a FaultException into a failure result
 * that echoes the given UserInfo.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.ServiceModel;

using Obrotro.DeliveryServices.Authentication.Explicit.Delegated.Configuration;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;
using Obrotro.DeliveryServices.Authentication.Explicit.Diagnostics;
using Obrotro.DeliveryServices.Wcf.Service;
using Obrotro.DeliveryServices.Wcf.Service.Abstractions;
using Obrotro.DeliveryServices.Wcf.Service.Helpers;
using Obrotro.DeliveryServices.Authentication.Explicit.Delegated;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Client
{
    public class DelegatedExplicitAuthenticator : ClientProxyBase<DelegatedExplicitAuthenticationClientSettings, IDelegatedExplicitAuthenticator>, IExplicitAuthenticator, IDisposable
    {
        /// <summary>
        /// Fixed cache mode handed to the base class and the same for every instance.
        /// </summary>
        private const CacheSetting DelegatedExplicitClaimFactoryWcfCacheSetting = CacheSetting.AlwaysOn;
        private readonly ClientProxyPool<IDelegatedExplicitAuthenticator> delegatedExplicitClientProxyPool;
        public DelegatedExplicitAuthenticator(DelegatedExplicitAuthenticationClientSettings clientSettings)
            : base(clientSettings, DelegatedExplicitClaimFactoryWcfCacheSetting)
        {
            // The base constructor has already received clientSettings before this check runs.
            if (clientSettings == null)
            {
                throw new ArgumentNullException("clientSettings");
            }
            // The factory reads ClientSettings.Endpoint each time the pool needs a new proxy, not
            // once at construction.
            delegatedExplicitClientProxyPool = new ClientProxyPool<IDelegatedExplicitAuthenticator>(() => CreateClient(ClientSettings.Endpoint));
            SupportsAccountManagement = true;
        }

        /// <summary>
        /// Each call builds a new, unopened proxy from the endpoint's binding and Uri.
        /// </summary>
        protected override ClientBase<IDelegatedExplicitAuthenticator> CreateClient(IClientEndpoint endpoint)
        {
            return new DelegatedExplicitAuthenticationClientProxy(endpoint.GetBinding(), new EndpointAddress(endpoint.Uri));
        }

        /// <summary>
        /// caller defaults to the name of the calling member, for example "Authenticate", and
        /// prefixes every log line. The public methods pass no errorResult, so their non-WCF
        /// failures return null.
        /// </summary>
        private TResult CallProxy<TResult>(Func<DelegatedExplicitAuthenticationClientProxy, TResult> action, TResult errorResult = default(TResult), [CallerMemberName]string caller = "")
        {
            while (true)
            {
                // The pool's proxy is cast with as, so a missing proxy or one of another type
                // becomes null and returns errorResult without a retry.
                var proxy = delegatedExplicitClientProxyPool.GetProxy() as DelegatedExplicitAuthenticationClientProxy;
                if (proxy == null)
                {
                    ExplicitTracer.Tracer.WriteError("{0}: Other Exception: Failed to create or find cached proxy", caller);
                    return errorResult;
                }
                try
                {
                    // A freshly created proxy is not yet Opened and is opened here before its
                    // first call.
                    if (proxy.State != CommunicationState.Opened)
                    {
                        proxy.Open();
                    }
                    var result = action(proxy);
                    delegatedExplicitClientProxyPool.ReturnProxy(proxy);
                    // Clearing proxy keeps the finally block from aborting a proxy that is back in
                    // the pool.
                    proxy = null;
                    return result;
                }
                catch (CommunicationException ce)
                {
                    ExplicitTracer.Tracer.WriteError("{0}: Communication exception: {1}", caller, ce);
                    // On a closed pipe, the finally block aborts this proxy and the loop takes
                    // another from the pool.
                    if (WcfServiceUtility.IsPipeClosedException(ce))
                    {
                        continue;
                    }
                    // Any other communication error, FaultException included, is rethrown after
                    // the proxy is aborted, and the public methods handle faults.
                    throw;
                }
                catch (Exception ex)
                {
                    // Only a proxy in the Faulted state is aborted here, before the error is
                    // logged.
                    if (proxy != null && proxy.State == CommunicationState.Faulted)
                    {
                        proxy.Abort();
                    }
                    ExplicitTracer.Tracer.WriteError("{0}: Other exception: {1}", caller, ex);
                    return errorResult;
                }
                finally
                {
                    // in the event of unmanaged exceptions, dispose proxy
                    if (proxy != null)
                    {
                        // A proxy that was not returned to the pool, whatever the exit path, is
                        // aborted so it cannot be reused.
                        proxy.Abort();
                    }
                }
            }
        }
        /// <summary>
        /// Set to true in the constructor and never changed.
        /// </summary>
        public bool SupportsAccountManagement { get; private set; }

        public AuthenticationResult Authenticate(UserInfo userInfo, bool obtainExpiryInformation)
        {
            try
            {
                return CallProxy(proxy => proxy.Authenticate(userInfo, obtainExpiryInformation));
            }
            catch (FaultException ex)
            {
                ExplicitTracer.Tracer.WriteError("Delegated Authentication Client: The following WCF fault occurred during Authenticate: {0}", ex);
                // A WCF fault becomes a Failed status carrying the caller's UserInfo, so callers
                // get a result rather than an exception.
                return new AuthenticationResult() { AuthenticationStatus = AuthenticationStatus.Failed, UserInfo = userInfo };
            }
        }

        public UnlockAccountResult UnlockAccount(UserInfo userInfo)
        {
            try
            {
                return CallProxy(proxy => proxy.UnlockAccount(userInfo));
            }
            catch (FaultException ex)
            {
                ExplicitTracer.Tracer.WriteError("Delegated Authentication Client: The following WCF fault occurred during UnlockAccount: {0}", ex);
                // A fault maps to FailedUnknownError.
                return new UnlockAccountResult() { UnlockAccountStatus = UnlockAccountStatus.FailedUnknownError, UserInfo = userInfo };
            }
        }

        public ChangePasswordResult ChangePassword(UserInfo userInfo, string oldPassword, string newPassword)
        {
            try
            {
                return CallProxy(proxy => proxy.ChangePassword(userInfo, oldPassword, newPassword));
            }
            catch (FaultException ex)
            {
                ExplicitTracer.Tracer.WriteError("Delegated Authentication Client: The following WCF fault occurred during ChangePassword: {0}", ex);
                // A fault maps to UnknownChangePasswordFailure.
                return new ChangePasswordResult() { ChangePasswordStatus = ChangePasswordStatus.UnknownChangePasswordFailure, UserInfo = userInfo };
            }
        }

        public ChangePasswordResult ResetPassword(UserInfo userInfo, string newPassword)
        {
            try
            {
                return CallProxy(proxy => proxy.ResetPassword(userInfo, newPassword));
            }
            catch (FaultException ex)
            {
                ExplicitTracer.Tracer.WriteError("Delegated Authentication Client: The following WCF fault occurred during ResetPassword: {0}", ex);
                // ResetPassword shares ChangePasswordResult, so a fault maps to
                // UnknownChangePasswordFailure as well.
                return new ChangePasswordResult() { ChangePasswordStatus = ChangePasswordStatus.UnknownChangePasswordFailure, UserInfo = userInfo };
            }
        }

        /// <summary>
        /// Disposing releases the proxy pool, and the finalizer runs the same cleanup.
        /// </summary>
        public void Dispose()
        {
            DisposeClientProxyCache();
        }

        ~DelegatedExplicitAuthenticator()
        {
            DisposeClientProxyCache();
        }

        private void DisposeClientProxyCache()
        {
            delegatedExplicitClientProxyPool.Dispose();
        }
    }
}
