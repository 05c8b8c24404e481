using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Obrotro.DeliveryServicesClients.Utilities;

namespace Web.Tests
{
    /// <summary>
    /// A service on a free localhost port for the clients' tests: answers one request of the client given the URL
    /// made of the path, and hands the request back with its body.
    /// </summary>
    internal static class OneRequestServer
    {
        public static Tuple<HttpListenerRequest, string> Serve(Action<string> client, string path, int status, string contentType, string body, string authenticate = null)
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            HttpHelpers.Initialize(1, TimeSpan.FromSeconds(10));
            ProxyingWebRequest.Initialize(false, null, 0, null, 0);
            Tuple<HttpListenerRequest, string> received = null;
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add("http://localhost:" + port + "/");
                listener.Start();
                var server = Task.Run(() =>
                {
                    var ctx = listener.GetContext();
                    using (var reader = new StreamReader(ctx.Request.InputStream)) received = Tuple.Create(ctx.Request, reader.ReadToEnd());
                    ctx.Response.StatusCode = status;
                    if (contentType != null) ctx.Response.ContentType = contentType;
                    if (authenticate != null) ctx.Response.AddHeader("WWW-Authenticate", authenticate);
                    var bytes = System.Text.Encoding.UTF8.GetBytes(body);
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    ctx.Response.Close();
                });
                var call = Task.Run(() => client("http://localhost:" + port + path));
                server.Wait();
                try { call.Wait(); } catch (AggregateException e) { throw e.InnerException; }
            }
            return received;
        }
    }
}
