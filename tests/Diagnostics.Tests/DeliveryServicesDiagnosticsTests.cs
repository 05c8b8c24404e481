using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Obrotro.DeliveryServices.Diagnostics;
using Xunit;

namespace Diagnostics.Tests.DeliveryServicesDiagnostics
{
    // FileTracer attaches its listener to every tracer, so tests that trace never run side by side.
    [Collection("DeliveryServicesDiagnostics.Tracers")]
    public class TracerManagerTests
    {
        [Fact]
        public void TracerIsSharedByNameFiltersByLevelAndListenersAttachOnce()
        {
            var name = TracerManager.OBROTRO_PREFIX + "Tests." + Guid.NewGuid().ToString("N");
            var tracer = TracerManager.GetTracer(name);
            Assert.Same(tracer, TracerManager.GetTracer(name));
            Assert.Throws<ArgumentNullException>(() => TracerManager.GetTracer(""));

            var output = new StringWriter();
            var listener = new TextWriterTraceListener(output);
            TracerManager.AttachTraceListener(listener);
            TracerManager.AttachTraceListener(listener);
            tracer.Switch.Level = SourceLevels.Warning;

            tracer.WriteVerbose("hidden {0}", 1);
            tracer.WriteError(7, "failed {0}", "x");
            listener.Flush();
            Assert.Equal(1, tracer.Listeners.Cast<TraceListener>().Count(l => l == listener));
            Assert.DoesNotContain("hidden", output.ToString());
            Assert.Contains("Error: 7 : failed x", output.ToString());
            Assert.False(tracer.TraceVerbose);

            TracerManager.DetachTraceListener(listener);
            Assert.DoesNotContain(listener, tracer.Listeners.Cast<TraceListener>());
        }
    }

    [Collection("DeliveryServicesDiagnostics.Tracers")]
    public class CircularTracingTests
    {
        [Fact]
        public void EventsRotateThroughTheConfiguredFilesWholeAndReadBack()
        {
            var baseName = "Rotate" + Guid.NewGuid().ToString("N");
            var tracer = TracerManager.GetTracer(TracerManager.OBROTRO_PREFIX + baseName);
            var listener = new CircularTraceListener(baseName + ".svclog");
            listener.Attributes["fileCount"] = "2";
            listener.Attributes["maxFileSizeKB"] = "1";
            tracer.Listeners.Add(listener);
            tracer.Switch.Level = SourceLevels.All;
            var files = new[] { 0, 1, 2 }.Select(i => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, baseName + i.ToString("D3") + ".svclog")).ToArray();
            try
            {
                for (int i = 0; i < 40; i++)
                {
                    tracer.WriteInformation("event number {0}", i);
                }
                listener.Close();

                Assert.Equal(2, listener.FileCount);
                Assert.Equal(1024, listener.MaxFileSize);
                Assert.False(File.Exists(files[2]));
                var reader = new XmlLogFileReader();
                reader.AddLogFile(files[0]);
                reader.AddLogFile(files[1]);
                var messages = reader.Events.Cast<System.Xml.XmlNode>().Select(e => e.LastChild.InnerText).ToList();
                // only the newest events survive: the files were reused in turn
                Assert.Equal("event number 39", messages.Last());
                Assert.DoesNotContain("event number 0", messages);
                Assert.InRange(messages.Count, 1, 4);
                foreach (var file in files.Take(2))
                {
                    Assert.True(new FileInfo(file).Length < 2 * 1024);
                }
            }
            finally
            {
                tracer.Listeners.Remove(listener);
                foreach (var file in files) File.Delete(file);
            }
        }

