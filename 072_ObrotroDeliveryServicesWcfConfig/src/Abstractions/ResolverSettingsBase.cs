/*
 * Peer resolver configuration for WCF peer-to-peer bindings, plus a static helper that copies it
 * onto a NetPeerTcpBinding. The settings carry a resolver mode and, for custom resolution, the
 * client endpoint of the resolver service. ApplyResolverSettings checks both arguments, then
 * either selects the built-in PNRP resolver or points the binding's custom resolver at that
 * endpoint's address and binding.
 */
using System;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.PeerResolvers;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;
using Obrotro.DeliveryServices.Wcf.Configuration.Helpers;

namespace Obrotro.DeliveryServices.Wcf.Configuration.Abstractions
{
    public class ResolverSettingsBase : IResolverSettings
    {
        public PeerResolverMode Mode { get; set; }

        public IClientEndpoint ClientEndpoint { get; set; }

        /// <summary>
        /// Applies the resolver settings to to <see cref="NetPeerTcpBinding"/>.
        /// </summary>
        /// <param name="binding">
        /// Binding to apply setting to.
        /// </param>
        /// <param name="resolverSettings">
        /// Resolver settings to apply.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// If <paramref name="binding"/> or <paramref name="resolverSettings"/> is <see langword="null"/>.
        /// </exception>
        public static void ApplyResolverSettings(NetPeerTcpBinding binding, IResolverSettings resolverSettings)
        {
            if (binding == null)
            {
                throw new ArgumentNullException("binding");
            }
            if (resolverSettings == null)
            {
                throw new ArgumentNullException("resolverSettings");
            }
            switch (resolverSettings.Mode)
            {
                // Auto is treated as Pnrp, so the binding is never left in Auto; a mode value
                // outside the three enum members leaves the binding's resolver untouched.
                case PeerResolverMode.Auto:
                case PeerResolverMode.Pnrp:
                    WcfConfigurationTracer.Tracer.WriteVerbose("[ApplyResolverSettings] Using built-in Pnrp Resolver");
                    binding.Resolver.Mode = PeerResolverMode.Pnrp;
                    break;
                case PeerResolverMode.Custom:
                    // Custom mode requires a non-null ClientEndpoint, whose Uri is first read here
                    // for the trace message.
                    WcfConfigurationTracer.Tracer.WriteVerbose(
                        "[ApplyResolverSettings] Custom Peer Resolver end-point: {0}", resolverSettings.ClientEndpoint.Uri);
                    binding.Resolver.Mode = PeerResolverMode.Custom;
                    // The expected identity is a DNS identity built from the local machine's host
                    // name.
                    binding.Resolver.Custom.Address = new EndpointAddress(
                        resolverSettings.ClientEndpoint.Uri,
                        EndpointIdentity.CreateDnsIdentity(Dns.GetHostName()));

                    // For a ClientEndpointBase this is the binding it caches, built from its
                    // settings on the first call.
                    binding.Resolver.Custom.Binding = resolverSettings.ClientEndpoint.GetBinding();
                    break;
            }
        }
    }
}
