using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using CommonServiceLocator;
using Obrotro.DeliveryServices.AccountRedirection;
using Obrotro.DeliveryServices.AccountsService;
using Obrotro.DeliveryServices.AccountsService.Contract;
using Obrotro.DeliveryServices.CloudServices.Configuration.Model;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.RoamingRecords.Configuration;
using Obrotro.DeliveryServices.Security.ObneZo;
using Obrotro.DeliveryServices.Security.Tokens.Abstractions;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Xunit;

namespace Web.Tests.AccountsService
{
    /// <summary>
    /// Part 234: the roaming accounts service (AccountsServiceModule registers the parsed roamingRecords section,
    /// AccountsController answers it, its filters decide redirection and anonymous access).
    /// </summary>
    public sealed class ObrotroDeliveryServicesAccountsServiceTests : IDisposable
    {
        private readonly string path = Path.Combine(Path.GetTempPath(), "accounts-" + Guid.NewGuid().ToString("N") + ".config");
        private readonly ConfigurationOverride configuration;

        public ObrotroDeliveryServicesAccountsServiceTests()
        {
            File.WriteAllText(path, "<?xml version='1.0'?><configuration><configSections><sectionGroup name='obrotro.deliveryservices'>"
                + "<section name='roamingRecords' type='" + typeof(RoamingRecordsSection).AssemblyQualifiedName + "' />"
                + "</sectionGroup></configSections><obrotro.deliveryservices><roamingRecords><routeTable />"
                + "<gateways><gateway id='gw1' name='GW1' auth='Domain'><location path='https://gw1.test/' /></gateway></gateways>"
                + "<beacons><internal /><external /></beacons>"
                + "<serviceRecords><serviceRecord serviceRef='1__Store' srID='s1' srName='Store' srAddress='https://sf.test/Obrotro/Store/discovery'>"
                + "<gateways><gateway refId='missing' /><gateway refId='gw1' default='true' /></gateways><beacons><internal /><external /></beacons></serviceRecord></serviceRecords>"
                + "<accounts><account id='a1' name='Store' updaterType='Obrotro'><annotatedServices><annotatedServiceRecord serviceRef='1__Store'>"
                + "<metadata><trustSettings><trustSetting name='t1' value='Ask' /></trustSettings><properties><property name='Anonymous' value='True' /></properties></metadata>"
                + "</annotatedServiceRecord></annotatedServices></account></accounts></roamingRecords></obrotro.deliveryservices></configuration>");
            configuration = new ConfigurationOverride(ConfigurationManager.OpenMappedExeConfiguration(
                new ExeConfigurationFileMap { ExeConfigFilename = path }, ConfigurationUserLevel.None));
        }

        public void Dispose()
        {
            configuration.Dispose();
            ServiceLocator.SetLocatorProvider(null);
            File.Delete(path);
        }

        private static DictionaryLocator UseLocator(params object[] services)
        {
            var locator = new DictionaryLocator();
            foreach (var service in services)
            {
                locator.Services[service is ICloudCustomer ? typeof(ICloudCustomer) : service is ITokenManager ? typeof(ITokenManager)
                    : service is IAccountRedirectionHandler ? typeof(IAccountRedirectionHandler) : service.GetType()] = service;
            }
            ServiceLocator.SetLocatorProvider(() => locator);
            return locator;
        }

        private static AccountRecordDto Account(bool summary)
        {
            var result = Assert.IsType<XmlResult>(new AccountsController().Accounts(summary));
            Assert.Equal("application/vnd.obrotro.roamingaccounts+xml", result.ContentType);
            return Assert.IsType<AccountRecordsDto>(result.Data).Accounts.Single();
        }

        // The web application runs the module, whose container entry parses the section; the action answers
        // it in full, or as a summary without details that carries the same content hash.
        [Fact]
        public void Accounts_AnswersTheConfiguredAccountsInFullOrAsSummary()
        {
            FreshWindsorLocator.Initialize();
            new AccountsServiceModule().RegisterComponents();

            var full = Account(summary: false);
            var record = full.Details.AnnotatedServiceRecords.Single();
            Assert.Equal(new object[] { "a1", "Store", UpdaterTypeDto.Ico }, new object[] { full.Id, full.Name, full.Details.UpdaterType });
            Assert.Equal("https://sf.test/Obrotro/Store/discovery", record.ServiceRecord.Address.Value);
            Assert.Equal("GW1", record.ServiceRecord.Gateways.Single().Name);
            Assert.Equal(TrustValueDto.Prompt, record.Metadata.TrustSettings.Single().Value);
            Assert.False(string.IsNullOrEmpty(full.ContentHash));

            var summary = Account(summary: true);
            Assert.Null(summary.Details);
            Assert.Equal(full.ContentHash, summary.ContentHash);
        }

