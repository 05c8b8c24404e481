using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Xunit;

namespace Web.Tests.WebApplication
{
    /// <summary>
    /// Part 075's sites (issue 73), started as the README starts them: the site folders' bin links, the signing
    /// certificate in Mono's machine store, fastcgi-mono-server4 with the three application paths behind nginx.
    /// </summary>
    public sealed class ObrotroDeliveryServicesWebApplicationSitesTests
    {
        // The README's certificate step: the sites' signing certificate and its key into the machine store.
        private const string ImportCertificate =
            "var c = new System.Security.Cryptography.X509Certificates.X509Certificate2(\"PFX\", \"sites\", System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.Exportable); " +
            "var s = new System.Security.Cryptography.X509Certificates.X509Store(\"Obrotro Delivery Services\", System.Security.Cryptography.X509Certificates.StoreLocation.LocalMachine); " +
            "s.Open(System.Security.Cryptography.X509Certificates.OpenFlags.ReadWrite); s.Add(c); " +
            "new Mono.Security.Cryptography.KeyPairPersistence(new System.Security.Cryptography.CspParameters { KeyContainerName = Mono.Security.Cryptography.CryptoConvert.ToHex(new Mono.Security.X509.X509Certificate(c.RawData).Hash), " +
            "Flags = System.Security.Cryptography.CspProviderFlags.UseMachineKeyStore }, c.PrivateKey.ToXmlString(true)).Save();";

        // The authentication service site builds its token manager from the certificate, runs 187's module and
        // answers a request token with the protocol choices of its authenticationService section.
        [Fact]
        public void AuthenticationSite_AnswersARequestTokenWithItsProtocolChoices()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "075_ObrotroDeliveryServicesWebApplic"))) dir = dir.Parent;
            string app = Path.Combine(dir.FullName, "075_ObrotroDeliveryServicesWebApplic");
            string prefix = Path.Combine(Path.GetTempPath(), "sites-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(prefix);
            foreach (var site in new[] { "Auth", "Store", "Roaming" })
            {
                Run("ln", "-sfn ../bin " + Path.Combine(app, site, "bin"));
            }
            Run("csharp", "-r:Mono.Security -e \"" + ImportCertificate.Replace("PFX", Path.Combine(app, "App_Data", "sites-signing.pfx")).Replace("\"", "\\\"") + "\"");
            int web = FreePort(), fastCgi = FreePort();
            File.WriteAllText(Path.Combine(prefix, "nginx.conf"), File.ReadAllText(Path.Combine(app, "nginx.conf"))
                .Replace("127.0.0.1:8075", "127.0.0.1:" + web).Replace("127.0.0.1:9075", "127.0.0.1:" + fastCgi));
            string applications = string.Join(",", new[] { "Auth", "Store", "Roaming" }.Select(site => "/Obrotro/" + site + ":" + Path.Combine(app, site)));
            using (var server = Process.Start(new ProcessStartInfo("fastcgi-mono-server4",
                "/applications=" + applications + " /socket=tcp:127.0.0.1:" + fastCgi) { UseShellExecute = false }))
            using (var nginx = Process.Start(new ProcessStartInfo("nginx",
                "-p " + prefix + " -c " + Path.Combine(prefix, "nginx.conf") + " -g \"daemon off;\"") { UseShellExecute = false }))
            {
                try
                {
                    var answer = PostRequestToken("http://127.0.0.1:" + web + "/Obrotro/Auth/Protocols/Choices");
                    Assert.Equal(HttpStatusCode.MultipleChoices, answer.Item1);
                    XNamespace ns = "http://obrotro.com/delivery-services/1-0/auth/requesttokenchoices";
                    var explicitForms = XDocument.Parse(answer.Item2).Descendants(ns + "choice")
                        .Single(choice => (string)choice.Element(ns + "protocol") == "ExplicitForms");
                    Assert.EndsWith("/Obrotro/Auth/ExplicitAuth/Start", (string)explicitForms.Element(ns + "location"));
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

        private static void Run(string file, string arguments)
        {
            using (var process = Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false }))
            {
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
            }
        }

        private static Tuple<HttpStatusCode, string> PostRequestToken(string url)
        {
            byte[] body = Encoding.UTF8.GetBytes("<requesttoken xmlns=\"http://obrotro.com/delivery-services/1-0/auth/requesttoken\">"
                + "<for-service>store</for-service><for-service-url>http://127.0.0.1/Obrotro/Store/</for-service-url><token-template /></requesttoken>");
            for (int attempt = 0; ; attempt++)
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";
                request.ContentType = "application/vnd.obrotro.requesttoken+xml";
                request.AllowAutoRedirect = false;
                request.Timeout = 120000;
                HttpWebResponse response;
                try
                {
                    using (var stream = request.GetRequestStream()) stream.Write(body, 0, body.Length);
                    response = (HttpWebResponse)request.GetResponse();
                }
                catch (WebException ex) when (ex.Response != null && ((HttpWebResponse)ex.Response).StatusCode != HttpStatusCode.BadGateway)
                {
                    response = (HttpWebResponse)ex.Response; // 300 Multiple Choices arrives as an error
                }
                catch (WebException) when (attempt < 60)
                {
                    Thread.Sleep(500); // nginx or the server is not listening yet
                    continue;
                }
                using (response)
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    return Tuple.Create(response.StatusCode, reader.ReadToEnd());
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
