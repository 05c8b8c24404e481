using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Net;

namespace Obrotro.Authentication.UserCredentialServices
{
    /// <summary>
    /// Builds opened WCF channel factories. The caller owns each factory and must close or dispose
    /// it.
    /// </summary>
    public class SecureConnection
    {
        // The default maximum size of buffers and other objects when using the HTTP transport is 65536 bytes. 
        // The default version 200Mb maximum is more than sufficient to deal with desktops with massive amounts of RAM.
        private const int MaxBufferSize = 200 * 1024 * 1024; 

        /// <summary>
        /// The endpoint is resolved relative to rootUri. It is authenticated by Kerberos against
        /// SPN "HOST/&lt;host&gt;", and NTLM is turned off, so the server's host name has to match
        /// a registered SPN.
        /// </summary>
        public static ChannelFactory<T> GetChannelConnection<T>(Uri rootUri, string endpoint, NetworkCredential credentials = null)
        {
            // Need an SPN identity based on the host of rootUri
            var spnEndpointIdentity = EndpointIdentity.CreateSpnIdentity("HOST/" + rootUri.Host);
            // Then, attach this on to the end of the rootUri to make an endpoint
            var endpointAddress = new EndpointAddress(new Uri(rootUri, endpoint), spnEndpointIdentity, new AddressHeaderCollection());

            // Here's the magic.  We're going to manipulate the CustomBinding that gets generated behind the scenes, for some protocol
            var endpointBinding = new CustomBinding(new WSHttpBinding(SecurityMode.Message));

            // Changing the HttpTransport to have larger buffers and a higher maximum size.
            endpointBinding.Elements.Find<HttpTransportBindingElement>().MaxReceivedMessageSize = MaxBufferSize;
            // Setting only MaxReceivedMessageSize is not enough; the transport needs the buffer
            // size to match it, and the pool size is set to the same limit.
            endpointBinding.Elements.Find<HttpTransportBindingElement>().MaxBufferSize = MaxBufferSize;
            endpointBinding.Elements.Find<HttpTransportBindingElement>().MaxBufferPoolSize = MaxBufferSize;
            // The send timeout comes from the policy Timeout value, in seconds (60 by default).
            endpointBinding.SendTimeout = new TimeSpan(0, 0, Configuration.GetWcfTimeoutSeconds());
            // Do a Channel Factory, that's how you do client/server WCF stuff
            var scf = new ChannelFactory<T>(new ServiceEndpoint(ContractDescription.GetContract(typeof(T)), endpointBinding, endpointAddress));

            scf.Credentials.SupportInteractive = false;
            scf.Credentials.Windows.AllowNtlm = false;

            if (credentials != null)
                scf.Credentials.Windows.ClientCredential = credentials;

            // Opening here means a binding or address error is thrown to the caller at once, not
            // on the first call.
            scf.Open();

            return scf;
        }

        public static ChannelFactory<T> GetRemoteOrLocalChannelConnection<T>(string address, string endpoint, NetworkCredential credentials = null)
        {
            if (IsLocalhost(address))
                return GetLocalHostChannelConnection<T>(endpoint, credentials);
            else
                return GetChannelConnection<T>(BuildServiceRootUri(address), endpoint, credentials);
        }

        private static ChannelFactory<T> GetLocalHostChannelConnection<T>(string endpoint, NetworkCredential credentials = null)
        {
            // Define the named pipes binding, if we can use the same security as this binding then that is probably
            // the best option.
            var namedPipeBinding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.Transport);
            // Use newly defined binding and a new endpoint
            var endpointAddress = new EndpointAddress(BuildLocalhostServiceUri(endpoint));
            // Do a Channel Factory, that's how you do client/server WCF stuff
            var scf = new ChannelFactory<T>(new ServiceEndpoint(ContractDescription.GetContract(typeof(T)), namedPipeBinding, endpointAddress));

            // Negotiate Stream Security Settings
            scf.Credentials.SupportInteractive = false;
            // NTLM is allowed here but not on the HTTP path; on the local machine there is no SPN
            // to target for Kerberos.
            scf.Credentials.Windows.AllowNtlm = true;

            if (credentials != null)
                scf.Credentials.Windows.ClientCredential = credentials;

            // Will now attempt to connect to the local service
            scf.Open();

            return scf;
        }

        public static bool IsLocalhost(string hostname)
        {
            return "localhost".Equals(hostname, StringComparison.InvariantCultureIgnoreCase);
        }


        public static Uri BuildLocalhostServiceUri(string path)
        {
            return new UriBuilder
            {
                Scheme = "net.pipe",
                Host = "localhost",
                Path = path
            }.Uri;
        }

        public static Uri BuildServiceRootUri(string addressAndOptionalPort)
        {
            return new Uri("http://" + addressAndOptionalPort);
        }
    }
}