        [Fact]
        public void FileSettingsAreClampedAndLargeSizesDoNotOverflow()
        {
            Assert.Equal(3, CircularTraceListener.GetValidFileCount(null));
            Assert.Equal(1, CircularTraceListener.GetValidFileCount(0));
            Assert.Equal(999, CircularTraceListener.GetValidFileCount(5000));
            Assert.Equal(5000, CircularTraceListener.GetValidMaxFileSizeKb(null));
            Assert.Equal(100 * 1024 * 1024, CircularTraceListener.GetValidMaxFileSizeKb(int.MaxValue));

            var baseName = "Large" + Guid.NewGuid().ToString("N");
            var listener = new CircularTraceListener(baseName);
            listener.Attributes["maxFileSizeKB"] = "3000000";
            listener.Attributes["fileCount"] = "not a number";
            try
            {
                listener.TraceEvent(new TraceEventCache(), "s", TraceEventType.Information, 1, "m");
                Assert.Equal(3000000L * 1024, listener.MaxFileSize);
                Assert.Equal(3, listener.FileCount);
            }
            finally
            {
                listener.Close();
                for (int i = 0; i < 3; i++) File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, baseName + i.ToString("D3") + ".svclog"));
            }
        }

        [Fact]
        public void WriterRefusesASecondInitialize()
        {
            var baseName = "Twice" + Guid.NewGuid().ToString("N");
            var writer = new CircularWriter(baseName);
            writer.Initialize(1024, 1);
            try
            {
                Assert.Throws<InvalidOperationException>(() => writer.Initialize(1024, 1));
            }
            finally
            {
                writer.Close();
                File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, baseName + "000.svclog"));
            }
        }

        [Fact]
        public void ConsumerReleasesOnlyWholeEvents()
        {
            var consumer = new EventConsumer();
            var completed = "<E2ETraceEvent><System>a</System></E2ETraceEvent>\n<E2ETraceEvent>b</E2ETraceEvent>"
                .Select(consumer.Add).Where(e => e != null).ToList();

            Assert.Equal(new[] { "<E2ETraceEvent><System>a</System></E2ETraceEvent>", "\n<E2ETraceEvent>b</E2ETraceEvent>" }, completed);
        }
    }

    public class XmlLogFileReaderTests
    {
        [Fact]
        public void TrimKeepsCompleteEventsOnly()
        {
            const string Event = "<E2ETraceEvent>x</E2ETraceEvent>";
            Assert.Equal(Event + Event, XmlLogFileReader.TrimToEvents("junk" + Event + Event + "<E2ETraceEvent>partial"));
            Assert.Equal(string.Empty, XmlLogFileReader.TrimToEvents("<E2ETraceEvent>partial"));
            Assert.Equal(string.Empty, XmlLogFileReader.TrimToEvents("no events"));
        }

        [Fact]
        public void MissingFilesAreRejectedAndBadFilesSkipped()
        {
            var reader = new XmlLogFileReader();
            Assert.Throws<ArgumentNullException>(() => reader.AddLogFile(null));
            Assert.Throws<ArgumentOutOfRangeException>(() => reader.AddLogFile(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".svclog")));

            var bad = Path.GetTempFileName();
            try
            {
                File.WriteAllText(bad, "<E2ETraceEvent><unclosed></E2ETraceEvent>");
                reader.AddLogFile(bad);
                Assert.Equal(0, reader.Events.Count);
            }
            finally
            {
                File.Delete(bad);
            }
        }
    }

    [Collection("DeliveryServicesDiagnostics.Tracers")]
    public class FileTracerTests
    {
        [Fact]
        public void SessionGoesToANewNumberedFileAndStopsAtEnd()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var path = Path.Combine(dir, "install.log");
            File.WriteAllText(path, "earlier session");
            var tracer = TracerManager.GetTracer(TracerManager.OBROTRO_PREFIX + "FileTracer" + Guid.NewGuid().ToString("N"));
            tracer.Switch.Level = SourceLevels.All;
            var listenersBefore = Trace.Listeners.Cast<TraceListener>().ToList();
            try
            {
                using (var wrapper = new FileTracerWrapper(StartedTracer(path)))
                {
                    tracer.WriteInformation("during session");
                }
                tracer.WriteInformation("after session");

                Assert.Equal("earlier session", File.ReadAllText(path));
                var session = File.ReadAllText(Path.Combine(dir, "install.1.log"));
                Assert.Contains("setup:", session);
                Assert.Contains("during session", session);
                Assert.Contains("Ended at", session);
                Assert.DoesNotContain("after session", session);
            }
            finally
            {
                foreach (var added in Trace.Listeners.Cast<TraceListener>().Except(listenersBefore).ToList()) Trace.Listeners.Remove(added);
                Directory.Delete(dir, true);
            }
        }

        private static FileTracer StartedTracer(string path)
        {
            var fileTracer = new FileTracer(path, "setup");
            fileTracer.StartTrace();
            return fileTracer;
        }
    }

    [Collection("DeliveryServicesDiagnostics.Tracers")]
    public class CloudTracingTests
    {
        [Fact]
        public void BufferedEventsArePostedInBatchesWithTheToken()
        {
            using (var collector = new Collector())
            {
                var writer = new BufferedCloudWriter("Store", "aws", collector.Url, "tok", 3600000, 2, "shard", "10.0.0.1", "dep", "1.0");
                for (int i = 0; i < 5; i++)
                {
                    writer.AddToTraceBuffer(TraceEventType.Warning, "message " + i);
                }
                writer.FlushBufferAsSegments();

                var requests = collector.Requests;
                Assert.Equal(3, requests.Count);
                Assert.All(requests, r => Assert.Equal("Splunk tok", r.Key));
                Assert.Equal(new[] { 2, 2, 1 }, requests.Select(r => r.Value.Split(new[] { "{ \"event\":" }, StringSplitOptions.None).Length - 1));
                Assert.Contains("\"Level\":\"Warning\"", requests[0].Value);
                Assert.Contains("\"RoleName\":\"SFaaS - Store\"", requests[0].Value);
                Assert.Contains("\"Message\":\"message 4\"", requests[2].Value);
            }
        }

        [Fact]
        public void ListenerForwardsTraceEventsToTheConfiguredCollector()
        {
            using (var collector = new Collector())
            {
                var tracer = TracerManager.GetTracer(TracerManager.OBROTRO_PREFIX + "Cloud" + Guid.NewGuid().ToString("N"));
                var listener = new CloudTraceListener("unused");
                listener.Attributes["endPointUrl"] = collector.Url;
                listener.Attributes["authToken"] = "tok";
                listener.Attributes["serviceType"] = "Auth";
                tracer.Listeners.Add(listener);
                tracer.Switch.Level = SourceLevels.All;

                tracer.WriteError("logon failed for {0}", "user1");

                Assert.True(collector.WaitForRequest(TimeSpan.FromSeconds(20)));
                Assert.Contains("\"Message\":\"logon failed for user1\"", collector.Requests[0].Value);
                Assert.Contains("\"RoleName\":\"SFaaS - Auth\"", collector.Requests[0].Value);
            }
        }

        /// <summary>An HTTP endpoint on this machine that records the posts it receives.</summary>
        private sealed class Collector : IDisposable
        {
            private readonly HttpListener http = new HttpListener();
            private readonly List<KeyValuePair<string, string>> requests = new List<KeyValuePair<string, string>>();
            private readonly ManualResetEventSlim received = new ManualResetEventSlim();

            public Collector()
            {
                var socket = new TcpListener(IPAddress.Loopback, 0);
                socket.Start();
                Url = "http://127.0.0.1:" + ((IPEndPoint)socket.LocalEndpoint).Port + "/collector/";
                socket.Stop();
                http.Prefixes.Add(Url);
                http.Start();
                http.BeginGetContext(OnContext, null);
            }

            public string Url { get; }

            public List<KeyValuePair<string, string>> Requests
            {
                get { lock (requests) return requests.ToList(); }
            }

            public bool WaitForRequest(TimeSpan timeout) => received.Wait(timeout);

            private void OnContext(IAsyncResult result)
            {
                HttpListenerContext context;
                try { context = http.EndGetContext(result); } catch { return; }
                http.BeginGetContext(OnContext, null);
                using (var body = new StreamReader(context.Request.InputStream))
                {
                    var entry = new KeyValuePair<string, string>(context.Request.Headers["Authorization"], body.ReadToEnd());
                    lock (requests) requests.Add(entry);
                }
                context.Response.Close();
                received.Set();
            }

            public void Dispose() => http.Close();
        }
    }
}
