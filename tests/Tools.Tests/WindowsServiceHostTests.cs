using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using Castle.MicroKernel.Registration;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Exceptions;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Properties;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Xunit;

namespace Tools.Tests.WindowsServiceHost
{
    /// <summary>
    /// The service host through its Main under mono-service, with a configuration naming the host's
    /// own startup module and <see cref="RecordingStartupModule"/>, which registers the configured
    /// echo services.
    /// </summary>
    public class WindowsServiceHostTests : ServiceHostCopy
    {
        public WindowsServiceHostTests() : base("svchost-") { }

        static string Module<T>() => typeof(T).FullName + ", " + typeof(T).Assembly.GetName().Name;

        void WriteConfig(string services)
        {
            File.WriteAllText(Path.Combine(dir, Exe + ".config"), $@"<?xml version=""1.0"" encoding=""utf-8""?>
<configuration>
  <configSections>
    <section name=""container"" type=""Castle.Windsor.Configuration.AppDomain.CastleSectionHandler, Castle.Windsor"" />
    <sectionGroup name=""obrotro.deliveryservices"">
      <section name=""hostedServices"" type=""{typeof(ServiceControlsConfigSection).AssemblyQualifiedName}"" />
    </sectionGroup>
  </configSections>
  <container>
    <components>
      <component id=""serviceHosting"" service=""{Module<IStartupModule>()}"" type=""{Module<ServiceHostingStartupModule>()}"" />
      <component id=""recording"" service=""{Module<IStartupModule>()}"" type=""{Module<RecordingStartupModule>()}"" />
    </components>
  </container>
  <obrotro.deliveryservices>
    <hostedServices><services>{services}</services></hostedServices>
  </obrotro.deliveryservices>
</configuration>");
        }

        static string Service(string name, bool enabled, int order, string uri) =>
            $@"<add name=""{name}"" enabled=""{enabled.ToString().ToLowerInvariant()}"" order=""{order}""><endpoint uri=""{uri}"" /></add>";

        List<string> Record() => File.Exists(Path.Combine(dir, RecordingStartupModule.RecordFile))
            ? File.ReadAllLines(Path.Combine(dir, RecordingStartupModule.RecordFile)).ToList()
            : new List<string>();

        List<string> WaitFor(string line)
        {
            for (var i = 0; i < 300 && !Record().Contains(line); i++)
            {
                Thread.Sleep(100);
            }

            return Record();
        }

        Process StartHost()
        {
            var info = new ProcessStartInfo("mono-service", $"--no-daemon -l:{dir}/host.lock -d:{dir} {dir}/{Exe}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            return Process.Start(info);
        }

        static void Stop(Process host)
        {
            Process.Start("kill", host.Id.ToString()).WaitForExit();
            Assert.True(host.WaitForExit(30000), "the host did not stop");
        }

        [Fact]
        public void RunsConfiguredStartupModulesThenOpensEnabledServicesInOrderAndClosesThemInReverse()
        {
            int first = FreePort(), second = FreePort();
            WriteConfig(
                Service("late", true, 2, $"http://127.0.0.1:{second}/late") +
                Service("off", false, 0, "http://127.0.0.1:1/off") +
                Service("early", true, 1, $"http://127.0.0.1:{first}/early"));

            using (var host = StartHost())
            {
                try
                {
                    var record = WaitFor("opened late");
                    Assert.Equal(new[] { "pre", "register", "post", "created early", "opened early", "created late", "opened late" }, record);

                    var factory = new ChannelFactory<IEcho>(new BasicHttpBinding(), $"http://127.0.0.1:{second}/late");
                    Assert.Equal("late: hi", factory.CreateChannel().Echo("hi"));
                    factory.Close();
                }
                finally
                {
                    Stop(host);
                }
            }

            Assert.Equal(new[] { "stopping early", "stopping late", "closed late", "closed early" }, Record().Skip(7));
        }

        [Fact]
        public void ServiceThatFailsToOpenStopsTheHostAndClosesTheServicesOpenedBeforeIt()
        {
            int port = FreePort();
            WriteConfig(
                Service("early", true, 1, $"http://127.0.0.1:{port}/early") +
                Service("late", true, 2, "ftp://127.0.0.1/late"));

            // mono-service runs OnStop for the service's own Stop() but keeps the process, so the
            // test ends it after the stop.
            List<string> record;
            using (var host = StartHost())
            {
                record = WaitFor("closed early");
                Stop(host);
            }

            Assert.Equal(new[] { "pre", "register", "post", "created early", "opened early", "created late",
                "stopping early", "stopping late", "closed early" }, record);
        }

        /// <summary>
        /// In this process: each phase runs over every module before the next, and a failure names
        /// the phase it happened in.
        /// </summary>
        [Fact]
        public void FailingModuleStopsStartupWithThePhaseItFailedIn()
        {
            var calls = new List<string>();
            WindsorServiceLocatorInitializer.Initialize();
            WindsorServiceLocatorInitializer.Locator.Container.Register(
                Component.For<IStartupModule>().Named("a-" + Guid.NewGuid()).Instance(new ScriptedModule("a", calls, failIn: null)),
                Component.For<IStartupModule>().Named("b-" + Guid.NewGuid()).Instance(new ScriptedModule("b", calls, failIn: "register")));

            var e = Assert.Throws<StartupModuleException>(() => ServiceHostingController.CallStartUpModules());

            Assert.Equal(Resources.StartupModules_RegistrationError, e.Message);
            Assert.Equal("b register", e.InnerException.Message);
            Assert.Equal(new[] { "a pre", "b pre", "a register", "b register" }, calls);
        }

        class ScriptedModule : IStartupModule
        {
            readonly string name;
            readonly List<string> calls;
            readonly string failIn;

            public ScriptedModule(string name, List<string> calls, string failIn)
            {
                this.name = name;
                this.calls = calls;
                this.failIn = failIn;
            }

            void Call(string phase)
            {
                calls.Add(name + " " + phase);
                if (phase == failIn)
                {
                    throw new InvalidOperationException(name + " " + phase);
                }
            }

            public void PreRegisterComponents() => Call("pre");

            public void RegisterComponents() => Call("register");

            public void PostRegisterComponents() => Call("post");
        }
    }

    [ServiceContract]
    public interface IEcho
    {
        [OperationContract]
        string Echo(string text);
    }

    /// <summary>
    /// Test-made startup module that the host's configuration names: it registers an echo service for
    /// each configured service control and writes what the host does with them to a file beside it.
    /// </summary>
    public class RecordingStartupModule : IStartupModule
    {
        public const string RecordFile = "record.txt";

        internal static void Write(string line)
        {
            lock (typeof(RecordingStartupModule))
            {
                File.AppendAllText(Path.Combine(Path.GetDirectoryName(typeof(RecordingStartupModule).Assembly.Location), RecordFile), line + "\n");
            }
        }

        public void PreRegisterComponents() => Write("pre");

        public void RegisterComponents()
        {
            Write("register");
            foreach (var settings in ServiceLocation.GetInstanceOrDefault<ServiceControlsSettings>())
            {
                var s = settings;
                WindsorServiceLocatorInitializer.Locator.Container.Register(
                    Component.For<IWcfServiceControl>().Named(s.Name).UsingFactoryMethod(() => new EchoService(s)));
            }
        }

        public void PostRegisterComponents() => Write("post");
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class EchoService : IEcho, IWcfServiceControl
    {
        public EchoService(ServiceControlSettings settings) => Settings = settings;

        public ServiceControlSettings Settings { get; }

        public string Echo(string text) => Settings.Name + ": " + text;

        public void OnCreated(ServiceControlSettings serviceControlSettings)
        {
        }

        public void OnServiceHostCreated(ServiceHost host)
        {
            RecordingStartupModule.Write("created " + Settings.Name);
            host.AddServiceEndpoint(typeof(IEcho), new BasicHttpBinding(), Settings.Endpoint.Uri);
            host.Opened += (o, e) => RecordingStartupModule.Write("opened " + Settings.Name);
            host.Closed += (o, e) => RecordingStartupModule.Write("closed " + Settings.Name);
        }

        public void OnStopping() => RecordingStartupModule.Write("stopping " + Settings.Name);
    }
}
