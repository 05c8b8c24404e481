using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using Castle.DynamicProxy;
using Microsoft.Practices.Unity;
using Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.ClusterService.ClientProxy;
using Obrotro.DeliveryServices.ClusterService.Contract;
using Obrotro.DeliveryServices.ClusterService.Service;
using Obrotro.DeliveryServices.Framework.Abstractions;
using Obrotro.DeliveryServices.Framework.Utilities;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
using Xunit;

namespace Tools.Tests.ClusterService
{
    /// <summary>
    /// The server group join service (029): both startup modules run by the service host (146) under
    /// mono-service, called through the cluster client proxies (125).
    /// </summary>
    public class ClusterJoinServiceHostTests : ServiceHostCopy
    {
        public ClusterJoinServiceHostTests() : base("cluster-") { }

        static string Type<T>() => typeof(T).FullName + ", " + typeof(T).Assembly.GetName().Name;


        [Fact]
        public void HostOpensBothEndpoints_LocalGivesThePasscode_RemoteChecksPasscodeAndVersion()
        {
            string remote = $"net.tcp://127.0.0.1:{FreePort()}/Obrotro/ClusterService", local = $"net.tcp://127.0.0.1:{FreePort()}/Obrotro/ClusterServiceLocal";
            File.WriteAllText(Path.Combine(dir, Exe + ".config"), $@"<?xml version=""1.0"" encoding=""utf-8""?>
<configuration>
  <configSections>
    <section name=""container"" type=""Castle.Windsor.Configuration.AppDomain.CastleSectionHandler, Castle.Windsor"" />
    <sectionGroup name=""obrotro.deliveryservices"">
      <section name=""hostedServices"" type=""{typeof(ServiceControlsConfigSection).AssemblyQualifiedName}"" />
    </sectionGroup>
  </configSections>
  <container>
    <components>
      <component id=""serviceHostingStartupModule"" service=""{Type<IStartupModule>()}"" type=""{Type<ServiceHostingStartupModule>()}"" />
      <component id=""clusterJoinServiceStartupModule"" service=""{Type<IStartupModule>()}"" type=""{Type<RemoteServiceStartupModule>()}"" />
      <component id=""clusterJoinServiceLocalStartupModule"" service=""{Type<IStartupModule>()}"" type=""{Type<LocalServiceStartupModule>()}"" />
    </components>
  </container>
  <obrotro.deliveryservices>
    <hostedServices><services>
      <add name=""clusterJoinService"" enabled=""true"" order=""1""><endpoint uri=""{remote}"" portSharingEnabled=""false""><authentication mode=""none"" /></endpoint></add>
      <add name=""clusterJoinServiceLocal"" enabled=""true"" order=""2""><endpoint uri=""{local}"" portSharingEnabled=""false""><authentication mode=""none"" /></endpoint></add>
    </services></hostedServices>
  </obrotro.deliveryservices>
</configuration>");

            var info = new ProcessStartInfo("mono-service", $"--no-daemon -l:{dir}/host.lock -d:{dir} {dir}/{Exe}") { UseShellExecute = false };
            using (var host = Process.Start(info))
            {
                try
                {
                    var passcode = Call<IClusterJoinLocal, ClusterPasscodeResponse>(local, FrameworkControllerBase.FrameworkVersion, c => c.GetPasscode(), 300);
                    Assert.Equal(ClusterJoinStatus.JoinOk, passcode.Status);
                    Assert.Equal(8, passcode.Passcode.Length);

                    var joiner = new ServerInfo("JOINER", "joiner.example.com");
                    var wrong = passcode.Passcode == "AAAAAAAA" ? "BBBBBBBB" : "AAAAAAAA";
                    var refused = Call<IClusterJoin, ClusterAuthorizationResponse>(remote, FrameworkControllerBase.FrameworkVersion, c => c.DoAuthorization(new ClusterAuthorizationRequest(wrong, joiner)));
                    Assert.Equal(ClusterJoinStatus.JoinDisallowed, refused.Status);
                    Assert.Null(refused.SecurityCode);

                    var status = Call<IClusterJoinLocal, ClusterJoinResponse>(local, FrameworkControllerBase.FrameworkVersion, c => c.GetJoinStatus());
                    Assert.Equal(ClusterJoinStatus.JoinDisallowed, status.Status);
                    Assert.Equal("joiner.example.com", status.RemoteServer);

                    // A caller of another version is refused before its request is looked at.
                    Assert.ThrowsAny<FaultException>(() => Call<IClusterJoin, ClusterAuthorizationResponse>(remote, new Version(0, 0, 0, 1), c => c.DoAuthorization(new ClusterAuthorizationRequest(passcode.Passcode, joiner))));
                }
                finally
                {
                    Process.Start("kill", host.Id.ToString()).WaitForExit();
                    host.WaitForExit(30000);
                }
            }
        }

        /// <summary>
        /// Calls with the version header that the cluster client proxies (125) put on their address; Mono's WCF
        /// client does not send address headers, so the test adds it to the message.
        /// </summary>
        static TResult Call<TChannel, TResult>(string uri, Version version, Func<TChannel, TResult> call, int tries = 1)
        {
            var binding = new NetTcpBinding(SecurityMode.None) { PortSharingEnabled = false, SendTimeout = TimeSpan.FromSeconds(30) };
            for (var i = 1; ; i++)
            {
                var factory = new ChannelFactory<TChannel>(binding, uri);
                try
                {
                    var channel = factory.CreateChannel();
                    using (new OperationContextScope((IContextChannel)channel))
                    {
                        OperationContext.Current.OutgoingMessageHeaders.Add(MessageHeader.CreateHeader(Obrotro.DeliveryServices.ClusterService.Service.ServiceUtilities.VersionHeaderName, Obrotro.DeliveryServices.ClusterService.Service.ServiceUtilities.VersionHeaderNamespace, version.ToString()));
                        return call(channel);
                    }
                }
                catch (Exception e) when (i < tries && !(e is FaultException))
                {
                    Thread.Sleep(100);
                }
                finally
                {
                    factory.Abort();
                }
            }
        }
    }

