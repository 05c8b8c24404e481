namespace Authentication.Tests.PnaChangePassword
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.IO;
    using System.Text;
    using System.Web;
    using System.Web.Mvc;
    using System.Web.Routing;
    using AdminProtocol;
    using Castle.MicroKernel.Registration;
    using Obrotro.DeliveryServices.Authentication.Explicit.Core;
    using Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration;
    using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;
    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.DeliveryServices.PnaProtocol.Authentication;
    using Obrotro.DeliveryServices.PnaProtocol.Authentication.Controllers;
    using Obrotro.DeliveryServices.Security.Authentication;
    using Obrotro.DeliveryServices.Security.Authentication.Configuration;
    using Obrotro.DeliveryServices.WindsorServiceLocator;
    using Xunit;

    /// <summary>
    /// Part 276: the PNA change password of legacy agents. Its startup module registers the pnaProtocolAuthentication
    /// section, and the controller changes an expired password through the explicit logic (138) the filter hands it.
    /// </summary>
    [Collection("DeliveryServicesConfiguration")]
    public sealed class PnaAuthenticationTests : IDisposable
    {
        private const string AuthenticatorName = "pnaTestAuthenticator";
        private readonly string file = Path.Combine(Path.GetTempPath(), "ds-pnaauth-" + Guid.NewGuid().ToString("N") + ".config");
        private readonly Authenticator authenticator = new Authenticator();

        public PnaAuthenticationTests()
        {
            File.WriteAllText(file, "<configuration><configSections><sectionGroup name='obrotro.deliveryservices'>"
                + "<section name='pnaProtocolAuthentication' type='Obrotro.DeliveryServices.PnaProtocol.Authentication.Configuration.PnaAuthenticationSection, Obrotro.DeliveryServices.PnaProtocol.Authentication.Configuration' />"
                + "</sectionGroup></configSections><obrotro.deliveryservices><pnaProtocolAuthentication changePasswordEnabled='true'>"
                + "<routeTable><routes /></routeTable></pnaProtocolAuthentication></obrotro.deliveryservices></configuration>");
            ConfigurationUtil.ReadConfigurationFromFile(file);
            FreshWindsorLocator.Initialize();
            new PnaAuthenticationStartupModule().RegisterComponents();
        }

        public void Dispose()
        {
            ConfigurationUtil.OverrideConfiguration = null;
            Microsoft.Practices.ServiceLocation.ServiceLocator.SetLocatorProvider(null);
            File.Delete(file);
        }

        private sealed class Authenticator : IExplicitAuthenticator
        {
            public AuthenticationStatus Status = AuthenticationStatus.FailedSecretExpired;
            public ChangePasswordStatus Change = ChangePasswordStatus.Success;
            public readonly List<string> Calls = new List<string>();

            public bool SupportsAccountManagement => true;

            public AuthenticationResult Authenticate(UserInfo userInfo, bool obtainExpiryInformation)
            {
                Calls.Add("auth:" + userInfo.Domain + "/" + userInfo.UserIdentity);
                userInfo.PasswordExpired = Status == AuthenticationStatus.FailedSecretExpired;
                return new AuthenticationResult { AuthenticationStatus = Status, UserInfo = userInfo };
            }

            public ChangePasswordResult ChangePassword(UserInfo userInfo, string oldPassword, string newPassword)
            {
                Calls.Add("change:" + oldPassword + ">" + newPassword);
                return new ChangePasswordResult { ChangePasswordStatus = Change, UserInfo = userInfo };
            }

            public UnlockAccountResult UnlockAccount(UserInfo userInfo) => throw new NotSupportedException();

            public ChangePasswordResult ResetPassword(UserInfo userInfo, string newPassword) => throw new NotSupportedException();
        }

        private sealed class Request : HttpRequestBase
        {
            private readonly Stream body;
            public Request(byte[] body) { this.body = new MemoryStream(body); }
            public override string HttpMethod => "POST";
            public override Stream InputStream => body;
            public override string ContentType => "text/xml";
            public override NameValueCollection Headers { get; } = new NameValueCollection();
            public override NameValueCollection Form { get; } = new NameValueCollection();
            public override NameValueCollection QueryString { get; } = new NameValueCollection();
            public override NameValueCollection ServerVariables { get; } = new NameValueCollection();
            public override HttpCookieCollection Cookies { get; } = new HttpCookieCollection();
        }

        private sealed class Response : HttpResponseBase
        {
            public readonly StringWriter Body = new StringWriter();
            public readonly NameValueCollection Added = new NameValueCollection();
            public override int StatusCode { get; set; } = 200;
            public override string ContentType { get; set; }
            public override Encoding ContentEncoding { get; set; }
            public override TextWriter Output => Body;
            public override void Write(string s) => Body.Write(s);
            public override void AddHeader(string name, string value) => Added[name] = value;
            public override void AppendHeader(string name, string value) => Added[name] = value;
            public override void ClearContent() { }
        }

        private sealed class Context : HttpContextBase
        {
            private readonly Request request;
            private readonly Response response = new Response();
            private readonly System.Collections.IDictionary items = new System.Collections.Hashtable();
            public Context(byte[] body) { request = new Request(body); }
            public override HttpRequestBase Request => request;
            public override HttpResponseBase Response => response;
            public override System.Collections.IDictionary Items => items;
            public override System.Security.Principal.IPrincipal User { get; set; }
        }

        private static byte[] ChangeRequest(string oldPassword, string newPassword)
        {
            var message = new TRequestChangePassword { UserName = "alice", Domain = new TDomain { Domain = "CORP" }, OldPassword = oldPassword, NewPassword = newPassword };
            return Encoding.UTF8.GetBytes(new AdminProtocolMarshaller(4, 2).MarshallMessageUTF8(message, null));
        }

        private Response Post(byte[] body, AllowPasswordChangeValue policy = AllowPasswordChangeValue.ExpiredOnly)
        {
            var container = WindsorServiceLocatorInitializer.Locator.Container;
            container.Register(
                Component.For<ExplicitFactory>().Instance(new ExplicitFactory(new ExplicitSettings
                {
                    AuthenticatorName = AuthenticatorName,
                    AllowUserPasswordChange = policy,
                    Domains = new string[0],
                    AccountManagementPolicy = new AccountManagementPolicy(policy, true, true)
                }, new AuthenticationSettings())).Named("explicitFactory" + Guid.NewGuid()).IsDefault(),
                Component.For<IExplicitAuthenticator>().Instance(authenticator).Named(AuthenticatorName).OnlyNewServices());
            var context = new Context(body);
            var routeData = new RouteData();
            routeData.Values["controller"] = "PnaAuthenticationExplicit";
            routeData.Values["action"] = "ChangePassword";
            var controller = new PnaAuthenticationExplicitController();
            controller.ControllerContext = new ControllerContext(context, routeData, controller);
            controller.ValueProvider = new NameValueCollectionValueProvider(new NameValueCollection(), null);
            Assert.True(controller.ActionInvoker.InvokeAction(controller.ControllerContext, "ChangePassword"));
            return (Response)context.Response;
        }

        [Fact]
        public void ChangePasswordChangesTheExpiredPasswordAndAnswersWithTheResponseMessage()
        {
            var response = Post(ChangeRequest("old", "new"));

            Assert.Equal(200, response.StatusCode);
            Assert.Equal("text/xml", response.ContentType);
            Assert.IsType<TResponseChangePassword>(new AdminProtocolMarshaller().ParseXmlBytes(Encoding.UTF8.GetBytes(response.Body.ToString()), null));
            Assert.Equal(new[] { "auth:CORP/alice", "change:old>new" }, authenticator.Calls);
        }

        [Fact]
        public void FailuresAnswer500WithTheirPnaErrorId()
        {
            Assert.Equal("CharlotteErrorOther", Post(Encoding.UTF8.GetBytes("<NFuseProtocol/>")).Added["DPErrorId"]);

            authenticator.Status = AuthenticationStatus.FailedAccountLockedOut;
            var locked = Post(ChangeRequest("old", "new"));
            Assert.Equal(500, locked.StatusCode);
            Assert.Equal(PnaAuthenticationLogic.CharlotteErrorAccountLockedOut, locked.Added["DPErrorId"]);

            authenticator.Status = AuthenticationStatus.Success;
            Assert.Equal(PnaAuthenticationLogic.ChangePasswordErrorOperationFailed, Post(ChangeRequest("old", "new")).Added["DPErrorId"]);

            authenticator.Status = AuthenticationStatus.FailedSecretExpired;
            authenticator.Change = ChangePasswordStatus.NewInvalidPasswordHistory;
            Assert.Equal(PnaAuthenticationLogic.ChangePasswordErrorNewPasswordInvalid, Post(ChangeRequest("old", "new")).Added["DPErrorId"]);
            authenticator.Calls.Clear();

            Assert.Equal(PnaAuthenticationLogic.ChangePasswordErrorOperationFailed, Post(ChangeRequest("old", "new"), AllowPasswordChangeValue.Never).Added["DPErrorId"]);
            Assert.Empty(authenticator.Calls);
        }
    }
}
