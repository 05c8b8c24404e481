/*
 * Builds a WCF binding for an endpoint from its URI scheme, authentication mode, WS-Security flag,
 * optional transfer mode and optional port-sharing flag. GetBinding dispatches on the scheme to
 * one private factory per transport. Each factory maps the authentication mode to a security mode
 * and a client credential type, and throws ConfigurationErrorsException for combinations it does
 * not serve. Most factories apply a given transfer mode together with the largest allowed
 * received-message size. An unrecognised scheme yields null, so callers must handle a missing
 * binding.
 */
using System;
using System.Configuration;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Obrotro.DeliveryServices.Wcf.Configuration.Helpers;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;
using Obrotro.DeliveryServices.Wcf.Configuration.Properties;

namespace Obrotro.DeliveryServices.Wcf.Configuration
{
    /// <summary>
    /// Creates a Wcf binding out of the Wcf Uri scheme and authentication mode
    /// </summary>
    public static class BindingUtil
    {
        /// <summary>
        /// Gets a WCF Binding based on the Uri scheme and authentication mode
        /// </summary>
        /// <param name="endpointUri">Endpoint Uri</param>
        /// <param name="mode">Authentication Mode</param>
        /// <param name="wsSecurityEnabled">WS Security enabled</param>
        /// <param name="transferMode">WCF transfer mode</param>
        /// <param name="portSharingEnabled">Value indicating whether port sharing is enabled</param>
        ///  <returns>A WCF Binding</returns>
        public static Binding GetBinding(Uri endpointUri, AuthenticationMode mode, bool wsSecurityEnabled, TransferMode? transferMode, bool? portSharingEnabled)
        {
            if (wsSecurityEnabled && (endpointUri.Scheme == Uri.UriSchemeHttp) && (endpointUri.Scheme == Uri.UriSchemeHttps))
            {
                throw new ArgumentException(endpointUri.Scheme);
            }

            // Uri.Scheme is always lowercase, so comparing it with the lowercase scheme constants
            // also matches a URI written with an uppercase scheme.
            if (endpointUri.Scheme == Uri.UriSchemeNetPipe)
            {
                return GetNamedPipeBinding(mode, transferMode);
            }
            if (endpointUri.Scheme == Uri.UriSchemeHttps)
            {
                // For https, WS-Security selects a WSHttpBinding with transport security, which
                // ignores transferMode; otherwise a BasicHttpBinding with transport security is
                // used.
                return wsSecurityEnabled ? GetWsHttpBinding(mode, true) : GetHttpsBinding(mode, transferMode);
            }
            if (endpointUri.Scheme == Uri.UriSchemeNetTcp)
            {
                // A missing port-sharing flag counts as enabled, so both null and true turn
                // sharing on and only an explicit false turns it off.
                return GetNetTcpBinding(mode, transferMode, !portSharingEnabled.HasValue || portSharingEnabled.Value);
            }
            if (endpointUri.Scheme == Uri.UriSchemeHttp)
            {
                return wsSecurityEnabled ? GetWsHttpBinding(mode, false) : GetHttpBinding(mode, transferMode);
            }
			// net.p2p has no Uri scheme constant, so it is compared as a literal. Peer bindings
			// take the URI port instead of a transfer mode, and passing any transfer mode throws
			// ArgumentException.
			if (endpointUri.Scheme == "net.p2p")
            {
                if (transferMode != null)
                {
                    throw new ArgumentException("transferMode not supported for binding net.p2p");
                }
                return GetP2PBinding(mode, endpointUri.Port);
            }
            // Any other scheme, such as ftp or file, returns null rather than throwing.
            return null;
        }

        /// <summary>
        /// Gets a WCF Binding based on the Uri scheme and authentication mode
        /// </summary>
        /// <param name="endpointUri">Endpoint Uri</param>
        /// <param name="mode">Authentication Mode</param>
        /// <param name="transferMode">WCF transfer mode</param>
        /// <param name="portSharingEnabled">Value indicating whether port sharing is enabled</param>
        ///  <returns>A WCF Binding</returns>
        public static Binding GetBinding(Uri endpointUri, AuthenticationMode mode, TransferMode? transferMode, bool? portSharingEnabled)
        {
            // Convenience overload that always turns WS-Security off.
            return GetBinding(endpointUri, mode, false, transferMode, portSharingEnabled);
        }

