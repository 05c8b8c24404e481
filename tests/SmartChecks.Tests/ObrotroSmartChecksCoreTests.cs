using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Obrotro.SmartChecks.Core;
using Xunit;

namespace SmartChecks.Tests.Core
{
    /// <summary>A check as the check parts write one: DoWork sets Errors and Data, or throws.</summary>
    class SampleCheck : CheckBase
    {
        readonly Func<SampleCheck, bool?> work;
        public SampleCheck(Func<SampleCheck, bool?> work) { this.work = work; }
        protected override Guid CheckId => new Guid("6f1c2d3e-0000-4000-8000-000000000083");
        protected override Version CheckVersion => new Version(1, 2);
        protected override string CheckName => "Sample";
        protected override bool? DoWork() => work(this);
        public void Set(IEnumerable<string> errors, object data) { Errors = errors; Data = data; }
        public TraceSource Source => Logger;
    }

    class LinesListener : FormattedTraceListener
    {
        public readonly List<string> Lines = new List<string>();
        public override void Write(string message) => Lines.Add(message);
        public override void WriteLine(string message) => Lines.Add(message);
    }

    // One collection: LogPath and the shared listeners are process-wide.
    [Collection("SmartChecks.Core")]
    public class ObrotroSmartChecksCoreTests
    {
        [Fact]
        public void EnableTracingSendsEverySourceToTheHostOnce()
        {
            var dll = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Obrotro.SmartChecks.Core.dll");
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            var start = new ProcessStartInfo(Path.Combine(dir.FullName, ".tools", "pwsh"),
                "-NoProfile -NonInteractive -Command \"Import-Module '" + dll + "'; Enable-Tracing; Enable-Tracing; " +
                "$ts = New-Object System.Diagnostics.TraceSource 'probe','All'; " +
                "[Obrotro.SmartChecks.Core.GlobalTraceListeners]::Instance.SetUpTraceSource($ts); " +
                "$ts.TraceEvent('Warning', 7, 'a {0} b', 5); $ts.TraceInformation('plain {z}')\"")
            { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true };
            using (var pwsh = Process.Start(start))
            {
                var error = pwsh.StandardError.ReadToEndAsync();
                var output = pwsh.StandardOutput.ReadToEnd();
                Assert.True(pwsh.WaitForExit(120000));
                Assert.True(pwsh.ExitCode == 0 && error.Result == "", error.Result);
                var lines = output.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                Assert.Equal(2, lines.Length);
                Assert.Matches(@"^probe\|Warning\|\d+\|a 5 b$", lines[0]);
                Assert.Matches(@"^probe\|Information\|\d+\|plain \{z\}$", lines[1]);
            }
        }

        [Fact]
        public void RunReportsTheOutcomeAndKeepsRecordedErrorsWhenTheCheckThrows()
        {
            var listener = new LinesListener();
            GlobalTraceListeners.Instance.AddListener(listener);
            var passed = new SampleCheck(c => { c.Set(new[] { "note" }, 42); return true; }).Run();
            Assert.Equal("Sample", passed.Name);
            Assert.Equal(new Version(1, 2), passed.FormatVersion);
            Assert.True(passed.Result);
            Assert.Equal(new[] { "note" }, passed.Errors);
            Assert.Equal(42, passed.Data);

            var crashed = new SampleCheck(c => { c.Set(new[] { "first" }, 1); throw new InvalidOperationException("boom"); }).Run();
            Assert.Null(crashed.Result);
            Assert.Null(crashed.Data);
            Assert.Equal(new[] { "first", "boom" }, crashed.Errors);
            // Mono's TraceSource.TraceInformation writes nothing, so only the error event is looked for here.
            Assert.Contains(listener.Lines, l => System.Text.RegularExpressions.Regex.IsMatch(l,
                @"^SampleCheck\.\d+\|Error\|" + Environment.NewLine + "boom" + Environment.NewLine + "  at "));
        }

        [Fact]
        public void LogPathAppendsEachCheckToTheFile()
        {
            var file = Path.GetTempFileName();
            File.WriteAllText(file, "earlier run\n");
            TraceSourceProvider.LogPath = file;
            try
            {
                var check = new SampleCheck(c => throw new InvalidOperationException("crashed"));
                Assert.Null(check.Run().Result);
                check.Source.Close();
            }
            finally
            {
                TraceSourceProvider.LogPath = null;
            }
            var text = File.ReadAllText(file);
            File.Delete(file);
            Assert.StartsWith("earlier run\n", text);
            Assert.Matches(@"\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3}  SampleCheck\.\d+ Error: 0 : \s+crashed", text);
        }

