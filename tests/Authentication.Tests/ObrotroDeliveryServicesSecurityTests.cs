using System;
using System.Collections.Generic;
using System.Configuration;
using System.IdentityModel.Claims;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Security.Authentication.Configuration;
using Obrotro.DeliveryServices.Security.Authorization.Abstractions;
using Obrotro.DeliveryServices.Security.Authorization.Interfaces;
using Obrotro.DeliveryServices.Security.Certificates.Abstractions;
using Obrotro.DeliveryServices.Security.Claims;
using Obrotro.DeliveryServices.Security.Claims.Abstractions;
using Obrotro.DeliveryServices.Security.Cryptography;
using Obrotro.DeliveryServices.Security.Cryptography.Algorithm;
using Obrotro.DeliveryServices.Security.Cryptography.Algorithm.KeyExchange.PBKDF2;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Security.Messages.Exceptions;
using Obrotro.DeliveryServices.Security.Tokens.Abstractions;
using Obrotro.DeliveryServices.Security.Tokens.Configuration.Factories;
using Obrotro.DeliveryServices.Security.Tokens.Exceptions;
using Xunit;
using Claim = System.IdentityModel.Claims.Claim;

namespace Authentication.Tests.Security
{
    internal static class TestCertificates
    {
        /// <summary>
        /// A self-signed RSA 1024 certificate with its private key (CN=security-tests, made with
        /// openssl), as a PFX with password "p".
        /// </summary>
        private const string Pfx =
            "MIIGCQIBAzCCBc8GCSqGSIb3DQEHAaCCBcAEggW8MIIFuDCCArcGCSqGSIb3DQEHBqCCAqgwggKkAgEAMIICnQYJKoZIhvcNAQcB"
            + "MBwGCiqGSIb3DQEMAQMwDgQIKYKGcn9KLVECAggAgIICcMuhrMVzPYTCrNpKm708mUraDpIiCQZ/8NpwEkNCqw1Xwz8NR1Z+0Vd5"
            + "bjwLFCR7t9lwK7TS/hjvNd5iubKVY0pvigcJrg/zrAWGY5wrvAp5C5MpgrwbK9sfe9+m9qkkHF7hDr13FeKkB6O7kBKB8nf9BEnr"
            + "Fl+CxgyAIqMC+bVPjkeXwnu5TjrVqfXPiQlVoZtjCxzjOaA1YnOGTjHN80K7+eS47cBaSFxvfQ9F9qJ2bqksNrJcwtCQI5pOOznI"
            + "AzIixbcZUZVHsxEzjZ89wNeMmia1vJAvZB8HrCzIWgWJH48U/T0XC5TxMVimykL29+7K4MOaDyn8NFsTLpRq3GG1EbeEocMQ+0Ka"
            + "n3eyaYWpJbYpIWrce3ZeIav5AJoMoVgq1byeSy75L8cFwjYCuUnwdXPfJypq8LYl74m2EUoYMlswdM6j9cpvpIqeHB9qOCFbTNA7"
            + "h4ETQBQ3yQocyDdCD2Ig0O2RePDV1SmJg7mh/BO8M9exlyC4sta3gAJf0FuEAltNxn25UkYjBQEPHT077wE5uN/8ikhQSRIL+r05"
            + "GQRCmZofsGM1IsI2S9WjCE0P3zPeQq+yeQ55M0Lk5WnAgrDzuSPJt1bMaS17JQMaXVF/KxCsCsWDQtlEZxLh8SNyGutZdih/fi3s"
            + "uoj6z/8ITE9tec9YsBDWynESnIGbgLOp7vepOJ6Gd8/ZL63wq12R92/6piOO855nbvPchSQ9lotZVCyGjV7ZsyNIezVmcv6pEsIG"
            + "F1Ia5eRUiX4wdbCavEaErWu1dfCkx3TANiaiUuEsxWeQFFH/HjCQoslre78oX64S++VC+i41MqrS5zCCAvkGCSqGSIb3DQEHAaCC"
            + "AuoEggLmMIIC4jCCAt4GCyqGSIb3DQEMCgECoIICpjCCAqIwHAYKKoZIhvcNAQwBAzAOBAgVyEl0aUFprQICCAAEggKAXvPuCahM"
            + "RONlx3/GCvY+m1jWUL20yT50hrdp0eSy2eJBH04Bw7MrKpVODzbyAF1XfzZhFZ3/TvvYJqkPODP77cusaA1n8INye89WPpk7jpVU"
            + "CXrbJYdm1GmXneRfR7RH1VwsDRiHeYIkwiBA3XrVrvSyjG6ROHY7MKp1vqNyeXk4Wvux/x8qt8zlKlvk9JtMWYCxQIHFnZiS9nXc"
            + "GT9Egy0Wr7ghaY2Pswn+PqXEtjMs/3SZCYRWil3kyYWbdAmOo6G6ozkxmZNRilVTZ7B2e/K3aSeLmJlObjBdddQLwjuGiyyyx0k5"
            + "CoqklLZeeVlFBqLVCZo4jOmgoV9V/1UwjhFb9XC/Sdo7sHonOPPTtirJu8jSLVl+WbWjc6Gr6HvejdJt/g8KMxW7oPmooGxU2LKi"
            + "+XQf8q+ckDajsp6eY3qoSxSBl22bM23n0EphCpAVQ5Jsd9aYoL4JhFqtTPYtRY5n6/zsogXFFww5MleihW9rEKZdfK6lJZXZFGrK"
            + "ABY+6ViyL0PGMgCyCGEAaDCm1kRU+IfarWDn/rpbISbXix/zmYMJ7gx6k+3hQ1mSWl9ITYmgJi/a6lWoB9ItWjK04fNtbJBwfCGi"
            + "bEv8WxdwbD3xFSVR4TDAsT3VifkNCwA84N1XSfhMNinATtaSqq6SuAzJqvCIKXHTfFQGzviBf+7E72OypNQvbKXfTcyUD2pBVuWL"
            + "R5uz/edFyMBE8jL4sF9e5k5q3GdgfV/6juJWHvLYodg3D7ml++xDPZaLj45IxM/vMZTkwTHDN/prNIEggjho06xwgfQRmPAhVyqL"
            + "7n6goIjr4O68FKfNtaeEhTbmpc8baPrLSEnT8YLkH7RjkDElMCMGCSqGSIb3DQEJFTEWBBRuYrLfERGjBtjZi4RiAPIR93n4/TAx"
            + "MCEwCQYFKw4DAhoFAAQUFdCrRQ0AyiTXAGNltd7toJhDpgcECHsltB0pydbKAgIIAA==";