        /// <summary>
        /// Named pipes support only windows, which maps to transport security, and none;
        /// certificate mode throws.
        /// </summary>
        private static Binding GetNamedPipeBinding(AuthenticationMode mode, TransferMode? transferMode)
        {
            if (mode == AuthenticationMode.certificate)
            {
                WcfConfigurationTracer.Tracer.WriteError("[GetNamedPipeBinding] Authentication mode: certificate is not allowed for named pipes");
                throw new ConfigurationErrorsException(Resources.CertificateNotValidForNamedPipes);
            }
            else
            {
                WcfConfigurationTracer.Tracer.WriteVerbose("[GetNamedPipeBinding] Creating named pipe binding with authentication mode: {0}", mode);

                var securityMode = mode == AuthenticationMode.windows
                                       ? NetNamedPipeSecurityMode.Transport
                                       : NetNamedPipeSecurityMode.None;
                var namedPipeBinding = new NetNamedPipeBinding(securityMode);
                if (transferMode != null)
                {
                    namedPipeBinding.TransferMode = transferMode.Value;
                    // A transfer mode such as Streamed is always paired with raising
                    // MaxReceivedMessageSize to int.MaxValue, so large messages are not rejected
                    // by the smaller default limit.
                    namedPipeBinding.MaxReceivedMessageSize = int.MaxValue;
                }
                return namedPipeBinding;
            }
        }

        /// <summary>
        /// HTTPS always uses transport security. The authentication mode only picks the client
        /// credential type, and none keeps the binding's default credential type.
        /// </summary>
        private static Binding GetHttpsBinding(AuthenticationMode mode, TransferMode? transferMode)
        {
            WcfConfigurationTracer.Tracer.WriteVerbose("[GetHttpsBinding] Creating https binding with authentication mode: {0}", mode);

            var binding = new BasicHttpBinding(BasicHttpSecurityMode.Transport);
            if (transferMode != null)
            {
                binding.TransferMode = transferMode.Value;
                binding.MaxReceivedMessageSize = int.MaxValue;
            }
            if (mode == AuthenticationMode.none)
            {
                return binding;
            }
            // Any mode other than windows here is certificate, because none already returned
            // above.
            binding.Security.Transport.ClientCredentialType = mode == AuthenticationMode.windows
                                                                  ? HttpClientCredentialType.Windows 
                                                                  : HttpClientCredentialType.Certificate;
            return binding;
        }


        /// <summary>
        /// Plain HTTP rejects certificate mode. Mode none gives an unsecured binding, and windows
        /// sends Windows credentials over the unencrypted transport using TransportCredentialOnly.
        /// </summary>
        private static Binding GetHttpBinding(AuthenticationMode mode, TransferMode? transferMode)
        {
            if (mode == AuthenticationMode.certificate)
            {
                
                WcfConfigurationTracer.Tracer.WriteError("[GetHttpBinding] Authentication mode: certificate is not allowed for http"); 
                throw new ConfigurationErrorsException(Resources.CertificateNotValidForHttp);
            }
            else
            {
                WcfConfigurationTracer.Tracer.WriteVerbose("[GetHttpBinding] Creating http binding with authentication mode: {0}", mode);

                if (mode == AuthenticationMode.none)
                {
                    // This early return means a requested transfer mode is not applied to the
                    // unauthenticated HTTP binding.
                    return new BasicHttpBinding(BasicHttpSecurityMode.None);
                }
                var binding = new BasicHttpBinding(BasicHttpSecurityMode.TransportCredentialOnly);
                if (transferMode != null)
                {
                    binding.TransferMode = transferMode.Value;
                    binding.MaxReceivedMessageSize = int.MaxValue;
                }
                if (mode == AuthenticationMode.windows)
                {
                    binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Windows;
                    binding.Security.Message.ClientCredentialType = BasicHttpMessageCredentialType.UserName;
                }
                return binding;
            }
        }

