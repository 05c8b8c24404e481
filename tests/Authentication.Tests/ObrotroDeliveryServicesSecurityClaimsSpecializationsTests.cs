namespace Authentication.Tests.ClaimsSpecializations
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Principal;
    using System.Web;
    using Castle.MicroKernel.Registration;
    using Microsoft.Practices.ServiceLocation;
    using Obrotro.DeliveryServices.CredentialWallet.Configuration;
    using Obrotro.DeliveryServices.CredentialWallet.Contract;
    using Obrotro.DeliveryServices.CredentialWallet.InMemory;
    using Obrotro.DeliveryServices.CredentialWallet.InMemory.Configuration;
    using Obrotro.DeliveryServices.CredentialWallet.Metrics;
    using Obrotro.DeliveryServices.Security.Authentication;
    using Obrotro.DeliveryServices.Security.Claims;
    using Obrotro.DeliveryServices.Security.Claims.Abstractions;
    using Obrotro.DeliveryServices.Security.Claims.Specializations;
    using Obrotro.DeliveryServices.Security.Claims.Specializations.CredentialWallet;
    using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory;
    using Obrotro.DeliveryServices.Security.Claims.Specializations.Helpers;
    using Obrotro.DeliveryServices.Security.Messages;
    using Obrotro.DeliveryServices.WindsorServiceLocator;
    using Xunit;

    /// <summary>
    /// Part 262: the standard claims factory (registered by the authentication service's startup module)
    /// and the claims it issues, with passwords kept in the in-memory credential wallet.
    /// </summary>
    [Collection("DeliveryServicesConfiguration")]
    public sealed class ObrotroDeliveryServicesSecurityClaimsSpecializationsTests : IDisposable
    {
        private const string UserSid = "S-1-5-21-1-2-3-1001";
        private const string GroupSid = "S-1-5-21-1-2-3-513";

        private readonly CredentialWalletSettings settings = new CredentialWalletSettings { WalletName = "inMemoryWallet" };

        public ObrotroDeliveryServicesSecurityClaimsSpecializationsTests()
        {
            var locator = new WindsorServiceLocator("<container/>");
            locator.Container.Register(
                Component.For<CredentialWalletSettings>().Instance(settings),
                Component.For<ICredentialWallet>().Named("inMemoryWallet")
                    .Instance(new InMemoryWallet(new CredentialWalletMetrics(), new InMemoryCredentialWalletSettings())));
            ServiceLocator.SetLocatorProvider(() => locator);
        }

        public void Dispose() => ServiceLocator.SetLocatorProvider(null);

        private sealed class Context : HttpContextBase { }

        private sealed class Directory : IDirectoryClaimFactory
        {
            public Claim CreateDirectoryClaim(string sid, string issuer, string original) =>
                DirectoryClaim.CreateDirectoryClaim(null, sid, issuer, original, new Dictionary<string, string> { { "userPrincipalName", "alice@corp.example" } });

            public Claim CreateDirectoryClaimForAllUserGroups(string a, string b, string c, string d, IEnumerable<string> e, bool f) => throw new NotSupportedException();
        }

        private static AuthenticationResult Result(string password) => new AuthenticationResult
        {
            AuthenticationStatus = AuthenticationStatus.Success,
            UserInfo = new UserInfo { UserIdentity = "CORP\\alice", UserSecurityIdentifier = UserSid, Groups = new[] { GroupSid }, Password = password, UserPrincipalName = "alice@old.example" },
        };

        private static Claim Upn(IEnumerable<Claim> claims) => claims.Single(c => c.ClaimType == StandardClaims.SamlUpnClaimType);

        [Fact]
        public void BuildClaims_IssuesSidPasswordFromTheWalletAndTheDirectoryUpn()
        {
            var token = new RequestToken { RequestedLifetime = "08:00:00" };

            var claims = new StandardClaimsFactory(new Directory()).BuildClaims(new Context(), token, Result("secret"), "idp", null, null).ToList();

            var sid = claims.Single(SecurityIdentifierClaim.IsSecurityIdentifierClaim);
            Assert.Equal(UserSid, sid.User());
            Assert.Equal(new[] { GroupSid }, sid.Groups());
            Assert.Equal("secret", claims.Single(HasPasswordClaim.IsHasPasswordClaim).GetPassword());
            Assert.True(TimeSpan.Parse(token.RequestedLifetime) > TimeSpan.Zero);
            Assert.Equal("alice@corp.example", Upn(claims).Value);
            Assert.Equal(UserSid, claims.Single(DirectoryClaim.IsDirectoryClaim).DirectoryUser());

            // Without a directory, the UPN comes from the user; without a password no password claim is made.
            claims = new StandardClaimsFactory(null).BuildClaims(new Context(), token, Result(null), "idp", null, null).ToList();
            Assert.Equal("alice@old.example", Upn(claims).Value);
            Assert.DoesNotContain(claims, HasPasswordClaim.IsHasPasswordClaim);
            Assert.Throws<ArgumentOutOfRangeException>(() => new StandardClaimsFactory(null).BuildClaims(
                new Context(), token, new AuthenticationResult { AuthenticationStatus = AuthenticationStatus.Failed }, "idp", null, null));
        }

        [Fact]
        public void ReissueClaims_ReissuesAndAddsDirectoryAndUpnClaims()
        {
            var sid = SecurityIdentifierClaim.CreateSecurityIdentiferClaim(null, "old", "old", UserSid, new[] { GroupSid });
            var principal = new ClaimsPrincipalBase(new GenericIdentity("bob@corp.example", "Forms"), new[] { sid });

            var claims = new StandardClaimsFactory(new Directory()).ReissueClaims(new Context(), "idp", principal, null).ToList();

            Assert.All(claims, c => Assert.Equal("idp", c.Issuer));
            Assert.Equal("old", claims.Single(SecurityIdentifierClaim.IsSecurityIdentifierClaim).OriginalIssuer);
            Assert.Single(claims, DirectoryClaim.IsDirectoryClaim);
            Assert.Equal("bob@corp.example", Upn(claims).Value);
        }

        [Fact]
        public void PasswordAndContextClaims_FailWhenTheWalletOrTheirPropertiesDoNot()
        {
            var claim = HasPasswordClaim.CreateHasPasswordClaim(null, "idp", "idp", "secret", TimeSpan.FromMinutes(5));
            var context = AuthenticationContextReferenceClaim.CreateAuthenticationContextReferenceClaim(null, "<ctx/>", "saml", "idp", "idp", TimeSpan.FromMinutes(5));
            Assert.Equal("<ctx/>", context.GetAuthenticationContext());
            Assert.Equal("saml", context.GetAuthenticationContextType());

            claim.DeletePassword();
            Assert.Throws<PasswordNotFoundException>(() => claim.GetPassword());

            claim.Properties[HasPasswordClaim.ExpiryProperty] = "never";
            var invalid = Assert.Throws<PasswordClaimInvalidException>(() => claim.GetPassword());
            Assert.Contains("never", invalid.Message);

            var sidError = Assert.Throws<ArgumentException>(() => SecurityIdentifierClaim.CreateSecurityIdentiferClaim(null, "idp", "idp", "not-a-sid", new[] { GroupSid }));
            Assert.Contains("not-a-sid", sidError.Message);

            settings.WalletName = "missingWallet";
            Assert.Throws<CredentialWalletException>(() => HasPasswordClaim.CreateHasPasswordClaim(null, "idp", "idp", "secret", TimeSpan.FromMinutes(5)));
        }

        [Fact]
        public void PrincipalExtensions_TellFasPassthroughAndRights()
        {
            var sid = SecurityIdentifierClaim.CreateSecurityIdentiferClaim(null, "idp", "idp", UserSid, new[] { GroupSid });
            var fas = new FasServerClaim(null, "idp", "idp", "fas1.corp.example");
            var rights = HasRightsClaim.CreateHasRightsClaim(null, "idp", "idp", new[] { "launch", "subscribe" });
            var principal = new ClaimsPrincipalBase(new GenericIdentity("alice", "Kerberos"), new[] { sid, fas, rights });

            Assert.True(principal.IsFas());
            Assert.Equal("fas1.corp.example", principal.FirstFasServerClaim().Address());
            Assert.True(principal.IsPassthrough());
            Assert.False(principal.IsSmartCard());
            Assert.True(principal.FirstHasRightsClaim().HasRight("subscribe"));
            Assert.False(principal.FirstHasRightsClaim().HasRight("admin"));
            Assert.True(HasRightsClaim.CreateHasAllRightsClaim(null, "idp", "idp").HasRight("admin"));
            Assert.False(new HasRightsClaim(null, "idp", "idp").HasRight("launch"));
        }
    }
}
