using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Security.Certificates.Abstractions;
using Obrotro.DeliveryServices.Security.Claims;
using Obrotro.DeliveryServices.Security.Claims.Abstractions;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Security.Tokens.Configuration.Factories;
using Obrotro.DeliveryServices.Security.Tokens.Exceptions;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using Obrotro.DeliveryServices.Security.Tokens.Jwt;
using Obrotro.DeliveryServices.Security.Tokens.Jwt.Factories;
using Xunit;

namespace Authentication.Tests.Security
{
    /// <summary>
    /// Part 172: the JWT token manager that the web application registers under its JWT feature toggle
    /// (JwtTokenManagerFactory), issuing signed tokens encrypted as JWE, reading and refreshing them.
    /// </summary>
    [Collection("DeliveryServicesConfiguration")]
    public sealed class ObrotroDeliveryServicesSecurityTokensJwtTests : IDisposable
    {
        private readonly string configPath = Path.Combine(Path.GetTempPath(), "jwt-" + Guid.NewGuid().ToString("N") + ".config");

        private readonly ITokenManager manager;

        public ObrotroDeliveryServicesSecurityTokensJwtTests()
        {
            File.WriteAllText(configPath,
                "<?xml version=\"1.0\"?><configuration><configSections><sectionGroup name=\"obrotro.deliveryservices\">" +
                "<section name=\"tokenManager\" type=\"Obrotro.DeliveryServices.Security.Tokens.Configuration.TokenManagerSection, Obrotro.DeliveryServices.Security\" />" +
                "</sectionGroup></configSections><obrotro.deliveryservices><tokenManager><services><service id=\"sts\" displayName=\"Token service\">" +
                "<relyingParties signingId=\"cert\" defaultLifetime=\"01:00:00\" maxLifetime=\"04:00:00\"><add id=\"sts\" encipherId=\"cert\" /></relyingParties>" +
                "<trustedIssuers decipherId=\"cert\"><add id=\"sts\" verifyId=\"cert\" /></trustedIssuers>" +
                "<allowedAudiences><audience url=\"https://store.example/\" /></allowedAudiences>" +
                "</service></services></tokenManager></obrotro.deliveryservices></configuration>");
            ConfigurationUtil.ReadConfigurationFromFile(configPath);

            var certificates = new CertificateManagerBase { { "cert", Certificate() } };
            var settings = new TokenManagerSettingsConfigurationParser().CreateTokenManagerSettings();
            manager = new JwtTokenManagerFactory(settings, null, certificates).CreateTokenManager();
        }

        public void Dispose()
        {
            ConfigurationUtil.OverrideConfiguration = null;
            File.Delete(configPath);
        }

