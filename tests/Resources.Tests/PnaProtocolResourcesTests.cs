using System;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.PnaProtocol.Resources;
using Obrotro.DeliveryServices.PnaProtocol.Resources.Configuration;
using Obrotro.DeliveryServices.PnaProtocol.Resources.Controllers;
using Obrotro.DeliveryServices.Security.Cryptography.Signature.Exceptions;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Xunit;

namespace Resources.Tests
{
    /// <summary>
    /// Part 271: the PNAgent resources of the store. Its startup module registers the pnaProtocolResources section,
    /// and the controllers answer only for the logon method that section configures.
    /// </summary>
    [Collection("DeliveryServicesConfiguration")]
    public sealed class PnaProtocolResourcesTests : IDisposable
    {
        private readonly string file = Path.Combine(Path.GetTempPath(), "ds-pnares-" + Guid.NewGuid().ToString("N") + ".config");

        public void Dispose()
        {
            ConfigurationUtil.OverrideConfiguration = null;
            Microsoft.Practices.ServiceLocation.ServiceLocator.SetLocatorProvider(null);
            File.Delete(file);
        }

        private void Start(string logonMethod, string more = "")
        {
            File.WriteAllText(file, "<configuration><configSections><sectionGroup name='obrotro.deliveryservices'>"
                + "<section name='pnaProtocolResources' type='" + typeof(PnaResourcesSection).AssemblyQualifiedName + "' />"
                + "</sectionGroup></configSections><obrotro.deliveryservices><pnaProtocolResources logonMethod='" + logonMethod + "' " + more + ">"
                + "<routeTable><routes /></routeTable></pnaProtocolResources></obrotro.deliveryservices></configuration>");
            ConfigurationUtil.ReadConfigurationFromFile(file);
            // A new container: the locator's one is process-wide and the module registers fixed names.
            typeof(WindsorServiceLocatorInitializer).GetField("locator", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, new WindsorServiceLocator());
            WindsorServiceLocatorInitializer.Initialize();
            new PnaResourcesStartupModule().RegisterComponents();
        }

        private sealed class Request : HttpRequestBase
        {
            public override string HttpMethod => "POST";
            public override Stream InputStream { get; } = new MemoryStream();
            public override string UserHostAddress => "127.0.0.1";
            public override NameValueCollection Headers { get; } = new NameValueCollection();
            public override NameValueCollection Form { get; } = new NameValueCollection();
            public override NameValueCollection QueryString { get; } = new NameValueCollection();
            public override NameValueCollection ServerVariables { get; } = new NameValueCollection();
        }

        private sealed class Response : HttpResponseBase
        {
            public override int StatusCode { get; set; } = 200;
            public override string StatusDescription { get; set; }
            public override bool TrySkipIisCustomErrors { get; set; }
            public override void ClearContent() { }
        }

        private sealed class Context : HttpContextBase
        {
            public override HttpRequestBase Request { get; } = new Request();
            public override HttpResponseBase Response { get; } = new Response();
            public override System.Collections.IDictionary Items { get; } = new System.Collections.Hashtable();
            public override System.Security.Principal.IPrincipal User { get; set; }
        }

        [Fact]
        public void StartupModuleRegistersTheSectionAndTheUserStringProvider()
        {
            Start("sson");
            Assert.Equal(LogonMethodValue.sson, ServiceLocation.GetInstance<PnaResourcesSection>().LogonMethod);
            Assert.IsType<UserSidTokenUserStringProvider>(
                ServiceLocation.GetInstance<ITokenUserStringProvider>(PnaResourcesStartupModule.TokenUserStringProvider));
        }

        [Fact]
        public void ExplicitControllerAnswersNotFoundUnderAnotherLogonMethod()
        {
            Start("sson");
            var context = new Context();
            var routeData = new RouteData();
            routeData.Values["controller"] = "PnaResourcesExplicit";
            routeData.Values["action"] = "Enumerate";
            var controller = new PnaResourcesExplicitController();
            controller.ControllerContext = new ControllerContext(context, routeData, controller);
            controller.ValueProvider = new NameValueCollectionValueProvider(new NameValueCollection(), null);

            Assert.True(controller.ActionInvoker.InvokeAction(controller.ControllerContext, "Enumerate"));
            Assert.Equal(404, context.Response.StatusCode);
        }

