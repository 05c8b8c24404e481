using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Obrotro.DeliveryServices.Logging.Common;
using Obrotro.Web.DeliveryServicesProxy.Logging;
using Obrotro.Web.DeliveryServicesProxy.Logging.Properties;
using Xunit;

namespace Web.Tests.DeliveryServicesProxyLogging
{
    public class ObrotroWebDeliveryServicesProxyLTests
    {
        private sealed class Capture : TraceListener
        {
            public readonly List<Tuple<TraceEventType, int, string>> Events = new List<Tuple<TraceEventType, int, string>>();

            public override void TraceEvent(TraceEventCache cache, string source, TraceEventType type, int id, string message)
            {
                lock (Events) Events.Add(Tuple.Create(type, id, message));
            }

            public override void TraceEvent(TraceEventCache cache, string source, TraceEventType type, int id, string format, params object[] args)
            {
                TraceEvent(cache, source, type, id, args == null ? format : string.Format(format, args));
            }

            public override void Write(string message) { }
            public override void WriteLine(string message) { }
        }

        private static TraceSource Source(Capture capture)
        {
            var source = new TraceSource("Web.Tests.Receiver", SourceLevels.All);
            source.Listeners.Clear();
            source.Listeners.Add(capture);
            return source;
        }

        // The application's plug-in check: the node name picks the text, both outputs get warning 4.
        [Fact]
        public void LogMissingPlugin_NodeNameSelectsText_WritesWarningToTraceSourceAndCommonLog()
        {
            var capture = new Capture();
            var common = new Capture();
            Trace.Listeners.Add(common);
            try
            {
                var logger = new WebReceiverLogger(Source(capture));
                logger.LogMissingPlugin("/Clients/mac.dmg", "MACOS");
                logger.LogMissingPlugin("/Clients/win.exe", "win32");
            }
            finally
            {
                Trace.Listeners.Remove(common);
            }

            var mac = string.Format(Resources.MissingMacOSPluginMessage, "/Clients/mac.dmg");
            var win = string.Format(Resources.MissingWin32PluginMessage, "/Clients/win.exe");
            Assert.NotEqual(Resources.MissingMacOSPluginMessage, Resources.MissingWin32PluginMessage);
            Assert.Equal(new[]
            {
                Tuple.Create(TraceEventType.Warning, 4, mac),
                Tuple.Create(TraceEventType.Warning, 4, win),
            }, capture.Events);
            Assert.Contains(common.Events, e => e.Item1 == TraceEventType.Warning && e.Item3.Contains(mac));
            Assert.Contains(common.Events, e => e.Item1 == TraceEventType.Warning && e.Item3.Contains(win));
        }

        // An error with an exception: placeholders filled, and the trace text carries the exception.
        [Fact]
        public void LogSessionSettingsFailure_FormatsBothValues_TraceTextCarriesException()
        {
            var capture = new Capture();
            var ex = new InvalidOperationException("bad timeout");

            new WebReceiverLogger(Source(capture)).LogSessionSettingsFailure(ex, "20", "en,de");

            var message = string.Format(Resources.SessionSettingsFailureMessage, "20", "en,de");
            Assert.Contains("20", message);
            Assert.Contains("en,de", message);
            var e = Assert.Single(capture.Events);
            Assert.Equal(TraceEventType.Error, e.Item1);
            Assert.Equal(7, e.Item2);
            Assert.Equal(message + @"\n" + ex, e.Item3);
        }

        // Other parts (the store proxy, the auth controllers) pass the Pascal-case severities.
        [Fact]
        public void CommonLogger_SeveritiesAsOtherPartsSpellThem_MapToTraceLevels()
        {
            var capture = new Capture();
            var logger = new CommonLogger(Source(capture));

            logger.LogMessage(1, 3002, MessageType.Error, null, "e");
            logger.LogMessage(2, 3002, MessageType.Warning, null, "w");
            logger.LogMessage(3, 3002, MessageType.TRACE, null, "t");

            Assert.Equal(new[] { TraceEventType.Error, TraceEventType.Warning, TraceEventType.Information },
                capture.Events.Select(e => e.Item1).ToArray());
            Assert.Equal(new[] { "e", "w", "t" }, capture.Events.Select(e => e.Item3).ToArray());
        }
    }
}
