using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Web;
using Obrotro.DeliveryServices.GatewayIdentification;
using Xunit;

namespace Authentication.Tests.GatewayIdentification
{
    public class GatewayDetectorTests
    {
        private static List<GatewayConfiguration> TwoGatewaysOneHostname()
        {
            return new List<GatewayConfiguration>
            {
                new GatewayConfiguration("ag-east", new GatewayIdentifier("gw.example.com"), new GatewayIdentifier(IPAddress.Parse("10.0.0.5"))),
                new GatewayConfiguration("ag-west", new GatewayIdentifier("gw.example.com"), new GatewayIdentifier(IPAddress.Parse("10.0.0.6"))),
            };
        }

        private static FakeRequest Request(string remoteAddress, params string[] headers)
        {
            var request = new FakeRequest();
            request.ServerVariables.Add("REMOTE_ADDR", remoteAddress);
            for (int i = 0; i < headers.Length; i += 2)
            {
                request.Headers.Add(headers[i], headers[i + 1]);
            }

            return request;
        }

        [Fact]
        public void RequestThroughSharedHostname_IsMatchedToTheGatewayOfAForwardedAddress()
        {
            var request = Request(
                "192.168.1.1",
                "X-Obrotro-Via", "gw.example.com",
                "X-Forwarded-For", "172.16.0.1",
                "X-Forwarded-For", "10.0.0.6");
            var detector = new GatewayDetector(TwoGatewaysOneHostname(), "gw-job-store");

            var context = RequestGatewayContextCreator.CreateGatewayContext(request);
            DetectedGatewayState detected;
            Assert.True(detector.TryDetectGateway(context, out detected));

            Assert.Equal("ag-west", detected.GatewayName);
            Assert.Equal("gw.example.com", detected.Hostname);
            Assert.Equal(IPAddress.Parse("10.0.0.6"), detected.Address);
            Assert.Null(detected.TrustCertificateThumbprint);
        }

        [Fact]
        public void UnknownViaHostname_IsRefusedAndLoggedUnlessUnknownGatewaysAreAllowed()
        {
            var detector = new GatewayDetector(TwoGatewaysOneHostname(), "gw-untrusted-store");
            var context = new GatewayContext { RemoteAddress = "10.0.0.5", ObrotroVia = "other.example.com, gw.example.com" };
            DetectedGatewayState detected;

            using (var log = new LogCapture("gw-untrusted-store"))
            {
                Assert.False(detector.TryDetectGatewayNoLogging(context, out detected));
                Assert.Empty(log.Lines);

                Assert.False(detector.TryDetectGateway(context, out detected));
                Assert.Null(detected);
                var line = Assert.Single(log.Lines);
                Assert.Contains("ag-east,ag-west", line);
                Assert.Contains("other.example.com", line);

                Assert.True(detector.TryDetectGatewayNoLogging(context, out detected, allowAccessViaUnknownGateway: true));
                Assert.Null(detected);
            }

            using (var log = new LogCapture("gw-none-store"))
            {
                Assert.False(new GatewayDetector(null, "gw-none-store").TryDetectGateway(context, out detected));
                Assert.Contains("no gateways are configured", Assert.Single(log.Lines));
            }
        }

        [Fact]
        public void TrustCertificate_PicksTheGatewayThatTrustsIt_ElseFallsBackToHostname()
        {
            var gateways = new List<GatewayConfiguration>
            {
                new GatewayConfiguration("ag-a", new GatewayIdentifier("gw.example.com", null, new List<string> { "AAAA" })),
                new GatewayConfiguration("ag-b", new GatewayIdentifier("gw.example.com", null, new List<string> { "BBBB" })),
            };
            var detector = new GatewayDetector(gateways, "gw-trust-store");
            DetectedGatewayState detected;

            Assert.True(detector.TryDetectGateway(
                new GatewayContext { ObrotroVia = "gw.example.com", ObrotroTrustCertRef = "bbbb,AAAA" }, out detected));
            Assert.Equal("ag-b", detected.GatewayName);
            Assert.Equal("bbbb", detected.TrustCertificateThumbprint);

            Assert.True(detector.TryDetectGateway(
                new GatewayContext { ObrotroVia = "gw.example.com", ObrotroTrustCertRef = "CCCC" }, out detected));
            Assert.Equal("ag-a", detected.GatewayName);
            Assert.Null(detected.TrustCertificateThumbprint);
        }

        [Fact]
        public void WithoutVia_GatewayIsFoundByAddress_AndAnExpectedButMissingGatewayIsOnlyWarned()
        {
            var detector = new GatewayDetector(TwoGatewaysOneHostname(), "gw-address-store");
            DetectedGatewayState detected;

            Assert.True(detector.TryDetectGateway(
                new GatewayContext { RemoteAddress = "not-an-address", ObrotroViaVip = " 10.0.0.5 " }, out detected));
            Assert.Equal("ag-east", detected.GatewayName);
            Assert.Equal(IPAddress.Parse("10.0.0.5"), detected.Address);
            Assert.Null(detected.Hostname);

            using (var log = new LogCapture("gw-address-store"))
            {
                Assert.True(detector.TryDetectGateway(new GatewayContext { RemoteAddress = "192.168.1.1" }, out detected));
                Assert.Null(detected);
                Assert.Empty(log.Lines);

                Assert.True(detector.TryDetectGateway(
                    new GatewayContext { RemoteAddress = "192.168.1.1", ObrotroGateway = "ag-north" }, out detected));
                Assert.Null(detected);
                var line = Assert.Single(log.Lines);
                Assert.Contains("ag-north", line);
                Assert.Contains("192.168.1.1", line);
            }
        }

        private sealed class FakeRequest : HttpRequestBase
        {
            private readonly NameValueCollection headers = new NameValueCollection();
            private readonly NameValueCollection serverVariables = new NameValueCollection();

            public override NameValueCollection Headers => headers;

            public override NameValueCollection ServerVariables => serverVariables;
        }

        /// <summary>Records the logged lines that name one service.</summary>
        private sealed class LogCapture : TraceListener
        {
            private readonly string serviceName;
            private readonly List<string> lines = new List<string>();

            public LogCapture(string serviceName)
            {
                this.serviceName = serviceName;
                Trace.Listeners.Add(this);
            }

            public List<string> Lines
            {
                get { lock (lines) { return lines.ToList(); } }
            }

            public override void Write(string message)
            {
            }

            public override void WriteLine(string message)
            {
                if (message != null && message.Contains("'" + serviceName + "'"))
                {
                    lock (lines) { lines.Add(message); }
                }
            }

            protected override void Dispose(bool disposing)
            {
                Trace.Listeners.Remove(this);
                base.Dispose(disposing);
            }
        }
    }
}
