using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using System.Xml;
using Obrotro.DeliveryServices.CredentialWallet.ClientProxy;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Configuration;
using Xunit;

namespace Framework.Tests.CredentialWalletService
{
    /// <summary>
    /// The credential wallet service (038): its startup module and WCF service run by the service host (146) on the
    /// configuration the wallet feature merges (CredentialWallet.merge.xml), called through the client proxy (034).
    /// </summary>
    public class CredentialWalletServiceTests : IDisposable
    {
        const string Exe = "Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.exe";
        readonly string dir = Path.Combine(Path.GetTempPath(), "wallet-" + Guid.NewGuid().ToString("N"));

        public CredentialWalletServiceTests()
        {
            Directory.CreateDirectory(dir);
            foreach (var file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory).Where(f => f.EndsWith(".dll") || f.EndsWith(".exe") || f.EndsWith(".config") || f.EndsWith(".xml")))
            {
                File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
            }
        }

        public void Dispose() => Directory.Delete(dir, true);

        [Fact]
        public void ServiceHostOpensTheWalletServiceWhoseCallsDemandItsRoles()
        {
            var config = Path.Combine(dir, Exe + ".config");
            new FeatureDeployment { Steps = new List<DeploymentStep> { new MergeConfigurationStep(Path.Combine(dir, "CredentialWallet.merge.xml"), config, false) } }.Execute();
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var uri = $"net.tcp://127.0.0.1:{((IPEndPoint)l.LocalEndpoint).Port}/Obrotro/CredentialWallet";
            l.Stop();
            // Mono's WCF has no named pipes: the endpoint moves to net.tcp on a free port.
            var xml = new XmlDocument();
            xml.Load(config);
            var endpoint = (XmlElement)xml.SelectSingleNode("/configuration/obrotro.deliveryservices/hostedServices/services/add[@name='credentialWalletService']/endpoint");
            endpoint.SetAttribute("uri", uri);
            endpoint.SetAttribute("portSharingEnabled", "false");
            xml.Save(config);

            var info = new ProcessStartInfo("mono-service", $"--no-daemon -l:{dir}/host.lock -d:{dir} {dir}/{Exe}") { UseShellExecute = false };
            using (var host = Process.Start(info))
            {
                try
                {
                    CredentialWalletServiceProxy proxy = null;
                    for (var i = 0; proxy == null; i++)
                    {
                        // Mono's net.tcp channel connects when it is opened, so the host is awaited there.
                        try
                        {
                            proxy = new CredentialWalletServiceProxy(new NetTcpBinding(SecurityMode.Transport), new EndpointAddress(uri));
                            proxy.Open();
                        }
                        catch (Exception e) when ((e is CommunicationException || e is SocketException) && i < 300) { proxy = null; Thread.Sleep(100); }
                    }

                    // The read and write roles are demanded of the caller's Windows identity, which Mono's net.tcp never supplies.
                    Assert.Throws<FaultException>(() => proxy.Store(new byte[] { 1, 2, 3 }, TimeSpan.FromMinutes(5)));
                    Assert.Throws<FaultException>(() => proxy.NumberOfEntries());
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
