/*
 * Wraps another MPSLaunch and lets an IICARoutingCustomizer shape each remote launch. Non-remote
 * launches pass straight to the wrapped launch. For remote ones, the customizer chooses the
 * alternate-address flag, is told the original ICA address and zone, and may replace or remove the
 * gateway found for the Context. With a gateway, the ICA and CGP addresses are customized into
 * ticket data and ServerAddress becomes the ticket. Without one, the ICA and CGP addresses are
 * customized directly, keeping their port and host form where possible.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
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
    /// This launch customization has two parts, for non-gateway based
    /// launch it modifies the behaviour such that the ICA connection
    /// is routed to the correct place, and for gateway based connections
    /// it adds the ability to modify how the gateway connects to the ICA
    /// address.
    /// </summary>
    [Localizable(false)]
    public class CustomizedRoutingLaunch : MPSLaunch, Behavior
    {
        /// <summary>
        /// Default ports are filled in before an address reaches the customizer and, where the
        /// original had no explicit default, dropped again afterwards.
        /// </summary>
        public static readonly int DefaultICAPort = 1494;
        public static readonly int DefaultCGPPort = 2598;

        private const string localhost = "localhost";

        /// <summary>
        /// Every remote launch calls the customizer in this order: ModifyAlternateAddress,
        /// RecordOriginalIcaAddress, RecordZone, ModifyGateway, then ModifyIcaAddress and, when CGP
        /// applies, ModifyCgpAddress.
        /// </summary>
        private readonly MPSLaunch mpslaunch;
        private readonly GlobalConfiguration globalConf;
        private readonly IICARoutingCustomizer customizer;

        public CustomizedRoutingLaunch(
            MPSLaunch mpsLaunch,
            GlobalConfiguration globalConfiguration,
            IICARoutingCustomizer customizer)
        {
            if (mpsLaunch == null)
            {
                throw new ArgumentNullException("mpsLaunch");
            }
            if (globalConfiguration == null)
            {
                throw new ArgumentNullException("globalConfiguration");
            }
            if (customizer == null)
            {
                throw new ArgumentNullException("customizer");
            }

            this.mpslaunch = mpsLaunch;
            this.globalConf = globalConfiguration;
            this.customizer = customizer;
        }

        /// <summary>
        /// Performs the existing launch logic, and then adjusts the launch
        /// as required based on the IICARoutingCustomizer instance and the
        /// configured GlobalConfiguration.
        /// </summary>
        /// <returns>A launch that was generated as normal, and has been updated for the customization.</returns>
        public CommonAppLaunchInfo Launch(Dictionary<object, object> parameters, Context env, AppLaunchParams appLaunchParams)
        {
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

            if (appLaunchParams.LaunchClientType.AppAccessMethod != AppAccessMethod.REMOTE)
            {
                return mpslaunch.Launch(parameters, env, appLaunchParams);
            }

            // The customizer starts from false and returns the flag LaunchInternal writes into a
            // copy of the parameters when it differs from the current entry.
            bool originalUseAlternateAddress = customizer.ModifyAlternateAddress(false);
            var interim = LaunchInternal(parameters, env, appLaunchParams, originalUseAlternateAddress);
            var ica = (ServiceAddress)interim.ServerAddress;

            // The customizer sees the ICA address exactly as the wrapped launch returned it,
            // before any port is filled in.
            customizer.RecordOriginalIcaAddress(ica);

            customizer.RecordZone(interim.ZoneUid, interim.ZoneName);
            env.SetZoneUid(interim.ZoneUid);
            env.SetZoneName(interim.ZoneName);
            if (FeatureToggleState.IsFeatureToggleEnabled("StoreFrontGWaaS_Product_RestrictPop"))
            {
                env.SetProductName(appLaunchParams.Product);
                env.SetRestrictPoPsValue(appLaunchParams.RestrictPoPs);
            }

            env.SetFeedGuid(appLaunchParams.FeedGuid);

            // Unlike CRPLaunch, the gateway lookup is not gated by a policy. A null returned by
            // ModifyGateway selects the direct path.
            GatewayState newGateway = DefaultGatewayIdentification.GetGatewayState(env);
            newGateway = customizer.ModifyGateway(newGateway);
            if (newGateway != null)
            {
                // The address preparation must run first: it fills the Addresses the ticket needs
                // and clears the client-facing CGP address.
                Addresses addresses = UpdateAddressesPrepareForTicket(interim);
                UpdateAddressInfoForGateway(interim, newGateway, addresses);
            }
            else
            {
                ServiceAddress icaAddress = (ServiceAddress)interim.ServerAddress;
                // If the original port was explicitly 1494, the result keeps its port. Otherwise a
                // customized port equal to 1494 is unspecified again, so vda1 mapped to gw:1494 is
                // stored as gw.
                ServiceAddress newIcaAddress = customizer.ModifyIcaAddress(icaAddress.EnsurePortSpecified(DefaultICAPort));
                if (icaAddress.Port != DefaultICAPort)
                {
                    newIcaAddress = newIcaAddress.UnspecifyPortIfDefault(DefaultICAPort);
                }

                interim.ServerAddress = newIcaAddress;

                // similar for the CGP address
                if (interim.CGPEnabled && interim.CGPAddress != null)
                {
                    // The CGP host falls back to the original, uncustomized ICA host and the port
                    // to 2598. After customization the host is dropped if it matches the new ICA
                    // host.
                    ServiceAddress cgpAddress =
                        interim.CGPAddress.EnsureHostAndPortSpecified(icaAddress.Host, DefaultCGPPort);
                    cgpAddress = customizer.ModifyCgpAddress(cgpAddress);
                    cgpAddress = cgpAddress.UnspecifyHostIfMatching(newIcaAddress.Host);
                    if (interim.CGPAddress.Port != DefaultCGPPort)
                    {
                        cgpAddress = cgpAddress.UnspecifyPortIfDefault(DefaultCGPPort);
                    }

                    interim.CGPAddress = cgpAddress;
                }
            }
            return interim;
        }

        private AppLaunchInfo LaunchInternal(Dictionary<object, object> parameters, Context env, AppLaunchParams appLaunchParams, bool useAlternateAddress)
        {
            bool currentUseAlt =
                (bool)DictionaryExtensions.GetOrDefault(parameters, MPSLaunchConst.USE_ALTERNATE, false);
            if (currentUseAlt != useAlternateAddress)
            {
                parameters = new Dictionary<object, object>(parameters);
                parameters[MPSLaunchConst.USE_ALTERNATE] = useAlternateAddress;
            }

            var launch = (AppLaunchInfo)mpslaunch.Launch(parameters, env, appLaunchParams);
            return launch;
        }

        /// <summary>
        /// Builds the gateway-side addresses and adjusts the launch info: ServerAddress becomes the
        /// customized ICA address, and the client-facing CGP address is cleared once it has been
        /// captured.
        /// </summary>
        private Addresses UpdateAddressesPrepareForTicket(AppLaunchInfo ali)
        {
            var addresses = new Addresses();
            var icaAddress = (ServiceAddress)ali.ServerAddress;
            addresses.GatewayToIca = customizer.ModifyIcaAddress(icaAddress.EnsurePortSpecified(DefaultICAPort));
            ali.ServerAddress = addresses.GatewayToIca;

            // The default port is hidden again only when the original ICA address had no port.
            if (icaAddress.HasUnspecifiedPort)
            {
                ali.ServerAddress = ((ServiceAddress)ali.ServerAddress).UnspecifyPortIfDefault(DefaultICAPort);
            }

            if (ali.CGPEnabled && ali.CGPAddress != null)
            {
                addresses.GatewayToCgp = customizer.ModifyCgpAddress(ali.CGPAddress.EnsureHostAndPortSpecified(icaAddress.Host, DefaultCGPPort));

                // The gateway reaches the VDA's ICA port on loopback. Example: original port
                // unspecified gives localhost:1494.
                addresses.CgpToIca = new ServiceAddress(localhost, icaAddress.Port).EnsurePortSpecified(DefaultICAPort);
                ali.CGPAddress = null;
            }

            return addresses;
        }

        /// <summary>
        /// Points SSL at the gateway and requests a ticket that replaces ServerAddress; UDP fields
        /// are not touched here.
        /// </summary>
        private void UpdateAddressInfoForGateway(AppLaunchInfo ali, GatewayState gateway, Addresses addresses)
        {
            bool sessionInUse = gateway.EnableSessionReliability;
            bool twoTicketsInUse = gateway.UseTwoTickets;

            // A relay that was already active is passed on in the ticket data rather than dropped.
            ServiceAddress prevSslRelay = ali.SSLEnabled ? ali.SSLAddress : null;
            ali.SSLEnabled = true;
            // The gateway's SSL proxy port is used when it has one, and 443 when it does not.
            ali.SSLAddress = new ServiceAddress(gateway.SSLProxyHost.Host, gateway.SSLProxyHost.Port ?? 443);
            ali.SSLConnectionMode = globalConf.RequestClientSSLMode;

            // Without session reliability, CGP is switched off for the client; the CGP addresses
            // in the ticket data are still sent as prepared.
            if (!sessionInUse)
            {
                ali.CGPEnabled = false;
                ali.CGPAddress = null;
            }

            WingTraceHelper.LaunchTracer.WriteVerbose("Requesting service address ticket for:\nica: {0}\n, cgp: {1}\ncgpToIca: {2}\nsslRelay: {3}", addresses.GatewayToIca, addresses.GatewayToCgp, addresses.CgpToIca, prevSslRelay);

            var data = new STATicketData()
            {
                IcaServerAddress = addresses.GatewayToIca,
                CgpServerAddress = addresses.GatewayToCgp,
                CgpIcaServerAddress = addresses.CgpToIca,
                SslRelayAddress = prevSslRelay,
                Token = ali.AccessToken,
                ApplicationName = ali.InternalName,
                UseSessionReliability = sessionInUse,
                UseTwoTickets = twoTicketsInUse,
                RendezvousEnabled = ali.RendezvousEnabled
            };
            ali.ServerAddress = gateway.StaClient.GetTicket(data);
        }

        /// <summary>
        /// Holds the gateway-side addresses for one ticket. GatewayToCgp and CgpToIca stay null
        /// when CGP was disabled or had no address.
        /// </summary>
        public class Addresses
        {
            public ServiceAddress GatewayToIca { get; set; }
            public ServiceAddress GatewayToCgp { get; set; }
            public ServiceAddress CgpToIca { get; set; }
        }
    }
}
