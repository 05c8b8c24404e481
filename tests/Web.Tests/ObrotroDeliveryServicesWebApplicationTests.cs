using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;
using Xunit;

namespace Web.Tests.WebApplication
{
    /// <summary>
    /// Part 075: the web application, started as the README starts it (fastcgi-mono-server4 behind nginx, from the
    /// part's folder with its Global.asax and Web.config).
    /// </summary>
    public sealed class ObrotroDeliveryServicesWebApplicationTests
    {
        // Application_Start builds the container, runs the startup module and maps the configured route tables:
        // the Endpoints route of Web.config answers with the endpoints document.
        [Fact]
        public void StartedApplication_AnswersEndpoints()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "075_ObrotroDeliveryServicesWebApplic"))) dir = dir.Parent;
            string app = Path.Combine(dir.FullName, "075_ObrotroDeliveryServicesWebApplic");
            string prefix = Path.Combine(Path.GetTempPath(), "web-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(prefix);
            int web = FreePort(), fastCgi = FreePort();
            File.WriteAllText(Path.Combine(prefix, "nginx.conf"), File.ReadAllText(Path.Combine(app, "nginx.conf"))
                .Replace("127.0.0.1:8075", "127.0.0.1:" + web).Replace("127.0.0.1:9075", "127.0.0.1:" + fastCgi));
            using (var server = Process.Start(new ProcessStartInfo("fastcgi-mono-server4",
                "/applications=/:" + app + " /socket=tcp:127.0.0.1:" + fastCgi) { UseShellExecute = false }))
            using (var nginx = Process.Start(new ProcessStartInfo("nginx",
                "-p " + prefix + " -c " + Path.Combine(prefix, "nginx.conf") + " -g \"daemon off;\"") { UseShellExecute = false }))
            {
                try
                {
                    var answer = Get("http://127.0.0.1:" + web + "/Endpoints");
                    Assert.Equal("application/vnd.obrotro.endpoints+xml", answer.Item1);
                    Assert.Equal(XName.Get("endpoints", "http://obrotro.com/deliveryservices/1-0/endpoints"), XDocument.Parse(answer.Item2).Root.Name);
                }
                finally
                {
                    Process.Start("nginx", "-p " + prefix + " -c " + Path.Combine(prefix, "nginx.conf") + " -s stop").WaitForExit();
                    nginx.WaitForExit(10000);
                    server.Kill();
                    Process.Start("rm", "-rf '" + prefix + "'").WaitForExit();
                }
            }
        }

        private static Tuple<string, string> Get(string url)
        {
            for (int attempt = 0; ; attempt++)
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Accept = "application/vnd.obrotro.endpoints+xml";
                request.Timeout = 120000;
                try
                {
                    using (var response = (HttpWebResponse)request.GetResponse())
                    using (var reader = new StreamReader(response.GetResponseStream()))
                    {
                        return Tuple.Create(response.ContentType, reader.ReadToEnd());
                    }
                }
                catch (WebException ex) when (attempt < 60 && (ex.Response == null || ((HttpWebResponse)ex.Response).StatusCode == HttpStatusCode.BadGateway))
                {
                    Thread.Sleep(500); // nginx or the server is not listening yet
                }
            }
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
