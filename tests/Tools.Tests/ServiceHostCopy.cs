using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace Tools.Tests
{
    /// <summary>
    /// A copy of the service host (146) and the assemblies beside it in a temporary folder, as a feature's deployment
    /// copies it, for the tests that start it under mono-service; removed after each test.
    /// </summary>
    public abstract class ServiceHostCopy : IDisposable
    {
        protected const string Exe = "Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.exe";
        protected readonly string dir;

        protected ServiceHostCopy(string prefix)
        {
            dir = Path.Combine(Path.GetTempPath(), prefix + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            foreach (var file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory).Where(f => f.EndsWith(".dll") || f.EndsWith(".exe")))
            {
                File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
            }
        }

        public void Dispose() => Directory.Delete(dir, true);

        protected static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }
    }
}
