using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using com.obrotro.sslsdk.dotnet;
using Mono.Security.X509.Extensions;
using PKCS12 = Mono.Security.X509.PKCS12;
using X509CertificateBuilder = Mono.Security.X509.X509CertificateBuilder;
using Obrotro.Diagnostics.Tracing;
using Obrotro.TrustFabric.ClientSDK;
using TraceModules = Obrotro.TrustFabric.ClientSDK.TraceModules;
using Xunit;
using ErrorCode = com.obrotro.sslsdk.dotnet.ObrotroException.ErrorCode;

namespace Diagnostics.Tests.SslSdk
{
    // One collection: the shared keys and Mono's certificate stores are not used from two threads at once.
    [Collection("SslSdk")]
    public class CertificateVerificationTests
    {
        static CertificateVerificationTests()
        {
            // the default (ETW) trace provider needs advapi32, which Linux lacks
            TraceProviderFactory.ProviderType = "NullProvider";
        }

        private static readonly DateTimeOffset Now = DateTimeOffset.UtcNow;

        // Keys are slow to make under Mono, so the certificates share a few.
        internal static readonly RSA RootKey = new RSACryptoServiceProvider(2048), OtherKey = new RSACryptoServiceProvider(2048), LeafKey = new RSACryptoServiceProvider(2048);

        /// <summary>Issues a certificate with Mono.Security's builder (CertificateRequest is not supported under Mono).</summary>
        private static X509Certificate2 Build(string subject, string issuer, RSA issuerKey, RSA key, bool ca, X509KeyUsageFlags usage, string eku, string dns, DateTimeOffset notBefore, DateTimeOffset notAfter)
        {
            var builder = new X509CertificateBuilder(3)
            {
                SerialNumber = Guid.NewGuid().ToByteArray().Take(15).ToArray(),
                SubjectName = subject,
                IssuerName = issuer,
                SubjectPublicKey = key,
                NotBefore = notBefore.UtcDateTime,
                NotAfter = notAfter.UtcDateTime,
                Hash = "SHA256"
            };
            builder.Extensions.Add(new BasicConstraintsExtension { CertificateAuthority = ca, Critical = true });
            builder.Extensions.Add(new KeyUsageExtension { KeyUsage = (KeyUsages)(int)usage, Critical = true });
            if (eku != null)
            {
                var purposes = new ExtendedKeyUsageExtension();
                purposes.KeyPurpose.Add(eku);
                builder.Extensions.Add(purposes);
            }
            if (dns != null)
            {
                builder.Extensions.Add(new SubjectAltNameExtension(null, new[] { dns }, null, null));
            }
            var pfx = new PKCS12 { Password = "test" };
            pfx.AddCertificate(new Mono.Security.X509.X509Certificate(builder.Sign(issuerKey)));
            pfx.AddPkcs8ShroudedKeyBag(key);
            return new X509Certificate2(pfx.GetBytes(), "test", X509KeyStorageFlags.Exportable);
        }

        internal static X509Certificate2 Root(string name, RSA key = null)
        {
            key = key ?? RootKey;
            return Build("CN=" + name, "CN=" + name, key, key, true, X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.CrlSign, null, null, Now.AddYears(-1), Now.AddYears(5));
        }

        internal static X509Certificate2 Issue(X509Certificate2 issuer, string subject, bool ca = false, X509KeyUsageFlags usage = X509KeyUsageFlags.KeyEncipherment | X509KeyUsageFlags.DigitalSignature,
            string eku = "1.3.6.1.5.5.7.3.1", string dns = null, DateTimeOffset? notBefore = null, DateTimeOffset? notAfter = null, RSA key = null)
        {
            var issuerKey = new[] { RootKey, OtherKey, LeafKey }.First(k => k.ToXmlString(false) == issuer.PublicKey.Key.ToXmlString(false));
            return Build(subject, issuer.Subject, issuerKey, key ?? LeafKey, ca, usage, eku, dns, notBefore ?? Now.AddDays(-1), notAfter ?? Now.AddYears(1));
        }

        internal static CertificateChainPolicy Policy(params X509Certificate2[] roots)
        {
            var policy = new CertificateChainPolicy { ExpectedRootCertificates = new X509Certificate2Collection(roots) };
            policy.CertificatePurpose.Add(CertificateRole.ServerAuthentication);
            return policy;
        }

        private static ObrotroCertificateException Rejection(CertificateChainPolicy policy, X509Certificate2 leaf, string host, params X509Certificate2[] presented)
        {
            return Assert.Throws<ObrotroCertificateException>(() =>
                new CertificateVerification(policy).VerifyReceivedCertificate(leaf, new X509Certificate2Collection(presented), host));
        }