        /// <summary>
        /// A new instance of the test certificate, private key included.
        /// </summary>
        public static X509Certificate2 Create()
        {
            return new X509Certificate2(Convert.FromBase64String(Pfx), "p", X509KeyStorageFlags.Exportable);
        }
    }

    public class CryptographyTests
    {
        [Fact]
        public void RandomGeneratorGivesNonZeroBytesAndRejectsBadRanges()
        {
            var generator = Algorithms.RandomNumberGenerator;
            var bytes = generator.GetRandomBytes(4096, true);
            Assert.Equal(4096, bytes.Length);
            Assert.DoesNotContain((byte)0, bytes);
            Assert.Throws<ArgumentOutOfRangeException>(() => generator.GetRandomBytes(-1));

            var draws = Enumerable.Range(0, 300).Select(_ => generator.Next(5, 8)).ToList();
            Assert.All(draws, d => Assert.InRange(d, 5, 7));
            Assert.Equal(3, draws.Distinct().Count());
            Assert.Throws<ArgumentOutOfRangeException>(() => generator.Next(3, 3));
        }

        [Fact]
        public void AsymmetricCipherWrapsKeyDataForTheCertificateHolderOnly()
        {
            var certificate = TestCertificates.Create();
            var keyData = Algorithms.SymmetricCipher.GenerateNewKeyData();

            var wrapped = Algorithms.AsymmetricCipher.Encrypt(keyData, certificate);
            Assert.NotEqual(keyData, wrapped);
            Assert.Equal(keyData, Algorithms.AsymmetricCipher.Decrypt(wrapped, certificate));

            var publicOnly = new X509Certificate2(certificate.RawData);
            Assert.ThrowsAny<CryptographicException>(() => Algorithms.AsymmetricCipher.Decrypt(wrapped, publicOnly));
        }

        [Fact]
        public void SymmetricCipherRoundTripsCompressedText()
        {
            var cipher = Algorithms.SymmetricCipher;
            var key = cipher.GenerateNewKeyData();
            var text = string.Concat(Enumerable.Repeat("token data ", 50));

            var encrypted = cipher.EncryptString(text, key, true);
            Assert.DoesNotContain("token data", encrypted);
            Assert.Equal(text, cipher.DecryptString(encrypted, key));
        }

