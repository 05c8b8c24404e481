using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Obrotro.SmartChecks.ResultTransform;
using Xunit;

namespace SmartChecks.Tests.ResultTransform
{
    /// <summary>Runs Invoke-GenerateIntermediateJson in pwsh on a copy of the built module.</summary>
    public class CheckResultTransformTests : IDisposable
    {
        readonly string root = Path.Combine(Path.GetTempPath(), "crt-" + Guid.NewGuid().ToString("N"));

        public void Dispose() => Directory.Delete(root, true);

        // The cmdlet writes to Data/Mock two levels above the module, so the module sits in root/a/b.
        string[] Run(string commands)
        {
            var module = Directory.CreateDirectory(Path.Combine(root, "a", "b")).FullName;
            var built = AppDomain.CurrentDomain.BaseDirectory;
            foreach (var dll in new[] { "CheckResultTransform.dll", "Newtonsoft.Json.dll" })
                File.Copy(Path.Combine(built, dll), Path.Combine(module, dll));
            var dir = new DirectoryInfo(built);
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            var start = new ProcessStartInfo(Path.Combine(dir.FullName, ".tools", "pwsh"),
                "-NoProfile -NonInteractive -Command \"Import-Module '" + Path.Combine(module, "CheckResultTransform.dll") + "'; " + commands + "\"")
            { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true };
            using (var pwsh = Process.Start(start))
            {
                var error = pwsh.StandardError.ReadToEndAsync();
                pwsh.StandardOutput.ReadToEnd();
                Assert.True(pwsh.WaitForExit(120000));
                Assert.True(pwsh.ExitCode == 0 && error.Result == "", error.Result);
            }
            var mock = Path.Combine(root, "Data", "Mock");
            return Directory.Exists(mock) ? Directory.GetFiles(mock).Select(Path.GetFileName).OrderBy(f => f).ToArray() : new string[0];
        }

        OriginalResult Read(string file) =>
            JsonConvert.DeserializeObject<OriginalResult>(File.ReadAllText(Path.Combine(root, "Data", "Mock", file)));

        static string[] Keys(OriginalResult result) => result.checkResults.Single().alerts.Select(a => a.issueKey).ToArray();

        [Fact]
        public void DdcSplitsTheAlertsBetweenConfigurationAndSiteHealth()
        {
            Assert.Equal(new[] { "DDCConfigurationCheckMockResult.json", "SiteHealthCheckMockResult.json" },
                Run("Invoke-GenerateIntermediateJson -AlertSize 20 -MachineType DDC"));
            var ddc = Read("DDCConfigurationCheckMockResult.json");
            var site = Read("SiteHealthCheckMockResult.json");
            Assert.Equal("DDC Configuration Check", ddc.checkName);
            Assert.Equal("Site Health Check", site.checkName);
            Assert.Equal("success", ddc.status.result);
            Assert.Equal(new[] { "DDC" }, ddc.checkResults.Single().xdRoles);
            Assert.InRange(Keys(ddc).Length, 1, 13);
            Assert.Equal(20, Keys(ddc).Length + Keys(site).Length);
            Assert.All(Keys(ddc), k => Assert.StartsWith("obrotro.ddc.", k));
            Assert.All(Keys(site), k => Assert.StartsWith("obrotro.site.", k));
            Assert.Equal(Keys(site).Length, Keys(site).Distinct().Count());
            // Each {{placeholder}} of the issue's description gets a mocked value.
            Assert.All(ddc.checkResults.Single().alerts.Concat(site.checkResults.Single().alerts), a =>
            {
                Assert.Equal("Failed", a.result);
                Assert.StartsWith("TestMockData-", (string)a.data["fqdn"]);
            });
        }

        [Fact]
        public void SizeMinusOneTakesEveryIssueAndLargerSizesAreCapped()
        {
            Assert.Equal(new[] { "LicenseServerCheckMockResult.json", "StoreFrontCheckMockResult.json", "VDAHealthCheckMockResult.json" },
                Run("Invoke-GenerateIntermediateJson -1 licenseserver; Invoke-GenerateIntermediateJson 50 StoreFront; " +
                    "Invoke-GenerateIntermediateJson 3 vda; Invoke-GenerateIntermediateJson 5 other"));
            var license = Keys(Read("LicenseServerCheckMockResult.json"));
            Assert.Equal(6, license.Distinct().Count(k => k.StartsWith("obrotro.license_server.")));
            Assert.Equal(13, Keys(Read("StoreFrontCheckMockResult.json")).Distinct().Count(k => k.StartsWith("obrotro.storefront.")));
            Assert.Equal(3, Keys(Read("VDAHealthCheckMockResult.json")).Distinct().Count(k => k.StartsWith("obrotro.vda.")));
        }
    }
}
