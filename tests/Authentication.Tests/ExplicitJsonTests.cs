namespace Authentication.Tests.ExplicitJson
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Web;
    using System.Web.Configuration;
    using System.Web.Hosting;
    using System.Web.Mvc;
    using System.Web.Routing;
    using CommonServiceLocator;
    using Obrotro.DeliveryServices.Authentication.Explicit.Core;
    using Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration;
    using Obrotro.DeliveryServices.Authentication.Explicit.ExplicitJson.Controllers;
    using Obrotro.DeliveryServices.Authentication.Explicit.ExplicitJson.Model;
    using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;
    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.Framework.FeatureToggle;
    using Obrotro.DeliveryServices.Localisation.Interfaces;
    using Obrotro.DeliveryServices.Security.Authentication;
    using Obrotro.DeliveryServices.Security.Authentication.Configuration;
    using Obrotro.DeliveryServices.Security.Claims;
    using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory;
    using Xunit;
    using JsonResult = Obrotro.DeliveryServices.Mvc.Controllers.ActionResults.JsonResult;

    /// <summary>
    /// Part 017: the explicit JSON sign-in and password change service (ExplicitJsonController with its JsonModelBinder),
    /// run on 138's ExplicitBL as the web application resolves it.
    /// </summary>
    [Collection("DeliveryServicesConfiguration")]
    public sealed class ExplicitJsonTests : IDisposable
    {
        private const string AuthenticatorName = "explicitJsonTestAuthenticator";
        private readonly DictionaryLocator locator = new DictionaryLocator();
        private readonly Authenticator authenticator = new Authenticator();
        private readonly Directory directory = new Directory();
        private readonly ExplicitSettings settings = new ExplicitSettings
        {
            AuthenticatorName = AuthenticatorName, RequireAccountSIDs = true, AllowUserPasswordChange = AllowPasswordChangeValue.Always,
            JsonServiceEnabled = true, ShowPasswordExpiryWarning = PasswordExpiryWarningValue.Custom, PasswordExpiryWarningPeriod = 5,
            Domains = new List<string> { "CORP" }, DefaultDomain = "CORP", AccountManagementPolicy = new AccountManagementPolicy(AllowPasswordChangeValue.Always, false, false)
        };

        public ExplicitJsonTests()
        {
            locator.Services[typeof(ExplicitFactory)] = new ExplicitFactory(settings, new AuthenticationSettings());
            locator.Services[typeof(IExplicitAuthenticator)] = authenticator;
            locator.Services[typeof(IFeatureToggleState)] = new Toggles();
            locator.Services[typeof(IDirectoryClaimFactory)] = directory;
            locator.Services[typeof(ILocaliserFactory)] = new Localiser();
            ServiceLocator.SetLocatorProvider(() => locator);
        }

        public void Dispose() => ServiceLocator.SetLocatorProvider(null);


        private sealed class Authenticator : IExplicitAuthenticator
        {
            public readonly List<string> Calls = new List<string>();
            public AuthenticationStatus Status = AuthenticationStatus.Success;
            public ChangePasswordStatus ChangeStatus = ChangePasswordStatus.Success;
            public bool SupportsAccountManagement => true;

            public AuthenticationResult Authenticate(UserInfo userInfo, bool obtainExpiryInformation)
            {
                Calls.Add("auth:" + userInfo.Domain + "\\" + userInfo.Username + ":" + userInfo.Password);
                userInfo.UserSecurityIdentifier = "S-1-5-21-1-2-3-1001";
                return new AuthenticationResult
                {
                    AuthenticationStatus = Status, UserInfo = userInfo,
                    PasswordInfo = new UserPasswordInfo { CanChangePassword = true, PasswordExpiryWarning = new PasswordExpiryWarning(3, false) }
                };
            }

            public ChangePasswordResult ChangePassword(UserInfo userInfo, string oldPassword, string newPassword)
            {
                Calls.Add("change:" + oldPassword + ">" + newPassword);
                return new ChangePasswordResult { ChangePasswordStatus = ChangeStatus, UserInfo = userInfo };
            }

            public UnlockAccountResult UnlockAccount(UserInfo userInfo) => throw new NotSupportedException();
            public ChangePasswordResult ResetPassword(UserInfo userInfo, string newPassword) => throw new NotSupportedException();
        }

        private sealed class Directory : IDirectoryClaimFactory
        {
            public string Query;

            public Claim CreateDirectoryClaim(string userSecurityIdentifier, string issuer, string original) => throw new NotSupportedException();

            public Claim CreateDirectoryClaimForAllUserGroups(string sid, string userDomain, string issuer, string original, IEnumerable<string> requiredProperties, bool searchGC)
            {
                Query = sid + " " + userDomain + " " + string.Join(",", requiredProperties) + " " + searchGC;
                return new Claim(null, "directory", sid, "string", issuer, original, new Dictionary<string, string>
                {
                    { "userPrincipalName", "alice@corp.example" },
                    { "memberOf", "[\"CN=Users,OU=Groups,DC=corp\",\"CN=Admins,OU=Groups,DC=corp\",\"CN=Users,DC=other\",\"OU=NoName\"]" }
                });
            }
        }

        private sealed class Toggles : IFeatureToggleState
        {
            public ReadOnlyDictionary<string, FeatureState> GetFeatureStatesSnapshot() => throw new NotSupportedException();
            public bool IsEnabled(string name) => name == "Obrotro.DeliveryServices.Authentication.Explicit.ExplicitJson";
        }

        private sealed class Localiser : ILocaliserFactory, ILocaliser
        {
            public IEnumerable<CultureInfo> AvailableLocales => new CultureInfo[0];
            public ILocaliser Create(IEnumerable<CultureInfo> cultures) => this;
            public string GetString(string key, params object[] parameters) => "text of " + key;
        }

        private sealed class Host : IApplicationHost
        {
            public string GetVirtualPath() => "/Obrotro/storeAuth";
            public string GetPhysicalPath() => "/tmp";
            public IConfigMapPathFactory GetConfigMapPathFactory() => null;
            public IntPtr GetConfigToken() => IntPtr.Zero;
            public string GetSiteName() => "Default Web Site";
            public string GetSiteID() => "1";
            public void MessageReceived() { }
        }

        private sealed class Request : HttpRequestBase
        {
            public Stream Body;
            public override Stream InputStream => Body;
            public override string[] UserLanguages => null;
        }

        private sealed class Context : HttpContextBase
        {
            public readonly Request Req = new Request();
            public override HttpRequestBase Request => Req;
        }

        private static string B64(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s));

        // Mono's System.Web lacks HostingEnvironment.ApplicationHost, which the constructor reads: there the
        // controller is made without it and given what the constructor resolves.
        private static ExplicitJsonController Create()
        {
            try
            {
                return new ExplicitJsonController();
            }
            catch (MissingMethodException)
            {
                var controller = (ExplicitJsonController)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(ExplicitJsonController));
                var factory = ServiceLocator.Current.GetInstance<ExplicitFactory>();
                foreach (var value in new object[] { factory, factory.CreateInstance(), factory.Settings,
                    ServiceLocator.Current.GetInstance<IFeatureToggleState>(), ServiceLocator.Current.GetInstance<IDirectoryClaimFactory>() })
                {
                    typeof(ExplicitJsonController).GetProperties(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                        .First(p => p.PropertyType.IsInstanceOfType(value)).SetValue(controller, value);
                }
                return controller;
            }
        }

        // Binds the posted body with the action's JsonModelBinder, then runs the action as MVC would.
        private IDictionary<string, object> Post(string json)
        {
            var context = new Context();
            context.Req.Body = new MemoryStream(Encoding.UTF8.GetBytes(json));
            var controller = Create();
            controller.ApplicationHost = new Host();
            controller.ControllerContext = new ControllerContext(context, new RouteData(), controller);
            var binding = new ModelBindingContext { ModelMetadata = ModelMetadataProviders.Current.GetMetadataForType(null, typeof(JsonRequestHolder)) };
            var holder = (JsonRequestHolder)new JsonModelBinder().BindModel(controller.ControllerContext, binding);
            var result = Assert.IsAssignableFrom<JsonResult>(controller.Authenticate(holder));
            Assert.Equal("ObrotroNone", result.AdditionalHeaders["X-Obrotro-KeyExchange"]);
            return (IDictionary<string, object>)result.Data;
        }

        [Fact]
        public void AuthenticateSignsOnAndAnswersWithTheDirectoryNameGroupsAndExpiry()
        {
            var data = Post("{\"username\":\"alice\",\"password\":\"" + B64("pw<1") + "\",\"searchGC\":true}");

            Assert.Equal(new[] { "auth:CORP\\alice:pw<1" }, authenticator.Calls);
            Assert.Equal("S-1-5-21-1-2-3-1001 CORP userPrincipalName,memberOf True", directory.Query);
            Assert.Equal("success", data["status"]);
            Assert.Equal("alice@corp.example", data["userPrincipalName"]);
            Assert.Equal(new[] { "Admins", "Users" }, (string[])data["groups"]);
            Assert.Equal(3, data["passwordExpiry"]);
            Assert.Equal(true, data["canChangePassword"]);
        }

        [Fact]
        public void AuthenticateMapsRefusalsToGatewayErrorCodes()
        {
            var body = "{\"username\":\"alice\",\"password\":\"" + B64("pw") + "\"}";

            authenticator.Status = AuthenticationStatus.FailedSecretExpired;
            var data = Post(body);
            Assert.Equal(new object[] { "failure", "4012", true }, new[] { data["status"], data["NSC_VPNERR"], data["mustChangePassword"] });

            authenticator.Status = AuthenticationStatus.FailedAccountLockedOut;
            data = Post(body);
            Assert.Equal(new object[] { "4015", false }, new[] { data["NSC_VPNERR"], data["mustChangePassword"] });

            data = Post("{\"username\":\"alice\",\"password\":\"not base64!\"}");
            Assert.Equal(new object[] { "4004", "text of ExplicitJson:CouldNotParseJsonRequest" }, new[] { data["NSC_VPNERR"], data["logError"] });

            settings.JsonServiceEnabled = false;
            data = Post(body);
            Assert.Equal(new object[] { "4002", "text of ExplicitJson:ExplictJsonServiceNotEnabled" }, new[] { data["NSC_VPNERR"], data["logError"] });
            Assert.Equal(2, authenticator.Calls.Count);
        }

        [Fact]
        public void ChangePasswordChangesThenSignsOnWithTheNewPassword()
        {
            var body = "{\"username\":\"CORP\\\\alice\",\"password\":\"" + B64("old") + "\",\"newpassword\":\"" + B64("new") + "\"}";

            var data = Post(body);
            Assert.Equal(new[] { "auth:CORP\\alice:old", "change:old>new", "auth:CORP\\alice:new" }, authenticator.Calls);
            Assert.Equal("success", data["status"]);

            authenticator.ChangeStatus = ChangePasswordStatus.NewInvalidPasswordHistory;
            data = Post(body);
            Assert.Equal(new object[] { "failure", "4014", false }, new[] { data["status"], data["NSC_VPNERR"], data["mustChangePassword"] });
            Assert.Equal(5, authenticator.Calls.Count);
        }
    }
}