        /// <summary>
        /// A self-signed RSA 2048 certificate with its private key (CN=jwt-tests, made with openssl; the JWT signer
        /// refuses shorter keys), as a PFX with password "p".
        /// </summary>
        private const string Pfx =
            "MIIJSQIBAzCCCQ8GCSqGSIb3DQEHAaCCCQAEggj8MIII+DCCA68GCSqGSIb3DQEHBqCCA6AwggOcAgEAMIIDlQYJKoZIhvcNAQcB"
            + "MBwGCiqGSIb3DQEMAQMwDgQIzUXqimEg/+sCAggAgIIDaPI2pZBlVyeWJwBwWipLPOzWXymJ1zNe1Zpyv2PkGYJwDjO7cQGPKpJK"
            + "F2I6TMJR/KCL3L8e/2qZpH+f7Qi5b0e5yTfrtUSlZ9IiONllvyUjS74JRBlff3Gns7mKN2x4X+uBvhqkKh1dvZf/AkI4PCErCNYG"
            + "NcAPSagEt/lrUMXvBwoI8R2hoZey7S4t4X+Sl8BRH0SPXH7bTgCf1cKBqNJTu4eynnEja42CY0TKVnOj4CMRx9q6T19VhcbMf5x6"
            + "9a6jx95iIjbyG/9IQApSafCGJsyKNO0Ng20KCxx9Fsd2b8xKzTaVIFO7TKFZSa/nmTSi+N1aMfnR+Yoh6SoxqhK1zjpqd1wEKXq7"
            + "yqnb9bdgtLueK9ZopW4vSKgB6FGPRcfWItstOR1ahIsDMFpU8BgskXBZ194VPZfFlZkshJ3hZRCna6+PiSga3TZSQ1c2xCfulMqy"
            + "mEEvXLs0t5AzX7IY9HFA515g6/ZRFEHNl0kH7fTSx7jSpiUIbCgzF7cDhWWqoSSKQQB2VXiPePClxn1mbyat9xCCWSPUPXKEe+5n"
            + "DHV7TIMdytytwSNtmWJJkpDChg4d2WiPGoes2ZoaV3jnsRwfnwand3uZKOltmvkjYIBHwTbGF/rSyCckEqBeLnsCgaU+zbNVYOZL"
            + "Q8t3Oj0iaPBIMv+P7OucLAnTOzUFew1+keeHtgDE+ZWPDkVuXl7eu375pEzL6YZ6BUckyG2qt0fuu1xbA1psEjrnt0Ko6tPSeloM"
            + "/bf3WbICyXD5xaxlHKuNlhTyZIUyJmgQsa9KfuQcH8F1CEPulpPmNsdIfIaIfhRgtSl/wXp4dcU+L07fw+QuMm9937h84jcwL+mi"
            + "hNI7ypfu1/yxTP8wp6NsaWGd6n3kwCS8r/vlrE6Iil+sK9EgiiHUkddaqBSl2XMBPOc/Zn5VOzGW/u9KhYVE714KaUxO51KcNwNt"
            + "T1ffhXQLGL9il1nh822gcJU2qanBA8zBAqHCY6okYApZvq0pbhA19sn25S/85e7R3xlnNkhW7QXlpo6Z8TR+qlsqGfP2T2gLJH/n"
            + "OvuRVj8/TqaYoO4rGPC/Eq0sBH1o3MhrVE4Bh8ZeB1qL8edxezlRxJ94/4rYqd2dKXUAasiBmoe9CD9juFcOFu21tpCiRADTc9tM"
            + "ocCidcZIMIIFQQYJKoZIhvcNAQcBoIIFMgSCBS4wggUqMIIFJgYLKoZIhvcNAQwKAQKgggTuMIIE6jAcBgoqhkiG9w0BDAEDMA4E"
            + "CCLv7/GV9riqAgIIAASCBMjUZ0f23O73phpwz9Jn/fo17mZaetZR1po5WuKCce/3lUY71brtCe+2UuokCWEfJnNqNEKjz0XD8sBI"
            + "Fy2miAo4JVKa/zTdGV2m7CTNHfE9MXqL9ph6zbLVu7nboCAPBmySEvQ1QArWZm/Osttr8m7b9XJN76q0m1QJMkexORA5GfcC2fN9"
            + "HbDqcXIsEFWjLDA4Kas/iG3lHCfPUVRXGVVSzxy5Y5Rwa1HwyPuXGAgiCz+5MVzm8AjqfYrOk3Xd/0Xp4vCmZ/ZMUeWJPNTRKyWG"
            + "209nW49fGGzrPI0tn0lOUIVk+7Qo6T+KfFIrvOSBX72kZrVA5vzhAvtkgekXhTa943TV3YnVyjBEryFuJBLKyEqp8Nq4ENtglt7k"
            + "D1jgxGh17SX90fWR8rHnth47A1d1gKJebzTHxgLg+9ZqJNa42yVJ63fJAAEXlsSqJBmQ5AQGSZIeuz07pVWvslfij6zLyz868koM"
            + "Q/uasVqIfmbAmKMo19dDNMGR71hOU5PalZCRxh6xKNFvcFuwTaX61z/GQoBUVWPjEzha+UVLj1QRkE2/VfUEPxieU0ptLRmgrVLF"
            + "O5MrSa+PHDrzK8/+uf+cWI1b7Mn3Lav6LcAyY7sM9F+OQxPAAPgmAsH8IPMg9/TT76+zt11rpOofoiAlyHlLzZVTL8oj537OKnud"
            + "/4nzBkAOMX+QFdanombcWgmn5tUsoH+ktWDYEbqKPe+J0KtoR6jfuSrpe7cNVRz6mQjhk7tpq2VOFDAVhef4Qp9tMd6uH1ysHwGp"
            + "mnkugBCwG/qEDm3m6QryDJ69bIDBWVcvwGM4HldxOh0JKeqA5rEnWs6p75QLomkiODRp4faDpRUJUPmD3kNB37pKgiNTVDDOhhNc"
            + "0wOi1GTdKG4gtccWNDQtD1fCQYimtgUVR9xU9KmmnLYvIKvPv1VGZpYf9dXH0MleoWA13adV5x7LaNBBIy2ahoxgSRE+xCQYrXyx"
            + "nki5tX/eN5bTLS+b5Ewk9i6M88s8t8zEOwpaEYMYpafJzoDUi54PZAQuMMlz8yHn/hhMEoBQxoN46tcwtPHeP7GNGUvREwXluoN3"
            + "i8g9dY0VQFdbyYoDMQSoSzoMvqf3H3x8qQwSbicZmF1OZY5bZMwwrpAbHWijD9HCkSgKC7OEoePJpRPGdckNK3l3LhxF3WC7Mwcf"
            + "E/cBBOIbXQYmv4btWB+wM0FZkIdo4TNNZifKTw6vYHWpNjTTvHdM+d0SAN/R48trpn/C48XxKtiVBs+Dukx03X2IljXQhm3ZYISb"
            + "fL3tGSqiOJcMCEStMsvyhZxx6lQscArdUTONlZIx9rCX883WhKSSz5kOpPazLJy3ZD74HGHlFxiMDKEielHP8GdYSJ94Htm/8jx/"
            + "etBb00133/W2QioaMdBOWa2cEtMZwiXHfUpc8yMCuk8FX6HTJ/bgXEU7SBlkVpe2AIS89SKYVkcFrwoxdPi4Cas+vIoepaN37fFM"
            + "FUx4UiesM2ECtLqQO1UegB+wfxKifBFUDxrn/rlF3/TaDxGc9Cw+//Wys5O79/XKjqN27yhfMjJTiEyhujudere7C14jxVFSWR4l"
            + "rDbHAL6kwP8tFPQD6RDWBe+viWsPZYvzakhqMsgYecseR5bewWlLv9wxJTAjBgkqhkiG9w0BCRUxFgQUZu9tq5ZHbYp1roelkSUZ"
            + "tfSQTaYwMTAhMAkGBSsOAwIaBQAEFNmPtL1azlojgn64tT67G2GdmqlNBAi0r0evLDK6XQICCAA=";

