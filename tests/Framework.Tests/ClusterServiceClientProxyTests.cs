using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using Obrotro.DeliveryServices.ClusterService.ClientProxy;
using Obrotro.DeliveryServices.ClusterService.Contract;
using Obrotro.DeliveryServices.Framework.Utilities;
using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;
using Xunit;

namespace Framework.Tests.ClusterService
{
    // The server group join client proxies (factory and wrappers), against an in-process service on a free port.
    public class ClusterServiceClientProxyTests : IDisposable
    {
        readonly int port;
        readonly ServiceHost host;

        public ClusterServiceClientProxyTests()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            host = new ServiceHost(new Service());
            var binding = new NetTcpBinding(SecurityMode.None) { PortSharingEnabled = false };
            host.AddServiceEndpoint(typeof(IClusterJoin), binding, $"net.tcp://127.0.0.1:{port}/cluster");
            host.AddServiceEndpoint(typeof(IClusterJoinLocal), binding, $"net.tcp://127.0.0.1:{port}/local");
            host.Open();
        }

        public void Dispose() => host.Close();

        [Fact]
        public void FactoryProxyCallsTheNamedHostOnTheServicePort()
        {
            var factory = new ClientProxyFactory { RemoteServiceUri = new Uri($"net.tcp://authorizer.example.com:{port}/cluster") };
            var proxy = factory.CreateProxyInstance("127.0.0.1", TimeSpan.FromSeconds(30));

            var response = proxy.DoAuthorization(new ClusterAuthorizationRequest("1234", new ServerInfo("JOINER", "joiner.example.com")));

            Assert.Equal(ClusterJoinStatus.JoinAuthorized, response.Status);
            Assert.Equal("code for JOINER/joiner.example.com/1234", response.SecurityCode);
        }

        [Fact]
        public void ServiceFaultsBecomeClusterExceptions()
        {
            var proxy = new ClientProxyFactory { RemoteServiceUri = new Uri($"net.tcp://x:{port}/cluster") }.CreateProxyInstance("127.0.0.1", TimeSpan.FromSeconds(30));

            var ex = Assert.Throws<ClusterException>(() => proxy.GetClusterDetails(new ClusterDetailsRequest("bad", new ServerInfo("J", "j"))));
            Assert.Equal("Failed to get the cluster details.", ex.Message);
            Assert.IsAssignableFrom<FaultException>(ex.InnerException);
        }

        [Fact]
        public void LocalWrapperCallsTheLocalService()
        {
            var local = new ClusterJoinLocalClientProxyWrapper(new ClientEndpointBase
            {
                AuthenticationMode = AuthenticationMode.none,
                PortSharingEnabled = false,
                OpenTimeout = TimeSpan.FromSeconds(30),
                CloseTimeout = TimeSpan.FromSeconds(30),
                SendTimeout = TimeSpan.FromSeconds(30),
                Uri = new Uri($"net.tcp://127.0.0.1:{port}/local")
            });

            var started = local.StartJoinCluster(new ClusterJoinRequest { Authorizer = new ServerInfo("AUTH", "auth.example.com"), Joiner = new ServerInfo("JOINER", "joiner.example.com"), Passcode = "p" });

            Assert.Equal(ClusterJoinStatus.JoinProcessing, started.Status);
            Assert.Equal("AUTH auth.example.com JOINER joiner.example.com p", started.StatusMessage);
            Assert.Equal("9999", local.GetPasscode().Passcode);
        }

        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
        public class Service : IClusterJoin, IClusterJoinLocal
        {
            public ClusterAuthorizationResponse DoAuthorization(ClusterAuthorizationRequest r) =>
                new ClusterAuthorizationResponse { Status = ClusterJoinStatus.JoinAuthorized, SecurityCode = $"code for {r.Joiner.MachineName}/{r.Joiner.Hostname}/{r.Passcode}" };

            public ClusterDetailsResponse GetClusterDetails(ClusterDetailsRequest r) => throw new FaultException("refused");
            public ClusterConfirmResponse ConfirmJoinerSetup(ClusterConfirmRequest r) => throw new NotImplementedException();
            public ClusterResponse ConfirmSetupComplete(ClusterCompleteRequest r) => throw new NotImplementedException();

            public ClusterResponse StartJoinCluster(ClusterJoinRequest r) =>
                new ClusterJoinResponse { Status = ClusterJoinStatus.JoinProcessing, StatusMessage = $"{r.Authorizer.MachineName} {r.Authorizer.Hostname} {r.Joiner.MachineName} {r.Joiner.Hostname} {r.Passcode}" };

            public ClusterJoinResponse GetJoinStatus() => throw new NotImplementedException();
            public ClusterPasscodeResponse GetPasscode() => new ClusterPasscodeResponse { Passcode = "9999" };
        }
    }
}
