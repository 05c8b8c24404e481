namespace Obrotro.DeliveryServices.ProtocolTransition.Client
{
    using System;
    using System.Diagnostics;
    using System.Security.Cryptography.X509Certificates;
    using System.Security.Principal;
    using System.ServiceModel;
    using Obrotro.DeliveryServices.ProtocolTransition.Client.Configuration.Data;
    using Obrotro.DeliveryServices.ProtocolTransition.Contract;
    using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;
    using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

    /// <summary>
    ///     Turns a certificate or a UPN into a Windows identity through the protocol transition service
    /// </summary>
    public class ProtocolTransitionClient : ClientProxyBase35<IProtocolTransitionClientSettings, IProtocolTransitionService>, IProtocolTransition
    {
        public ProtocolTransitionClient(IProtocolTransitionClientSettings clientSettings) : base(clientSettings)
        {
            if (clientSettings == null)
            {
                throw new ArgumentNullException("clientSettings");
            }
        }

        /// <summary>
        ///     Gets the identity of the user the certificate belongs to, or null if the service gives no logon
        /// </summary>
        public WindowsIdentity GetIdentity(X509Certificate2 certificate)
        {
            if (certificate == null)
            {
                throw new ArgumentNullException("certificate");
            }

            return Transition(proxy => proxy.DoTransitionFromCertificate(certificate.RawData, CallerProcessId), certificate.Subject);
        }

        /// <summary>
        ///     Gets the identity of the user with this UPN, or null if the service gives no logon
        /// </summary>
        public WindowsIdentity GetIdentity(string upn)
        {
            if (string.IsNullOrEmpty(upn))
            {
                throw new ArgumentNullException("upn");
            }

            return Transition(proxy => proxy.DoTransitionFromUPN(upn, CallerProcessId), upn);
        }

        protected override ClientBase<IProtocolTransitionService> CreateClient(IClientEndpoint endpoint)
        {
            return new ProtocolTransitionClientProxy(endpoint.GetBinding(), new EndpointAddress(endpoint.Uri));
        }

        private static uint CallerProcessId
        {
            get { return (uint)Process.GetCurrentProcess().Id; }
        }

        private WindowsIdentity Transition(Func<ProtocolTransitionClientProxy, IntPtr> call, string transitionData)
        {
            var proxy = (ProtocolTransitionClientProxy)GetClientProxy(ClientSettings.Endpoint);
            try
            {
                IntPtr handle = call(proxy);
                return handle == IntPtr.Zero ? null : new WindowsIdentity(handle);
            }
            catch (Exception e)
            {
                throw new ProtocolTransitionClientException("Protocol transition failed", e, transitionData);
            }
            finally
            {
                if (proxy.State == CommunicationState.Faulted)
                {
                    proxy.Abort();
                }
                else
                {
                    proxy.Close();
                }
            }
        }
    }
}
