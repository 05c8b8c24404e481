using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Runtime.CompilerServices;

using Obrotro.DeliveryServices.PerformanceCounters;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Delegated;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Delegated.Configuration;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Diagnostics;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;
using Obrotro.DeliveryServices.Wcf.Service;
using Obrotro.DeliveryServices.Wcf.Service.Abstractions;
using Obrotro.DeliveryServices.Wcf.Service.Helpers;
using Claim = Obrotro.DeliveryServices.Security.Claims.Claim;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Client
{
    /// <summary>
    /// This class is the real implementation of the DelegatedDirectoryClaimFactory  
    /// </summary>
    public class DelegatedDirectoryClaimFactory :
        ClientProxyBase<DelegatedDirectoryClaimFactorySettings, IDelegatedDirectoryClaimFactory>,
        IDirectoryClaimFactory,
        IDisposable
    {
        private const CacheSetting DelegatedDirectoryClaimFactoryWcfCacheSetting = CacheSetting.AlwaysOn;

        // Is the directory claim factory enabled or not
        private readonly bool Enabled;

        /// <summary>
        /// Since ServiceModel objects should not be shared across threads,
        /// store a pool of channels to use for communication from concurrent request threads.
        /// </summary>
        private readonly ClientProxyPool<IDelegatedDirectoryClaimFactory> delegatedClaimClientProxyPool;

        #region Utility Methods
        /// <summary>
        /// Helper method to call the WCF service proxy and return the results. Handles all exceptions and cleans up resources appropriately.
        /// </summary>
        /// <typeparam name="TResult">The type of the result returned by calling the WCF service</typeparam>
        /// <param name="action">The lambda expression representing the action to execute</param>
        /// <param name="errorResult">If there are errors, the errorResult object is returned.</param>
        /// <param name="caller">The name of the method making the call.</param>
        /// <returns>Either the errorResult if there are errors or the lambda results</returns>
        private TResult CallProxy<TResult>(Func<DelegatedDirectoryClaimClientProxy, TResult> action, TResult errorResult = default(TResult), [CallerMemberName] string caller = "")
        {
            // Each pass takes a proxy from the pool. The only path that loops again is a
            // pipe-closed communication failure, after the finally block has aborted the failed
            // proxy.
            while (true)
            {
                var proxy = delegatedClaimClientProxyPool.GetProxy() as DelegatedDirectoryClaimClientProxy;

                // A null here also covers a pooled client that is not a
                // DelegatedDirectoryClaimClientProxy, since the cast above yields null. No retry
                // is attempted.
                if (proxy == null)
                {
                    DirectoryClaimTracer.Tracer.WriteError("{0}: Other Exception: Failed to create or find cached proxy", caller);
                    return errorResult;
                }

                try
                {
                    // Newly created clients are not yet opened, while pooled ones may already be.
                    if (proxy.State != CommunicationState.Opened)
                    {
                        proxy.Open();
                    }

                    var result = action(proxy);

                    // Only a proxy whose call completed goes back to the pool. Clearing the local
                    // afterwards stops the finally block from aborting an instance the pool now
                    // owns.
                    delegatedClaimClientProxyPool.ReturnProxy(proxy);

                    // Don't return the object to the pool in finally in case of an exception 
                    proxy = null;

                    return result;
                }
                catch (CommunicationException e)
                {
                    // Log the failure
                    DirectoryClaimTracer.Tracer.WriteError("{0}: Communication exception: {1}", caller, e);

                    // If we failed because the pipe closed, then it's possible that we didn't
                    // send the request - it's safe to retry the request (the server may not even be up yet)
                    if (WcfServiceUtility.IsPipeClosedException(e))
                    {
                        continue;
                    }

                    // FaultException derives from CommunicationException, so service faults are
                    // rethrown here and reach the callers' FaultException handlers. Other
                    // communication failures propagate out of the public methods.
                    throw;
                }
                catch (Exception e)
                {
                    // Release the proxy in case we have a synchronous failure in a command or query.
                    // Don't reuse this proxy because it may not be usable anymore
                    if (proxy != null && proxy.State == CommunicationState.Faulted)
                    {
                        proxy.Abort();
                    }

                    // Log the failure
                    DirectoryClaimTracer.Tracer.WriteError("{0}: Other exception: {1}", caller, e);

                    // This covers everything that is not a CommunicationException, such as a
                    // TimeoutException from the call. These end with errorResult rather than a
                    // retry.
                    return errorResult;
                }
                finally
                {
                    // Release the proxy
                    if (proxy != null)
                    {
                        proxy.Abort();
                    }
                }
            }
        }

        #endregion

        #region Constructor
        //constructors
        /// <summary>
        /// Constructor with clientsettings parameter
        /// </summary>
        /// <param name="clientSettings">Client settings</param>
        public DelegatedDirectoryClaimFactory(DelegatedDirectoryClaimFactorySettings clientSettings)
            : base(clientSettings, DelegatedDirectoryClaimFactoryWcfCacheSetting)
        {
            // The base constructor has already received clientSettings by the time this check
            // runs.
            if (clientSettings == null) throw new ArgumentNullException(nameof(clientSettings));

            this.Enabled = clientSettings.Enabled;

            // The pool calls this factory whenever it needs a new client, reading the endpoint
            // from ClientSettings at that time.
            delegatedClaimClientProxyPool = new ClientProxyPool<IDelegatedDirectoryClaimFactory>(() => CreateClient(this.ClientSettings.Endpoint),
                null,
                null,
                null
            );
        }
        #endregion

        /// <summary>
        /// CallProxy relies on this concrete type. A client of any other type makes its cast fail,
        /// so every call returns the error result.
        /// </summary>
        protected override System.ServiceModel.ClientBase<IDelegatedDirectoryClaimFactory> CreateClient(IClientEndpoint endpoint)
        {
            return new DelegatedDirectoryClaimClientProxy(endpoint.GetBinding(), new EndpointAddress(endpoint.Uri));
        }

        /// <summary>
        /// Generate a directory claim for a user given their user principal name (UPN)
        /// </summary>
        /// <param name="userSecurityIdentifier">The user security identifier</param>
        /// <param name="issuer">The claim issuer</param>
        /// <param name="original">The claim original issuer</param>
        /// <returns>Claim generated, null if there is an error</returns>
        public Claim CreateDirectoryClaim(string userSecurityIdentifier, string issuer, string original)
        {
            return this.CreateDirectoryClaim(userSecurityIdentifier, issuer, original, null);
        }

        /// <summary>
        /// Generate a directory claim for a user given their user principal name (UPN)
        /// </summary>
        /// <param name="userSecurityIdentifier">The user security identifier</param>
        /// <param name="issuer">The claim issuer</param>
        /// <param name="original">The claim original issuer</param>
        /// <param name="additionalProperties">The list of directory properties to fetch additional to the ClientSettings.RequiredProperties</param>
        /// <returns>Claim generated, null if there is an error</returns>
        public Claim CreateDirectoryClaim(string userSecurityIdentifier, string issuer, string original, IEnumerable<string> additionalProperties)
        {
            // The argument is checked before Enabled, so a null identifier throws even when the
            // factory is disabled.
            if (userSecurityIdentifier == null) throw new ArgumentNullException(nameof(userSecurityIdentifier));

            // Return that there is no user with this upn
            if (!Enabled) return null;

            try
            {
                // Copying the settings list keeps the Union below from touching ClientSettings.
                // Union drops duplicates and keeps first-seen order, using case-sensitive string
                // equality. For example, {mail, title} with {title, dept} gives {mail, title,
                // dept}, while "Mail" and "mail" would both be kept.
                var requiredProperties = new List<string>(ClientSettings.RequiredProperties);
                if (additionalProperties != null)
                {
                    // append additional properties to the ones defined in ClientSetting and make sure no duplication.
                    requiredProperties = requiredProperties.Union(additionalProperties).ToList();
                }

                // The lambda captures the merged list, so a retried call sends the same
                // properties.
                Func<DelegatedDirectoryClaimClientProxy, Xml.Claim> callProxyFunction = proxy => proxy.CreateDirectoryClaim(userSecurityIdentifier, issuer, original, requiredProperties);

                var xmlClaim = CallProxy(callProxyFunction, errorResult: null);

                return new Claim(xmlClaim);
            }
            catch (FaultException e)
            {
                // Report the error
                DirectoryClaimTracer.Tracer.WriteError("Delegated Directory Claim Factory Client: The following WCF fault occurred during CreateDirectoryClaim: {0}", e);
                return null;
            }
        }

        /// <summary>
        /// Generate a directory claim for a user given their user principal name (UPN)
        /// </summary>
        /// <param name="userSecurityIdentifier">The user security identifier</param>
        /// <param name="userDomain">The users domain</param>
        /// <param name="issuer">The claim issuer</param>
        /// <param name="original">The claim original issuer</param>
        /// <param name="requiredProperties">The list of directory properties to fetch additional to the ClientSettings.RequiredProperties</param>
        /// <param name="searchGC">Whether the search should be performed in the global catalog or not</param>
        /// <returns>Claim generated, null if there is an error</returns>
        public Claim CreateDirectoryClaimForAllUserGroups(string userSecurityIdentifier, string userDomain, string issuer, string original, IEnumerable<string> requiredProperties, bool searchGC)
        {
            // Both identifiers are required even when the factory is disabled, because these
            // checks come before the Enabled test.
            if (userSecurityIdentifier == null) throw new ArgumentNullException(nameof(userSecurityIdentifier));
            if (userDomain == null) throw new ArgumentNullException(nameof(userDomain));
            // Return that there is no user with this upn
            if (!Enabled) return null;

            try
            {
                // Same merge as in CreateDirectoryClaim. The caller's list adds to the configured
                // properties and never replaces them.
                var requiredPropertiesWithClientSettingsProperties = new List<string>(ClientSettings.RequiredProperties);
                if (requiredProperties != null)
                {
                    // append additional properties to the ones defined in ClientSetting and make sure no duplication.
                    requiredPropertiesWithClientSettingsProperties = requiredPropertiesWithClientSettingsProperties.Union(requiredProperties).ToList();
                }

                Func<DelegatedDirectoryClaimClientProxy, Xml.Claim> callProxyFunction =
                    proxy => proxy.CreateDirectoryClaimForAllUserGroups(userSecurityIdentifier, userDomain, issuer, original, requiredPropertiesWithClientSettingsProperties, searchGC);
                // Left at its default, errorResult is null, the same as the explicit value in the
                // other overload.
                var xmlClaim = CallProxy(callProxyFunction);
                return new Claim(xmlClaim);
            }
            catch (FaultException e)
            {
                // Report the error
                DirectoryClaimTracer.Tracer.WriteError("Delegated Directory Claim Factory Client: The following WCF fault occurred during CreateDirectoryClaimForAllUserGroups: {0}", e);
                return null;
            }
        }

        /// <summary>
        /// Disposes the Client Proxy Cache.
        /// </summary>
        public void Dispose()
        {
            DisposeClientProxyCache();
        }


        /// <summary>
        /// Close the factory
        /// </summary>
        ~DelegatedDirectoryClaimFactory()
        {
            // The finalizer disposes the pool the same way Dispose does.
            DisposeClientProxyCache();
        }

        private void DisposeClientProxyCache()
        {
            delegatedClaimClientProxyPool.Dispose();
        }
    }
}