        [Fact]
        public void HmacVerifiesOnlyUntamperedMessagesUnderTheSameKey()
        {
            var hmac = new Hmac("key-one");
            var signed = hmac.IntegrityProtect("launch app 42");

            string original;
            Assert.True(hmac.IntegrityVerify(signed, out original));
            Assert.Equal("launch app 42", original);

            var bytes = Convert.FromBase64String(signed);
            bytes[bytes.Length - 1] ^= 1;
            Assert.False(hmac.IntegrityVerify(Convert.ToBase64String(bytes), out original));
            Assert.False(new Hmac("key-two").IntegrityVerify(signed, out original));
            Assert.False(hmac.IntegrityVerify("not base64!", out original));
        }

        [Fact]
        public void Pbkdf2ManagedMatchesTheRfc7914Sha256Vector()
        {
            // PBKDF2-HMAC-SHA256, P = "passwd", S = "salt", c = 1, dkLen = 64 (RFC 7914, section 11);
            // a null HMAC selects HMAC-SHA256.
            var kdf = new PBKDF2Managed(Encoding.ASCII.GetBytes("passwd"), Encoding.ASCII.GetBytes("salt"), null, 1);
            var derived = kdf.GetBytes(64);
            Assert.Equal(
                "55ac046e56e3089fec1691c22544b605f94185216dde0465e68b9d57c20dacbc49ca9cccf179b645991664b39d77ef317c71b845b1e30bd509112041d3a19783",
                BitConverter.ToString(derived).Replace("-", string.Empty).ToLowerInvariant());
            Assert.Equal(derived, kdf.GetBytes(64));
        }
    }

    public class AuthorizationTests
    {
        private const string IdentityRight = "http://schemas.xmlsoap.org/ws/2005/05/identity/right/identity";
        private const string PossessRight = "http://schemas.xmlsoap.org/ws/2005/05/identity/right/possessproperty";
        private const string SidClaim = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/sid";
        private const string ThumbprintClaim = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/thumbprint";

        private static AuthorizationManagerBase Manager()
        {
            var admins = new RoleDefinitionBase { Name = "Admins", WindowsGroupSid = "S-1-5-32-544", CertificateThumbprints = new List<byte[]>() };
            admins.SetThumbprintStrings(new[] { "0AFF10" });
            return new AuthorizationManagerBase(new List<IRoleDefinition> { admins });
        }

        private static ClaimSet WindowsCaller(params string[] groupSids)
        {
            var claims = new List<Claim> { new Claim(SidClaim, "S-1-5-21-1-2-3-1001", IdentityRight) };
            claims.AddRange(groupSids.Select(sid => new Claim(SidClaim, sid, PossessRight)));
            return new DefaultClaimSet(claims);
        }

        [Fact]
        public void DemandRoleGrantsGroupMembersAndCertificateHolders()
        {
            var manager = Manager();
            manager.DemandRole("admins", new[] { WindowsCaller("S-1-5-32-545", "s-1-5-32-544") });
            manager.DemandRole("Admins", new[] { new DefaultClaimSet(new Claim(ThumbprintClaim, new byte[] { 0x0A, 0xFF, 0x10 }, IdentityRight)) });
        }

        [Fact]
        public void DemandRoleDeniesEveryOtherCaller()
        {
            var manager = Manager();
            var denied = Assert.Throws<SecurityException>(() => manager.DemandRole("Admins", new[] { WindowsCaller("S-1-5-32-545") }));
            Assert.Contains("Admins", denied.Message);
            Assert.Throws<SecurityException>(() => manager.DemandRole("Admins", new[] { new DefaultClaimSet(new Claim(ThumbprintClaim, new byte[] { 0x0A, 0xFF, 0x11 }, IdentityRight)) }));
            Assert.Throws<SecurityException>(() => manager.DemandRole("Operators", new[] { WindowsCaller("S-1-5-32-544") }));
            Assert.Throws<SecurityException>(() => manager.DemandRole("Admins", new ClaimSet[0]));
            Assert.Throws<SecurityException>(() => new AuthorizationManagerBase(null).DemandRole("Admins", new[] { WindowsCaller("S-1-5-32-544") }));
        }
    }