        private static X509Certificate2 Certificate()
        {
            return new X509Certificate2(Convert.FromBase64String(Pfx), "p", X509KeyStorageFlags.Exportable);
        }

        private RequestTokenResponse Issue(string serviceId = "sts")
        {
            var claim = new Claim(null, "uri:test.claim.role", "admin", "string", "sts", "sts", new Dictionary<string, string>());
            var alice = new ClaimsPrincipalFactoryBase().CreatePrincipal(new GenericIdentity("alice", "test"), new[] { claim });
            return manager.Services["sts"].TokenRequest(alice, new RequestToken
            {
                ServiceId = serviceId, ServiceUrl = "https://store.example/Citrix/Store", RequestedLifetime = "08:00:00", RequestTokenTemplate = "tpl"
            });
        }

        private static string Replace(string jwe, int segment, Func<byte[], byte[]> change)
        {
            var parts = jwe.Split('.');
            var bytes = Convert.FromBase64String(parts[segment].Replace('-', '+').Replace('_', '/').PadRight((parts[segment].Length + 3) / 4 * 4, '='));
            parts[segment] = Convert.ToBase64String(change(bytes)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            return string.Join(".", parts);
        }

        [Fact]
        public void IssuedTokenIsReadBackAndRefreshedByItsService()
        {
            var service = manager.Services["sts"];
            Assert.IsType<TokenService>(service);

            var response = Issue();
            Assert.True(response.IsValid);
            Assert.Equal("sts", response.ServiceId);
            Assert.InRange(TimeSpan.Parse(response.Lifetime), TimeSpan.FromHours(3.99), TimeSpan.FromHours(4));
            Assert.Equal(5, response.Token.Split('.').Length);
            Assert.DoesNotContain("alice", response.Token);

            Assert.Same(service, manager.Services.ServiceForToken(response.Token));
            var token = service.Deserialize(response.Token);
            Assert.Equal("alice", token.Principal.Name);
            Assert.Equal("tpl", token.RequiredTokenTemplate);
            Assert.Equal("https://store.example/Citrix/Store", token.ServiceUrl);
            Assert.Contains(token.Principal.Claims, c => c.ClaimType == "uri:test.claim.role" && c.Value == "admin");

            var refreshed = service.RefreshTokenRequest(new RefreshToken { Token = response.Token, RequestedLifetime = "00:30:00" });
            Assert.True(refreshed.IsValid);
            Assert.Equal("alice", service.Deserialize(refreshed.Token).Principal.Name);
            Assert.InRange(TimeSpan.Parse(refreshed.Lifetime), TimeSpan.FromMinutes(29), TimeSpan.FromMinutes(31));
        }

        [Fact]
        public void TamperedForeignOrUnknownTokensAreRefused()
        {
            var service = manager.Services["sts"];
            var token = Issue().Token;

            Assert.ThrowsAny<CryptographicException>(() => service.Deserialize(Replace(token, 3, b => { b[0] ^= 1; return b; })));
            var foreign = Replace(token, 0, b => System.Text.Encoding.UTF8.GetBytes(System.Text.Encoding.UTF8.GetString(b).Replace("\"sts\"", "\"idp\"")));
            Assert.Throws<IssuerNotTrustedException>(() => service.Deserialize(foreign));

            var unknown = Assert.Throws<RelyingPartyNotFoundException>(() => Issue("other"));
            Assert.Contains("other", unknown.Message);
        }
    }
}
