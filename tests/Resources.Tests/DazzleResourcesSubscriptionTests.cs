using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Obrotro.DeliveryServices.DazzleResources.Subscription;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Configuration;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces.Exceptions;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Models.Data;
using Obrotro.DeliveryServices.DazzleResources.Subscription.PerformanceCounters;
using Obrotro.DeliveryServices.PerformanceCounters;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFront.Model.Store;
using Xunit;

namespace Resources.Tests.DazzleResourcesSubscription
{
    /// <summary>
    /// Part 302: the store's dazzleSubscriptions section, read and saved by the store service's model.
    /// </summary>
    public class SubscriptionsConfigurationTests : IDisposable
    {
        private readonly string path = Path.Combine(Path.GetTempPath(), "subs-" + Guid.NewGuid().ToString("N") + ".config");

        public void Dispose()
        {
            File.Delete(path);
        }

        private System.Configuration.Configuration Open(string section)
        {
            File.WriteAllText(path, "<?xml version='1.0'?><configuration><configSections>"
                + "<sectionGroup name='obrotro.deliveryservices'><section name='dazzleSubscriptions' type='"
                + typeof(SubscriptionsConfiguration).FullName + ", " + typeof(SubscriptionsConfiguration).Assembly.GetName().Name
                + "' /></sectionGroup></configSections><obrotro.deliveryservices>" + section + "</obrotro.deliveryservices></configuration>");
            return ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = path }, ConfigurationUserLevel.None);
        }

        [Fact]
        public void StoreServiceReadsAndSavesTheSubscriptionSettings()
        {
            var configuration = Open("<dazzleSubscriptions enabled='true' factoryName='adoFactory' connectionStringKey='StoreDb' />");
            var service = new StoreService(1, "/Obrotro/Store", "Store", configuration, Guid.NewGuid(), Guid.NewGuid(), new Dictionary<string, string>());

            Assert.Equal("True|adoFactory|StoreDb", string.Join("|", service.Subscription.Enabled, service.Subscription.FactoryName, service.Subscription.ConnectionString));

            service.Subscription.Enabled = false;
            service.Subscription.FactoryName = "lockedDownFactory";
            service.Save();

            // Mono can't reopen a saved configuration (see tests/Framework.Tests), so the saved file is read as XML.
            var saved = XDocument.Load(path).Descendants("dazzleSubscriptions").Single();
            Assert.Equal("false", saved.Attribute("enabled").Value.ToLowerInvariant());
            Assert.Equal("lockedDownFactory", saved.Attribute("factoryName").Value);
            Assert.Equal("StoreDb", saved.Attribute("connectionStringKey").Value);
        }

        [Fact]
        public void SetRefusesNullAndOtherSettings()
        {
            var section = (SubscriptionsConfiguration)Open("<dazzleSubscriptions enabled='false' factoryName='' />").GetSection("obrotro.deliveryservices/dazzleSubscriptions");

            Assert.Equal("_", section.ConnectionStringKey);
            Assert.Throws<ArgumentNullException>(() => section.Set(null));
            Assert.Throws<NullReferenceException>(() => section.Set(new HttpBasicAuthentication()));
        }
    }

    /// <summary>
    /// Part 302: the subscription events the ADO manager (117) logs, with the part's resource texts.
    /// </summary>
    public class SubscriptionLoggerTests
    {
        private class Capture : TraceListener
        {
            public readonly List<string> Lines = new List<string>();
            public override void Write(string message) { }
            public override void WriteLine(string message) { }
            public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
            {
                Lines.Add(eventType + " " + message);
            }

            public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args)
            {
                Lines.Add(eventType + " " + (args == null ? format : string.Format(format, args)));
            }
        }

        [Fact]
        public void EventsAreLoggedAsErrorsWithTheirTexts()
        {
            var capture = new Capture();
            Trace.Listeners.Add(capture);
            try
            {
                SubscriptionLogger.LogDataSourceUnavailable("db1", "System.Data.SqlClient", new TimeoutException("late"));
                SubscriptionLogger.LogDataConflictPropertiesTooLarge(5000, 4096);
            }
            finally
            {
                Trace.Listeners.Remove(capture);
            }

            Assert.StartsWith("Error [2003:8] Connection to data source 'db1' with provider 'System.Data.SqlClient' can not be established.", capture.Lines[0]);
            Assert.Contains("late", capture.Lines[0]);
            Assert.Equal("Error [2003:7] The size of the properties (5000) exceeds the maximum size of 4096", capture.Lines[1]);
        }
    }

    /// <summary>
    /// Part 302: the timing wrapper hands each call to the manager it wraps, results and failures alike.
    /// </summary>
    public class SubscriptionManagersTests
    {
        [Fact]
        public void MonitoringManagerForwardsResultsAndFailures()
        {
            var user = new UserData("S-1-5-21-1", "DOM\\user", null);
            using (var lockedDown = new MonitoringSubscriptionManager(new LockedDownSubscriptionsManager()))
            {
                var added = lockedDown.AddSubscription(user, "r1", SubscriptionStatus.Unsubscribed, null);
                Assert.Equal("r1|r1|subscribed", string.Join("|", added.SubscriptionId, added.ResourceId, added.Status));
                Assert.Empty(lockedDown.GetSubscriptions(user));
                Assert.Equal(OperationResult.Success, lockedDown.RemoveSubscription(user, "r1"));
                Assert.True(lockedDown.IsReadOnly);
                Assert.False(lockedDown.SupportsBulkFetch);
            }

            var unavailable = new MonitoringSubscriptionManager(new UnavailableSubscriptionsManager());
            Assert.True(unavailable.Enabled);
            Assert.Throws<SubscriptionsDataSourceUnavailableException>(() => unavailable.GetSubscription(user, "r1"));
            Assert.Throws<SubscriptionsDataSourceUnavailableException>(() => unavailable.SaveChanges());
            Assert.Throws<ArgumentNullException>(() => new MonitoringSubscriptionManager(null));
        }

        [Fact]
        public void InstallerCreatesEveryCounterTheMonitoringManagerTimes()
        {
            var installer = (PerformanceCounterInstaller)new CountersInstaller().Installers[0];
            var names = installer.Counters.Cast<CounterCreationData>().Select(c => c.CounterName).ToList();

            Assert.Equal(CounterConstants.Category, installer.CategoryName);
            foreach (var counter in new[] { "Dispose", "SaveChanges", "GetSubscriptions", "GetSubscription", "AddSubscriptions", "RemoveSubscriptions", "UpdateSubscription" })
            {
                Assert.Subset(new HashSet<string>(names), new HashSet<string>(AveragingRateTotalCounter.CreateCounterCreationData(counter).Select(c => c.CounterName)));
            }
        }
    }
}
