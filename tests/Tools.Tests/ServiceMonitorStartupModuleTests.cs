using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
using Obrotro.DeliveryServices.ServiceMonitor.Configuration;
using Obrotro.DeliveryServices.ServiceMonitor.Service;
using Xunit;

namespace Tools.Tests.ServiceMonitor
{
    /// <summary>
    /// The service monitor's startup module run by the service host (146) under mono-service, with
    /// the host's configuration as 291's template writes it.
    /// </summary>
    public class ServiceMonitorStartupModuleTests : ServiceHostCopy
    {
        public ServiceMonitorStartupModuleTests() : base("svcmon-") { }

        static string Type<T>() => typeof(T).FullName + ", " + typeof(T).Assembly.GetName().Name;

        [Fact]
        public void HostOpensTheMonitorsStatusServiceAtItsConfiguredEndpoint()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            File.WriteAllText(Path.Combine(dir, Exe + ".config"), $@"<?xml version=""1.0"" encoding=""utf-8""?>
<configuration>
  <configSections>
    <section name=""container"" type=""Castle.Windsor.Configuration.AppDomain.CastleSectionHandler, Castle.Windsor"" />
    <sectionGroup name=""obrotro.deliveryservices"">
      <section name=""hostedServices"" type=""{typeof(ServiceControlsConfigSection).AssemblyQualifiedName}"" />
      <section name=""serviceMonitor"" type=""{typeof(ServiceMonitorSection).AssemblyQualifiedName}"" />
    </sectionGroup>
  </configSections>
  <container>
    <components>
      <component id=""serviceHostingStartupModule"" service=""{Type<IStartupModule>()}"" type=""{Type<ServiceHostingStartupModule>()}"" />
      <component id=""serviceMonitorStartupModule"" service=""{Type<IStartupModule>()}"" type=""{Type<ServiceMonitorStartupModule>()}"" />
    </components>
  </container>
  <obrotro.deliveryservices>
    <hostedServices><services>
      <add name=""serviceMonitorService"" enabled=""true"" order=""1""><endpoint uri=""http://127.0.0.1:{port}/StorefrontMonitor"" /></add>
    </services></hostedServices>
    <serviceMonitor><service name=""ObrotroServiceMonitor"" /></serviceMonitor>
  </obrotro.deliveryservices>
</configuration>");

            var info = new ProcessStartInfo("mono-service", $"--no-daemon -l:{dir}/host.lock -d:{dir} {dir}/{Exe}") { UseShellExecute = false };
            using (var host = Process.Start(info))
            {
                try
                {
                    string answer = null;
                    for (var i = 0; i < 300 && answer == null; i++)
                    {
                        try
                        {
                            answer = new WebClient().DownloadString($"http://127.0.0.1:{port}/StorefrontMonitor/GetSFServicesStatus");
                        }
                        catch (WebException)
                        {
                            Thread.Sleep(100);
                        }
                    }

                    // Mono has no service control manager (ServiceController.GetServices is not implemented), so
                    // the monitor logs the failed collection and reports no statuses.
                    Assert.Contains("<ArrayOfServiceStatus", answer);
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
