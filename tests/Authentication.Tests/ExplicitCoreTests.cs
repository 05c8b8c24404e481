namespace Authentication.Tests.ExplicitCore
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Security.Principal;
    using System.Web;
    using System.Web.Mvc;
    using Castle.MicroKernel.Registration;
    using Microsoft.Practices.ServiceLocation;
    using Obrotro.DeliveryServices.Authentication.Explicit.Core;
    using Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration;
    using Obrotro.DeliveryServices.Authentication.Explicit.Core.Interfaces;
    using Obrotro.DeliveryServices.Authentication.Explicit.Core.MvcHelpers.Attributes;
    using Obrotro.DeliveryServices.Authentication.Explicit.Core.Startup;
    using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;
    using Obrotro.DeliveryServices.Authentication.Services.Framework.TokenServices;
    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.DeliveryServices.CredentialWallet.Configuration;
    using Obrotro.DeliveryServices.CredentialWallet.Contract;
    using Obrotro.DeliveryServices.CredentialWallet.InMemory;
    using Obrotro.DeliveryServices.CredentialWallet.InMemory.Configuration;
    using Obrotro.DeliveryServices.CredentialWallet.Metrics;
    using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
    using Obrotro.DeliveryServices.Security.Authentication;
    using Obrotro.DeliveryServices.Security.Authentication.Configuration;
    using Obrotro.DeliveryServices.Security.Claims;
    using Obrotro.DeliveryServices.Security.Claims.Abstractions;
    using Obrotro.DeliveryServices.Security.Claims.Specializations;
    using Obrotro.DeliveryServices.Security.Tokens.Abstractions;
    using Obrotro.DeliveryServices.ServiceLocator;
    using Obrotro.DeliveryServices.WindsorServiceLocator;
    using Xunit;

    /// <summary>
    /// Part 138: the explicit sign-in logic (ExplicitBL, made by ExplicitFactory), the startup module that registers it in the
    /// web application, the MVC filter that hands it to controllers and the token action that wipes held passwords.
    /// </summary>
    [Collection("DeliveryServicesConfiguration")]
    public sealed class ExplicitCoreTests : IDisposable
    {
        private const string AuthenticatorName = "explicitCoreTestAuthenticator";
        private readonly string path = Path.Combine(Path.GetTempPath(), "explicitcore-bl-" + Guid.NewGuid().ToString("N") + ".config");
        private readonly WindsorServiceLocator locator = new WindsorServiceLocator("<container/>");

        public ExplicitCoreTests()
        {
            locator.Container.Register(
                Component.For<CredentialWalletSettings>().Instance(new CredentialWalletSettings { WalletName = "inMemoryWallet" }),
                Component.For<ICredentialWallet>().Named("inMemoryWallet")
                    .Instance(new InMemoryWallet(new CredentialWalletMetrics(), new InMemoryCredentialWalletSettings())));
            ServiceLocator.SetLocatorProvider(() => locator);
        }

        public void Dispose()
        {
            ServiceLocator.SetLocatorProvider(null);
            ConfigurationUtil.OverrideConfiguration = null;
            File.Delete(path);
        }

        private sealed class Authenticator : IExplicitAuthenticator
        {
            public readonly List<string> Calls = new List<string>();
            public AuthenticationResult Next = new AuthenticationResult { AuthenticationStatus = AuthenticationStatus.Success };
            public bool Expired;
            public UserInfo LastUser;

            public bool SupportsAccountManagement => true;

            public AuthenticationResult Authenticate(UserInfo userInfo, bool obtainExpiryInformation)
            {
                Calls.Add("auth:" + obtainExpiryInformation);
                LastUser = userInfo;
                userInfo.PasswordExpired = Expired;
                userInfo.UserSecurityIdentifier = "S-1-5-21-1-2-3-1001";
                Next.UserInfo = userInfo;
                return Next;
            }

            public UnlockAccountResult UnlockAccount(UserInfo userInfo)
            {
                Calls.Add("unlock");
                return new UnlockAccountResult { UserInfo = userInfo };
            }

            public ChangePasswordResult ChangePassword(UserInfo userInfo, string oldPassword, string newPassword)
            {
                Calls.Add("change:" + oldPassword + ">" + newPassword);
                LastUser = userInfo;
                return new ChangePasswordResult { UserInfo = userInfo };
            }

            public ChangePasswordResult ResetPassword(UserInfo userInfo, string newPassword)
            {
                Calls.Add("reset:" + newPassword);
                return new ChangePasswordResult { UserInfo = userInfo };
            }
        }

        private sealed class Consumer : Controller, IExplicitLogicConsumer
        {
            public IExplicit ExplicitLogic { get; set; }
        }

        private sealed class Session : HttpSessionStateBase
        {
            public bool Abandoned { get; private set; }
            public override object this[string name] { get { return null; } set { } }
            public override void Clear() { }
            public override void Abandon() { Abandoned = true; }
        }

        private sealed class Context : HttpContextBase
        {
            private readonly Session session = new Session();
            public override HttpSessionStateBase Session => session;
        }

        private static ExplicitSettings Settings(AllowPasswordChangeValue change, params string[] domains)
        {
            return new ExplicitSettings
            {
                AuthenticatorName = AuthenticatorName,
                AllowUserPasswordChange = change,
                ShowPasswordExpiryWarning = PasswordExpiryWarningValue.Custom,
                PasswordExpiryWarningPeriod = 5,
                Domains = domains,
                DefaultDomain = domains.FirstOrDefault(),
                AccountManagementPolicy = new AccountManagementPolicy(change, true, true)
            };
        }

        private static ClaimsPrincipalBase Principal(string name, string password)
        {
            var claims = password == null ? new Claim[0] : new[] { HasPasswordClaim.CreateHasPasswordClaim(null, "idp", "idp", password, TimeSpan.FromMinutes(5)) };
            return new ClaimsPrincipalBase(new GenericIdentity(name, "Forms"), claims);
        }

        [Fact]
        public void StartupModuleRegistersTheFactoryOfTheExplicitSectionAndThePasswordDestroyAction()
        {
            File.WriteAllText(path, "<?xml version='1.0'?><configuration><configSections><sectionGroup name='obrotro.deliveryservices'>"
                + "<section name='explicitBL' type='" + typeof(ExplicitSectionHandler).AssemblyQualifiedName + "' /></sectionGroup></configSections>"
                + "<obrotro.deliveryservices><explicitBL authenticator='" + AuthenticatorName + "' allowUserPasswordChange='Always'>"
                + "<domainSelection default='CORP'><add domain='CORP' /></domainSelection></explicitBL></obrotro.deliveryservices></configuration>");
            ConfigurationUtil.OverrideConfiguration = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = path }, ConfigurationUserLevel.None);
            FreshWindsorLocator.Initialize();
            var authenticator = new Authenticator();
            WindsorServiceLocatorInitializer.Locator.Container.Register(Component.For<IExplicitAuthenticator>().Named(AuthenticatorName).Instance(authenticator));

            new ExplicitCoreStartupModule().RegisterComponents();
            IExplicit logic = ServiceLocation.GetInstance<ExplicitFactory>().CreateInstance();

            Assert.Equal(AuthenticationStatus.Success, logic.Authenticate("alice", null, "pw").AuthenticationStatus);
            Assert.Equal("CORP", authenticator.LastUser.Domain);
            Assert.True(logic.ChangePasswordPolicy.ElectiveChangePasswordAllowed);
            Assert.Contains(ServiceLocation.GetAllInstances<IDestroyTokenAction>(), action => action is PasswordDestroyTokenAction);
        }

        [Fact]
        public void AuthenticateRefusesOtherDomainsAndEmptyPasswordsBeforeTheAuthenticator()
        {
            var authenticator = new Authenticator();
            var logic = new ExplicitBL(Settings(AllowPasswordChangeValue.Always, "CORP"), new AuthenticationSettings(), authenticator);

            Assert.Equal(AuthenticationStatus.FailedInvalidDomain, logic.Authenticate(@"OTHER\alice", null, "pw").AuthenticationStatus);
            Assert.Equal(AuthenticationStatus.FailedInvalidDomain, logic.Authenticate("alice@other.example", null, "pw").AuthenticationStatus);
            Assert.Equal(AuthenticationStatus.FailedPasswordComplexity, logic.Authenticate(@"CORP\alice", null, "").AuthenticationStatus);
            Assert.Empty(authenticator.Calls);
            Assert.Equal(AuthenticationStatus.Success, logic.Authenticate(@"corp\alice", null, "pw").AuthenticationStatus);
        }

        [Fact]
        public void SuccessWarnsWithinTheExpiryPeriodAndHiddenAccountErrorsAreMasked()
        {
            var authenticator = new Authenticator();
            var logic = new ExplicitBL(Settings(AllowPasswordChangeValue.Always), new AuthenticationSettings { HideAccountErrors = true }, authenticator);

            authenticator.Next = new AuthenticationResult { AuthenticationStatus = AuthenticationStatus.Success, PasswordInfo = new UserPasswordInfo { PasswordExpiryWarning = new PasswordExpiryWarning(5, false) } };
            var warned = logic.Authenticate(@"CORP\alice", null, "pw");
            Assert.Equal(AuthenticationStatus.SuccessInExpiryPeriod, warned.AuthenticationStatus);
            Assert.Null(warned.UserInfo.UserSecurityIdentifier);

            authenticator.Next = new AuthenticationResult { AuthenticationStatus = AuthenticationStatus.Success, PasswordInfo = new UserPasswordInfo { PasswordExpiryWarning = new PasswordExpiryWarning(6, false) } };
            var later = logic.Authenticate(@"CORP\alice", null, "pw");
            Assert.Equal(AuthenticationStatus.Success, later.AuthenticationStatus);
            Assert.Null(later.PasswordInfo.PasswordExpiryWarning);

            authenticator.Next = new AuthenticationResult { AuthenticationStatus = AuthenticationStatus.FailedAccountLockedOut, WindowsErrorCode = 1909 };
            var locked = logic.Authenticate(@"CORP\alice", null, "pw");
            Assert.Equal(AuthenticationStatus.Failed, locked.AuthenticationStatus);
            Assert.Equal(0, locked.WindowsErrorCode);
        }

        [Fact]
        public void ExpiredPasswordArmsOneChangeOfTheExpiredPassword()
        {
            var authenticator = new Authenticator { Next = new AuthenticationResult { AuthenticationStatus = AuthenticationStatus.FailedSecretExpired }, Expired = true };
            var logic = new ExplicitBL(Settings(AllowPasswordChangeValue.ExpiredOnly), new AuthenticationSettings(), authenticator);

            Assert.Equal(AuthenticationStatus.FailedChangeExpiredSecret, logic.Authenticate(@"CORP\alice", null, "old").AuthenticationStatus);
            Assert.Equal(@"CORP\alice", logic.ExpiredUser);
            Assert.Equal(ChangePasswordStatus.OldInvalid, logic.ChangeExpiredPassword("wrong", "new").ChangePasswordStatus);
            Assert.True(logic.ChangeExpiredPassword("old", "new").IsSuccess());
            Assert.Contains("change:old>new", authenticator.Calls);
            Assert.Equal(string.Empty, logic.ExpiredUser);
            Assert.Throws<InvalidOperationException>(() => logic.ChangeExpiredPassword("new", "newer"));

            authenticator.Next = new AuthenticationResult { AuthenticationStatus = AuthenticationStatus.Success };
            logic.Authenticate(@"CORP\alice", null, "new");
            Assert.Equal("auth:False", authenticator.Calls.Last());
        }

        [Fact]
        public void ExpiredPasswordChangeFollowsThePolicy()
        {
            var authenticator = new Authenticator { Next = new AuthenticationResult { AuthenticationStatus = AuthenticationStatus.FailedSecretExpired } };
            var notExpired = new ExplicitBL(Settings(AllowPasswordChangeValue.ExpiredOnly), new AuthenticationSettings(), authenticator);
            notExpired.Authenticate(@"CORP\alice", null, "old");
            Assert.Equal(ChangePasswordStatus.FailedChangePassword, notExpired.ChangeExpiredPassword("old", "new").ChangePasswordStatus);

            var never = new ExplicitBL(Settings(AllowPasswordChangeValue.Never), new AuthenticationSettings(), authenticator);
            Assert.Equal(AuthenticationStatus.FailedSecretExpired, never.Authenticate(@"CORP\alice", null, "old").AuthenticationStatus);
            Assert.Throws<InvalidOperationException>(() => never.ChangeExpiredPassword("old", "new"));
            Assert.DoesNotContain(authenticator.Calls, call => call.StartsWith("change:"));
        }

        [Fact]
        public void ElectiveChangeChecksThePasswordHeldByThePrincipal()
        {
            var authenticator = new Authenticator();
            var principal = Principal(@"CORP\alice", "secret");

            var expiredOnly = new ExplicitBL(Settings(AllowPasswordChangeValue.ExpiredOnly), new AuthenticationSettings(), authenticator);
            Assert.Equal(ChangePasswordStatus.FailedChangePassword, expiredOnly.ChangePassword(principal, "secret", "new").ChangePasswordStatus);

            var logic = new ExplicitBL(Settings(AllowPasswordChangeValue.Always), new AuthenticationSettings(), authenticator);
            Assert.Equal(ChangePasswordStatus.OldInvalid, logic.ChangePassword(principal, "other", "new").ChangePasswordStatus);
            Assert.Equal(ChangePasswordStatus.FailedNewPasswordComplexity, logic.ChangePassword(principal, "secret", "").ChangePasswordStatus);
            Assert.Empty(authenticator.Calls);

            Assert.True(logic.ChangePassword(principal, "secret", "new").IsSuccess());
            Assert.Equal(@"CORP\alice", authenticator.LastUser.UserIdentity);
            Assert.Throws<ExplicitAuthenticationException>(() => logic.ChangePassword(principal, null, "new"));
        }

        [Fact]
        public void UnlockAndResetFollowTheAccountPolicy()
        {
            var authenticator = new Authenticator();
            var user = UserInfo.Parse(@"CORP\alice");
            var refused = Settings(AllowPasswordChangeValue.ExpiredOnly);
            refused.AccountManagementPolicy = new AccountManagementPolicy(AllowPasswordChangeValue.ExpiredOnly, false, true);
            var restricted = new ExplicitBL(refused, new AuthenticationSettings(), authenticator);

            Assert.Equal(UnlockAccountStatus.FailedForbidden, restricted.UnlockAccount(user).UnlockAccountStatus);
            Assert.Equal(ChangePasswordStatus.FailedChangePassword, restricted.ResetPassword(user, "new").ChangePasswordStatus);
            Assert.Empty(authenticator.Calls);

            var logic = new ExplicitBL(Settings(AllowPasswordChangeValue.Always), new AuthenticationSettings(), authenticator);
            Assert.True(logic.UnlockAccount(user).IsSuccess());
            Assert.Equal(ChangePasswordStatus.FailedChangePassword, logic.ResetPassword(user, "").ChangePasswordStatus);
            Assert.True(logic.ResetPassword(user, "new").IsSuccess());
            Assert.Equal(new[] { "unlock", "reset:new" }, authenticator.Calls);
        }

        [Fact]
        public void PasswordDestroyTokenActionWipesTheHeldPasswords()
        {
            var principal = Principal("alice", "secret");
            var token = new TokenBase("store", principal, DateTime.UtcNow, DateTime.UtcNow.AddMinutes(5), null, null, null, null);

            Assert.True(new PasswordDestroyTokenAction().DestroyToken(token));
            Assert.Throws<PasswordNotFoundException>(() => principal.Claims.Single().GetPassword());
            Assert.False(new PasswordDestroyTokenAction().DestroyToken(new TokenBase("store", Principal("bob", null), DateTime.UtcNow, DateTime.UtcNow.AddMinutes(5), null, null, null, null)));
        }

        [Fact]
        public void LogicConsumerFilterHandsFactoryLogicToTheControllerOrEndsTheSession()
        {
            locator.Container.Register(
                Component.For<ExplicitFactory>().Instance(new ExplicitFactory(Settings(AllowPasswordChangeValue.Always), null)),
                Component.For<IExplicitAuthenticator>().Named(AuthenticatorName).Instance(new Authenticator()));
            var controller = new Consumer();

            var fromFactory = new ActionExecutingContext { Controller = controller, HttpContext = new Context() };
            new ExplicitLogicConsumerAttribute().OnActionExecuting(fromFactory);
            Assert.Null(fromFactory.Result);
            Assert.IsType<ExplicitBL>(controller.ExplicitLogic);

            var context = new Context();
            var fromSession = new ActionExecutingContext { Controller = controller, HttpContext = context };
            new ExplicitLogicConsumerAttribute { FromSession = true }.OnActionExecuting(fromSession);
            Assert.Equal(HttpStatusCode.BadRequest, Assert.IsType<HttpStatusActionResult>(fromSession.Result).StatusCode);
            Assert.Null(controller.ExplicitLogic);
            Assert.True(((Session)context.Session).Abandoned);

            var notConsumer = new ActionExecutingContext { Controller = new EmptyController(), HttpContext = new Context() };
            new ExplicitLogicConsumerAttribute().OnActionExecuting(notConsumer);
            Assert.Equal(HttpStatusCode.InternalServerError, Assert.IsType<HttpStatusActionResult>(notConsumer.Result).StatusCode);
        }

        private sealed class EmptyController : Controller
        {
        }
    }
}
