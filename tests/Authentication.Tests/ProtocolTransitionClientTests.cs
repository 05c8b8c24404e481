namespace Authentication.Tests.ProtocolTransitionClient
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.ServiceModel;
    using Obrotro.DeliveryServices.ProtocolTransition.Client;
    using Obrotro.DeliveryServices.ProtocolTransition.Contract;
    using Xunit;

    /// <summary>Protocol transition service the proxy talks to in these tests; faults a set number of calls first.</summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class FakeProtocolTransitionService : IProtocolTransitionService
    {
        public int FaultsLeft;
        public int Calls;
        public string LastUpn;
        public byte[] LastCertificate;
        public uint LastProcessId;

        public IntPtr DoTransitionFromUPN(string upn, uint callerProcessId)
        {
            LastUpn = upn;
            return Answer(callerProcessId);
        }

        public IntPtr DoTransitionFromCertificate(byte[] certificate, uint callerProcessId)
        {
            LastCertificate = certificate;
            return Answer(callerProcessId);
        }

        private IntPtr Answer(uint callerProcessId)
        {
            Calls++;
            LastProcessId = callerProcessId;
            if (FaultsLeft > 0)
            {
                FaultsLeft--;
                throw new FaultException("logon failed");
            }

            return new IntPtr(1234);
        }
    }

    public class ProtocolTransitionClientProxyTests : IDisposable
    {
        private readonly FakeProtocolTransitionService service = new FakeProtocolTransitionService();
        private readonly ServiceHost host;
        private readonly Uri address;

        public ProtocolTransitionClientProxyTests()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            address = new Uri("http://127.0.0.1:" + port + "/pt");
            host = new ServiceHost(service, address);
            host.AddServiceEndpoint(typeof(IProtocolTransitionService), new BasicHttpBinding(), address);
            host.Open();
        }

        public void Dispose()
        {
            host.Close();
        }

        private ProtocolTransitionClientProxy CreateProxy()
        {
            return new ProtocolTransitionClientProxy(new BasicHttpBinding(), new EndpointAddress(address));
        }

        [Fact]
        public void TransitionFromUpnReturnsTheServiceHandle()
        {
            IntPtr handle = CreateProxy().DoTransitionFromUPN("alice@example.test", 42);

            Assert.Equal(new IntPtr(1234), handle);
            Assert.Equal("alice@example.test", service.LastUpn);
            Assert.Equal(42u, service.LastProcessId);
            Assert.Equal(1, service.Calls);
        }

        [Fact]
        public void TransitionFromCertificateIsRetriedAfterAFault()
        {
            service.FaultsLeft = 1;

            IntPtr handle = CreateProxy().DoTransitionFromCertificate(new byte[] { 1, 2, 3 }, 7);

            Assert.Equal(new IntPtr(1234), handle);
            Assert.Equal(new byte[] { 1, 2, 3 }, service.LastCertificate);
            Assert.Equal(2, service.Calls);
        }

        [Fact]
        public void TransitionGivesZeroHandleAfterTwoFailedAttempts()
        {
            service.FaultsLeft = 5;

            IntPtr handle = CreateProxy().DoTransitionFromUPN("bob@example.test", 7);

            Assert.Equal(IntPtr.Zero, handle);
            Assert.Equal(2, service.Calls);
        }
    }
}
