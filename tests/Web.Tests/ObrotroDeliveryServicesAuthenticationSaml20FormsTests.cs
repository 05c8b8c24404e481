using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Xml;
using Castle.MicroKernel.Registration;
using Obrotro.DeliveryServices.Authentication.Forms.Engine.Interfaces;
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Conversations.Interfaces;
using Obrotro.DeliveryServices.Authentication.Kerberos;
using Obrotro.DeliveryServices.Authentication.Saml20;
using Obrotro.DeliveryServices.Authentication.Saml20.Configuration;
using Obrotro.DeliveryServices.Authentication.Saml20.Configuration.IdentityProvider;
using Obrotro.DeliveryServices.Authentication.Saml20.Configuration.ServiceProvider;
using Obrotro.DeliveryServices.Authentication.Saml20.Forms;
using Obrotro.DeliveryServices.Authentication.Saml20.Forms.Controllers;
using Obrotro.DeliveryServices.Authentication.Saml20.Forms.Conversation;
using Obrotro.DeliveryServices.Authentication.Saml20.Forms.Forms;
using Obrotro.DeliveryServices.Authentication.Saml20.IdGenerator;
using Obrotro.DeliveryServices.Authentication.Saml20.Models;
using Obrotro.DeliveryServices.Authentication.Saml20.TokenHandler;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Security.Cryptography.Algorithm;
using Obrotro.DeliveryServices.Security.Cryptography.Configuration.Abstractions;
using Obrotro.DeliveryServices.Security.Cryptography.Configuration.Interfaces;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Xunit;

namespace Web.Tests.Saml20Forms
{
    /// <summary>
    /// Part 224's SAML forms sign-in: its startup module, the service provider's web view and assertion
    /// consumer actions (relay state protected by the HMAC) and the SAML form of the forms conversation.
    /// </summary>
    public class Saml20FormsTests
    {
        private static readonly Hmac RelayHmac = new Hmac("relay-key-224");

        [Fact]
        public void StartupModuleRegistersTheConversationFactoryAndTheRelayStateHmacFromItsKey()
        {
            FreshWindsorLocator.Initialize();
            var hmacs = new HmacSettingsCollectionBase { { "samlRelayState", new HmacSettingsBase { Key = "relay-key-224" } } };
            WindsorServiceLocatorInitializer.Locator.Container.Register(Component.For<ICryptographicSettings>()
                .Instance(new CryptographicSettingsBase { HmacSettings = hmacs, XmlSignatureAlgorithms = new XmlSignaturesBase() }));

            new SamlFormsStartupModule().RegisterComponents();

            var container = WindsorServiceLocatorInitializer.Locator.Container;
            Assert.IsType<SamlConversationFactory>(container.Resolve<IFormsConversationFactory>(SamlFormsStartupModule.SamlFormsConversationFactoryName));
            Assert.Equal("relay-key-224", container.Resolve<Hmac>(ServiceProviderController.SamlRelayStateName).Key);
        }

        [Fact]
        public void ConsumeAssertionHandsThePackedResponseBackToTheBrowserNamedInTheRelayState()
        {
            var context = new Context();
            context.Req.Method = "POST";
            context.Req.FormValues["SAMLResponse"] = "PHNhbWw+";
            context.Req.FormValues["RelayState"] = ServiceProviderController.BuildRelayState(
                new Dictionary<string, string> { { "_cx", "ctx 1" }, { "_id", "samlResponseId" }, { "_rt", "https://sf.test/Forms" } }, RelayHmac);

            var content = Assert.IsType<ContentResult>(Controller(context).ConsumeAssertion()).Content;

            Assert.Contains("window.location = 'https://sf.test/Forms#resumeForms:_cx=ctx+1", content);
            var packed = new SamlWebViewResult { SamlResponse = "SAMLResponsePHNhbWw+" }.ToWebViewResult();
            Assert.Contains("samlResponseId=" + packed + "'", content);

            // A relay state signed with another key is refused with the error page.
            context.Req.FormValues["RelayState"] = ServiceProviderController.BuildRelayState(
                new Dictionary<string, string> { { "_cx", "ctx 1" }, { "_id", "samlResponseId" }, { "_rt", "https://evil.test/" } }, new Hmac("other"));
            content = Assert.IsType<ContentResult>(Controller(context).ConsumeAssertion()).Content;
            Assert.Contains("SamlForms:SamlErrorRelayStateFailedVerification", content);
            Assert.DoesNotContain("evil.test", content);
        }

        [Fact]
        public void WebViewRefusesMixedOrIncompleteParameterSets()
        {
            var context = new Context();
            context.Req.QueryValues["_ri"] = "app://back";
            context.Req.QueryValues["_cx"] = "ctx";
            Assert.Contains(ServiceProviderController.InvalidParameterSetsMessage, Assert.IsType<ContentResult>(Controller(context).WebView()).Content);

            context = new Context();
            context.Req.QueryValues["_cx"] = "ctx";
            Assert.Contains(ServiceProviderController.MandatoryParameterMissingMessage, Assert.IsType<ContentResult>(Controller(context).WebView()).Content);

            context = new Context();
            context.Req.QueryValues["_cx"] = "ctx";
            context.Req.QueryValues["_id"] = " ";
            context.Req.QueryValues["_rt"] = "https://sf.test/";
            Assert.Contains(ServiceProviderController.ParameterMustHaveValueMessage, Assert.IsType<ContentResult>(Controller(context).WebView()).Content);
        }

