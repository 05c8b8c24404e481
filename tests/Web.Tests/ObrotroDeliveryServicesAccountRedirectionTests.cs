using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Web;
using Castle.MicroKernel.Registration;
using Microsoft.Practices.ServiceLocation;
using Obrotro.DeliveryServices.AccountRedirection;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.RoamingRecords.Configuration;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Xunit;

namespace Web.Tests.AccountRedirection
{
    /// <summary>
    /// Part 151: the web application's account redirection module and handler, reading the roamingRecords
    /// section's accountRedirection rules (as the accounts service's CheckForRedirection filter calls it).
    /// </summary>
    public sealed class AccountRedirectionTests : IDisposable
    {
        private readonly string file = Path.Combine(Path.GetTempPath(), "ds-redirect-" + Guid.NewGuid().ToString("N") + ".config");

        private void UseConfiguration(string roamingRecords)
        {
            File.WriteAllText(file, "<configuration><configSections><sectionGroup name='obrotro.deliveryservices'>"
                + "<section name='roamingRecords' type='" + typeof(RoamingRecordsSection).AssemblyQualifiedName + "' />"
                + "</sectionGroup></configSections><obrotro.deliveryservices>" + roamingRecords + "</obrotro.deliveryservices></configuration>");
            ConfigurationUtil.ReadConfigurationFromFile(file);
        }

        private const string Rules = "<roamingRecords><routeTable /><accountRedirection redirectUrl='https://default.test/'>"
            + "<ftuRedirects><add pattern='^new$' redirectUrl='https://ftu.test/' /></ftuRedirects>"
            + "<userAgentsRedirect redirectUrl='https://agent.test/'><userAgents>"
            + "<add pattern='Blocked' isMatch='false' /><add pattern='Receiver' isMatch='true' /></userAgents></userAgentsRedirect>"
            + "</accountRedirection></roamingRecords>";

        public void Dispose()
        {
            ConfigurationUtil.OverrideConfiguration = null;
            ServiceLocator.SetLocatorProvider(null);
            File.Delete(file);
        }

        private sealed class Request : HttpRequestBase
        {
            private readonly NameValueCollection query = new NameValueCollection();
            private readonly string userAgent;

            public Request(string ftu, string userAgent)
            {
                if (ftu != null)
                {
                    query["ftu"] = ftu;
                }
                this.userAgent = userAgent;
            }

            public override NameValueCollection QueryString => query;
            public override string UserAgent => userAgent;
        }

        private sealed class Context : HttpContextBase
        {
            private readonly HttpRequestBase request;
            public Context(string ftu, string userAgent) { request = new Request(ftu, userAgent); }
            public override HttpRequestBase Request => request;
        }

        [Fact]
        public void StartupModuleRegistersTheHandlerWhichRedirectsPermanently()
        {
            UseConfiguration(Rules);
            WindsorServiceLocatorInitializer.Initialize();
            new AccountRedirectionModule().RegisterComponents();

            var handler = ServiceLocation.GetInstanceOrDefault<IAccountRedirectionHandler>();
            var result = Assert.IsType<HttpStatusActionResult>(handler.ProcessRequest(new Context("NEW", "Receiver")));

            Assert.Equal(HttpStatusCode.MovedPermanently, result.StatusCode);
            Assert.Equal("https://ftu.test/", result.RedirectLocation);
        }

        [Fact]
        public void FtuWinsThenAMatchingAgentThenTheDefault()
        {
            UseConfiguration(Rules);
            var rules = new AccountRedirectionBL();

            Assert.Equal("https://ftu.test/", rules.GetRedirectionUrl(new Context("new", "Blocked")));
            Assert.Equal("https://agent.test/", rules.GetRedirectionUrl(new Context("old", "Receiver/1.0")));
            // The first matching agent pattern decides: a non-redirecting one falls back to the default.
            Assert.Equal("https://default.test/", rules.GetRedirectionUrl(new Context(null, "Blocked Receiver")));
            Assert.Equal("https://default.test/", rules.GetRedirectionUrl(new Context(null, "Other")));
        }

        [Fact]
        public void WithoutTheSectionTheHandlerLeavesTheRequestAlone()
        {
            UseConfiguration(string.Empty);
            var locator = new WindsorServiceLocator("<container/>");
            locator.Container.Register(Component.For<AccountRedirectionBL>().Instance(new AccountRedirectionBL()));
            ServiceLocator.SetLocatorProvider(() => locator);

            Assert.Null(new AccountRedirectionHandler().ProcessRequest(new Context("new", "Receiver")));
        }
    }
}
