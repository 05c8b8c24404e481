using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text.RegularExpressions;
using System.Threading;
using Obrotro.DeliveryServices.ClusterService.ClientProxy;
using Obrotro.DeliveryServices.ClusterService.Contract;
using Obrotro.DeliveryServices.Framework.Abstractions;
using Obrotro.DeliveryServices.Wcf.Configuration;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;
using Xunit;

namespace Tools.Tests.WindowsServiceHost
{
    /// <summary>
    /// A copy of the service host (146) started as the README starts it, with the host's configuration that names every
    /// feature of the suite (a feature that fails to start stops the host); its endpoints move to free ports.
    /// </summary>
    public class ServiceHostFeaturesTests : ServiceHostCopy
    {
        public ServiceHostFeaturesTests() : base("allfeatures-") { }

        [Fact]
        public void HostWithEveryFeatureStarts_ItsClusterServiceGivesThePasscode()
        {
            var ports = new Dictionary<string, int>();
            var config = Regex.Replace(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServiceHost.AllFeatures.config")), @"127\.0\.0\.1:(\d+)",
                m => "127.0.0.1:" + (ports.TryGetValue(m.Groups[1].Value, out var p) ? p : ports[m.Groups[1].Value] = FreePort()));
            File.WriteAllText(Path.Combine(dir, Exe + ".config"), config);
            var local = Regex.Match(config, @"name=""clusterJoinServiceLocal""[^>]*>\s*<endpoint[^>]*uri=""([^""]+)""").Groups[1].Value;

            var info = new ProcessStartInfo("mono-service", $"--no-daemon -l:{dir}/host.lock -d:{dir} {dir}/{Exe}") { UseShellExecute = false };
            using (var host = Process.Start(info))
            {
                try
                {
                    ClusterPasscodeResponse passcode = null;
                    for (var i = 0; passcode == null; i++)
                    {
                        ClusterJoinLocalClientProxy client = null;
                        try
                        {
                            // 125's client, with the version header its wrapper puts on the address, which Mono's client doesn't
                            // send; Mono's net.tcp channel connects when it is created, so the host is awaited there.
                            client = new ClusterJoinLocalClientProxy(BindingUtil.GetBinding(new Uri(local), AuthenticationMode.none, true, null, false), new EndpointAddress(local));
                            using (new OperationContextScope(client.InnerChannel))
                            {
                                OperationContext.Current.OutgoingMessageHeaders.Add(MessageHeader.CreateHeader("DeliveryServicesVersion",
                                    "http://localhost/Obrotro/DeliveryServices/ClusterService", FrameworkControllerBase.FrameworkVersion.ToString()));
                                passcode = client.GetPasscode();
                            }
                        }
                        catch (Exception e) when ((e is SocketException || e is CommunicationException) && !(e is FaultException) && i < 600)
                        {
                            Thread.Sleep(100);
                        }
                        finally
                        {
                            client?.ChannelFactory.Abort();
                        }
                    }

                    Assert.Equal(ClusterJoinStatus.JoinOk, passcode.Status);
                    Assert.Equal(8, passcode.Passcode.Length);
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
