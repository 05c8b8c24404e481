using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy.Configuration;
using Obrotro.DeliveryServices.ConfigurationReplication.Configuration;
using Obrotro.DeliveryServices.ConfigurationReplication.Contract;
using Obrotro.DeliveryServices.ConfigurationReplication.WCF;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
using Xunit;

namespace Tools.Tests.ConfigurationReplication
{
    /// <summary>
    /// The configuration replication service (288) opened by its startup module in the service host (146) under
    /// mono-service, with the module and replicationService section that 032's feature instance writes.
    /// </summary>
    public class ConfigurationReplicationServiceTests : ServiceHostCopy
    {
        public ConfigurationReplicationServiceTests() : base("crs-") { }

        static string Type<T>() => typeof(T).FullName + ", " + typeof(T).Assembly.GetName().Name;

        [Fact]
        public void HostOpensTheReplicationServiceWhichRefusesCallersThatDoNotNameTheirHost()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var uri = new Uri($"net.tcp://127.0.0.1:{((IPEndPoint)l.LocalEndpoint).Port}/Obrotro/ConfigurationReplication");
            l.Stop();
            File.WriteAllText(Path.Combine(dir, Exe + ".config"), $@"<?xml version=""1.0"" encoding=""utf-8""?>
<configuration>
  <configSections>
    <section name=""container"" type=""Castle.Windsor.Configuration.AppDomain.CastleSectionHandler, Castle.Windsor"" />
    <sectionGroup name=""obrotro.deliveryservices"">
      <section name=""hostedServices"" type=""{typeof(ServiceControlsConfigSection).AssemblyQualifiedName}"" />
      <section name=""replicationService"" type=""{typeof(ConfigurationReplicationConfigSection).AssemblyQualifiedName}"" />
      <section name=""replicationServiceClient"" type=""{typeof(ConfigurationReplicationClientSettingsConfigurationSection).AssemblyQualifiedName}"" />
    </sectionGroup>
  </configSections>
  <container>
    <components>
      <component id=""serviceHostingStartupModule"" service=""{Type<IStartupModule>()}"" type=""{Type<ServiceHostingStartupModule>()}"" />
      <component id=""configurationReplicationStartupModule"" service=""{Type<IStartupModule>()}"" type=""{Type<ConfigurationReplicationStartupModule>()}"" />
    </components>
  </container>
  <obrotro.deliveryservices>
    <hostedServices><services /></hostedServices>
    <replicationService><endpoint uri=""{uri}"" portSharingEnabled=""false""><authentication mode=""none"" /></endpoint></replicationService>
    <replicationServiceClient><clientEndpoint uri=""{uri}"" authenticationMode=""none"" /></replicationServiceClient>
  </obrotro.deliveryservices>
</configuration>");

            var info = new ProcessStartInfo("mono-service", $"--no-daemon -l:{dir}/host.lock -d:{dir} {dir}/{Exe}") { UseShellExecute = false };
            using (var host = Process.Start(info))
            {
                try
                {
                    var factory = new ChannelFactory<IConfigurationReplication>(new NetTcpBinding(SecurityMode.None), new EndpointAddress(uri));
                    string version = null;
                    for (var i = 0; version == null; i++)
                    {
                        try { version = factory.CreateChannel().GetVersion(); }
                        catch (Exception e) when ((e is CommunicationException || e is SocketException) && i < 300) { Thread.Sleep(100); }
                    }

                    Assert.Equal(typeof(Obrotro.DeliveryServices.Framework.Abstractions.FrameworkControllerBase).Assembly.GetName().Version.ToString(), version);
                    // A caller that sends no DeliveryServicesHostname header can't be checked as a cluster member.
                    var fault = Assert.ThrowsAny<FaultException>(() => factory.CreateChannel().GetServiceState());
                    Assert.Contains("remote host name", fault.Message);

                    // An idle service lets a caller of this version on to the cluster membership check, whose read needs
                    // Windows PowerShell (033) and fails here.
                    var channel = factory.CreateChannel();
                    using (new OperationContextScope((IContextChannel)channel))
                    {
                        const string ns = "http://Obrotro/DeliveryServices/ConfigurationReplication/";
                        OperationContext.Current.OutgoingMessageHeaders.Add(MessageHeader.CreateHeader("DeliveryServicesHostname", ns, "member1"));
                        OperationContext.Current.OutgoingMessageHeaders.Add(MessageHeader.CreateHeader("DeliveryServicesVersion", ns, version));
                        fault = Assert.ThrowsAny<FaultException>(() => channel.StartUpdateAllServers());
                    }

                    Assert.DoesNotContain("Configuration Service is not available", fault.Message);
                }
                finally
                {
                    Process.Start("kill", host.Id.ToString()).WaitForExit();
                    host.WaitForExit(30000);
                }
            }
        }
    }
}
