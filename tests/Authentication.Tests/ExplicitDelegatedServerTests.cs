namespace Authentication.Tests.ExplicitDelegatedServer
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Diagnostics;
    using System.Linq;
    using System.Security;
    using System.ServiceModel;
    using Obrotro.DeliveryServices.Authentication.Explicit.Delegated;
    using Obrotro.DeliveryServices.Authentication.Explicit.Diagnostics;
    using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;
    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.Explicit.Delegated.Server;
    using Obrotro.DeliveryServices.Explicit.Delegated.Server.Diagnostics;
    using Obrotro.DeliveryServices.Security.Authentication;
    using Obrotro.DeliveryServices.Security.Authentication.Configuration;
    using Obrotro.DeliveryServices.Security.Authorization.Abstractions;
    using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
    using Obrotro.DeliveryServices.Wcf.Configuration;
    using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;
    using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;
    using Xunit;

    /// <summary>The authenticator a caller of the server base hands in; it answers with what the test sets.</summary>
    public sealed class ScriptedAuthenticator : IExplicitAuthenticator, IAuthenticationTracerHolder
    {
        public static Func<object> Answer;
        public static readonly List<string> Calls = new List<string>();

        public Tracer AuthenticationTracer { get; set; }

        public bool SupportsAccountManagement => true;

        private T Reply<T>(string call)
        {
            Calls.Add(call);
            var answer = Answer();
            if (answer is Exception e) throw e;
            return (T)answer;
        }

        public AuthenticationResult Authenticate(UserInfo userInfo, bool obtainExpiryInformation) => Reply<AuthenticationResult>("authenticate " + userInfo.Username);

        public UnlockAccountResult UnlockAccount(UserInfo userInfo) => Reply<UnlockAccountResult>("unlock " + userInfo.UserIdentity);

        public ChangePasswordResult ChangePassword(UserInfo userInfo, string oldPassword, string newPassword) => Reply<ChangePasswordResult>($"change {oldPassword}>{newPassword}");

        public ChangePasswordResult ResetPassword(UserInfo userInfo, string newPassword) => Reply<ChangePasswordResult>("reset " + newPassword);
    }

    /// <summary>A server on the base, as a caller writes one: a single instance that the service host opens.</summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public sealed class ExplicitServer : DelegatedExplicitAutenticatorBase<ScriptedAuthenticator>
    {
        public ExplicitServer(AuthenticationSettings.LogLevel level, params ServiceControlSettings[] settings)
            : base(new AuthenticationSettings { LoggingLevel = level }, settings, "explicitAuthentication")
        {
        }

        public Authorizer Role => AccessRole;

        public ScriptedAuthenticator Used => Authenticator;

        /// <summary>Lets calls through as an endpoint without authentication would.</summary>
        public ExplicitServer Open()
        {
            AccessRole = new Authorizer(Endpoint(AuthenticationMode.none));
            return this;
        }

        public static EndpointBase Endpoint(AuthenticationMode mode, params RoleDefinitionBase[] roles) => new EndpointBase
        {
            Uri = new Uri("net.tcp://127.0.0.1:18140/Obrotro/Explicit/Delegated"),
            AuthenticationSettings = new AuthenticationSettingsBase { Mode = mode },
            AuthorizationManager = new AuthorizationManagerBase(roles.ToList<Obrotro.DeliveryServices.Security.Authorization.Interfaces.IRoleDefinition>()),
            ThrottlingSettings = new ThrottlingSettings(),
        };

        public static ServiceControlSettings Settings(bool enabled, EndpointBase endpoint) =>
            new ServiceControlSettings { Name = "explicitAuthentication", Enabled = enabled, Endpoint = endpoint };
    }

    /// <summary>
    /// Part 140: the delegated explicit authentication server base. Its operations hand each call to the authenticator
    /// type its caller names, log by the logging level (event codes of category 1500) and turn failures into InternalError.
    /// </summary>
    [Collection("DeliveryServicesConfiguration")]
    public sealed class ExplicitDelegatedServerTests : IDisposable
    {
        private readonly List<string> log = new List<string>();
        private readonly TraceListener listener;
        private static readonly UserInfo User = new UserInfo { Username = "alice", UserIdentity = "alice@example.com" };

        public ExplicitDelegatedServerTests()
        {
            ScriptedAuthenticator.Calls.Clear();
            listener = new Listener(log);
            Trace.Listeners.Add(listener);
        }

        public void Dispose() => Trace.Listeners.Remove(listener);

        private sealed class Listener : TraceListener
        {
            private readonly List<string> lines;
            public Listener(List<string> lines) => this.lines = lines;
            public override void Write(string message) { }
            public override void WriteLine(string message) { if (message.StartsWith("[1500:")) lines.Add(message.Split('\n')[0].TrimEnd()); }
            public override void TraceEvent(TraceEventCache c, string s, TraceEventType t, int id, string message) => WriteLine(message);
            public override void TraceEvent(TraceEventCache c, string s, TraceEventType t, int id, string format, params object[] args) => WriteLine(string.Format(format, args));
        }

        private static ExplicitServer Server(AuthenticationSettings.LogLevel level) =>
            new ExplicitServer(level, ExplicitServer.Settings(true, ExplicitServer.Endpoint(AuthenticationMode.none))).Open();

        [Fact]
        public void AuthenticateHandsTheCallToTheAuthenticatorLogsFailuresAndTurnsAnExceptionIntoInternalError()
        {
            var server = Server(AuthenticationSettings.LogLevel.Failures);
            Assert.Same(ExplicitTracer.Tracer, server.Used.AuthenticationTracer);

            ScriptedAuthenticator.Answer = () => new AuthenticationResult { AuthenticationStatus = AuthenticationStatus.Success };
            Assert.Equal(AuthenticationStatus.Success, server.Authenticate(User, false).AuthenticationStatus);
            ScriptedAuthenticator.Answer = () => new AuthenticationResult { AuthenticationStatus = AuthenticationStatus.FailedAccountLockedOut, WindowsErrorCode = 775 };
            Assert.Equal(AuthenticationStatus.FailedAccountLockedOut, server.Authenticate(User, false).AuthenticationStatus);
            ScriptedAuthenticator.Answer = () => new InvalidOperationException("directory down");
            var failed = server.Authenticate(User, true);

            Assert.Equal(AuthenticationStatus.InternalError, failed.AuthenticationStatus);
            Assert.Same(User, failed.UserInfo);
            Assert.Equal(new[] { "authenticate alice", "authenticate alice", "authenticate alice" }, ScriptedAuthenticator.Calls);
            Assert.Equal(new[]
            {
                "[1500:1] An authentication attempt was made for user: alice resulting in: FailedAccountLockedOut (Windows Error Code: 775).",
                "[1500:3] An exception occurred during authentication of user alice",
            }, log);
        }

        [Fact]
        public void AllLevelLogsEverySuccessWithTheExpiryInformationAskedFor()
        {
            var server = Server(AuthenticationSettings.LogLevel.All);
            ScriptedAuthenticator.Answer = () => new AuthenticationResult
            {
                AuthenticationStatus = AuthenticationStatus.SuccessInExpiryPeriod,
                PasswordInfo = new UserPasswordInfo { PasswordExpiryWarning = new PasswordExpiryWarning(3, false) },
            };
            server.Authenticate(User, true);
            ScriptedAuthenticator.Answer = () => new AuthenticationResult { AuthenticationStatus = AuthenticationStatus.Success };
            server.Authenticate(User, true);

            Assert.Equal(2, log.Count);
            Assert.StartsWith("[1500:1] An authentication attempt was made for user: alice resulting in: SuccessInExpiryPeriod. Expiry information was requested: days until password expires 3", log[0]);
            Assert.Equal("[1500:1] An authentication attempt was made for user: alice resulting in: Success. Expiry information was requested, but none was returned.", log[1]);
        }

        [Fact]
        public void UnlockAccountGoesByTheUserIdentityAndTurnsAnExceptionIntoInternalError()
        {
            var server = Server(AuthenticationSettings.LogLevel.All);
            ScriptedAuthenticator.Answer = () => new UnlockAccountResult { UnlockAccountStatus = UnlockAccountStatus.SuccessAccountNotLocked };
            Assert.Equal(UnlockAccountStatus.SuccessAccountNotLocked, server.UnlockAccount(User).UnlockAccountStatus);
            ScriptedAuthenticator.Answer = () => new TimeoutException();
            Assert.Equal(UnlockAccountStatus.InternalError, server.UnlockAccount(User).UnlockAccountStatus);

            Assert.Equal(new[] { "unlock alice@example.com", "unlock alice@example.com" }, ScriptedAuthenticator.Calls);
            Assert.Equal(new[]
            {
                "[1500:5] An unlock account attempt was made for user: alice@example.com resulting in: SuccessAccountNotLocked",
                "[1500:6] An exception occurred during unlock account of user alice",
            }, log);
        }

        [Fact]
        public void ChangeAndResetPasswordHandOnTheNewPasswordAndLogUnderTheirOwnCodes()
        {
            var server = Server(AuthenticationSettings.LogLevel.Failures);
            ScriptedAuthenticator.Answer = () => new ChangePasswordResult { ChangePasswordStatus = ChangePasswordStatus.OldInvalid };
            Assert.Equal(ChangePasswordStatus.OldInvalid, server.ChangePassword(User, "old", "new").ChangePasswordStatus);
            ScriptedAuthenticator.Answer = () => new ChangePasswordResult { ChangePasswordStatus = ChangePasswordStatus.FailedNewPasswordComplexity };
            Assert.Equal(ChangePasswordStatus.FailedNewPasswordComplexity, server.ResetPassword(User, "new").ChangePasswordStatus);
            ScriptedAuthenticator.Answer = () => new InvalidOperationException();
            var changeFailed = server.ChangePassword(User, "old", "new");
            Assert.Equal(ChangePasswordStatus.InternalError, changeFailed.ChangePasswordStatus);
            Assert.Same(User, changeFailed.UserInfo);
            Assert.Equal(ChangePasswordStatus.InternalError, server.ResetPassword(User, "new").ChangePasswordStatus);

            Assert.Equal(new[] { "change old>new", "reset new", "change old>new", "reset new" }, ScriptedAuthenticator.Calls);
            Assert.Equal(new[]
            {
                "[1500:2] An attempt was made for user: alice to change their password resulting in: OldInvalid",
                "[1500:7] An attempt was made for user: alice to reset their password resulting in: FailedNewPasswordComplexity",
                "[1500:4] An exception occurred during change password of user alice",
                "[1500:8] An exception occurred during reset password of user alice",
            }, log);
        }

        [Fact]
        public void OperationsRefuseBadArgumentsBeforeReachingTheAuthenticator()
        {
            var server = Server(AuthenticationSettings.LogLevel.None);
            var blank = new UserInfo { Username = "bob", UserIdentity = " " };
            Assert.Throws<ArgumentNullException>(() => server.Authenticate(null, false));
            Assert.Throws<ArgumentOutOfRangeException>(() => server.UnlockAccount(blank));
            Assert.Throws<ArgumentOutOfRangeException>(() => server.ResetPassword(blank, "new"));
            Assert.Throws<ArgumentNullException>(() => server.ChangePassword(User, "old", null));
            Assert.Empty(ScriptedAuthenticator.Calls);
            Assert.Throws<ArgumentOutOfRangeException>(() => new ExplicitServer(AuthenticationSettings.LogLevel.None,
                new ServiceControlSettings { Name = "kerberosAuthentication" }));
        }

        [Fact]
        public void HostCreationAddsTheEndpointAndOnlyAnEnabledServiceGetsItsAccessRole()
        {
            var role = new RoleDefinitionBase { Name = "allowAuthentication", WindowsGroupSid = "S-1-5-32-544", CertificateThumbprints = new List<byte[]>() };
            var disabled = new ExplicitServer(AuthenticationSettings.LogLevel.None, ExplicitServer.Settings(false, ExplicitServer.Endpoint(AuthenticationMode.windows, role)));
            var host = new ServiceHost(disabled);
            disabled.OnServiceHostCreated(host);

            var endpoint = Assert.Single(host.Description.Endpoints);
            Assert.Equal(typeof(IDelegatedExplicitAuthenticator), endpoint.Contract.ContractType);
            Assert.Equal(new Uri("net.tcp://127.0.0.1:18140/Obrotro/Explicit/Delegated"), endpoint.Address.Uri);
            Assert.IsType<NetTcpBinding>(endpoint.Binding);
            Assert.Null(disabled.Role);
            Assert.Throws<SecurityException>(() => disabled.Authenticate(User, false));

            var enabled = new ExplicitServer(AuthenticationSettings.LogLevel.None, ExplicitServer.Settings(true, ExplicitServer.Endpoint(AuthenticationMode.windows, role)));
            enabled.OnServiceHostCreated(new ServiceHost(enabled));
            Assert.Equal("allowAuthentication", enabled.Role.Role);

            var unauthorised = new ExplicitServer(AuthenticationSettings.LogLevel.None, ExplicitServer.Settings(true, ExplicitServer.Endpoint(AuthenticationMode.windows)));
            Assert.Throws<ConfigurationErrorsException>(() => unauthorised.OnServiceHostCreated(new ServiceHost(unauthorised)));
        }
    }
}
