using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Obrotro.SmartChecks.Core;
using Obrotro.SmartChecks.StoreFrontCheck;
using Xunit;

namespace SmartChecks.Tests.StoreFrontCheck
{
    /// <summary>
    /// Invoke-StoreFrontCheck piped into Convert-StoreFrontCheck in pwsh. The check's probes are the
    /// scripts beside the module: the shipped ones, or, to stand for a Windows server with StoreFront,
    /// scripts written by the test into a copy of the module.
    /// </summary>
    public class StoreFrontCheckCmdletTests : IDisposable
    {
        const string Installed = "39431183-835f-4db2-9fc5-48521aabfce9";
        readonly string root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "sfc-" + Guid.NewGuid().ToString("N"))).FullName;
        readonly string built = AppDomain.CurrentDomain.BaseDirectory;

        public void Dispose() => Directory.Delete(root, true);

        // Prints "result=", one "error=" per error and one "alert=id|result|data" per converted alert.
        const string InvokeAndConvert = @"
$s = Invoke-StoreFrontCheck
'result=' + $s.Result
$s.Errors | ForEach-Object { 'error=' + $_ }
(Convert-StoreFrontCheck ([Obrotro.SmartChecks.Core.CheckStatus[]]@($s))).HealthCheckAlerts |
    ForEach-Object { 'alert=' + $_['alrtId'] + '|' + $_['result'] + '|' + ($_['data'] | ConvertTo-Json -Compress) }