        // A cloud tenant gets its StoreFront domain in service addresses, the SRID of the lowercased new
        // address, and its feeds' distinct products on each service's metadata.
        [Fact]
        public void Accounts_RewritesServicesForACloudCustomer()
        {
            var customer = new CloudCustomerSettings { StoreFrontDomain = "acme.cloud.test" };
            foreach (var product in new[] { "A", null, "A", "B" })
            {
                customer.Feeds.Add(new CloudCustomerFeed("g", null, "s", product, "t", null, null, null, null));
            }
            UseLocator(customer, new AccountsServiceConfigurationParser().Create());

            var account = Account(summary: false);

            var record = account.Details.AnnotatedServiceRecords.Single();
            Assert.Equal("https://acme.cloud.test/Obrotro/Store/discovery", record.ServiceRecord.Address.Value);
            Assert.Equal(CRC32Calculator.GetCRC32Hash("https://acme.cloud.test/obrotro/store/discovery"), record.ServiceRecord.SRID);
            Assert.Equal("A,B", record.Metadata.Properties.Single(p => p.Name == "products").Value);
            Assert.DoesNotContain(account.Details.Metadata.Properties, p => p.Name == "products");
        }

        private static ActionExecutingContext Executing(AccountsController controller)
        {
            var routeData = new RouteData();
            routeData.DataTokens["TokenServiceId"] = "ts";
            return new ActionExecutingContext { Controller = controller, RouteData = routeData };
        }

        // Anonymous access is allowed only when a service's Anonymous property parses as true.
        [Fact]
        public void AnonymousFilter_FollowsTheAnonymousServiceProperty()
        {
            var accounts = new AccountsServiceConfigurationParser().Create();
            UseLocator(accounts);
            var allowed = new AccountsController();
            new AccountsAnonymousAuthenticationAttribute().OnActionExecuting(Executing(allowed));

            accounts.Accounts[0].AnnotatedServiceDescriptions[0].Metadata.Properties[0].Value = "yes";
            var refused = new AccountsController();
            new AccountsAnonymousAuthenticationAttribute().OnActionExecuting(Executing(refused));

            Assert.NotNull(allowed.ClaimsPrincipal);
            Assert.Null(refused.ClaimsPrincipal);
        }

        // Without a token manager the request can't authenticate; a token service without trusted issuers
        // (or any on a cloud site, whose issuers are cleared) makes the caller anonymous.
        [Fact]
        public void UnauthenticatedFilter_TreatsATokenServiceWithoutIssuersAsAnonymous()
        {
            UseLocator();
            var context = Executing(new AccountsController());
            new AccountsServiceUnauthenticatedAttribute().OnActionExecuting(context);
            Assert.IsType<NotPossibleToAuthenticateActionResult>(context.Result);

            var issuers = new TrustedIssuersBase(null) { { "issuer", null } };
            var services = new TokenServicesBase(new Dictionary<string, ITokenService> { { "ts", new TokenServiceBase("ts", "ts", null, issuers, null, null) } }, null);
            var locator = UseLocator(new TokenManagerBase(services));
            var trusted = new AccountsController();
            new AccountsServiceUnauthenticatedAttribute().OnActionExecuting(Executing(trusted));
            Assert.Null(trusted.ClaimsPrincipal);

            locator.Services[typeof(ICloudCustomer)] = new CloudCustomerSettings();
            var cloud = new AccountsController();
            new AccountsServiceUnauthenticatedAttribute().OnActionExecuting(Executing(cloud));
            Assert.NotNull(cloud.ClaimsPrincipal);
            Assert.Empty(issuers);
        }

        private sealed class Redirect : IAccountRedirectionHandler
        {
            public ActionResult Result;
            public ActionResult ProcessRequest(HttpContextBase httpContext) => Result;
        }

        // A moved account answers the redirection handler's result before any authentication runs.
        [Fact]
        public void RedirectionFilter_ShortCircuitsWithTheHandlersResult()
        {
            var handler = new Redirect();
            UseLocator(handler);
            var stays = Executing(new AccountsController());
            new CheckForRedirectionAttribute().OnActionExecuting(stays);

            handler.Result = new EmptyResult();
            var moved = Executing(new AccountsController());
            new CheckForRedirectionAttribute().OnActionExecuting(moved);

            Assert.Null(stays.Result);
            Assert.Same(handler.Result, moved.Result);
        }
    }
}