    /// <summary>
    /// The authorizer's checks of a joiner's passcode and security code (ServiceController), over a server group
    /// whose members the test names.
    /// </summary>
    public class ClusterJoinAuthorizationTests
    {
        class Controller : ServiceController
        {
            public static void Idle() => Reset();
        }

        class Members : IInterceptor
        {
            public List<string> Names = new List<string>();
            public void Intercept(IInvocation invocation) => invocation.ReturnValue = invocation.Method.Name == "GetClusterMembersName" ? Names : null;
        }

        readonly Members members = new Members();
        readonly ServiceController controller;

        public ClusterJoinAuthorizationTests()
        {
            IoC.SetContainer(new UnityContainer());
            IoC.RegisterInstance(new ProxyGenerator().CreateInterfaceProxyWithoutTarget<IClusterConfigurationBL>(members));
            IoC.RegisterInstance(new ServiceHelper());
            IoC.RegisterInstance<IClientProxyFactory>(new ClientProxyFactory());
            Controller.Idle();
            controller = new ServiceController();
        }

        ClusterAuthorizationResponse Authorize(string passcode, string host = "joiner.example.com") =>
            controller.DoAuthorization(new ClusterAuthorizationRequest(passcode, new ServerInfo("JOINER", host)));

        [Fact]
        public void ThreeWrongPasscodesExpireTheJoin()
        {
            Assert.Equal(ClusterJoinStatus.JoinDisallowed, Authorize("WRONG123").Status);
            Assert.Equal(ClusterJoinStatus.JoinDisallowed, Authorize("WRONG123").Status);
            var last = Authorize("WRONG123");

            Assert.Equal(ClusterJoinStatus.JoinError, last.Status);
            Assert.Contains("three times", last.StatusMessage);
            Assert.Equal(ClusterJoinStatus.JoinError, Authorize(controller.GetPasscode().Passcode).Status);
        }

        [Fact]
        public void MatchingPasscodeAuthorizesANewMemberOnly_AndDetailsNeedItsSecurityCode()
        {
            members.Names.Add("member.example.com");
            var duplicate = Authorize(controller.GetPasscode().Passcode, "member.example.com");
            Assert.Equal(ClusterJoinStatus.JoinError, duplicate.Status);
            Assert.Contains("member.example.com", duplicate.StatusMessage);

            Controller.Idle();
            var authorized = Authorize(controller.GetPasscode().Passcode);
            Assert.Equal(ClusterJoinStatus.JoinAuthorized, authorized.Status);
            Assert.Equal(8, authorized.SecurityCode.Length);

            var details = controller.GetClusterDetails(new ClusterDetailsRequest(authorized.SecurityCode == "AAAAAAAA" ? "BBBBBBBB" : "AAAAAAAA", new ServerInfo("JOINER", "joiner.example.com")));
            Assert.Equal(ClusterJoinStatus.JoinError, details.Status);
            Assert.Null(details.ClusterAddress);
        }
    }
}