        [Fact]
        public void TraceExceptionWritesTheMessageAndTheInnerChainAsOneError()
        {
            var listener = new LinesListener();
            var source = new TraceSource("ex", SourceLevels.All);
            source.Listeners.Clear();
            source.Listeners.Add(listener);
            var ex = new Exception("outer", new ArgumentException("inner"));

            source.TraceException(ex, "failed {0}", 3);
            source.TraceException(ex, false, false);

            Assert.Equal(2, listener.Lines.Count);
            Assert.Equal("ex|Error|failed 3" + Environment.NewLine + "outer" + Environment.NewLine + "inner", listener.Lines[0]);
            Assert.Equal("ex|Error|" + Environment.NewLine + "outer", listener.Lines[1]);
        }

        [Fact]
        public void ProductNamesMapToRolesWithDeliveryControllerAsDefault()
        {
            Assert.Equal(MachineRoles.LS, ProductNameMachineRoleConvertor.GetMachineRole("LICENSESERVER"));
            Assert.Equal(MachineRoles.DDC, ProductNameMachineRoleConvertor.GetMachineRole(null));
            Assert.Equal(MachineRoles.DDC, ProductNameMachineRoleConvertor.GetMachineRole("mainframe"));
            Assert.Equal("LicenseServer", ProductNameMachineRoleConvertor.GetProductName(MachineRoles.LS));
            Assert.Equal("Delivery Controller", ProductNameMachineRoleConvertor.GetProductName(MachineRoles.SF | MachineRoles.VDA));
        }

        /// <summary>Serves one answer a request on 127.0.0.1, echoing method and body for "/echo".</summary>
        static int Serve(HttpListener listener)
        {
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            var number = ((IPEndPoint)port.LocalEndpoint).Port;
            port.Stop();
            listener.Prefixes.Add("http://127.0.0.1:" + number + "/");
            listener.Start();
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); } catch (Exception) { return; }
                    var path = context.Request.Url.AbsolutePath;
                    string body = "";
                    context.Response.StatusCode = 200;
                    if (path == "/echo")
                        body = context.Request.HttpMethod + ":" + new StreamReader(context.Request.InputStream).ReadToEnd();
                    else if (path == "/bad") { context.Response.StatusCode = 400; body = "Invalid CODE"; }
                    else if (path == "/page") { context.Response.StatusCode = 500; body = "<HTML><body>Server Error</body></HTML>"; }
                    else if (path == "/empty") context.Response.StatusCode = 404;
                    var bytes = Encoding.UTF8.GetBytes(body);
                    context.Response.ContentLength64 = bytes.Length;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            });
            return number;
        }

        [Fact]
        public void WebRequestsReturnTheStatusAndTheBodyOrAnErrorText()
        {
            var listener = new HttpListener();
            var port = Serve(listener);
            var root = "http://127.0.0.1:" + port;
            string text;
            try
            {
                Assert.Equal(WebRequestHelper.SUCCESS, XmlFileDownloader.DownloadFile(root + "/echo", out text));
                Assert.Equal("GET:", text);

                var data = Encoding.UTF8.GetBytes("<a/>trailing");
                var post = (HttpWebRequest)WebRequest.Create(root + "/echo");
                Assert.Equal(200, WebRequestHelper.SendWebRequest(post, data, 4, out text));
                Assert.Equal("POST:<a/>", text);

                // A short error body comes back lower-cased; an HTML page gives the exception's message.
                Assert.Equal(400, XmlFileDownloader.DownloadFile(root + "/bad", out text));
                Assert.Equal("invalid code", text);
                Assert.Equal(500, XmlFileDownloader.DownloadFile(root + "/page", out text));
                Assert.DoesNotContain("<html", text.ToLowerInvariant());
                Assert.NotEqual("", text);
                Assert.Equal(404, XmlFileDownloader.DownloadFile(root + "/empty", out text));
                Assert.Equal("The HTTP request to \"" + root + "/empty\" returned HTTP status code 404.", text);
            }
            finally
            {
                listener.Close();
            }
            Assert.Equal(-1, XmlFileDownloader.DownloadFile(root + "/echo", out text));
            Assert.NotEqual("", text);
        }
    }
}