        [Fact]
        public void ConfigOffersTheChangePasswordUrlOnlyForExpiredPasswordsUnderPrompt()
        {
            const string More = "changePasswordAllowed='ExpiredOnly' changePasswordUrl='https://127.0.0.1/pw'";
            Start("prompt", More);
            var view = (ViewResult)new PnaConfigController().Config();
            Assert.Equal("prompt", view.ViewData["LogonMethod"]);
            Assert.Equal("https://127.0.0.1/pw", view.ViewData["ChangePasswordUrl"]);

            Start("sson", More);
            view = (ViewResult)new PnaConfigController().Config();
            Assert.Equal("sson", view.ViewData["LogonMethod"]);
            Assert.Null(view.ViewData["ChangePasswordUrl"]);
        }

        [Fact]
        public void CredentialsMustMatchTheConfiguredLogonMethod()
        {
            Start("prompt");
            var anonymous = Assert.Throws<PnaResourcesException>(() => PnaResourceUtilities.GetAccessToken(new Credentials { IsAnonymous = true }));
            Assert.Equal("CharlotteErrorBadCredentials", anonymous.Message);
            Assert.Throws<PnaResourcesException>(() => PnaResourceUtilities.GetAccessToken("alice", "CORP", "S-1-5-21-1", new string[0]));

            Start("anonymous");
            Assert.Throws<PnaResourcesException>(() => PnaResourceUtilities.GetAccessToken(new Credentials { Username = "alice", Domain = "CORP", Password = "pw" }));
        }

        // A self-signed certificate and the signature its key gave the headers Farm1, [a, b], 1700000000000.
        private const string Certificate = "MIICCjCCAXOgAwIBAgIUXIUMT+0CxC4EhXh2OremWUb0Rt8wDQYJKoZIhvcNAQELBQAwFjEUMBIGA1UEAwwLc21hcnRhY2Nlc3MwIBcNMjYxMjE0MDkzMTQ5WhgPMjEyNjExMjAwOTMxNDlaMBYxFDASBgNVBAMMC3NtYXJ0YWNjZXNzMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQDcSc4UT/4tHmHOFjnITTOSpcAPcphUXN+PQrnaxHTTATtm+w2uPoIId3HtUrB4n2hxDfp1CmfffZ1JEBtCLvVU/8umZc0fghy6NjfpFJp9WNs0Lx1tKCzbAh3psyZMcG//qlEL18YmhA0zC0qxwnUVVImZdkI1guiRy+q0BCLC4QIDAQABo1MwUTAdBgNVHQ4EFgQUwN8TbFD/3OILKYskbpnCNmBGwWMwHwYDVR0jBBgwFoAUwN8TbFD/3OILKYskbpnCNmBGwWMwDwYDVR0TAQH/BAUwAwEB/zANBgkqhkiG9w0BAQsFAAOBgQC01uGPvxVDj4hvbb6vTYZz37wbTc94Y8iC5bajomdzTBvo33w8tMi6W6ZhgXFdSVjUtqvdlrImtEFUA/HXBLmcrpL8izeeptnXNzCuocJPSCojDpC+INFAXpIX6dosj3FrYeAEquYnF2bl85Z91LCZtuLaFUHuXdonEf58JHs7NA==";
        private const string Signature = "zfTKLkHQ3jUjNuHwl1L/VL1OlDpYULGdW6lox7aIzJ7tujuIdkttSdQH9V+Xj8IGyP1dKfuRQOEohrJ8GUCMg2nQz5QsSiepNXGlfBKdKcUXhpTUMzmGWpWrT/zpGm3pCRLQ3NQcj5ddx+zNoV4FjQPraXrDrujZXajJEy3YeKg=";

        [Fact]
        public void SigningVerifierAcceptsTheSignedHeadersAndRefusesChangedOrExpiredOnes()
        {
            var cert = new X509Certificate2(Convert.FromBase64String(Certificate));
            var verifier = new AccessConditionsSigningVerifier();

            verifier.VerifyData("Farm1", new[] { "a", "b" }, "1700000000000", Signature, cert, 300, DateTimeOffset.UtcNow);
            Assert.Throws<InvalidSignatureException>(() => verifier.VerifyData("Farm2", new[] { "a", "b" }, "1700000000000", Signature, cert, 300, DateTimeOffset.UtcNow));
            Assert.Throws<InvalidSignatureException>(() => verifier.VerifyData("Farm1", new[] { "a", "b" }, "1700000000000", Signature, cert, 300, DateTimeOffset.UtcNow.AddHours(-1)));
        }
    }
}