        [Fact]
        public void ChainThroughPresentedIntermediateToExpectedRootIsReturned()
        {
            var root = Root("Test Root");
            var intermediate = Issue(root, "CN=Test Intermediate", ca: true, usage: X509KeyUsageFlags.KeyCertSign, eku: null, key: OtherKey);
            var leaf = Issue(intermediate, "CN=Web Server", dns: "host.example.test");

            var chain = new CertificateVerification(Policy(root)).VerifyReceivedCertificate(leaf, new X509Certificate2Collection(intermediate), "HOST.example.test");

            Assert.Equal(new[] { leaf.Thumbprint, intermediate.Thumbprint, root.Thumbprint }, chain.Select(c => c.Thumbprint));
        }

        [Fact]
        public void HostNameMustMatchSubjectOrAlternateNameWithWildcardForOneLabel()
        {
            var root = Root("Name Root");
            var wildcard = Issue(root, "CN=*.example.test");
            var verification = new CertificateVerification(Policy(root));

            Assert.Equal(2, verification.VerifyReceivedCertificate(wildcard, new X509Certificate2Collection(), "a.example.test").Length);

            foreach (string host in new[] { "b.a.example.test", "example.test", "other.test" })
            {
                var e = Rejection(Policy(root), wildcard, host);
                Assert.Equal(ErrorCode.SSLK_ERR_CERTIFICATE_INCORRECT_COMMON_NAME, e.ExceptionNumber);
                Assert.Equal(host, e.Inserts[1]);
            }
        }

        [Fact]
        public void ChainToAnUnexpectedRootIsNotTrusted()
        {
            var stranger = Root("Stranger Root", OtherKey);
            var leaf = Issue(stranger, "CN=host.example.test");

            var e = Rejection(Policy(Root("Expected Root")), leaf, "host.example.test", stranger);

            Assert.Equal(ErrorCode.SSLK_ERR_CERTIFICATE_NOT_TRUSTED, e.ExceptionNumber);
        }

        [Fact]
        public void ValidityDatesAreCheckedWithClockSkewOnlyAtTheStart()
        {
            var root = Root("Dates Root");
            var expired = Issue(root, "CN=host.example.test", notBefore: Now.AddDays(-10), notAfter: Now.AddDays(-1));
            var early = Issue(root, "CN=host.example.test", notBefore: Now.AddSeconds(120));

            Assert.Equal(ErrorCode.SSLK_ERR_CERTIFICATE_EXPIRED, Rejection(Policy(root), expired, "host.example.test").ExceptionNumber);
            Assert.Equal(ErrorCode.SSLK_ERR_CERTIFICATE_NOTYETVALID, Rejection(Policy(root), early, "host.example.test").ExceptionNumber);

            var skewed = Policy(root);
            skewed.AllowedClockSkew = 300;
            Assert.NotEmpty(new CertificateVerification(skewed).VerifyReceivedCertificate(early, new X509Certificate2Collection(), "host.example.test"));
        }

        [Fact]
        public void CertificatesUnfitForTheirPlaceInTheChainAreRejected()
        {
            var root = Root("Usage Root");
            var clientOnly = Issue(root, "CN=host.example.test", eku: "1.3.6.1.5.5.7.3.2");
            var signOnly = Issue(root, "CN=host.example.test", usage: X509KeyUsageFlags.DigitalSignature);
            var notCa = Issue(root, "CN=Not A CA", usage: X509KeyUsageFlags.KeyCertSign, eku: null, key: OtherKey);
            var underNotCa = Issue(notCa, "CN=host.example.test");

            Assert.Equal(ErrorCode.SSLK_ERR_CERTIFICATE_UNSUITABLE_ENHANCED_KEY, Rejection(Policy(root), clientOnly, "host.example.test").ExceptionNumber);
            Assert.Equal(ErrorCode.SSLK_ERR_CERTIFICATE_UNSUITABLE_KEY_USAGEEXTENSION, Rejection(Policy(root), signOnly, "host.example.test").ExceptionNumber);
            Assert.Equal(ErrorCode.SSLK_ERR_CERTIFICATE_UNSUITABLE_BASIC_CONSTRAINTS, Rejection(Policy(root), underNotCa, "host.example.test", notCa).ExceptionNumber);
        }

        [Fact]
        public void PolicyNamingBothTrustAreaAndRootsIsRefused()
        {
            var policy = Policy(Root("Any Root"));
            policy.ExpectedTrustArea = new TrustArea(new TrustAreaCertStore());

            Assert.Throws<TrustFabricException>(() => new CertificateVerification(policy));
        }