        [Fact]
        public void SamlFormRendersTheWebViewAndAnUnusableResponseNeverReachesKerberos()
        {
            FreshWindsorLocator.Initialize();
            var kerberos = new Kerberos();
            var form = new SamlForm(Engine(), new[] { new CultureInfo("en-US") }, kerberos, Manager(),
                new Uri("https://sf.test/Saml/ServiceProvider/WebView"), "https://sf.test/Authenticate", "https://sf.test/Cancel");

            var rendered = form.GetNextForm();
            Assert.False(rendered.Complete);
            var ns = new XmlNamespaceManager(rendered.Form.NameTable);
            ns.AddNamespace("f", "http://obrotro.com/authentication/response/1");
            ns.AddNamespace("wv", "http://obrotro.com/authentication/response/webview/1");
            Assert.Equal("https://sf.test/Authenticate", rendered.Form.SelectSingleNode("//f:PostBack", ns).InnerText);
            Assert.Equal("https://sf.test/Saml/ServiceProvider/WebView", rendered.Form.SelectSingleNode("//wv:StartUrl", ns).InnerText);
            Assert.Equal(SamlForm.SamlResponseId, rendered.Form.SelectSingleNode("//f:Credential/f:ID", ns).InnerText);

            var reply = new NameValueCollection { { SamlForm.SamlResponseId, new SamlWebViewResult { SamlResponse = "nothing" }.ToWebViewResult() } };
            Assert.Equal(FormResult.Pending, form.ProcessFormResponse(new Context(), reply));
            Assert.False(form.AuthenticationResult.IsSuccess());
            Assert.Equal(0, kerberos.Calls);
            Assert.Contains("SamlForms:MappedAccountFailure", form.GetNextForm().Form.OuterXml);
        }

        [Fact]
        public void WebViewAddressIsTheAbsoluteUrlOfTheServiceProviderRoute()
        {
            FreshWindsorLocator.Initialize();
            // First in the shared route table, and only for this controller, so that other tests' routes don't change.
            RouteTable.Routes.Insert(0, new Route("Saml224/{controller}/{action}", null, new RouteValueDictionary { { "controller", "ServiceProvider" } }, new MvcRouteHandler()));
            var context = new Context();
            context.Req.Path = "~/Saml224/ServiceProvider/Metadata";

            Assert.Equal("http://sf.test:8075/Saml224/ServiceProvider/WebView", ServiceProviderController.GetWebViewAddress(context).ToString());
        }

        private static ServiceProviderController Controller(Context context)
        {
            FreshWindsorLocator.Initialize();
            WindsorServiceLocatorInitializer.Locator.Container.Register(
                Component.For<SamlManager>().Named("SamlFormsManager").Instance(Manager()),
                Component.For<Hmac>().Named(ServiceProviderController.SamlRelayStateName).Instance(RelayHmac),
                Component.For<FormsTemplateEngine>().Instance(Engine()));
            var controller = new ServiceProviderController();
            controller.ControllerContext = new ControllerContext(new RequestContext(context, new RouteData()), controller);
            return controller;
        }

        private static SamlManager Manager()
        {
            if (!WindsorServiceLocatorInitializer.Locator.Container.Kernel.HasComponent("default"))
            {
                WindsorServiceLocatorInitializer.Locator.Container.Register(
                    Component.For<ISecurityTokenHandlerFactory>().Named("default").Instance(new DefaultSecurityTokenHandlerFactory()));
            }

            return new SamlManager(
                new SamlSettings { IdentityProvider = new IdentityProviderSettings(), ServiceProvider = new ServiceProviderSettings { SecurityTokenHandlerFactoryName = "default" } },
                new DefaultSamlIdGenerator());
        }

        private static FormsTemplateEngine Engine()
        {
            return FormsTemplateEngine.CreateTemplateEngine(null, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Templates"));
        }

        private sealed class Kerberos : IKerberosAuthenticator
        {
            public int Calls;
            public AuthenticationResult Authenticate(string userPrincipalName, string clientRealm = null) { Calls++; return new AuthenticationResult(); }
            public AuthenticationResult Authenticate(System.Security.Cryptography.X509Certificates.X509Certificate2 userCertificate, string domainHint = null, string accountName = null) => throw new NotSupportedException();
            public AuthenticationResult Authenticate(HttpClientCertificate userCertificate, string domainHint = null, string accountName = null) => throw new NotSupportedException();
        }

        private sealed class Unvalidated : UnvalidatedRequestValuesBase
        {
            private readonly NameValueCollection form;
            public Unvalidated(NameValueCollection form) { this.form = form; }
            public override NameValueCollection Form => form;
        }

        private sealed class Request : HttpRequestBase
        {
            public readonly NameValueCollection FormValues = new NameValueCollection();
            public readonly NameValueCollection QueryValues = new NameValueCollection();
            public string Method = "GET";
            public override NameValueCollection Form => FormValues;
            public override NameValueCollection QueryString => QueryValues;
            public override UnvalidatedRequestValuesBase Unvalidated => new Unvalidated(FormValues);
            public override string this[string key] => QueryValues[key] ?? FormValues[key];
            public override string HttpMethod => Method;
            public override string[] UserLanguages => new[] { "en-US" };
            public string Path = "~/";
            public override string ApplicationPath => "/";
            public override string AppRelativeCurrentExecutionFilePath => Path;
            public override string PathInfo => string.Empty;
            public override Uri Url => new Uri("http://sf.test:8075/Saml224/Other/Start");
        }

        private sealed class Response : HttpResponseBase
        {
            public override string ApplyAppPathModifier(string virtualPath) => virtualPath;
        }

        private sealed class Context : HttpContextBase
        {
            public readonly Request Req = new Request();
            private readonly IDictionary items = new Hashtable();
            public override HttpRequestBase Request => Req;
            public override IDictionary Items => items;
            public override HttpResponseBase Response => new Response();
        }
    }
}
