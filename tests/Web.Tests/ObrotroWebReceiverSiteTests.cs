using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Web.Tests.Receiver
{
    /// <summary>
    /// Part 096's web front end (issue 74), started as the README starts it: fastcgi-mono-server4 on its application
    /// folder (Global.asax, web.config, bin/) behind nginx with its nginx.conf, on free ports.
    /// </summary>
    public sealed class ObrotroWebReceiverSiteTests
    {
        // Application_Start runs: the home page comes from 231's page handler through the FileCache it registers
        // (a repeat with its ETag is not modified), Home/Configuration answers the client settings with the session,
        // and a logon attempt is answered through the front end's AuthFailure view.
        [Fact]
        public void FrontEnd_ServesItsHomePageClientSettingsAndRefusesALogonAttempt()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "096_ObrotroWebDeliveryServicesProxy"))) dir = dir.Parent;
            string app = Path.Combine(dir.FullName, "096_ObrotroWebDeliveryServicesProxy");
            string prefix = Path.Combine(Path.GetTempPath(), "storeweb-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(prefix);
            int web = FreePort(), fastCgi = FreePort();
            File.WriteAllText(Path.Combine(prefix, "nginx.conf"), File.ReadAllText(Path.Combine(app, "nginx.conf"))
                .Replace("127.0.0.1:8096", "127.0.0.1:" + web).Replace("127.0.0.1:9096", "127.0.0.1:" + fastCgi));
            using (var server = Process.Start(new ProcessStartInfo("fastcgi-mono-server4",
                "/applications=/Obrotro/StoreWeb:" + app + " /socket=tcp:127.0.0.1:" + fastCgi) { UseShellExecute = false }))
            using (var nginx = Process.Start(new ProcessStartInfo("nginx",
                "-p " + prefix + " -c " + Path.Combine(prefix, "nginx.conf") + " -g \"daemon off;\"") { UseShellExecute = false }))
            {
                try
                {
                    string site = "http://127.0.0.1:" + web + "/Obrotro/StoreWeb/";
                    var page = Send(site + "receiver.html", "GET", null, null);
                    Assert.Equal(HttpStatusCode.OK, page.Item1);
                    Assert.Contains("<div id=\"receiver\">", page.Item3);
                    Assert.Equal(HttpStatusCode.NotModified, Send(site + "receiver.html", "GET", null, page.Item2.Headers["ETag"]).Item1);

                    var cookies = new CookieContainer();
                    var settings = Send(site + "Home/Configuration", "POST", cookies, null);
                    Assert.Equal(HttpStatusCode.OK, settings.Item1);
                    Assert.StartsWith("<clientSettings xmlns='http://delivery-services.example/webAPI/2-6/clientConfig'><session timeout=\"20\" />", settings.Item3);
                    Assert.Contains("<resourcesProxy listURL=\"Resources/List\"", settings.Item3);

                    // With no logon started in the session (the store's challenge isn't here), 316's logon attempt is refused.
                    string csrf = cookies.GetCookies(new Uri(site))["CsrfToken"].Value;
                    var refusal = Send(site + "ExplicitAuth/LoginAttempt", "POST", cookies, null, csrf, "username=alice&password=");
                    Assert.Equal("<authenticationStatus><result>Fail</result><message>sessiontimeout</message></authenticationStatus>", refusal.Item3);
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

        private static Tuple<HttpStatusCode, HttpWebResponse, string> Send(string url, string method, CookieContainer cookies, string etag, string csrf = null, string form = "")
        {
            for (int attempt = 0; ; attempt++)
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = method;
                request.CookieContainer = cookies;
                request.Timeout = 120000;
                request.Headers["X-Obrotro-IsUsingHTTPS"] = "No";
                if (etag != null) request.Headers["If-None-Match"] = etag;
                if (csrf != null) request.Headers["Csrf-Token"] = csrf;
                if (method == "POST")
                {
                    byte[] body = System.Text.Encoding.UTF8.GetBytes(form);
                    request.ContentType = "application/x-www-form-urlencoded";
                    request.ContentLength = body.Length;
                    using (var stream = request.GetRequestStream()) stream.Write(body, 0, body.Length);
                }
                HttpWebResponse response;
                try
                {
                    response = (HttpWebResponse)request.GetResponse();
                }
                catch (WebException ex) when (ex.Response != null && ((HttpWebResponse)ex.Response).StatusCode != HttpStatusCode.BadGateway)
                {
                    response = (HttpWebResponse)ex.Response; // 304 arrives as an error
                }
                catch (WebException) when (attempt < 60)
                {
                    Thread.Sleep(500); // nginx or the server is not listening yet
                    continue;
                }
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    return Tuple.Create(response.StatusCode, response, reader.ReadToEnd());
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
