using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using Obrotro.DeliveryServices.Admin.Exceptions;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.SnapIn;
using Obrotro.DeliveryServices.Admin.SnapIn.Exceptions;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
using Obrotro.DeliveryServices.Admin.SnapIn.Plugin;
using Obrotro.DeliveryServices.Admin.SnapIn.Root;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Utils.Registry;
using Obrotro.DeliveryServices.Admin.Utils.Types;
using Xunit;

namespace AdminConsole.Tests.AdminSnapIn
{
    /// <summary>The console's msc data, plugin discovery and welcome screen; IoC is static, so they share the IoC collection.</summary>
    [Collection("AdminUtil statics")]
    public class AdminSnapInTests : IDisposable
    {
        const string Plugins = @"SOFTWARE\Obrotro\DeliveryServicesManagement\Plugins";

        class Registry : IRegistryHelper
        {
            public readonly Dictionary<string, object> Values = new Dictionary<string, object>();
            object Get(string key, string name) { object v; return Values.TryGetValue(key + "|" + name, out v) ? v : null; }
            public string GetStringFromLocalMachine(string keyPath, string valueName) { return (string)Get(keyPath, valueName); }
            public int? GetIntFromLocalMachine(string keyPath, string valueName) { return (int?)Get(keyPath, valueName); }
            public bool GetBoolFromLocalMachine(string keyPath, string valueName, bool defaultValue) { return (bool?)Get(keyPath, valueName) ?? defaultValue; }
            public IList<string> GetSubKeyNamesFromLocalMachine(string keyPath)
            {
                return Values.Keys.Select(k => k.Split('|')[0]).Where(k => k.StartsWith(keyPath + @"\")).Select(k => k.Substring(keyPath.Length + 1).Split('\\')[0]).Distinct().ToList();
            }
            public IList<string> GetValueNamesFromLocalMachine(string keyPath) { throw new NotSupportedException(); }
        }

        /// <summary>Records the binaries asked for; a binary named "bad.dll" fails to load.</summary>
        class Assemblies : IAssemblyHelper
        {
            public readonly List<string> Loaded = new List<string>();
            public IList<TO> GetAttributedObjectsFromAssembly<TA, TO>(string assemblyPath, Predicate<Type> predicate) where TA : Attribute where TO : class
            {
                if (assemblyPath.EndsWith("bad.dll")) throw new BadImageFormatException(assemblyPath);
                Loaded.Add(assemblyPath);
                return new List<TO>();
            }
        }

        readonly Registry registry = new Registry();
        readonly Assemblies assemblies = new Assemblies();

        public AdminSnapInTests()
        {
            Logger.SetLogger(new NullLogger());
            IoC.SetContainer(new UnityContainer());
            IoC.RegisterInstance<IRegistryHelper>(registry);
            IoC.RegisterInstance<IAssemblyHelper>(assemblies);
            IoC.RegisterInstance<IEventAggregator>(new EventAggregator());
            IoC.RegisterType<ConsoleDisabledViewModel>(new ContainerControlledLifetimeManager());
        }

        public void Dispose() { IoC.SetContainer(null); }

        void Plugin(string name, string binary, string parent = null, bool? firstUse = null, bool? enabled = null)
        {
            var key = Plugins + @"\" + name;
            registry.Values[key + "|"] = binary;
            if (parent != null) registry.Values[key + "|Parent"] = parent;
            if (firstUse != null) registry.Values[key + "|IsFirstUsePlugin"] = firstUse;
            if (enabled != null) registry.Values[key + "|IsEnabled"] = enabled;
        }

        // The side-by-side flag set in one console reads back in the next from the bytes saved in the msc file,
        // and setting it marks the console changed; data is loaded once only, and missing data reads as false.
        [Fact]
        public void MscDataCarriesTheSideBySideFlagAcrossSaves()
        {
            var first = new MmcCustomDataService();
            var changes = 0;
            first.CustomDataChanged += (s, e) => changes++;
            Assert.Equal(false, first.GetValue(MscDataKey.RalveVanSideBySideDeploymentProperty));
            first.SetProperty(MscDataKey.RalveVanSideBySideDeploymentProperty, true);

            var next = new MmcCustomDataService();
            next.Initialize(first.CreateCustomData());

            Assert.Equal(1, changes);
            Assert.Equal(true, next.GetValue(MscDataKey.RalveVanSideBySideDeploymentProperty));
            Assert.Throws<InvalidOperationException>(() => next.Initialize(first.CreateCustomData()));
        }

        // Under a parent, the enabled, installed plugins naming it load from the install folder; first use takes the
        // first-use plugins whatever their parent; a plugin never loads under itself.
        [Fact]
        public void PluginsAreChosenByModeAndParentFromTheRegistry()
        {
            registry.Values[@"SOFTWARE\Obrotro\DeliveryServicesManagement|InstallDir"] = "/opt/ds";
            Plugin("Stores", "stores.dll", "Root");
            Plugin("Cluster", "cluster.dll", "Root");
            Plugin("Off", "off.dll", "Root", enabled: false);
            Plugin("Other", "other.dll", "Stores");
            Plugin("Root", "root.dll", "Root");
            Plugin("Setup", "setup.dll", "Stores", firstUse: true);
            Plugin("Absent", "", "Root");
            var discovery = new PluginDiscovery();

            Assert.Empty(discovery.DiscoverPlugins(OperationMode.Full, "Root"));
            Assert.Equal(new[] { "/opt/ds/stores.dll", "/opt/ds/cluster.dll" }, assemblies.Loaded);
            assemblies.Loaded.Clear();
            discovery.DiscoverPlugins(OperationMode.FirstUse, "Root");
            Assert.Equal(new[] { "/opt/ds/setup.dll" }, assemblies.Loaded);
        }

        // Without an install folder nothing is discovered, and a plugin binary that fails to load names itself.
        [Fact]
        public void DiscoveryFailsWithoutInstallFolderOrOnABadPlugin()
        {
            Plugin("Bad", "bad.dll", "Root");
            Assert.Throws<DeliveryServicesAdminException>(() => new PluginDiscovery().DiscoverPlugins(OperationMode.Full, "Root"));

            registry.Values[@"SOFTWARE\Obrotro\DeliveryServicesManagement|InstallDir"] = "/opt/ds";
            var error = Assert.Throws<PluginLoadException>(() => new PluginDiscovery().DiscoverPlugins(OperationMode.Full, "Root"));
            Assert.Contains("/opt/ds/bad.dll", error.Message);
            Assert.IsType<BadImageFormatException>(error.InnerException);
        }

        // The welcome screen shows loading until told otherwise; a disabled console shows the shared disabled
        // model, an enabled one clears it, and an error model ends the loading too.
        [Fact]
        public void WelcomeScreenFollowsTheConsoleEvents()
        {
            var model = new DeliveryServicesWelcomeScreenViewModel();
            var events = IoC.Resolve<IEventAggregator>();
            Assert.True(model.IsLoading);

            events.GetEvent<ConsolePropertyChangedEvent>().Publish(new ConsolePropertyChangedEventArgs(ConsoleProperty.IsEnabled, false));
            Assert.Same(IoC.Resolve<ConsoleDisabledViewModel>(), model.ConsoleDisabledViewModel);
            Assert.False(model.IsLoading);

            events.GetEvent<ConsolePropertyChangedEvent>().Publish(new ConsolePropertyChangedEventArgs(ConsoleProperty.IsEnabled, true));
            Assert.Null(model.ConsoleDisabledViewModel);
            events.GetEvent<WelcomeScreenLoadingEvent>().Publish(true);
            events.GetEvent<WelcomeScreenErrorEvent>().Publish(new RefreshErrorViewModel());
            Assert.NotNull(model.RefreshErrorViewModel);
            Assert.False(model.IsLoading);
        }
    }
}
