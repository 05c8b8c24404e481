using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using ClientBase = CommonLib.ToolsConifgService.Client.ToolsConfigServiceClient;
using ConfigProxy = CommonLib.ToolsConifgService.ToolsConfigServiceProxy;
using GA = CommonLib.GAInsights;
using WebUtil = CommonLib.HttpUtility;

namespace Telemetry.Tests.CommonLib
{
    /// <summary>HttpUtility.GetWebContent against a listener on this machine.</summary>
    public class HttpUtilityTests
    {
        private static int Get(HttpStatusCode status, string contentType, byte[] body, out string text, out string error)
        {
            var port = 0;
            HttpListener listener = null;
            for (var tries = 0; listener == null; tries++)
            {
                port = new Random().Next(20000, 40000);
                var l = new HttpListener();
                l.Prefixes.Add("http://127.0.0.1:" + port + "/");
                try { l.Start(); listener = l; }
                catch (HttpListenerException) when (tries < 5) { }
            }
            using (listener)
            {
                var serve = Task.Run(() =>
                {
                    var ctx = listener.GetContext();
                    ctx.Response.StatusCode = (int)status;
                    ctx.Response.ContentType = contentType;
                    ctx.Response.OutputStream.Write(body, 0, body.Length);
                    ctx.Response.Close();
                });
                var code = WebUtil.GetWebContent("http://127.0.0.1:" + port + "/cfg", out text, out error);
                serve.Wait(5000);
                return code;
            }
        }

        [Fact]
        public void XmlContentIsReadAsUtf8OtherContentAsAscii()
        {
            var body = Encoding.UTF8.GetBytes("<a>é</a>");
            Assert.Equal(200, Get(HttpStatusCode.OK, "text/xml", body, out var xml, out var error));
            Assert.Equal("<a>é</a>", xml);
            Assert.Equal("", error);

            Get(HttpStatusCode.OK, "text/plain", body, out var plain, out _);
            Assert.NotEqual("<a>é</a>", plain);
        }

        [Fact]
        public void HttpErrorGivesItsStatusCodeAndMessage()
        {
            Assert.Equal(404, Get(HttpStatusCode.NotFound, "text/plain", new byte[0], out var text, out var error));
            Assert.Equal("", text);
            Assert.NotEqual("", error);
        }

        [Fact]
        public void UnreachableHostGivesZero()
        {
            Assert.Equal(0, WebUtil.GetWebContent("http://127.0.0.1:1/cfg", out var text, out var error));
            Assert.Equal("", text);
            Assert.NotEqual("", error);
        }
    }

    /// <summary>ToolsConfigServiceProxy: primary host first, fail-over to the backup on a non-4xx failure.</summary>
    public class ToolsConfigServiceProxyTests
    {
        [Fact]
        public void GetTextConfigFailsOverOnServerErrorsOnly()
        {
            var asked = new List<string>();
            var answers = new Queue<int>(new[] { 200, 404, 500, 200, 503, 200 });
            var original = ClientBase.GetWebContent;
            ClientBase.GetWebContent = (string url, out string text, out string error, IWebProxy proxy) =>
            {
                asked.Add(url);
                var code = answers.Dequeue();
                text = code == 200 ? "cfg" : "";
                error = code == 200 ? "" : "failed " + code;
                return code;
            };
            try
            {
                ConfigProxy.ToolName = "CDFControl";

                var ok = ConfigProxy.GetTextConfig("a.json");
                Assert.True(ok.Success);
                Assert.Equal("cfg", ok.StringContent);
                Assert.Null(ok.PreviousResult);
                Assert.Equal("https://toolsconfig.example/cdfcontrol/a.json", ok.Url);

                var notFound = ConfigProxy.GetTextConfig("b.json");
                Assert.Equal(404, notFound.HttpStatusCode);
                Assert.False(notFound.Success);
                Assert.Null(notFound.PreviousResult);

                var failedOver = ConfigProxy.GetTextConfig("/c.json");
                Assert.Equal(200, failedOver.HttpStatusCode);
                Assert.Equal("https://symbols.example/tmfs/c.json", failedOver.Url);
                Assert.Equal(500, failedOver.PreviousResult.HttpStatusCode);

                // the backup stays active until it fails in turn
                var back = ConfigProxy.GetTextConfig("d.json");
                Assert.Equal("https://symbols.example/tmfs/d.json", back.PreviousResult.Url);
                Assert.Equal("https://toolsconfig.example/cdfcontrol/d.json", back.Url);
                Assert.Empty(answers);
            }
            finally
            {
                ClientBase.GetWebContent = original;
            }
        }