    public class AuthenticationTests
    {
        [Fact]
        public void NewResultFailsAndExpiryPeriodCountsAsSuccess()
        {
            var result = new AuthenticationResult();
            Assert.False(result.IsSuccess());
            result.AuthenticationStatus = AuthenticationStatus.SuccessInExpiryPeriod;
            Assert.True(result.IsSuccess());
            Assert.False(AuthenticationResult.IsSuccess(AuthenticationStatus.FailedSecretExpired));
        }

        [Fact]
        public void PasswordExpiryWarningClampsInConstructorButRejectsNegativeDays()
        {
            var before = DateTime.Now;
            var warning = new PasswordExpiryWarning(-3, true);
            Assert.Equal(0, warning.DaysUntilExpiry);
            Assert.InRange(warning.ExpiryTime, before.AddHours(12), DateTime.Now.AddHours(12));
            Assert.Throws<ArgumentOutOfRangeException>(() => warning.DaysUntilExpiry = -1);
        }

        [Fact]
        public void UpnClaimIsMadeOnlyFromUserPrincipalNames()
        {
            var claim = StandardClaims.CreateUpnClaim("alice@corp.example", "idp");
            Assert.Equal(StandardClaims.SamlUpnClaimType, claim.ClaimType);
            Assert.Equal("alice@corp.example", claim.Value);
            Assert.Equal("idp", claim.OriginalIssuer);
            Assert.Null(StandardClaims.CreateUpnClaim("CORP\\alice", "idp"));

            var user = UserInfo.Parse("alice", "CORP");
            Assert.True(user.IsDomainUserName);
            Assert.Null(StandardClaims.CreateUpnClaim(user, "idp"));
        }
    }

    public class MessageTests
    {
        [Fact]
        public void RequestTokenRoundTripsThroughXmlAndRejectsIncompleteRequests()
        {
            var stream = new MemoryStream();
            new RequestToken { ServiceId = "store", ServiceUrl = "https://store.example/auth", RequestedLifetime = "01:00:00", RequestTokenTemplate = "" }.Write(stream);

            stream.Position = 0;
            var read = RequestToken.Read(stream);
            Assert.Equal("store", read.ServiceId);
            Assert.Equal("https://store.example/auth", read.ServiceUrl);
            Assert.Equal("01:00:00", read.RequestedLifetime);

            Assert.Throws<RequestTokenException>(() => new RequestToken { ServiceId = "store", RequestTokenTemplate = "" }.Write(new MemoryStream()));
            Assert.Throws<RequestTokenException>(() => RequestToken.Read(new MemoryStream(Encoding.UTF8.GetBytes("<other/>"))));
        }

        [Fact]
        public void RequestTokenResponseWritesOnlyCompleteResponses()
        {
            var response = new RequestTokenResponse { ServiceId = "store", TokenTemplate = "", Token = "abc" };
            Assert.Throws<RequestTokenResponseException>(() => response.Write(new MemoryStream()));

            var issued = new DateTime(2020, 1, 1, 9, 0, 0, DateTimeKind.Utc);
            response.SetTokenLifetime(issued, issued.AddMinutes(90));
            Assert.Equal("0.01:30:00", response.Lifetime);
            Assert.Throws<ArgumentOutOfRangeException>(() => response.SetTokenLifetime(issued, issued.AddSeconds(-1)));

            var stream = new MemoryStream();
            response.Write(stream);
            var xml = Encoding.UTF8.GetString(stream.ToArray());
            Assert.Contains("<expiry>2020-01-01T10:30:00.0000000Z</expiry>", xml);
            Assert.Contains(RequestTokenResponse.Namespace, xml);
        }
    }

    public class TokenServiceTests
    {
        [Fact]
        public void VerifyAudienceMatchesSchemeAndAuthorityOnly()
        {
            var service = new TokenServiceBase("sts", "STS", null, null, new List<Uri> { new Uri("https://store.example/") }, new ClaimsPrincipalFactoryBase());
            service.VerifyAudience(new Uri("HTTPS://Store.Example/Citrix/Store"));
            Assert.Throws<InvalidAudienceException>(() => service.VerifyAudience(new Uri("http://store.example/")));
            Assert.Throws<InvalidAudienceException>(() => service.VerifyAudience(new Uri("https://store.example:8443/")));
            new TokenServiceBase("sts", "STS", null, null, new List<Uri>(), null).VerifyAudience(new Uri("http://any.example/"));
        }