        /// <summary>
        /// transportSecurity is true for https and false for http; in the http case the credentials
        /// travel inside the secured messages instead of the transport.
        /// </summary>
        private static Binding GetWsHttpBinding(AuthenticationMode mode, bool transportSecurity)
        {
            WcfConfigurationTracer.Tracer.WriteVerbose("[GetWsHttpBinding] Creating net wshttp binding with authentication mode: {0}", mode);

            if (mode == AuthenticationMode.none)
            {
                return new WSHttpBinding(SecurityMode.None);
            }

            var binding = transportSecurity ? new WSHttpBinding(SecurityMode.Transport) : new WSHttpBinding(SecurityMode.Message);

            if (mode == AuthenticationMode.windows)
            {
                binding.Security.Message.ClientCredentialType = MessageCredentialType.Windows;
            }
            if (mode == AuthenticationMode.certificate)
            {
                binding.Security.Message.ClientCredentialType = MessageCredentialType.Certificate;
                // With certificate credentials both flags are off, so each message carries the
                // client certificate directly instead of first negotiating the service credential
                // or a security session.
                binding.Security.Message.NegotiateServiceCredential = false;
                binding.Security.Message.EstablishSecurityContext = false;
            }
            return binding;

        }

        /// <summary>
        /// This is the only binding that takes the port-sharing flag, and it is applied on both the
        /// unsecured and the secured path.
        /// </summary>
        private static Binding GetNetTcpBinding(AuthenticationMode mode, TransferMode? transferMode, bool portSharingEnabled)
        {
            WcfConfigurationTracer.Tracer.WriteVerbose("[GetNetTcpBinding] Creating net tcp binding with authentication mode: {0}", mode);

            if (mode == AuthenticationMode.none)
            {
                // The unsecured path returns before transferMode is read, so that binding keeps
                // its default transfer mode and message size.
                var netTcpBinding = new NetTcpBinding(SecurityMode.None);
                netTcpBinding.PortSharingEnabled = portSharingEnabled;
                return netTcpBinding;
            }
            var binding = new NetTcpBinding(SecurityMode.Transport);
            binding.PortSharingEnabled = portSharingEnabled;
            if (transferMode != null)
            {
                binding.TransferMode = transferMode.Value;
                binding.MaxReceivedMessageSize = int.MaxValue;
            }
            if (mode == AuthenticationMode.windows)
            {
                binding.Security.Transport.ClientCredentialType = TcpClientCredentialType.Windows;
                binding.Security.Message.ClientCredentialType = MessageCredentialType.Windows;
            }
            else
            {
                // Every mode other than none and windows reaches here, and the client then
                // authenticates with a certificate at the transport level.
                binding.Security.Transport.ClientCredentialType = TcpClientCredentialType.Certificate;
                binding.Security.Message.ClientCredentialType = MessageCredentialType.UserName;
            }
            return binding;
        }


        /// <summary>
        /// Peer bindings support certificate, which uses transport security with message
        /// credentials and a certificate at the transport, and none; windows throws.
        /// </summary>
        private static Binding GetP2PBinding(AuthenticationMode mode, int port)
        {
            if (mode == AuthenticationMode.windows)
            {
                WcfConfigurationTracer.Tracer.WriteError("[GetP2PBinding] Authentication mode: windows is not allowed for net.p2p"); 
                throw new ConfigurationErrorsException(Resources.WindowsNotValidForP2P);
            }
            else
            {
                WcfConfigurationTracer.Tracer.WriteVerbose("[GetP2PBinding] Creating net peer binding with authentication mode: {0}", mode);
                var binding = new System.ServiceModel.NetPeerTcpBinding();
                if (mode == AuthenticationMode.certificate)
                {
                    binding.Security.Mode = SecurityMode.TransportWithMessageCredential;
                    binding.Security.Transport.CredentialType = PeerTransportCredentialType.Certificate;
                }
                else
                {
                    binding.Security.Mode = SecurityMode.None;
                }

                // Uri.Port is -1 when the URI gives no port, because net.p2p has no default port.
                // Both -1 and 0 leave the binding's own default port, values outside -1..65535
                // throw, and a URI with port 8089 sets Port to 8089.
                if (port < -1 || port > 65535)
                {
                    WcfConfigurationTracer.Tracer.WriteVerbose("[GetP2PBinding] Peer binding port invalid: {0}", port);
                    throw new ArgumentOutOfRangeException(string.Format(Resources.PortNotValidForP2P, port));
                }
                if (port > 0)
                {
                    binding.Port = port;
                }

                return binding;
            }
        }
    }
}
