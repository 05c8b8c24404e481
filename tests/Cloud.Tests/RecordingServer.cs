using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Cloud.Tests
{
    /// <summary>
    /// A cloud service on 127.0.0.1 that records each request and gives the answer last set.
    /// </summary>
    internal sealed class RecordingServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private int status = 200;
        private string reason = "OK";
        private string body = "";

        public RecordingServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUri = "http://127.0.0.1:" + port + "/api/";
            listener.Prefixes.Add(BaseUri);
            listener.Start();
            Task.Run(Serve);
        }

        public string BaseUri { get; }

        public List<(string Method, string Url, string Body)> Requests { get; } = new List<(string, string, string)>();

        public void Answer(int statusCode, string reasonPhrase, string content)
        {
            status = statusCode;
            reason = reasonPhrase;
            body = content;
        }

        public void Dispose()
        {
            listener.Close();
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }

                using (var reader = new StreamReader(context.Request.InputStream))
                {
                    Requests.Add((context.Request.HttpMethod, context.Request.RawUrl, reader.ReadToEnd()));
                }

                var bytes = System.Text.Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = status;
                context.Response.StatusDescription = reason;
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }
    }
}
