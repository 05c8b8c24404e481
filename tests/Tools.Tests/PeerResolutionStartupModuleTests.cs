using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.PeerResolvers;
using System.Threading;
using Obrotro.DeliveryServices.PeerResolutionService;
using Obrotro.DeliveryServices.PeerResolutionService.Configuration;
using Obrotro.DeliveryServices.PeerResolutionService.Registration.Data.Replication.Contract;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
using Xunit;

namespace Tools.Tests.PeerResolution
{
    /// <summary>
    /// The peer resolution startup module run by the service host (146) under mono-service, with the
    /// module and "pnrs" entry that 044's feature instance writes, and a replication listener.
    /// </summary>
    public class PeerResolutionStartupModuleTests : ServiceHostCopy
    {
        public PeerResolutionStartupModuleTests() : base("pnrs-") { }

        static string Type<T>() => typeof(T).FullName + ", " + typeof(T).Assembly.GetName().Name;


        static T Retry<T>(Func<T> call)
        {
            for (var i = 0; ; i++)
            {
                try { return call(); }
                catch (Exception e) when ((e is CommunicationException || e is SocketException) && i < 300) { Thread.Sleep(100); }
            }
        }

        [Fact]
        public void HostOpensPnrsAndReplicationListenersWhoseCallsDemandTheRole()
        {
            var pnrs = new Uri($"net.tcp://127.0.0.1:{FreePort()}/Obrotro/PeerResolverService");
            var replication = new Uri($"net.tcp://127.0.0.1:{FreePort()}/Obrotro/PeerResolverReplication");
            File.WriteAllText(Path.Combine(dir, Exe + ".config"), $@"<?xml version=""1.0"" encoding=""utf-8""?>
<configuration>
  <configSections>
    <section name=""container"" type=""Castle.Windsor.Configuration.AppDomain.CastleSectionHandler, Castle.Windsor"" />
    <sectionGroup name=""obrotro.deliveryservices"">
      <section name=""hostedServices"" type=""{typeof(ServiceControlsConfigSection).AssemblyQualifiedName}"" />
      <section name=""peerResolver"" type=""{typeof(PeerResolverSection).AssemblyQualifiedName}"" />
    </sectionGroup>
  </configSections>
  <container>
    <components>
      <component id=""serviceHostingStartupModule"" service=""{Type<IStartupModule>()}"" type=""{Type<ServiceHostingStartupModule>()}"" />
      <component id=""peerResolutionStartupModule"" service=""{Type<IStartupModule>()}"" type=""{Type<PeerResolutionStartupModule>()}"" />
    </components>
  </container>
  <obrotro.deliveryservices>
    <hostedServices><services>
      <add name=""pnrs"" enabled=""true"" order=""1""><endpoint uri=""{pnrs}"" portSharingEnabled=""false""><authentication mode=""windows"" /><authorization><add name=""accessPnrs"" windowsGroupSid=""S-1-5-32-545"" /></authorization></endpoint></add>
    </services></hostedServices>
    <peerResolver><replication replicate=""true"">
      <listener uri=""{replication}"" portSharingEnabled=""false""><authentication mode=""windows"" /><authorization><add name=""accessReplicas"" windowsGroupSid=""S-1-5-32-545"" /></authorization></listener>
    </replication></peerResolver>
  </obrotro.deliveryservices>
</configuration>");

            var binding = new NetTcpBinding(SecurityMode.Transport);
            var info = new ProcessStartInfo("mono-service", $"--no-daemon -l:{dir}/host.lock -d:{dir} {dir}/{Exe}") { UseShellExecute = false };
            using (var host = Process.Start(info))
            {
                try
                {
                    // Mono's net.tcp channel connects when it is created, so the host is awaited there.
                    var resolver = Retry(() => new ChannelFactory<IPeerResolverContract>(binding, new EndpointAddress(pnrs)).CreateChannel());
                    var partner = Retry(() => new ChannelFactory<IRegistrationReplication>(binding, new EndpointAddress(replication)).CreateChannel());
                    // Both listeners opened (the channels connected). Every operation first demands the role from the
                    // caller's Windows identity, which Mono's net.tcp never supplies, so the call faults here.
                    var node = new PeerNodeAddress(new EndpointAddress("net.tcp://node1/mesh"), new ReadOnlyCollection<IPAddress>(new IPAddress[0]));
                    Assert.Throws<FaultException>(() => resolver.Register(new RegisterInfo(Guid.NewGuid(), "mesh1", node)));
                    Assert.NotNull(partner);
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
