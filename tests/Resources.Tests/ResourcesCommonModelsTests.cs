using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.ResourcesCommon.Configuration;
using Obrotro.DeliveryServices.ResourcesCommon.Configuration.Powershell;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.ResourcesCommon.Models.IcaFileSigning;
using Obrotro.DeliveryServices.Security.Certificates.Abstractions;
using Obrotro.StoreFront.Model.Store;
using Xunit;
using EquivalentFarmSet = Obrotro.DeliveryServices.ResourcesCommon.Configuration.Powershell.EquivalentFarmSet;
using LoadBalanceMode = Obrotro.DeliveryServices.ResourcesCommon.Configuration.LoadBalanceMode;

namespace Resources.Tests.ResourcesCommonModels
{
    /// <summary>
    /// Part 059: the icaFileSigning section read by the parser (and the store model), the signer it builds,
    /// and the aggregation-group lookups of FarmSetsContext.
    /// </summary>
    public class ResourcesCommonModelsTests : IDisposable
    {
        private readonly string path = Path.Combine(Path.GetTempPath(), "resmodels-" + Guid.NewGuid().ToString("N") + ".config");
        private readonly CertificateManagerBase certificates = new CertificateManagerBase();

        public void Dispose()
        {
            ConfigurationUtil.OverrideConfiguration = null;
            foreach (var file in new[] { "", ".key", ".crt", ".pfx" })
            {
                File.Delete(path + file);
            }
        }

        private static void Run(string program, string arguments)
        {
            using (var process = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardError = true }))
            {
                process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
            }
        }

        private IIcaFileSigner CreateSigner(string attributes)
        {
            File.WriteAllText(path, "<?xml version='1.0'?><configuration><configSections><sectionGroup name='obrotro.deliveryservices'>"
                + "<section name='icaFileSigning' type='" + typeof(IcaFileSigningConfigurationSection).AssemblyQualifiedName + "' />"
                + "</sectionGroup></configSections><obrotro.deliveryservices><icaFileSigning " + attributes + " /></obrotro.deliveryservices></configuration>");
            ConfigurationUtil.OverrideConfiguration = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = path }, ConfigurationUserLevel.None);
            return new IcaFileSigningConfigurationParser(certificates).CreateIcaFileSigner();
        }

        [Fact]
        public void EnabledSectionBuildsASignerWhoseSignatureVerifies()
        {
            // A self-signed signing certificate with its key, made by openssl (Mono lacks CertificateRequest).
            string pfx = path + ".pfx";
            Run("openssl", "req -x509 -newkey rsa:2048 -nodes -days 2 -subj /CN=ica-signing -addext keyUsage=digitalSignature -keyout " + path + ".key -out " + path + ".crt");
            Run("openssl", "pkcs12 -export -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1 -passout pass:p -inkey " + path + ".key -in " + path + ".crt -out " + pfx);
            certificates["signing"] = new X509Certificate2(pfx, "p", X509KeyStorageFlags.Exportable);

            var signer = CreateSigner("enabled='true' certificateId='signing' hashAlgorithm='SHA256'");
            var store = new StoreService(1, "/Obrotro/Store", "Store", ConfigurationUtil.OverrideConfiguration, Guid.NewGuid(), Guid.NewGuid(), new Dictionary<string, string>());
            Assert.Equal("signing", store.IcaFileSigning.CertificateId);

            const string ica = "[WFClient]\r\nVersion=2";
            string signed = signer.Sign(ica);

            string prefix = ica + "\r\n[DigitalSignature]\r\nsignature=";
            Assert.StartsWith(prefix, signed);
            var cms = new SignedCms(new ContentInfo(Encoding.Unicode.GetBytes(ica)), true);
            cms.Decode(Convert.FromBase64String(signed.Substring(prefix.Length)));
            cms.CheckSignature(true);
            Assert.Equal("CN=ica-signing", cms.SignerInfos[0].Certificate.Subject);
        }

        [Fact]
        public void DisabledSectionLeavesFilesUnsigned()
        {
            Assert.IsType<NullIcaFileSigner>(CreateSigner("enabled='false' certificateId='x'"));
        }

        [Theory]
        [InlineData("enabled='true' hashAlgorithm='sha256'", "Certificate identifier is null or empty")]
        [InlineData("enabled='true' certificateId='c1' hashAlgorithm='nohash'", "'nohash' is not a valid hash algorithm")]
        [InlineData("enabled='true' certificateId='unknown' hashAlgorithm='sha1'", "'unknown' is not a valid certificate identifier")]
        public void InvalidSigningSettingsAreRejected(string attributes, string message)
        {
            var error = Assert.Throws<ConfigurationErrorsException>(() => CreateSigner(attributes));
            Assert.Contains(message, error.Message);
        }

        private static EquivalentFarmSet Set(string group, string[] primary, string[] backup) => new EquivalentFarmSet
        {
            AggregationGroup = group, LoadBalanceMode = LoadBalanceMode.Failover,
            PrimaryFarms = new List<string>(primary), BackupFarms = new List<string>(backup)
        };

        [Fact]
        public void AggregationGroupListsPrimariesBeforeBackupsOnce()
        {
            var context = new FarmSetsContext(null, null, new[]
            {
                Set("g1", new[] { "A", "B" }, new[] { "C" }),
                Set("g1", new[] { "C", "D" }, new[] { "B" }),
                Set("g2", new[] { "E" }, new string[0]),
            });

            Assert.Equal(new[] { "A", "B", "C", "D" }, context.GetAggregationFarmsNames("g1"));
            Assert.Equal(new[] { "C", "B" }, context.GetAggregationBackupFarmsNames("g1"));
            Assert.Equal("g2", context.GetAggregationGroup("E"));
            Assert.True(context.IsBackupFarm("B"));
            Assert.Empty(context.GetAggregationFarmsNames("none"));
        }

        [Fact]
        public void FarmInTwoAggregationGroupsIsAConfigurationError()
        {
            var error = Assert.Throws<ConfigurationErrorsException>(() => new FarmSetsContext(null, null, new[]
            {
                Set("g1", new[] { "FarmX" }, new string[0]),
                Set("g2", new[] { "B" }, new[] { "FarmX" }),
            }));
            Assert.Contains("FarmX", error.Message);
        }
    }
}
