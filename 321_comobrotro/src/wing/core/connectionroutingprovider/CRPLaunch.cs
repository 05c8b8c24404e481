/*
 * Wraps another MPSLaunch and reworks its result according to a connection routing policy. A
 * launch that is not remote goes straight to the wrapped launch and comes back unchanged. For a
 * remote launch, Launch evaluates the policy against the client address. It runs the wrapped
 * launch with the route's alternate-address flag and copies zone, server and feed data into the
 * Context. It then rewrites the returned AppLaunchInfo in place. A translation map rewrites its
 * addresses directly. A static gateway route, or a gateway found dynamically when the policy
 * allows it, sends them through LaunchSgRoute, which swaps the server address for a gateway
 * ticket.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using com.obrotro.wing.config;
using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.types;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.FeatureToggle;
using Obrotro.DeliveryServices.WingImpl.Adaptors;
using PublicAPI;

namespace com.obrotro.wing.core.connectionroutingprovider
{
    /// <summary>
    /// The three collaborators are fixed at construction, and every launch reads them without
    /// changing them. Implementing MPSLaunch lets an instance stand wherever the wrapped launch was
    /// used.
    /// </summary>
    [Localizable(false)]
    public class CRPLaunch : MPSLaunch, Behavior
    {
        // defaults for ICA and CGP address ports
        private const string LOCALHOST = "localhost";
        /// <summary>
        /// Passed as the default port whenever an ICA address, TCP or UDP, is translated or given a
        /// port in EnsureAddressHasPort.
        /// </summary>
        private const int DEFAULT_ICA_PORT = 1494;
        /// <summary>
        /// Passed as the default port whenever a CGP address, TCP or UDP, is run through a
        /// translation map.
        /// </summary>
        private const int DEFAULT_CGP_PORT = 2598;
        
        /// <summary>
        /// Produces the base result. Every call to Launch invokes it exactly once, either directly
        /// or through LaunchInternal.
        /// </summary>
        private readonly MPSLaunch mpslaunch;
        /// <summary>
        /// Evaluated once per remote launch. Its AllowDynamicGateways flag also decides whether a
        /// dynamic gateway lookup happens at all.
        /// </summary>
        private readonly com.obrotro.wing.config.ConnectionRoutingPolicy policy;
        /// <summary>
        /// Supplies TrustClientSuppliedAddresses for picking the client address and
        /// RequestClientSSLMode for gateway launches.
        /// </summary>
        private readonly GlobalConfiguration globalConf;

        public CRPLaunch(
            MPSLaunch mpsLaunch,
            com.obrotro.wing.config.ConnectionRoutingPolicy crPolicy, 
            GlobalConfiguration globalConfiguration)
        {
            // Rejecting nulls here lets Launch and the route helpers use these fields without
            // further checks.
            if (mpsLaunch == null)
            {
                throw new ArgumentNullException("mpsLaunch");
            }
            if (crPolicy == null)
            {
                throw new ArgumentNullException("crPolicy");
            }
            if (globalConfiguration == null)
            {
                throw new ArgumentNullException("globalConfiguration");
            }

            this.mpslaunch = mpsLaunch;
            this.policy = crPolicy;
            this.globalConf = globalConfiguration;
        }

        /// <summary>
        /// Performs the existing launch logic, and then adjusts the launch
        /// as required based on the connection routing policy and the
        /// configured GlobalConfiguration.
        /// </summary>
        /// <returns>A launch that was generated as normal, and has been updated for the routing.</returns>
        public CommonAppLaunchInfo Launch(Dictionary<object, object> parameters, Context env, AppLaunchParams appLaunchParams)
        {
            // These checks run before the remote test, so even a pass-through launch must supply
            // all three arguments.
            if (env == null)
            {
                throw new ArgumentNullException("env");
            }
            if (appLaunchParams == null)
            {
                throw new ArgumentNullException("appLaunchParams");
            }
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            // Non-remote launches skip policy evaluation and Context updates completely.
            if (appLaunchParams.LaunchClientType.AppAccessMethod != AppAccessMethod.REMOTE)
            {
                return mpslaunch.Launch(parameters, env, appLaunchParams);
            }

            // Policies.  Which address do we use?
            Address interimAddress = env.ClientDeviceInfo.getAddress(globalConf.TrustClientSuppliedAddresses);
            var route = policy.Evaluate((interimAddress != null) ? interimAddress.ToString() : null);

            // The alternate-address choice has to be settled before the wrapped launch runs,
            // because it travels as a launch parameter rather than being applied afterwards.
            var interim = LaunchInternal(parameters, env, appLaunchParams, route.UseAlternateAddress);
            // When the wrapped launch returns null, the zone and server are left unset in the
            // Context, but the product, PoP and feed values below are still recorded.
            if (interim != null)
            {
                env.SetZoneUid(interim.ZoneUid);
                env.SetZoneName(interim.ZoneName);
                // This runs before any route rewriting, so the Context keeps the server address
                // the wrapped launch returned, not the translated or ticketed one. A null
                // ServerAddress is stored as null.
                env.SetServerAddress(interim.ServerAddress?.toICAAddress());
            }

            if (FeatureToggleState.IsFeatureToggleEnabled("StoreFrontGWaaS_Product_RestrictPop"))
            {
                env.SetProductName(appLaunchParams.Product);
                env.SetRestrictPoPsValue(appLaunchParams.RestrictPoPs);
            }

            env.SetFeedGuid(appLaunchParams.FeedGuid);

            // With dynamic gateways disallowed by the policy, newGateway stays null, and only the
            // policy route decides the outcome.
            GatewayState newGateway = policy.AllowDynamicGateways ? DefaultGatewayIdentification.GetGatewayState(env) : null;
            // Precedence is: a static gateway route first, then a dynamic gateway, then a simple
            // route, which changes nothing, then a translation map, and otherwise a warning with
            // the result left as returned.
            if (route is SGConnectionRoute)
            {
                if (newGateway != null)
                {
                    WingTraceHelper.LaunchTracer.WriteWarning("A mixture of static and dynamic gateway behaviour defined, using just the static configuration");
                }

                LaunchSgRoute((SGConnectionRoute)route, interim);
            }
            else if (newGateway != null)
            {
                WingTraceHelper.LaunchTracer.WriteVerbose("Dynamically identified gateway ({0}) launch", newGateway.Name);
                // The policy route is kept as InternalRoute, so a translation map still rewrites
                // the backend addresses inside LaunchSgRoute.
                var sgRoute = new SGConnectionRoute(newGateway.SSLProxyHost, newGateway.StaClient)
                {
                    UseSessionReliability = newGateway.EnableSessionReliability,
                    UseTwoTickets = newGateway.UseTwoTickets,
                    InternalRoute = route
                };

                LaunchSgRoute(sgRoute, interim);
            }
            else if (route is SimpleConnectionRoute)
            {
                // no-op
            }
            else if (route is AddressTranslationMap)
            {
                LaunchTranslateRoute((AddressTranslationMap)route, interim);
            }
            else
            {
                // An unrecognised route type is only logged, and the launch info goes back exactly
                // as the wrapped launch produced it.
                WingTraceHelper.LaunchTracer.WriteWarning("Unknown connection route type: {0}", route.GetType().Name);
            }

            // The same object the wrapped launch returned, changed in place by the route helpers.
            return interim;
        }

        /// <summary>
        /// Reads USE_ALTERNATE, defaulting to false, and copies the dictionary only when the wanted
        /// value differs, so the caller's dictionary is never changed. Example: no entry, with a
        /// route that wants true, gives a copy holding true while the original keeps no entry.
        /// </summary>
        private AppLaunchInfo LaunchInternal(Dictionary<object, object> parameters, Context env, AppLaunchParams appLaunchParams, bool useAlternateAddress)
        {
            bool currentUseAlt =
                (bool)DictionaryExtensions.GetOrDefault(parameters, MPSLaunchConst.USE_ALTERNATE, false);
            if (currentUseAlt != useAlternateAddress)
            {
                parameters = new Dictionary<object, object>(parameters);
                parameters[MPSLaunchConst.USE_ALTERNATE] = useAlternateAddress;
            }

            // The cast needs the wrapped launch to return an AppLaunchInfo, or null; any other
            // CommonAppLaunchInfo type throws InvalidCastException.
            var launch = (AppLaunchInfo)mpslaunch.Launch(parameters, env, appLaunchParams);
            return launch;
        }

        /// <summary>
        /// Rewrites the ICA, CGP and UDP addresses of the launch info in place through the
        /// translation map, with no gateway or ticket involved.
        /// </summary>
        private void LaunchTranslateRoute(AddressTranslationMap atmap, com.obrotro.wing.AppLaunchInfo ali)
        {
            if (atmap == null)
            {
                throw new ArgumentException("CRPLaunch: cannot have null translation map");
            }
            // The untranslated address is kept because its host fills in a CGP address that has no
            // host of its own.
            var icaAddress = (ServiceAddress)ali.ServerAddress;
            var newIcaAddress = atmap.evaluate(icaAddress, DEFAULT_ICA_PORT);
            ali.ServerAddress = newIcaAddress;

            // CGP is rewritten only when it is enabled and an address is present; otherwise
            // CGPAddress is left as it was.
            if (ali.CGPEnabled && (ali.CGPAddress != null))
            {
                var cgpAddress = ali.CGPAddress;
                // Example: ICA vda1:1494 with a CGP address of port 2598 and no host becomes
                // vda1:2598 before translation.
                if (cgpAddress.Host == ServiceAddress.HOST_UNSPECIFIED)
                {
                    cgpAddress = new ServiceAddress(icaAddress.Host, cgpAddress.Port);
                }

                cgpAddress = atmap.evaluate(cgpAddress,  DEFAULT_CGP_PORT);
                // When the translated CGP host matches the translated ICA host, only the port is
                // kept, giving a port-only ServiceAddress.
                if (cgpAddress.Host.Equals(newIcaAddress.Host))
                {
                    cgpAddress = new ServiceAddress(cgpAddress.Port);
                }

                ali.CGPAddress = cgpAddress;
            }

            // UDP addresses are left alone when the client is limited to TCP.
            if (ali.UdpAddressPreference != UdpAddressPreference.UseTcp)
            {
                ServiceAddress newUdpIcaAddress = null;
                var udpIcaAddress = ali.UdpServerAddress;
                if (udpIcaAddress != null)
                {
                    newUdpIcaAddress = atmap.evaluate(udpIcaAddress, DEFAULT_ICA_PORT);
                    ali.UdpServerAddress = newUdpIcaAddress;
                }

                // The UDP CGP address is translated only if a UDP ICA address existed and was
                // translated first.
                if ((ali.UdpCGPAddress != null) && (newUdpIcaAddress != null))
                {
                    var cgpAddress = ali.UdpCGPAddress;
                    if (cgpAddress.Host == ServiceAddress.HOST_UNSPECIFIED)
                    {
                        // A missing host is filled from the untranslated UDP ICA host, just as the
                        // TCP CGP case uses the untranslated ICA host.
                        cgpAddress = new ServiceAddress(udpIcaAddress.Host, cgpAddress.Port);
                    }

                    cgpAddress = atmap.evaluate(cgpAddress, DEFAULT_CGP_PORT);
                    if (cgpAddress.Host.Equals(newIcaAddress.Host))
                    {
                        cgpAddress = new ServiceAddress(cgpAddress.Port);
                    }

                    ali.UdpCGPAddress = cgpAddress;
                }
            }
        }

        /// <summary>
        /// Works out the addresses the gateway must use to reach the VDA and removes the direct CGP
        /// details from the client-facing info. It points SSL at the gateway and then replaces
        /// ServerAddress with a ticket from the route's STA client.
        /// </summary>
        private void LaunchSgRoute(SGConnectionRoute route, com.obrotro.wing.AppLaunchInfo ali)
        {
            if (route == null)
            {
                throw new ArgumentNullException("route");
            }

            // The inner route decides how backend addresses are derived: a translation map
            // rewrites them, and anything else treats them as simple, filling in default ports
            // only.
            var internalRoute = route.InternalRoute;
            ServiceAddress icaAddress;
            ServiceAddress cgpAddress = null;
            ServiceAddress cgpIcaAddress = null;
            ServiceAddress udpIcaAddress = null;
            ServiceAddress udpCgpAddress = null;
            ServiceAddress udpCgpIcaAddress = null;

            // Translation path: each backend address, TCP and UDP, goes through the map before it
            // is placed in the ticket data.
            if (internalRoute is AddressTranslationMap)
            {
                var atmap = (AddressTranslationMap)internalRoute;
                var originalIcaAddress = (ServiceAddress)ali.ServerAddress;
                icaAddress = atmap.evaluate(originalIcaAddress, DEFAULT_ICA_PORT);
                ali.ServerAddress = icaAddress;

                if (ali.CGPEnabled && (ali.CGPAddress != null))
                {
                    var originalCgpAddress = ali.CGPAddress;
                    // hack to ensure that host is always specified, given that
                    // this address is used to locate the local cgp process it
                    // should default to the host of the ica address to be safe.
                    if (originalCgpAddress.Host == ServiceAddress.HOST_UNSPECIFIED)
                    {
                        originalCgpAddress = new ServiceAddress(originalIcaAddress.Host, originalCgpAddress.Port);
                    }

                    cgpAddress = atmap.evaluate(originalCgpAddress, DEFAULT_CGP_PORT);

                    // cgp always on loopback on the gateway, the port matches the ICA port of the VDA
                    cgpIcaAddress = new ServiceAddress(LOCALHOST, originalIcaAddress.Port);

                    // The client no longer receives a direct CGP address, because the gateway-side
                    // CGP addresses travel in the ticket data instead.
                    ali.CGPAddress = null;
                }
                if (ali.UdpAddressPreference != UdpAddressPreference.UseTcp)
                {
                    var origUdpIcaAddress = ali.UdpServerAddress;
                    if (origUdpIcaAddress != null)
                    {
                        udpIcaAddress = atmap.evaluate(origUdpIcaAddress, DEFAULT_ICA_PORT);
                        ali.UdpServerAddress = udpIcaAddress;
                    }

                    // This tests the original UDP ICA address, and its host is the one used to
                    // fill a UDP CGP address that has no host.
                    if ((ali.UdpCGPAddress != null) && (origUdpIcaAddress != null))
                    {
                        var udpCgpAddress_ = ali.UdpCGPAddress;
                        if (udpCgpAddress_.Host == ServiceAddress.HOST_UNSPECIFIED)
                        {
                            udpCgpAddress_ = new ServiceAddress(origUdpIcaAddress.Host, udpCgpAddress_.Port);
                        }

                        udpCgpAddress = atmap.evaluate(udpCgpAddress_, DEFAULT_CGP_PORT);

                        // cgp always on loopback on the gateway, so use the ica address but loopback
                        udpCgpIcaAddress = new ServiceAddress(LOCALHOST, origUdpIcaAddress.Port);
                    }
                }
            }
            else
            {
                // Any inner route that is not a translation map is treated as simple. Only types
                // other than SimpleConnectionRoute add a warning.
                if (!(internalRoute is SimpleConnectionRoute))
                {
                    WingTraceHelper.LaunchTracer.WriteWarning(
                        "Unknown connection route type: {0} treating as simple route", internalRoute.GetType().Name);
                }

                // No translation happens here. The ICA address only gets port 1494 when it has
                // none, so vda1 with no port becomes vda1:1494.
                icaAddress = EnsureAddressHasPort((ServiceAddress)ali.ServerAddress, DEFAULT_ICA_PORT);

                if (ali.CGPEnabled && (ali.CGPAddress != null))
                {
                    // The CGP host is always taken from the ICA host and its own port is kept.
                    // With ICA vda1:1494 this gives cgp vda1 and cgpToIca localhost:1494.
                    cgpAddress = new ServiceAddress(icaAddress.Host, ali.CGPAddress.Port);
                    cgpIcaAddress = new ServiceAddress(LOCALHOST, icaAddress.Port);
                    ali.CGPAddress = null;
                }

                if (ali.UdpAddressPreference != UdpAddressPreference.UseTcp)
                {
                    if (ali.UdpServerAddress != null)
                    {
                        udpIcaAddress = EnsureAddressHasPort(ali.UdpServerAddress, DEFAULT_ICA_PORT);
                        if (ali.UdpCGPAddress != null)
                        {
                            udpCgpAddress = new ServiceAddress(udpIcaAddress.Host, ali.UdpCGPAddress.Port);
                            udpCgpIcaAddress = new ServiceAddress(LOCALHOST, udpIcaAddress.Port);
                            ali.UdpCGPAddress = null;
                        }
                    }
                }
            }
            // The SSL relay already in place is captured only if SSL was enabled, and it goes into
            // the ticket as SslRelayAddress.
            ServiceAddress prevSslRelay = null;
            if (ali.SSLEnabled)
            {
                prevSslRelay = ali.SSLAddress;
            }
            // From here on the client always connects over SSL to the gateway host and port named
            // by the route.
            ali.SSLEnabled = true;
            ali.SSLAddress = new ServiceAddress(route.GatewayAddress, route.GatewayPort);
            ali.SSLConnectionMode = globalConf.RequestClientSSLMode;
            
            // Without session reliability on the route, the client-facing CGP is switched off.
            // With it on, CGP stays enabled but CGPAddress remains null from the steps above.
            if (!route.UseSessionReliability)
            {
                ali.CGPEnabled = false;
                ali.CGPAddress = null;
            }
            // Both branches only log. The UDP addresses are printed only when the client may use
            // UDP.
            if (ali.UdpAddressPreference == UdpAddressPreference.UseTcp)
            {
                WingTraceHelper.LaunchTracer.WriteVerbose("Requesting service address ticket for:\nica: {0}\n, cgp: {1}\ncgpToIca: {2}\nsslRelay: {3}", icaAddress, cgpAddress, cgpIcaAddress, prevSslRelay);
            }
            else
            {
                WingTraceHelper.LaunchTracer.WriteVerbose("Requesting service address ticket for:\nica: {0}\n, cgp: {1}\ncgpToIca: {2}\nsslRelay: {3}\nUDP ica: {4}\nUDP cgp: {5}\nUDP cgpToIca: {6}", icaAddress, cgpAddress, cgpIcaAddress, prevSslRelay, udpIcaAddress, udpCgpAddress, udpCgpIcaAddress);
            }

            var data = new STATicketData()
            {
                IcaServerAddress = icaAddress,
                CgpServerAddress = cgpAddress,
                CgpIcaServerAddress = cgpIcaAddress,
                UdpIcaServerAddress = udpIcaAddress,
                UdpCgpServerAddress = udpCgpAddress,
                UdpCgpIcaServerAddress = udpCgpIcaAddress,
                SslRelayAddress = prevSslRelay,
                Token = ali.AccessToken,
                ApplicationName = ali.InternalName,
                UseSessionReliability = route.UseSessionReliability,
                UseTwoTickets = route.UseTwoTickets,
                RendezvousEnabled = ali.RendezvousEnabled
            };

            // The ticket request carries every backend address gathered above, together with the
            // access token and the application name.
            ServiceAddressTicket ticket = route.StaClient.GetTicket(data);

            // The ticket takes the place of the server address, and all client-facing UDP
            // addresses are cleared, so the client reaches the session only through the gateway.
            ali.ServerAddress = ticket;
            ali.UdpServerAddress = null;
            ali.UdpCGPAddress = null;
            ali.UdpDTLSAddress = null;
            ali.UdpWebSocketAddress = null;
        }

        /// <summary>
        /// Always returns a new ServiceAddress with the same host. Example: vda1 with no port and a
        /// default of 1494 gives vda1:1494, while vda1:8080 stays vda1:8080.
        /// </summary>
        private static ServiceAddress EnsureAddressHasPort(
            ServiceAddress serviceAddress, int defaultPort)
        {
            if (serviceAddress.Port == ServiceAddress.PORT_UNSPECIFIED)
            {
                // this allows the Host part of the serviceAddress to be wildcarded, but if
                // that is required then this method should be moved into ServiceAddress with
                // a target name, at present this class is used only against StoreService
                // address data, so should have the host always.
                return new ServiceAddress(serviceAddress.Host, defaultPort);
            }
            else
            {
                return new ServiceAddress(serviceAddress.Host, serviceAddress.Port);
            }
        }
    }
}