        [Fact]
        public void TokenForSelfRejectsRequestsForAnotherService()
        {
            var service = new TokenServiceBase("sts", "STS", null, null, null, null);
            Assert.Throws<NotForServiceException>(() => service.TokenForSelf(null, new RequestToken { ServiceId = "other" }));
        }
    }

    /// <summary>
    /// Reads configuration through ConfigurationUtil's override, which is process wide.
    /// </summary>
    public class SecurityConfigurationTests : IDisposable
    {
        private readonly string configPath = Path.Combine(Path.GetTempPath(), "security-" + Guid.NewGuid().ToString("N") + ".config");

        private void UseConfiguration(string sections, string body)
        {
            File.WriteAllText(configPath,
                "<?xml version=\"1.0\"?><configuration><configSections><sectionGroup name=\"obrotro.deliveryservices\">" + sections +
                "</sectionGroup></configSections><obrotro.deliveryservices>" + body + "</obrotro.deliveryservices></configuration>");
            ConfigurationUtil.ReadConfigurationFromFile(configPath);
        }

        public void Dispose()
        {
            ConfigurationUtil.OverrideConfiguration = null;
            File.Delete(configPath);
        }

        [Fact]
        public void AuthenticationSettingsComeFromTheSectionOrTheDefaults()
        {
            UseConfiguration(
                "<section name=\"authenticationSettings\" type=\"Obrotro.DeliveryServices.Security.Authentication.Configuration.AuthenticationSettingsSection, Obrotro.DeliveryServices.Security\" />",
                "<authenticationSettings loggingLevel=\"Failures\" hideAccountErrors=\"true\" />");
            var settings = new AuthenticationSettingsConfigurationParser().CreateAuthenticationSettings();
            Assert.Equal(AuthenticationSettings.LogLevel.Failures, settings.LoggingLevel);
            Assert.True(settings.HideAccountErrors);
            Assert.False(settings.CollectFasEvidence);

            var defaults = new AuthenticationSettingsConfigurationParser("obrotro.deliveryservices/missing").CreateAuthenticationSettings();
            Assert.Equal(AuthenticationSettings.LogLevel.None, defaults.LoggingLevel);
            Assert.False(defaults.HideAccountErrors);
        }

        [Fact]
        public void TokenManagerIsBuiltFromTheSectionAndTheCertificateManager()
        {
            UseConfiguration(
                "<section name=\"tokenManager\" type=\"Obrotro.DeliveryServices.Security.Tokens.Configuration.TokenManagerSection, Obrotro.DeliveryServices.Security\" />",
                "<tokenManager><services><service id=\"sts\" displayName=\"Token service\">" +
                "<relyingParties signingId=\"sign\" defaultLifetime=\"02:00:00\" maxLifetime=\"08:00:00\">" +
                "<add id=\"store\" encipherId=\"enc\" maxLifetime=\"04:00:00\" />" +
                "</relyingParties>" +
                "<trustedIssuers decipherId=\"enc\"><add id=\"idp\" verifyId=\"sign\" location=\"https://idp.example/\" /></trustedIssuers>" +
                "<allowedAudiences><audience url=\"https://store.example/\" /></allowedAudiences>" +
                "</service></services></tokenManager>");

            var settings = new TokenManagerSettingsConfigurationParser().CreateTokenManagerSettings();
            var certificates = new CertificateManagerBase { { "sign", TestCertificates.Create() }, { "enc", TestCertificates.Create() } };
            var manager = new TokenManagerFactoryBase(settings, null, certificates).CreateTokenManager();

            var service = manager.Services["sts"];
            Assert.Equal("Token service", service.DisplayName);
            var store = service.RelyingParties["store"];
            Assert.Equal(TimeSpan.FromHours(2), store.DefaultTokenLifetime);
            Assert.Equal(TimeSpan.FromHours(4), store.MaxTokenLifetime);
            Assert.Same(certificates["enc"], store.EncipherCertificate);
            Assert.Same(certificates["sign"], service.RelyingParties.SigningCertificate);
            Assert.Equal(new Uri("https://idp.example/"), service.TrustedIssuers["idp"].Location);
            Assert.Single(service.AllowedAudiences);

            certificates.Remove("enc");
            Assert.Throws<ConfigurationErrorsException>(() => new TokenManagerFactoryBase(settings, null, certificates).CreateTokenManager());
        }
    }
}
