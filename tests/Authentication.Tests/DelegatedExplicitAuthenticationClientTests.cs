namespace Authentication.Tests.ExplicitClient
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.ServiceModel;
    using Obrotro.DeliveryServices.Authentication.Explicit.Client;
    using Obrotro.DeliveryServices.Authentication.Explicit.Delegated;
    using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;
    using Obrotro.DeliveryServices.Security.Authentication;
    using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;
    using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;
    using Xunit;

    // The delegated explicit authentication channel that 160's DelegatedExplicitAuthenticator (created by 002's Main and
    // registered by 061's startup module) calls through; the authenticator itself needs System.ServiceModel.CacheSetting,
    // which Mono's WCF lacks.
    public sealed class DelegatedExplicitAuthenticationClientTests
    {
        // Echoes what arrived in the result's UserInfo; the user "fault" gets a service fault.
        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
        private sealed class Authenticator : IDelegatedExplicitAuthenticator
        {
            public AuthenticationResult Authenticate(UserInfo userInfo, bool obtainExpiryInformation)
            {
                if (userInfo.UserIdentity == "fault")
                {
                    throw new FaultException("refused");
                }
                return new AuthenticationResult { AuthenticationStatus = obtainExpiryInformation ? AuthenticationStatus.SuccessInExpiryPeriod : AuthenticationStatus.Success, UserInfo = userInfo };
            }

            public UnlockAccountResult UnlockAccount(UserInfo userInfo)
            {
                return new UnlockAccountResult { UnlockAccountStatus = UnlockAccountStatus.SuccessAccountNotLocked, UserInfo = userInfo };
            }

            public ChangePasswordResult ChangePassword(UserInfo userInfo, string oldPassword, string newPassword)
            {
                return new ChangePasswordResult { ChangePasswordStatus = ChangePasswordStatus.OldInvalid, UserInfo = new UserInfo { UserIdentity = userInfo.UserIdentity, Password = oldPassword + "|" + newPassword } };
            }

            public ChangePasswordResult ResetPassword(UserInfo userInfo, string newPassword)
            {
                return new ChangePasswordResult { ChangePasswordStatus = ChangePasswordStatus.FailedNewPasswordComplexity, UserInfo = new UserInfo { UserIdentity = userInfo.UserIdentity, Password = newPassword } };
            }
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static void WithProxy(Action<DelegatedExplicitAuthenticationClientProxy> use)
        {
            var endpoint = new ClientEndpointBase { Uri = new Uri("http://127.0.0.1:" + FreePort() + "/DelegatedExplicitAuthentication"), AuthenticationMode = AuthenticationMode.none, OpenTimeout = TimeSpan.FromSeconds(5), CloseTimeout = TimeSpan.FromSeconds(5), SendTimeout = TimeSpan.FromSeconds(5) };
            var host = new ServiceHost(new Authenticator());
            host.AddServiceEndpoint(typeof(IDelegatedExplicitAuthenticator), endpoint.GetBinding(), endpoint.Uri);
            host.Open();
            var proxy = new DelegatedExplicitAuthenticationClientProxy(endpoint.GetBinding(), new EndpointAddress(endpoint.Uri));
            try
            {
                use(proxy);
            }
            finally
            {
                proxy.Abort();
                host.Abort();
            }
        }

        [Fact]
        public void ProxyPassesEachOperationAndItsArgumentsToTheService()
        {
            WithProxy(proxy =>
            {
                var user = new UserInfo { UserIdentity = @"EXAMPLE\alice", Password = "secret" };

                var authenticated = proxy.Authenticate(user, true);
                var unlocked = proxy.UnlockAccount(user);
                var changed = proxy.ChangePassword(user, "old", "new");
                var reset = proxy.ResetPassword(user, "reset");

                Assert.Equal(AuthenticationStatus.SuccessInExpiryPeriod, authenticated.AuthenticationStatus);
                Assert.Equal(new[] { @"EXAMPLE\alice", "secret" }, new[] { authenticated.UserInfo.UserIdentity, authenticated.UserInfo.Password });
                Assert.Equal(AuthenticationStatus.Success, proxy.Authenticate(user, false).AuthenticationStatus);
                Assert.True(unlocked.IsSuccess());
                Assert.Equal(@"EXAMPLE\alice", unlocked.UserInfo.UserIdentity);
                Assert.Equal(ChangePasswordStatus.OldInvalid, changed.ChangePasswordStatus);
                Assert.Equal("old|new", changed.UserInfo.Password);
                Assert.Equal(ChangePasswordStatus.FailedNewPasswordComplexity, reset.ChangePasswordStatus);
                Assert.Equal("reset", reset.UserInfo.Password);
            });
        }

        // The authenticator turns a service fault into a failed result; that rests on the proxy handing the fault on.
        [Fact]
        public void ServiceFaultReachesTheCallerAsFaultException()
        {
            WithProxy(proxy => Assert.Throws<FaultException>(() => proxy.Authenticate(new UserInfo { UserIdentity = "fault" }, false)));
        }
    }
}
