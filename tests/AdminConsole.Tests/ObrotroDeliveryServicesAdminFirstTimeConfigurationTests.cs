using System;
using System.Collections.Generic;
using System.Threading;
using Castle.DynamicProxy;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.Common.Events;
using Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode.Controls;
using Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode.Properties;
using Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode.Wizard.Models;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.RoamingModel.Interfaces;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Framework.Utilities;
using Xunit;

namespace AdminConsole.Tests.FirstTimeConfiguration
{
    /// <summary>The first-time configuration's welcome screen and new deployment wizard (the node and join dialog are WPF types, which Mono lacks); IoC is static.</summary>
    [Collection("AdminUtil statics")]
    public class FirstTimeConfigurationTests : IDisposable
    {
        /// <summary>Answers the business logic's calls by method name and records them.</summary>
        class Fake : IInterceptor
        {
            public readonly List<string> Calls = new List<string>();
            public readonly Dictionary<string, Func<object[], object>> Answers = new Dictionary<string, Func<object[], object>>();
            public void Intercept(IInvocation invocation)
            {
                lock (Calls) Calls.Add(invocation.Method.Name + "(" + string.Join(",", invocation.Arguments) + ")");
                Func<object[], object> answer;
                if (Answers.TryGetValue(invocation.Method.Name, out answer)) invocation.ReturnValue = answer(invocation.Arguments);
                else if (invocation.Method.ReturnType.IsValueType && invocation.Method.ReturnType != typeof(void)) invocation.ReturnValue = Activator.CreateInstance(invocation.Method.ReturnType);
            }
            public T Register<T>() where T : class
            {
                var proxy = new ProxyGenerator().CreateInterfaceProxyWithoutTarget<T>(this);
                IoC.RegisterInstance<T>(proxy);
                return proxy;
            }
        }

        readonly Fake cluster = new Fake(), utilities = new Fake(), iis = new Fake(), roaming = new Fake(), messages = new Fake();
        readonly EventAggregator events = new EventAggregator();
        readonly ServerInfo local = new ServerInfo("DS1", "ds1.example.com");

        public FirstTimeConfigurationTests()
        {
            Logger.SetLogger(new NullLogger());
            IoC.SetContainer(new UnityContainer());
            IoC.RegisterInstance<IEventAggregator>(events);
            cluster.Register<IClusterConfigurationBL>();
            utilities.Register<IUtilitiesBL>();
            iis.Register<IiisBL>();
            roaming.Register<IRoamingBL>();
            messages.Register<IMessageBoxProvider>();
            utilities.Answers["get_LocalServer"] = a => local;
        }

        public void Dispose() { IoC.SetContainer(null); }

        // The welcome screen's choices reach the node as the new and join deployment events; a service refresh
        // puts the screen into its loading state.
        [Fact]
        public void WelcomeScreenPublishesTheChoicesAndShowsLoadingOnRefresh()
        {
            var seen = new List<string>();
            events.GetEvent<NewClusterDeploymentEvent>().Subscribe(e => seen.Add("new"), true);
            events.GetEvent<JoinClusterDeploymentEvent>().Subscribe(e => seen.Add("join"), true);
            events.GetEvent<WelcomeScreenLoadingEvent>().Subscribe(loading => seen.Add("loading " + loading), true);

            var welcome = new WelcomeScreenViewModel();
            welcome.NewClusterDeploymentCommand.Execute(null);
            welcome.JoinClusterDeploymentCommand.Execute(null);
            events.GetEvent<ServiceRefreshStartedEvent>().Publish(null);

            Assert.Equal(new[] { "new", "join", "loading True" }, seen);
        }

        // The new deployment page suggests the first IIS site's address, flags a wildcard host and plain HTTP, and
        // refuses a path; creating makes this server a new server group on that site, then adds the roaming features.
        [Fact]
        public void NewDeploymentWizardCreatesTheServerGroupOnTheChosenSite()
        {
            iis.Answers["GetWebSites"] = a => new List<IISSite> { new IISSite { Id = 3, Name = "Default" }, new IISSite { Id = 4, Name = "Other" } };
            utilities.Answers["GetSuggestedBaseHostUri"] = a => " http://*/ ";
            var page = new FTUWizardPageViewModel();
            Assert.True(page.DoMultipleSitesExist);
            Assert.Equal("http://*/", page.ServerAddress);
            Assert.True(page.IsIncompleteServerAddress);
            Assert.True(page.IsUsingHttpProtocol);

            page.ServerAddress = "https://ds.example.com/store";
            page.UpdateIsValidFlags();
            Assert.False(page.IsValid);
            Assert.Equal(string.Format(Resources.BaseURL_Prompt_Error, "http://localhost:80/path"), page.InvalidReason);
            page.ServerAddress = "https://ds.example.com/";
            page.UpdateIsValidFlags();
            Assert.True(page.IsValid);
            Assert.False(page.IsUsingHttpProtocol || page.IsIncompleteServerAddress);

            var wizard = new FTUWizardViewModel { PageViewModel = page, Error = new ErrorViewModel() };
            var creating = new FTUWizardCreatingViewModel(wizard);
            var done = new ManualResetEvent(false);
            creating.Completed += (s, e) => done.Set();
            creating.OnShow();
            Assert.True(done.WaitOne(5000));
            Assert.Contains("SetNewClusterEnvironment(https://ds.example.com/," + local + ",3)", cluster.Calls);
            Assert.Equal(new[] { "InstallRoamingFeature()", "InstallAGDiscoverFeature()" }, roaming.Calls);

            cluster.Answers["SetNewClusterEnvironment"] = a => { throw new InvalidOperationException("site in use"); };
            string error = null;
            creating.Errored += (s, e) => { error = wizard.Error.ErrorDescription; done.Set(); };
            done.Reset();
            creating.OnShow();
            Assert.True(done.WaitOne(5000));
            Assert.Equal("site in use", error);
            Assert.Equal(Resources.Deployment_Error_Title, wizard.Error.ErrorTitle);
        }
    }
}
