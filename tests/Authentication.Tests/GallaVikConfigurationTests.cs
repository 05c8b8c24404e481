using System.Collections.Generic;
using System.Net;
using Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Abstractions;
using Xunit;

namespace Authentication.Tests.GallaVikConfiguration
{
    /// <summary>
    /// The gateway settings model of part 170: identity of a gateway and the SSO mode.
    /// </summary>
    public class GallaVikConfigurationTests
    {
        private static GatewayIdentifierBase Gateway(string name, string address, params string[] thumbprints)
        {
            return new GatewayIdentifierBase
            {
                Name = name,
                Address = address == null ? null : IPAddress.Parse(address),
                CertificateTrustThumbprints = thumbprints == null ? null : new List<string>(thumbprints)
            };
        }

        [Fact]
        public void SameGatewayWithThumbprintsInOtherOrderIsEqualAndHashesAlike()
        {
            var a = Gateway("ag1", "127.0.0.2", "AA", "BB");
            var b = Gateway("ag1", "127.0.0.2", "BB", "AA");

            Assert.True(a.Equals(b));
            Assert.Equal(a.GetHashCode(), b.GetHashCode());
            Assert.Contains(b, new HashSet<GatewayIdentifierBase> { a });
        }

        [Fact]
        public void NullAndEmptyThumbprintsAndNullAddressesMatch()
        {
            var a = Gateway("ag1", null, null);
            var b = Gateway("ag1", null);

            Assert.True(a.Equals(b));
            Assert.Equal(a.GetHashCode(), b.GetHashCode());
        }

        [Fact]
        public void DifferingNameAddressOrThumbprintsAreNotEqual()
        {
            var a = Gateway("ag1", "127.0.0.2", "AA");

            Assert.False(a.Equals(Gateway("ag2", "127.0.0.2", "AA")));
            Assert.False(a.Equals(Gateway("ag1", "127.0.0.3", "AA")));
            Assert.False(a.Equals(Gateway("ag1", null, "AA")));
            Assert.False(Gateway("ag1", null, "AA").Equals(a));
            Assert.False(a.Equals(Gateway("ag1", "127.0.0.2", "BB")));
            Assert.False(a.Equals(Gateway("ag1", "127.0.0.2")));
            Assert.False(a.Equals(Gateway("ag1", "127.0.0.2", "AA", "BB")));
            Assert.False(a.Equals(null));
        }

        [Theory]
        [InlineData(CredentialValidationMode.password, false)]
        [InlineData(CredentialValidationMode.kerberos, true)]
        [InlineData(CredentialValidationMode.auto, true)]
        public void OnlyPasswordModeNeedsPasswords(CredentialValidationMode mode, bool passwordless)
        {
            Assert.Equal(passwordless, new GallaVikSettings { CredentialValidationMode = mode }.AllowsPasswordlessSso);
        }
    }
}
