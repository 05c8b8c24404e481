using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Castle.DynamicProxy;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.RoamingModel.Events;
using Obrotro.DeliveryServices.Admin.RoamingModel.Interfaces;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
using Obrotro.DeliveryServices.Admin.Stores.Controllers;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Stores.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
using Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell;
using Xunit;

namespace AdminConsole.Tests.Stores
{
    /// <summary>The stores node's refresh (its node and views are WPF types, which Mono lacks); IoC and the controller's business layers are static.</summary>
    [Collection("AdminUtil statics")]
    public class StoresNodeTests : IDisposable
    {
        /// <summary>Answers the business layers' calls by method name.</summary>
        class Fake : IInterceptor
        {
            public readonly Dictionary<string, Func<object>> Answers = new Dictionary<string, Func<object>>();
            public void Intercept(IInvocation invocation)
            {
                Func<object> answer;
                if (Answers.TryGetValue(invocation.Method.Name, out answer)) invocation.ReturnValue = answer();
            }
            public void Register<T>() where T : class
            {
                IoC.RegisterInstance<T>(new ProxyGenerator().CreateInterfaceProxyWithoutTarget<T>(this));
            }
        }

        // StoresController resolves its business layers once, so one fake answers for every test.
        static readonly Fake bl = new Fake();
        readonly EventAggregator events = new EventAggregator();

        public StoresNodeTests()
        {
            Logger.SetLogger(new NullLogger());
            IoC.SetContainer(new UnityContainer());
            IoC.RegisterInstance<IEventAggregator>(events);
            bl.Register<IStoresBL>();
            bl.Register<IAuthenticationBL>();
            bl.Register<IWebReceiversBL>();
            bl.Register<IRoamingBL>();
        }

        public void Dispose() { IoC.SetContainer(null); }

        static IISSiteDetails Site(string name, string path) { return new IISSiteDetails { Id = 1, FriendlyName = name, VirtualPath = path }; }

        static void Refresh()
        {
            typeof(StoresController).GetMethod("RefreshStoreList", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        }

        // A refresh joins each store to its authentication service, its receiver sites and its account,
        // drops stores the console can't manage (no authentication service, not anonymous) and publishes
        // the rest under "Stores"; a failing business layer is published as the refresh's failure.
        [Fact]
        public void RefreshPublishesJoinedStoresOrTheFailure()
        {
            var auth = new AuthenticationSiteSummary { IISSiteDetails = Site("Auth", "/Obrotro/StoreAuth") };
            var store = new StoreSiteSummary { IISSiteDetails = Site("Store", "/Obrotro/Store"), Url = "http://h/Obrotro/Store", AuthServiceSiteId = 1, AuthServiceVirtualPath = "/obrotro/storeauth" };
            var anonymous = new StoreSiteSummary { IISSiteDetails = Site("Anon", "/Obrotro/Anon"), Url = "http://h/Obrotro/Anon", IsAnonymous = true };
            var unmanaged = new StoreSiteSummary { IISSiteDetails = Site("Other", "/Obrotro/Other"), Url = "http://h/Obrotro/Other" };
            var receiver = new WebReceiverSiteSummary { StoreUrl = "HTTP://H/Obrotro/Store" };
            var account = new AccountDto { AnnotatedServices = new List<AnnotatedServiceDto> { new AnnotatedServiceDto { ServiceRef = "1__Obrotro_Store" } } };
            bl.Answers["GetStores"] = () => new List<StoreSiteSummary> { store, anonymous, unmanaged };
            bl.Answers["GetSummaries"] = () => new List<AuthenticationSiteSummary> { auth };
            bl.Answers["GetSummary"] = () => new List<WebReceiverSiteSummary> { receiver };
            bl.Answers["GetRoamingSite"] = () => new RoamingSiteSummary { Accounts = new List<AccountDto> { account } };
            bl.Answers["GetDefaultIisSiteUrl"] = () => "http://h/";
            var published = new List<ServiceEventArgs>();
            events.GetEvent<ServiceChangedNotificationEvent>().Subscribe(e => published.Add(e), true);
            events.GetEvent<ServiceRefreshFailedEvent>().Subscribe(e => published.Add(e), true);

            Refresh();

            var stores = Assert.IsType<List<StoreSiteSummary>>(Assert.Single(published).Payload);
            Assert.Equal("Stores", published[0].ServiceName);
            Assert.Equal(new[] { store, anonymous }, stores);
            Assert.Same(auth, store.AuthSummary);
            Assert.Same(receiver, Assert.Single(store.WebReceiverSummaries));
            Assert.Same(account, store.Account);
            Assert.Null(anonymous.Account);

            var failure = new InvalidOperationException("no PowerShell");
            bl.Answers["GetStores"] = () => { throw failure; };
            published.Clear();
            Refresh();
            Assert.Same(failure, Assert.Single(published).Payload);
        }
    }
}
