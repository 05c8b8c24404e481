namespace Authentication.Tests.ClaimsSpecializations
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Principal;
    using System.ServiceModel;
    using System.Web;
    using Castle.MicroKernel.Registration;
    using Microsoft.Practices.ServiceLocation;
    using Obrotro.Authentication.UserCredentialServices;
    using Obrotro.DeliveryServices.Authentication.Fas;
    using Obrotro.DeliveryServices.CredentialWallet.Configuration;
    using Obrotro.DeliveryServices.CredentialWallet.Contract;
    using Obrotro.DeliveryServices.CredentialWallet.InMemory;
    using Obrotro.DeliveryServices.CredentialWallet.InMemory.Configuration;
    using Obrotro.DeliveryServices.CredentialWallet.Metrics;
    using Obrotro.DeliveryServices.Security.Authentication;
    using Obrotro.DeliveryServices.Security.Authentication.Configuration;
    using Obrotro.DeliveryServices.Security.Claims;
    using Obrotro.DeliveryServices.Security.Claims.Specializations;
    using Obrotro.DeliveryServices.Security.Claims.Specializations.Fas;
    using Obrotro.DeliveryServices.Security.Messages;
    using Obrotro.DeliveryServices.WindsorServiceLocator;
    using Xunit;

    /// <summary>
    /// Part 228: the FAS claims factory (registered as "FASClaimsFactory" by the authentication service's
    /// startup module), preparing the identity on a FAS server and keeping the logon evidence in the wallet.
    /// </summary>
    [Collection("DeliveryServicesConfiguration")]
    public sealed class FasClaimFactoryTests : IDisposable
    {
        private const string UserSid = "S-1-5-21-1-2-3-1001";

        private readonly AuthenticationSettings settings = new AuthenticationSettings { CollectFasEvidence = true };

        public FasClaimFactoryTests()
        {
            var locator = new WindsorServiceLocator("<container/>");
            locator.Container.Register(
                Component.For<AuthenticationSettings>().Instance(settings),
                Component.For<CredentialWalletSettings>().Instance(new CredentialWalletSettings { WalletName = "inMemoryWallet" }),
                Component.For<ICredentialWallet>().Named("inMemoryWallet")
                    .Instance(new InMemoryWallet(new CredentialWalletMetrics(), new InMemoryCredentialWalletSettings())));
            ServiceLocator.SetLocatorProvider(() => locator);
        }

        public void Dispose() => ServiceLocator.SetLocatorProvider(null);

        private sealed class Context : HttpContextBase
        {
            public override IDictionary Items { get; } = new Hashtable();
        }

        private sealed class Server : FederatedAuthenticationServer
        {
            public Exception Fault;
            public string Prepared;

            public override string Address => "fas1.corp.example";

            public override void PrepareIdentity(string userPrincipalName, SecurityIdentifier sid, string userRole, string securityContext, string disposition, List<KeyValuePair<string, byte[]>> evidence)
            {
                if (Fault != null) throw Fault;
                Prepared = userPrincipalName + " " + sid + " " + evidence?.Count;
            }
        }

        private sealed class Factory : IFasFactory
        {
            public Server Server = new Server();

            public FederatedAuthenticationServer Pick(string upn) => upn == "alice@corp.example" ? Server : null;

            public FederatedAuthenticationServer Get(string address) => throw new NotSupportedException();
        }

        private static AuthenticationResult Result(string upn) => new AuthenticationResult
        {
            AuthenticationStatus = AuthenticationStatus.Success,
            UserInfo = new UserInfo { UserIdentity = "CORP\\alice", UserSecurityIdentifier = UserSid, Groups = new[] { "S-1-5-21-1-2-3-513" }, UserPrincipalName = upn },
        };

        private static List<Claim> Build(Factory factory, string upn = "alice@corp.example", HttpContextBase context = null) =>
            new FasClaimFactory(null, factory).BuildClaims(context ?? new Context(), new RequestToken { RequestedLifetime = "00:05:00" }, Result(upn), "idp", "idp", null).ToList();

        [Fact]
        public void BuildClaims_PreparesTheIdentityAndKeepsTheLogonEvidenceInTheWallet()
        {
            var factory = new Factory();
            var context = new Context();
            context.SetLogonEvidence(new LogonEvidence { new KeyValuePair<string, byte[]>("saml", new byte[] { 1, 2, 3 }), new KeyValuePair<string, byte[]>("empty", null) });

            var claims = Build(factory, context: context);

            Assert.Equal("alice@corp.example " + UserSid + " 2", factory.Server.Prepared);
            Assert.Equal("fas1.corp.example", claims.Single(FasServerClaim.IsFasClaim).Value);
            var evidence = HasFasEvidenceClaim.GetLogonEvidence(claims.Single(HasFasEvidenceClaim.IsHasFasEvidenceClaim));
            Assert.Equal(new[] { "saml", "empty" }, evidence.Select(e => e.Key));
            Assert.Equal(new byte[] { 1, 2, 3 }, evidence[0].Value);
            Assert.Null(evidence[1].Value);
            Assert.True(HasFasEvidenceClaim.GetExpiry(claims.Single(HasFasEvidenceClaim.IsHasFasEvidenceClaim)) > DateTime.Now);

            HasFasEvidenceClaim.DeleteEvidence(claims.Single(HasFasEvidenceClaim.IsHasFasEvidenceClaim));
            Assert.Throws<PasswordNotFoundException>(() => HasFasEvidenceClaim.GetLogonEvidence(claims.Single(HasFasEvidenceClaim.IsHasFasEvidenceClaim)));
        }

        [Fact]
        public void BuildClaims_FailsSignInOnFasErrorsOnlyWhenEvidenceIsCollected()
        {
            var factory = new Factory();
            Assert.Throws<MissingUpnException>(() => Build(factory, upn: null));

            var noServer = Assert.Throws<FaultException<FederatedAuthenticationServerFault>>(() => Build(factory, upn: "bob@corp.example"));
            Assert.Equal((int)FederatedAuthenticationServerFault.ReasonCode.AccessDenied, noServer.Detail.Reason);
            factory.Server.Fault = new InvalidOperationException("down");
            Assert.Throws<InvalidOperationException>(() => Build(factory));

            settings.CollectFasEvidence = false;
            Assert.DoesNotContain(Build(factory), FasServerClaim.IsFasClaim);
            Assert.DoesNotContain(Build(factory, upn: "bob@corp.example"), FasServerClaim.IsFasClaim);

            factory.Server.Fault = null;
            var claims = Build(factory);
            Assert.Equal("alice@corp.example " + UserSid + " ", factory.Server.Prepared);
            Assert.Single(claims, FasServerClaim.IsFasClaim);
            Assert.DoesNotContain(claims, HasFasEvidenceClaim.IsHasFasEvidenceClaim);
        }
    }
}