        [Fact]
        public void RolledOverRootIsTrustedThroughUpdateCertificatesAndStored()
        {
            RSA oldKey = RootKey, newKey = OtherKey;
            var oldRoot = Root("Rolling Root", oldKey);
            var newRoot = Root("Rolling Root", newKey);
            // the two update certificates: each root's key under the other root's signature
            var newUnderOld = Issue(oldRoot, "CN=Rolling Root", ca: true, usage: X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.CrlSign, eku: null, notAfter: Now.AddYears(4), key: newKey);
            var oldUnderNew = Issue(newRoot, "CN=Rolling Root", ca: true, usage: X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.CrlSign, eku: null, notAfter: Now.AddYears(4), key: oldKey);
            var leaf = Issue(newRoot, "CN=host.example.test");

            using (var updates = new X509Store("SslSdkTestUpdates", StoreLocation.CurrentUser))
            {
                updates.Open(OpenFlags.ReadWrite);
                try
                {
                    var policy = Policy(oldRoot);
                    policy.AllowUpdateCertificates = true;
                    policy.UpdateCertificatesTrustedStore = updates;

                    var chain = new CertificateVerification(policy).VerifyReceivedCertificate(leaf, new X509Certificate2Collection(new[] { newRoot, newUnderOld, oldUnderNew }), "host.example.test");

                    Assert.Equal(newRoot.Thumbprint, chain.Last().Thumbprint);
                    Assert.Contains(newRoot.Thumbprint, updates.Certificates.Cast<X509Certificate2>().Select(c => c.Thumbprint));
                }
                finally
                {
                    updates.RemoveRange(new X509Certificate2Collection(updates.Certificates));
                }
            }
        }
    }

    [Collection("SslSdk")]
    public class SocketFactoryTests
    {
        static SocketFactoryTests()
        {
            TraceProviderFactory.ProviderType = "NullProvider";
        }

        /// <summary>Serves TLS once on a loopback port with the certificate and sends one byte.</summary>
        private static Task<int> Serve(X509Certificate2 certificate, out int port)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            return Task.Run(() =>
            {
                try
                {
                    using (var client = listener.AcceptTcpClient())
                    using (var tls = new SslStream(client.GetStream()))
                    {
                        tls.AuthenticateAsServer(certificate);
                        tls.WriteByte(42);
                        tls.Flush();
                        return 0;
                    }
                }
                catch (Exception)
                {
                    return -1;
                }
                finally
                {
                    listener.Stop();
                }
            });
        }

        private static T WithTrustedRoot<T>(X509Certificate2 root, Func<T> action)
        {
            using (var ca = new X509Store(StoreName.CertificateAuthority, StoreLocation.CurrentUser))
            {
                ca.Open(OpenFlags.ReadWrite); // makes sure the store exists
            }
            using (var roots = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
            {
                roots.Open(OpenFlags.ReadWrite);
                roots.Add(new X509Certificate2(root.RawData));
                try
                {
                    return action();
                }
                finally
                {
                    roots.Remove(new X509Certificate2(root.RawData));
                }
            }
        }

        [Fact]
        public async Task HandshakeSucceedsForServerCertifiedForTheHost()
        {
            var root = CertificateVerificationTests.Root("Socket Root " + Guid.NewGuid());
            var server = CertificateVerificationTests.Issue(root, "CN=localhost");
            int port;
            var served = Serve(server, out port);

            int received = WithTrustedRoot(root, () =>
            {
                using (var tcp = new TcpClient("127.0.0.1", port))
                using (var stream = SocketFactory.CreateSslSocket(tcp.GetStream(), new ConnectionModel { Commonname = "localhost" }))
                {
                    return stream.ReadByte();
                }
            });

            Assert.Equal(42, received);
            Assert.Equal(0, await served);
        }

        [Fact]
        public void HandshakeFailsWithTheVerificationErrorForAnotherHost()
        {
            var root = CertificateVerificationTests.Root("Socket Root " + Guid.NewGuid());
            var server = CertificateVerificationTests.Issue(root, "CN=elsewhere.test");
            int port;
            Serve(server, out port);

            var e = WithTrustedRoot(root, () => Assert.Throws<ObrotroCertificateException>(() =>
            {
                using (var tcp = new TcpClient("127.0.0.1", port))
                {
                    SocketFactory.CreateSslSocket(tcp.GetStream(), new ConnectionModel { Commonname = "localhost" });
                }
            }));

            Assert.Equal(ErrorCode.SSLK_ERR_CERTIFICATE_INCORRECT_COMMON_NAME, e.ExceptionNumber);
        }
    }
}
