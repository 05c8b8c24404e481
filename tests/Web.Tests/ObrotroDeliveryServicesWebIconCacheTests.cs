using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Obrotro.DeliveryServices.Web.IconCache;
using Icon = Obrotro.DeliveryServices.Web.IconCache.Icon;
using Obrotro.DeliveryServicesClients.Utilities;
using Xunit;

namespace Web.Tests.IconCache
{
    public class ObrotroDeliveryServicesWebIconCacheTests
    {
        // Serves one PNG on a free localhost port while fetch runs; returns the requested path.
        private static string ServeOnePng(byte[] png, Action<string> fetch)
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            HttpHelpers.Initialize(1, TimeSpan.FromSeconds(10));
            ProxyingWebRequest.Initialize(false, null, 0, null, 0);
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add("http://localhost:" + port + "/");
                listener.Start();
                string path = null;
                var server = Task.Run(() =>
                {
                    var ctx = listener.GetContext();
                    path = ctx.Request.Url.AbsolutePath;
                    ctx.Response.ContentType = "image/png";
                    ctx.Response.OutputStream.Write(png, 0, png.Length);
                    ctx.Response.Close();
                });
                fetch("http://localhost:" + port + "/Citrix/Store/resources/v2/Farm.Notepad/image");
                server.Wait(TimeSpan.FromSeconds(10));
                return path;
            }
        }

        private static byte[] Png()
        {
            using (var bitmap = new Bitmap(2, 2))
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        private static string NewAppFolder()
        {
            var app = Path.Combine(Path.GetTempPath(), "iconcache-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(app);
            return app;
        }

        [Fact]
        public void GetIcon_FetchesFromTheStoreOnce_AndPersistsIntoTheInstallersFolder()
        {
            var app = NewAppFolder();
            try
            {
                // The web receiver's installer creates this folder (WebReceiverInstance.IconCacheFolder).
                Directory.CreateDirectory(Path.Combine(app, "App_Data", "CtxsWebProxyIconCache"));
                var png = Png();
                var cache = new FileSystemIconCache();
                cache.Initialize(app);
                Icon icon = null;
                Exception error = null;
                var path = ServeOnePng(png, url => icon = cache.GetIcon("tok", "Farm.Notepad", url, 32, null, null, "pc", out error));
                Assert.Null(error);
                Assert.Equal("/Citrix/Store/resources/v2/Farm.Notepad/image/32", path);
                Assert.Equal("image/png", icon.MimeType);
                Assert.NotNull(icon.PngBytes);
                // No server now: the same cache answers from memory, a new one from the file.
                Assert.Same(icon, cache.GetIcon("tok", "Farm.Notepad", "http://localhost:1/x", 32, null, null, "pc", out error));
                var restarted = new FileSystemIconCache();
                restarted.Initialize(app);
                var fromFile = restarted.GetIcon("tok", "Farm.Notepad", "http://localhost:1/x", 32, null, null, "pc", out error);
                Assert.Equal(icon.PngBytes, fromFile.PngBytes);
                Assert.Equal(32, fromFile.Size);
            }
            finally { Directory.Delete(app, true); }
        }

        [Fact]
        public void GetIcon_WhenTheIconCannotBeWritten_ReturnsItAndHandsBackTheError()
        {
            var app = NewAppFolder();
            try
            {
                var cache = new FileSystemIconCache();
                cache.Initialize(app); // no cache folder: the write fails
                Icon icon = null;
                Exception error = null;
                ServeOnePng(Png(), url => icon = cache.GetIcon("tok", "Farm.Calc", url, 16, null, null, "pc", out error));
                Assert.NotNull(icon.PngBytes);
                Assert.NotNull(error);
                Assert.Equal("Farm.Calc", error.Data["id"]);
            }
            finally { Directory.Delete(app, true); }
        }
    }
}