";

        string[] Pwsh(string module, string commands, string userDnsDomain = null)
        {
            var dir = new DirectoryInfo(built);
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            var script = Path.Combine(root, "run.ps1");
            File.WriteAllText(script, "Import-Module '" + Path.Combine(module, "Obrotro.SmartChecks.StoreFrontCheck.dll") + "'\n" + commands);
            var start = new ProcessStartInfo(Path.Combine(dir.FullName, ".tools", "pwsh"), "-NoProfile -NonInteractive -File \"" + script + "\"")
            { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true };
            start.EnvironmentVariables.Remove("USERDNSDOMAIN");
            if (userDnsDomain != null) start.EnvironmentVariables["USERDNSDOMAIN"] = userDnsDomain;
            using (var pwsh = Process.Start(start))
            {
                var error = pwsh.StandardError.ReadToEndAsync();
                var output = pwsh.StandardOutput.ReadToEnd();
                Assert.True(pwsh.WaitForExit(120000));
                Assert.True(pwsh.ExitCode == 0 && error.Result == "", error.Result);
                return output.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(l => l.TrimEnd('\r')).ToArray();
            }
        }

        // A copy of the module whose probe scripts set the given entries of their result dictionary.
        string Server(params (string script, string body)[] scripts)
        {
            var module = Directory.CreateDirectory(Path.Combine(root, "module")).FullName;
            foreach (var dll in new[] { "Obrotro.SmartChecks.StoreFrontCheck", "Obrotro.SmartChecks.Core", "Obrotro.SmartChecks.CheckObjectModel",
                "Microsoft.Web.Administration", "System.Web.Extensions", "Newtonsoft.Json" })
                File.Copy(Path.Combine(built, dll + ".dll"), Path.Combine(module, dll + ".dll"));
            foreach (var (script, body) in scripts)
                File.WriteAllText(Path.Combine(module, script + ".ps1"),
                    "param($serviceName, $poolName)\n$r = New-Object 'System.Collections.Generic.Dictionary[string,string]'\n" + body + "\n$r\n");
            return module;
        }

        static string[] Alerts(string[] lines) => lines.Where(l => l.StartsWith("alert=")).Select(l => l.Substring(6)).ToArray();

        [Fact]
        public void WithoutStoreFrontOnlyTheFailedInstallAlertIsReported()
        {
            var lines = Pwsh(built, InvokeAndConvert);

            Assert.Contains("result=False", lines);
            Assert.DoesNotContain(lines, l => l.StartsWith("error="));
            Assert.Equal(new[] { Installed + "|Failed|null" }, Alerts(lines));
        }

        [Fact]
        public void AnInstalledServerGetsEveryAlertInOrderWithTheFailuresDetails()
        {
            var module = Server(
                ("CheckSFInstalled", "$r['Result'] = 'Success'; $r['Name'] = 'StoreFront'; $r['Version'] = '3.1'"),
                ("CheckServiceRunning", "$r['Result'] = 'Success'; $r['State'] = $(if ($serviceName -eq 'ObrotroDefaultDomainService') { 'Running' } else { 'Stopped' })"),
                ("GetSfBaseUrl", "$r['Result'] = 'Success'; $r['BaseUrl'] = 'http://localhost/Obrotro/Store'; $r['LoopBackOn'] = 'True'; $r['ConfigPathList'] = ''"),
                ("GetBrokerServicePort", "$r['Result'] = 'Failed'; $r['ConfigPort'] = ' 80'; $r['STFPort'] = '80'; $r['STFTLSPort'] = '443 '; $r['Transport'] = 'Https'"));

            var lines = Pwsh(module, InvokeAndConvert, "localhost");

            Assert.Contains("result=False", lines);
            Assert.DoesNotContain(lines, l => l.StartsWith("error="));
            var dc = "{\"DCName\":\"localhost\"}";
            Assert.Equal(new[]
            {
                Installed + "|Passed|null",
                "8092c914-6f1a-4ef1-843e-d7a13344aec0|Passed|null",   // default domain service
                "ffb81632-19eb-48e5-90fa-6ba66663c141|Failed|null",   // credential wallet
                "f23c2ad3-88d4-48f9-ad13-7ac99e5ff269|Failed|" + dc,  // domain controller ports 88, 389, 464
                "6247fe66-f80c-434f-9626-5c5df97df150|Failed|" + dc,
                "0b3f318d-45bc-406e-9be1-c35575510a44|Failed|" + dc,
                "5c5b4ec4-70c7-4161-b132-1ab28abb00ca|Failed|null",   // localhost is no FQDN
                "8a10fef9-ae69-4f53-a512-c60f66dec408|Passed|null",   // loopback on
                "251dbf90-5eca-43ea-8508-2cc586e67bcc|Passed|null",   // app pool not checked while the wallet is stopped
                "f682f06a-b705-4a31-8736-4e5088b8ec0d|Passed|null",   // certificates not checked on http
                "7261c205-1a9b-4aa4-a707-cc58b962d333|Passed|null",
                "2204e4cd-d38a-4315-86ec-0fb5df5f43ee|Passed|null",
                "32248baa-fd2b-49e2-8925-40caa1695d37|Passed|null",
                "bcb51865-6cd0-46b0-897f-c03a5a2d2700|Failed|{\"PortInFile\":80,\"XMLPort\":443}",
            }, Alerts(lines));
        }

        [Fact]
        public void AnHttpsBaseUrlIsCheckedAgainstTheIisBindingAndItsCertificateChain()
        {
            var module = Server(
                ("CheckSFInstalled", "$r['Result'] = 'Success'; $r['Name'] = 'StoreFront'; $r['Version'] = '3.1'"),
                ("CheckServiceRunning", "$r['Result'] = 'Success'; $r['State'] = 'Stopped'"),
                ("GetSfBaseUrl", "$r['Result'] = 'Success'; $r['BaseUrl'] = 'https://localhost:8443/Obrotro/Store'; $r['LoopBackOn'] = 'True'; $r['ConfigPathList'] = ''"),
                ("GetSfSiteName", "$r['Result'] = 'Success'; $r['SiteName'] = 'Default Web Site'"),
                ("GetBrokerServicePort", "$r['Result'] = 'Skipped'; $r['Message'] = 'none'"));
            // IIS's configuration under $env:windir; the bound certificate is a root of this machine's
            // trust store that is valid for another year, so its chain is itself.
            var lines = Pwsh(module, @"
$env:windir = '" + root + @"'
$config = New-Item -ItemType Directory -Force (Join-Path $env:windir 'system32/inetsrv/config')
function Bind($port, $hash) {
    ""<configuration><system.applicationHost><sites><site name='Default Web Site' id='1'><bindings>
      <binding protocol='http' bindingInformation='*:8443:' certificateHash='$hash' />
      <binding protocol='https' bindingInformation='*:$($port):' certificateHash='$hash' certificateStoreName='Root' />
    </bindings></site></sites></system.applicationHost></configuration>"" | Set-Content (Join-Path $config 'applicationHost.config')
}
$store = New-Object System.Security.Cryptography.X509Certificates.X509Store('Root', 'LocalMachine')
$store.Open('ReadOnly')
$root = $store.Certificates | Where-Object { [Convert]::ToBase64String($_.SubjectName.RawData) -eq [Convert]::ToBase64String($_.IssuerName.RawData) -and $_.NotAfter -gt (Get-Date).AddYears(1) -and $_.NotBefore -lt (Get-Date) } | Select-Object -First 1
Bind 443 $root.Thumbprint
" + InvokeAndConvert + @"
Bind 8443 $root.Thumbprint.ToLower()
" + InvokeAndConvert);

            var results = lines.Where(l => l.StartsWith("result=")).ToArray();
            var alerts = Alerts(lines);
            // No https binding on 8443 at first: not bound, and the chain is not looked at.
            Assert.Equal(new[] { "result=False", "result=False" }, results);
            Assert.Equal("f682f06a-b705-4a31-8736-4e5088b8ec0d|Failed|{\"SSLPort\":8443}", alerts[9]);
            Assert.Equal("7261c205-1a9b-4aa4-a707-cc58b962d333|Passed|null", alerts[10]);
            // Then the certificate is found by the binding's hash, and its one-element chain passes.
            Assert.Equal(new[] { "f682f06a-b705-4a31-8736-4e5088b8ec0d|Passed|null", "7261c205-1a9b-4aa4-a707-cc58b962d333|Passed|null",
                "2204e4cd-d38a-4315-86ec-0fb5df5f43ee|Passed|null", "32248baa-fd2b-49e2-8925-40caa1695d37|Passed|null" }, alerts.Skip(14 + 9).Take(4));
            Assert.DoesNotContain(lines, l => l.StartsWith("error="));
        }
    }

    /// <summary>StoreFrontCheckOP's alert details, converted directly.</summary>
    public class StoreFrontCheckOutputTests
    {
        [Fact]
        public void CertificateFailuresListTheirSubjectsAndOnlyTheFirstStatusIsConverted()
        {
            var first = new CheckStatus("StoreFront Check", Guid.NewGuid(), new Version(0, 3))
            {
                Data = new PayloadData
                {
                    IsSFInstalled = true, IsXMLPortMatch = true,
                    SubjectExpiredInChain = true, ExpiredSubjects = new[] { "CN=a", "CN=b" },
                    SubjectExpiringInChain = true, ExpiringSubjects = new string[0],
                    MissingSubjectInChain = true,
                }
            };
            var second = new CheckStatus("StoreFront Check", Guid.NewGuid(), new Version(0, 3)) { Data = new PayloadData() };

            var result = (Obrotro.SmartChecks.CheckObjectModel.Result)new StoreFrontCheckOP().Convert(new[] { first, second });

            var alerts = result.HealthCheckAlerts;
            Assert.Equal(14, alerts.Count);
            object Detail(int index, string name) => alerts[index].Data.GetType().GetProperty(name).GetValue(alerts[index].Data);
            Assert.Equal("[CN=a],[CN=b]", Detail(10, "ExpiredSubjects"));
            Assert.Equal("", Detail(11, "ExpiringSubjects"));
            Assert.Equal("[]", Detail(12, "LeafSubject"));
            Assert.Equal(new[] { "Failed", "Failed", "Failed", "Passed" }, alerts.Skip(10).Select(a => a.Result));
        }
    }
}
