namespace Framework.Tests.DeliveryServicesLogging
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.DeliveryServices.Configuration.Interfaces;
    using Obrotro.DeliveryServices.Logging;
    using Obrotro.DeliveryServices.Logging.Common;
    using Obrotro.DeliveryServices.Logging.Interfaces;
    using Xunit;

    public class RecordingConsumer : ILogConsumer
    {
        public readonly List<LogEvent> Events = new List<LogEvent>();

        public bool Fail { get; set; }

        public void LogMessageReceived(object sender, LogEvent ev)
        {
            if (Fail)
            {
                throw new IOException("consumer down");
            }
            Events.Add(ev);
        }
    }

    /// <summary>A factory whose object is no log consumer.</summary>
    public class NotAConsumerFactory : IConfiguredObjectFactory
    {
        public object CreateObject(ConfigurationElement section)
        {
            return "not a consumer";
        }
    }

    public class TraceCapture : TraceListener
    {
        public readonly List<string> Lines = new List<string>();

        public TraceCapture() { Trace.Listeners.Add(this); }

        public override void Write(string message) { lock (Lines) Lines.Add(message); }

        public override void WriteLine(string message) { Write(message); }

        protected override void Dispose(bool disposing)
        {
            Trace.Listeners.Remove(this);
            base.Dispose(disposing);
        }
    }

    public class LoggerImplTests
    {
        [Fact]
        public void DuplicatesPastTheLimitAreSuppressedWithAWarningAndCountedWhenTheIntervalEnds()
        {
            var consumer = new RecordingConsumer();
            var logger = new LoggerImpl(new[] { consumer }, TimeSpan.FromMilliseconds(500), 2);

            for (var i = 0; i < 4; i++)
            {
                logger.LogMessage(5, 3, MessageType.Error, null, "disk full");
            }
            logger.LogMessage(6, 3, MessageType.Information, null, "other");

            Assert.Equal(new[] { "disk full", "disk full" }, consumer.Events.Take(2).Select(e => e.Message));
            var warning = consumer.Events[2];
            Assert.Equal(new object[] { LoggerImpl.LogCategoryId, LoggerImpl.LogSupressionWarningId, MessageType.Warning },
                         new object[] { warning.Category, warning.Id, warning.Type });
            Assert.Contains("'disk full'", warning.Message);
            Assert.Equal("other", consumer.Events[3].Message);
            Assert.Equal(4, consumer.Events.Count);

            Thread.Sleep(700);
            logger.LogMessage(5, 3, MessageType.Error, new InvalidOperationException("inner cause"), "disk full");

            var ended = consumer.Events[4];
            Assert.Equal(LoggerImpl.LogSupressionInformationId, ended.Id);
            Assert.Contains("was suppressed 2 times", ended.Message);
            var logged = consumer.Events[5];
            Assert.Equal(new object[] { (ushort)5, (ushort)3, MessageType.Error }, new object[] { logged.Id, logged.Category, logged.Type });
            Assert.StartsWith("disk full" + Environment.NewLine + typeof(InvalidOperationException).AssemblyQualifiedName, logged.Message);
            Assert.Contains("inner cause", logged.Message);
        }

        [Fact]
        public void AFailingConsumerDoesNotStopTheOthersAndAllFailingFallsBackToTheDefaultEventLog()
        {
            var broken = new RecordingConsumer { Fail = true };
            var working = new RecordingConsumer();
            var marker = Guid.NewGuid().ToString("N");

            using (var trace = new TraceCapture())
            {
                new LoggerImpl(new[] { broken, working }, TimeSpan.FromMinutes(1), 10)
                    .LogMessage(1, 2, MessageType.Warning, null, "kept " + marker);
                Assert.Equal("kept " + marker, working.Events.Single().Message);
                Assert.DoesNotContain(trace.Lines.ToArray(), line => line.Contains("[2:1] kept " + marker));

                new LoggerImpl(new[] { broken }, TimeSpan.FromMinutes(1), 10)
                    .LogMessage(1, 2, MessageType.Warning, null, "lost " + marker);
                Assert.Contains(trace.Lines.ToArray(), line => line.Contains("[2:1] lost " + marker));
            }
        }
    }

    [Collection("DeliveryServicesConfiguration")]
    public class LoggerConfigurationParserTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ds-logging-" + Guid.NewGuid().ToString("N"));

        public LoggerConfigurationParserTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            ConfigurationUtil.OverrideConfiguration = null;
            Directory.Delete(folder, true);
        }

        private void ReadConfiguration(string consumers, string logFile)
        {
            var assembly = ", " + typeof(LoggerImpl).Assembly.GetName().Name;
            var path = Path.Combine(folder, "app.config");
            File.WriteAllText(path,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><configSections>" +
                "<sectionGroup name=\"obrotro.deliveryservices\">" +
                "<section name=\"logger\" type=\"" + typeof(LoggerConfigurationSection).FullName + assembly + "\" />" +
                "<section name=\"textFileLogger\" type=\"" + typeof(TextFileLoggerConfigSection).FullName + assembly + "\" />" +
                "</sectionGroup></configSections><obrotro.deliveryservices>" +
                "<logger duplicateLimit=\"3\"><logConsumers>" + consumers + "</logConsumers></logger>" +
                "<textFileLogger fileName=\"" + logFile + "\" />" +
                "</obrotro.deliveryservices></configuration>");
            ConfigurationUtil.ReadConfigurationFromFile(path);
        }

        [Fact]
        public void ConfiguredTextFileConsumerWritesEachLoggedMessage()
        {
            var logFile = Path.Combine(folder, "delivery.log");
            ReadConfiguration(
                "<add name=\"obrotro.deliveryservices/textFileLogger\" value=\"" + typeof(TextFileLoggerFactory).AssemblyQualifiedName + "\" />" +
                "<add name=\"dropped\" value=\"" + typeof(NotAConsumerFactory).AssemblyQualifiedName + "\" />",
                logFile);

            var logger = (LoggerImpl)new LoggerConfigurationParser().CreateLogger();
            logger.LogMessage(42, 7, MessageType.Error, null, "store unreachable");

            Assert.IsType<TextFileLogger>(logger.Consumers.Single());
            // The finalizer writes "Closed" and would race the folder's deletion.
            GC.SuppressFinalize(logger.Consumers.Single());
            var lines = File.ReadAllLines(logFile);
            Assert.StartsWith("Initialised ", lines[0]);
            Assert.EndsWith(" 42 7 " + MessageType.Error + " store unreachable", lines[1]);
        }

        [Fact]
        public void AMissingLoggerSectionIsAConfigurationError()
        {
            ReadConfiguration("", Path.Combine(folder, "unused.log"));

            var ex = Assert.Throws<ConfigurationErrorsException>(() => new LoggerConfigurationParser("obrotro.deliveryservices/nologger").CreateLogger());
            Assert.Contains("The section of type " + typeof(LoggerConfigurationSection).FullName + " named obrotro.deliveryservices/nologger does not exist.", ex.Message);
        }

        [Fact]
        public void TextFileFactoryPlacesTildeNamesBesideTheConfigurationFileAndRefusesOtherSections()
        {
            var factory = new TextFileLoggerFactory();
            var expected = Path.Combine(Path.GetDirectoryName(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile), "ds-logging-" + Guid.NewGuid().ToString("N") + ".log");
            try
            {
                factory.CreateObject(new TextFileLoggerConfigSection { FileName = "~\\" + Path.GetFileName(expected) });
                Assert.True(File.Exists(expected));
            }
            finally
            {
                File.Delete(expected);
            }

            Assert.Throws<ArgumentOutOfRangeException>(() => factory.CreateObject(new WindowsEventLoggerConfigSection()));
            Assert.Throws<ArgumentOutOfRangeException>(() => new TextFileLogger(""));
        }
    }

    public class WindowsEventLoggerTests
    {
        [Fact]
        public void EventLogConsumerWritesEntriesAndRefusesAnUnknownSource()
        {
            // Mono keeps a local event log in a folder when MONO_EVENTLOG_TYPE names one.
            var store = Path.Combine(Path.GetTempPath(), "ds-eventlog-" + Guid.NewGuid().ToString("N"));
            var previous = Environment.GetEnvironmentVariable("MONO_EVENTLOG_TYPE");
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + store);
            try
            {
                EventLog.CreateEventSource("Delivery Services Test", "DeliveryServicesTest");
                var consumer = new WindowsEventLogger("Delivery Services Test");
                new LoggerImpl(new[] { consumer }, TimeSpan.FromMinutes(1), 10)
                    .LogMessage(9, 4, MessageType.Warning, null, "certificate expires soon");
                consumer.Dispose();
                consumer.LogMessageReceived(this, new LogEvent("after dispose", MessageType.Error, 4, 9));

                var entry = new EventLog("DeliveryServicesTest").Entries.Cast<EventLogEntry>().Single();
                Assert.Equal("DeliveryServicesTest", consumer.LogName);
                Assert.Equal(new object[] { "certificate expires soon", EventLogEntryType.Warning, 9L, (short)4 },
                             new object[] { entry.Message, entry.EntryType, entry.InstanceId, entry.CategoryNumber });

                using (var trace = new TraceCapture())
                {
                    var ex = Assert.Throws<ConfigurationErrorsException>(() => new WindowsEventLogger("No Such Source"));
                    Assert.Equal("The specified source No Such Source does not exist.", ex.Message);
                    Assert.Contains(trace.Lines.ToArray(), line => line.Contains("The specified source No Such Source does not exist."));
                }
                Assert.Throws<ArgumentOutOfRangeException>(() => new WindowsEventLoggerFactory().CreateObject(new TextFileLoggerConfigSection()));
            }
            finally
            {
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", previous);
                if (Directory.Exists(store))
                {
                    Directory.Delete(store, true);
                }
            }
        }
    }
}