        [Fact]
        public void SymbolServerPathDependsOnTool()
        {
            var asked = new List<string>();
            var original = ClientBase.GetWebContent;
            ClientBase.GetWebContent = (string url, out string text, out string error, IWebProxy proxy) =>
            {
                asked.Add(url);
                text = ""; error = "down";
                return 0;
            };
            try
            {
                ConfigProxy.ToolName = "LTSRAssistant";
                ConfigProxy.GetTextConfig("x");
                ConfigProxy.ToolName = "MsiLogAnalyzer";
                ConfigProxy.GetTextConfig("x");
            }
            finally
            {
                ClientBase.GetWebContent = original;
            }
            Assert.Contains("https://symbols.example/ltsrassistant/x", asked);
            Assert.Contains("https://symbols.example/supportabilitytools/msiloganalyzer/x", asked);
        }
    }

    /// <summary>GAInsights: hit payloads, batching and retries, with the HTTP post recorded.</summary>
    public class GAInsightsTests
    {
        private class RecordingGA : GA
        {
            public readonly List<KeyValuePair<string, string>> Posts = new List<KeyValuePair<string, string>>();
            public Func<HttpStatusCode> Answer = () => HttpStatusCode.OK;

            public RecordingGA() : base(" UA-1 ", "app", "1.0", "client") { }

            internal override HttpStatusCode HttpPost(string address, string data, int timeout = 10000)
            {
                Posts.Add(new KeyValuePair<string, string>(address, data));
                return Answer();
            }
        }

        [Fact]
        public void SendDataPointPostsEventHit()
        {
            var ga = new RecordingGA();
            var kv = ga.GetEventDictionary(" Install ", "Done", "label", " 3 ");
            Assert.Equal("", ga.SendDataPoint(kv));

            var post = Assert.Single(ga.Posts);
            Assert.Equal("https://www.google-analytics.com/collect", post.Key);
            Assert.StartsWith("v=1&tid=UA-1&cid=client&an=app&av=1.0&t=event&ec=Install&ea=Done&el=label&ev=3&ul=", post.Value);
        }

        [Fact]
        public void EventDictionaryNeedsCategoryAndAction()
        {
            var ga = new RecordingGA();
            Assert.Null(ga.GetEventDictionary(" ", "a"));
            Assert.Null(ga.GetEventDictionary("c", null));
            var kv = ga.GetEventDictionary("c", "a", " ", "");
            Assert.False(kv.ContainsKey("el"));
            Assert.False(kv.ContainsKey("ev"));
        }

        [Fact]
        public void InvalidDatapointsAreRejected()
        {
            var ga = new RecordingGA();
            var kv = ga.GetEventDictionary("c", "a&b");
            Assert.Throws<ArgumentException>(() => ga.TrackEvent(kv));
            Assert.Throws<ArgumentException>(() => ga.TrackEvent(new Dictionary<string, string> { ["t"] = "event" }));
            var big = ga.GetEventDictionary("c", new string('x', 9000));
            Assert.Throws<ArgumentException>(() => ga.PushEvent(big));
            Assert.Empty(ga.Posts);
        }

        [Fact]
        public void PushedEventsGoInBatchesOfTwenty()
        {
            var ga = new RecordingGA();
            for (var i = 0; i < 25; i++)
                ga.PushEvent(ga.GetEventDictionary("c", "a" + i));

            var batch = Assert.Single(ga.Posts);
            Assert.Equal("https://www.google-analytics.com/batch", batch.Key);
            Assert.Equal(20, batch.Value.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Length);

            ga.Posts.Clear();
            Assert.Equal("", ga.SendPushedEvent());
            var rest = Assert.Single(ga.Posts).Value.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(5, rest.Length);
            Assert.Contains("&ea=a20&", rest[0]);
        }

        [Fact]
        public void BatchesStayUnderSixteenKilobytes()
        {
            var ga = new RecordingGA();
            for (var i = 0; i < 5; i++)
                ga.PushEvent(ga.GetEventDictionary("c", i + new string('x', 6000)));
            Assert.Equal("", ga.SendPushedEvent());
            Assert.Equal(new[] { 2, 2, 1 }, ga.Posts.Select(p => p.Value.Count(ch => ch == '\n')).ToArray());
        }

        [Fact]
        public void SendPushedEventRetriesThenDropsQueue()
        {
            var ga = new RecordingGA();
            ga.Answer = () => throw new WebException("timed out", WebExceptionStatus.Timeout);
            ga.PushEvent(ga.GetEventDictionary("c", "a"));
            Assert.Equal("timed out", ga.SendPushedEvent());
            Assert.Equal(3, ga.Posts.Count);

            ga.Posts.Clear();
            ga.Answer = () => HttpStatusCode.OK;
            Assert.Equal("", ga.SendPushedEvent());
            Assert.Empty(ga.Posts);

            ga.Answer = () => throw new WebException("bad", null, WebExceptionStatus.ProtocolError, null);
            Assert.Equal("bad", ga.SendDataPoint(ga.GetEventDictionary("c", "a")));
            Assert.Single(ga.Posts);
        }
    }
}
