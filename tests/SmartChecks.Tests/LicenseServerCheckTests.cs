using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SmartChecks.Tests.LicenseServer
{
    /// <summary>
    /// Invoke-LicenseServerCheck in pwsh. The licence server is 127.0.0.1: a closed port refuses, a
    /// listener of the test only accepts the connection. The site's settings come from Get-ConfigSite
    /// and Get-BrokerSite of a module the test writes, or the check's scripts are replaced by the test's.
    /// </summary>
    public class LicenseServerCheckCmdletTests : IDisposable
    {
        const int Interrupted = 0, Passed = 1, Failed = 2;
        readonly string root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "lsc-" + Guid.NewGuid().ToString("N"))).FullName;
        readonly string built = AppDomain.CurrentDomain.BaseDirectory;
        readonly TcpListener[] listeners = { new TcpListener(IPAddress.Loopback, 0), new TcpListener(IPAddress.Loopback, 0) };

        public void Dispose()
        {
            foreach (var l in listeners) l.Stop();
            Directory.Delete(root, true);
        }

        // Two loopback ports: listening ones, or ones closed again at once.
        int[] Ports(bool open)
        {
            foreach (var l in listeners) l.Start();
            var ports = listeners.Select(l => ((IPEndPoint)l.LocalEndpoint).Port).ToArray();
            if (!open) foreach (var l in listeners) l.Stop();
            return ports;
        }

        static string Site(int[] ports) =>
            "LicenseServerName = '127.0.0.1'; LicenseServerPort = '" + ports[0] + "'; LicenseServerUri = 'https://127.0.0.1:" + ports[1] + "/'; " +
            "ProductCode = 'XDT'; ProductEdition = 'PLT'; LicensingModel = 'UserDevice'";

        // Result, Errors and Data of the cmdlet's one result.
        JObject Run(string module, string modules = "")
        {
            var dir = new DirectoryInfo(built);
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            var script = Path.Combine(root, "run.ps1");
            File.WriteAllText(script, "Import-Module '" + Path.Combine(module, "Obrotro.SmartChecks.LicenseServerCheck.dll") + "'\n" +
                "$s = Invoke-LicenseServerCheck\n" +
                "[pscustomobject]@{ Result = $s.Result; Errors = @($s.Errors | ForEach-Object { $_ }); Data = $s.Data } | ConvertTo-Json -Compress -Depth 3\n");
            var start = new ProcessStartInfo(Path.Combine(dir.FullName, ".tools", "pwsh"), "-NoProfile -NonInteractive -File \"" + script + "\"")
            { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true };
            start.EnvironmentVariables["PSModulePath"] = Directory.CreateDirectory(Path.Combine(root, "modules")).FullName;
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(root, "modules", "Site")).FullName, "Site.psm1"), modules);
            using (var pwsh = Process.Start(start))
            {
                var error = pwsh.StandardError.ReadToEndAsync();
                var output = pwsh.StandardOutput.ReadToEnd();
                Assert.True(pwsh.WaitForExit(120000));
                Assert.True(pwsh.ExitCode == 0 && error.Result == "", error.Result);
                return JObject.Parse(output);
            }
        }

        // A copy of the module whose scripts are the given bodies; each sets entries of $r.
        string Server(params (string script, string body)[] scripts)
        {
            var module = Directory.CreateDirectory(Path.Combine(root, "module")).FullName;
            foreach (var dll in new[] { "Obrotro.SmartChecks.LicenseServerCheck", "Obrotro.SmartChecks.Core" })
                File.Copy(Path.Combine(built, dll + ".dll"), Path.Combine(module, dll + ".dll"));
            foreach (var (script, body) in scripts)
                File.WriteAllText(Path.Combine(module, script + ".ps1"),
                    "param($licenseServerFQDN, $licenseServerPort, $webServicePort, $serviceName, $adminAddress, $productCode, $productEdition, $licenseMode)\n" +
                    "$r = New-Object 'System.Collections.Generic.Dictionary[string,string]'\n" + body + "\n$r\n");
            return module;
        }

        static (string, string) Site(string body) => ("GetConfigSite", "$r['Message'] = 'no site'\n" + body);

        // Every probe of an open licence server answering Success, less the replaced ones.
        (string, string)[] OpenServer(int[] ports, params (string script, string body)[] replaced)
        {
            var scripts = new[]
            {
                Site("@{ Result = 'Success'; " + Site(ports) + " }.GetEnumerator() | ForEach-Object { $r[$_.Key] = $_.Value }"),
                ("GetGracePeriod", "$r['Result'] = 'Success'; $r['LicensingGracePeriodActive'] = 'False'; $r['LicensingGraceHoursLeft'] = ''"),
                ("CheckVendorDaemonStatus", "$r['Result'] = 'Success'"),
                ("CheckTimeDiff", "$r['Result'] = 'Success'; $r['TimeDelta'] = '300'"),
                ("CheckServiceRunAsLocalService", "$r['Result'] = 'Success'; $r['StartName'] = $licenseServerFQDN + '|' + $serviceName + '|NT AUTHORITY\\LOCALSERVICE'"),
                ("CheckOptFile", "$r['Result'] = 'Success'; $r['OptFilePresent'] = 'True'"),
                ("GetInstalledLSVersion", "$r['Result'] = 'Success'; $r['VersionInfo'] = 'Version: 11.16.6.0 build 34000'"),
                ("CheckLicInventory", "$r = New-Object 'System.Collections.Generic.Dictionary[string,object]'; $r['Result'] = 'Success'\n" +
                    "$l = New-Object 'System.Collections.Generic.Dictionary[string,string]'\n" +
                    "'LicenseProductName', 'LicenseEdition', 'LicensesInUse', 'LicensesAvailable', 'LicenseSubscriptionAdvantageDate', 'LocalizedLicenseModel' | " +
                    "ForEach-Object { $l[$_] = $_ + '=' + \"$adminAddress,$productCode,$productEdition,$licenseMode\" }\n" +
                    "$list = [System.Collections.Generic.List[System.Collections.Generic.Dictionary[string,string]]]::new(); $list.Add($l); $r['ExpiredLicense'] = $list"),
            };
            return scripts.Where(s => !replaced.Any(r => r.script == s.Item1)).Concat(replaced).ToArray();
        }

        static string[] Errors(JObject result) => result["Errors"].Select(e => (string)e).ToArray();

        [Fact]
        public void ARefusingServerIsPingedAndItsServicesAskedAfter()
        {
            var ports = Ports(open: false);
            var result = Run(built, "function Get-ConfigSite { [pscustomobject]@{ " + Site(ports) + " } }\n" +
                "function Get-BrokerSite { [pscustomobject]@{ LicensingGracePeriodActive = $true; LicensingGraceHoursLeft = 12 } }\n");
            var data = result["Data"];

            Assert.False((bool)result["Result"]);
            Assert.Equal("127.0.0.1", (string)data["LSName"]);
            Assert.Equal(new[] { Passed, ports[0], ports[1] }, new[] { (int)data["GetSiteInfoStatus"], (int)data["LSPort"], (int)data["WSLSPort"] });
            // An active grace period fails, and the hours left are kept.
            Assert.Equal(new[] { Failed, 12 }, new[] { (int)data["CheckGracePeriodStatus"], (int)data["GraceHoursLeft"] });
            Assert.Equal(new[] { Failed, Failed, Passed }, new[] { (int)data["LSPortStatus"], (int)data["WSLPortStatus"], (int)data["PingLSStatus"] });
            // The service probe needs Windows' TCP cmdlets: its failure ends the run before the firewall.
            Assert.Equal(new[] { Interrupted, Interrupted, Interrupted }, new[] { (int)data["CheckServiceStatus"], (int)data["CheckFireWallStatus"], (int)data["CheckVendorDaemonStatus"] });
            Assert.StartsWith("Failed to execute command, exception message:", Errors(result).Single());
        }

        [Fact]
        public void AReachableServerGetsEveryCheckAndAnExpiredLicenceIsListed()
        {
            var result = Run(Server(OpenServer(Ports(open: true))));
            var data = result["Data"];

            Assert.True((bool)result["Result"]);
            Assert.Empty(Errors(result));
            Assert.Equal(new[] { Passed, Passed, Passed, Passed, Passed, Passed, Passed, Passed, Passed, Passed, Failed },
                new[] { "GetSiteInfoStatus", "CheckGracePeriodStatus", "LSPortStatus", "WSLPortStatus", "CheckVendorDaemonStatus", "CheckTimeDiffStatus",
                    "CheckServiceRunAsLocalServiceStatus", "CheckOptFileStatus", "CheckLSVersionStatus", "CheckCertInstalledStatus", "CheckSADateExpiredStatus" }
                .Select(s => (int)data[s]).ToArray());
            Assert.Equal(new[] { 300, 0 }, new[] { (int)data["TimeDelta"], (int)data["GraceHoursLeft"] });
            Assert.Equal(Interrupted, (int)data["PingLSStatus"]);
            Assert.Equal("127.0.0.1|Obrotro Licensing|NT AUTHORITY\\LOCALSERVICE", (string)data["StartName"]);
            // With the feed of the latest version out of reach, the installed one is not compared.
            Assert.Null((string)data["LatestLSVersion"]);
            var listed = "https://127.0.0.1:" + ((int)data["WSLSPort"]) + "/,XDT,PLT,UserDevice";
            Assert.Equal(string.Join("", new[] { "LicenseProductName", "LicenseEdition", "LicensesInUse", "LicensesAvailable", "LicenseSubscriptionAdvantageDate" }
                .Select(k => k + ": " + k + "=" + listed + "\n")) + "LocalizedLicenseModel: LocalizedLicenseModel=" + listed + "\n\n", (string)data["ExpiredLicenseInfo"]);
        }

        [Fact]
        public void FailedChecksOfAReachableServerLetTheLaterOnesRunUnlessAProbeBreaks()
        {
            var ports = Ports(open: true);
            var result = Run(Server(OpenServer(ports,
                ("CheckVendorDaemonStatus", "$r['Result'] = 'Error'"),
                ("CheckTimeDiff", "$r['Result'] = 'Success'; $r['TimeDelta'] = '301'"),
                ("CheckServiceRunAsLocalService", "$r['Result'] = 'Success'; $r['StartName'] = 'LOCALSYSTEM'"),
                ("CheckOptFile", "$r['Result'] = 'Failed'; $r['Message'] = 'no share'"),
                ("CheckLicInventory", "$r = [System.Collections.Generic.Dictionary[string,object]]::new(); $r['Result'] = 'Failed'; $r['Message'] = 'CertificateVerificationFailed'"))));
            var data = result["Data"];

            Assert.False((bool)result["Result"]);
            Assert.Equal(new[] { "Failed while execute CheckOptFile:no share" }, Errors(result));
            Assert.Equal(new[] { Failed, Failed, Failed, Interrupted, Passed, Failed, Interrupted },
                new[] { "CheckVendorDaemonStatus", "CheckTimeDiffStatus", "CheckServiceRunAsLocalServiceStatus", "CheckOptFileStatus", "CheckLSVersionStatus",
                    "CheckCertInstalledStatus", "CheckSADateExpiredStatus" }.Select(s => (int)data[s]).ToArray());

            // A vendor daemon probe that breaks ends the run.
            Directory.Delete(Path.Combine(root, "module"), true);
            result = Run(Server(OpenServer(ports, ("CheckVendorDaemonStatus", "$r['Result'] = 'Failed'; $r['Message'] = 'no access'"))));
            Assert.False((bool)result["Result"]);
            Assert.Equal(new[] { "Failed to execute command, exception message:no access" }, Errors(result));
            Assert.Equal(Interrupted, (int)result["Data"]["CheckTimeDiffStatus"]);
        }

        [Fact]
        public void ARefusingServerWithStoppedServicesAndClosedFirewallListsTheirPorts()
        {
            var ports = Ports(open: false);
            var result = Run(Server(OpenServer(ports,
                ("CheckServiceStatusWithPort", "$r['Result'] = 'Error'; $r['Message'] = 'stopped'; $r['AbnormalServicePortList'] = $webServicePort + ',' + $licenseServerPort"),
                ("CheckFireWall", "$r['Result'] = 'Error'; $r['Message'] = 'closed'; $r['AbnormalPortListInFireWall'] = $licenseServerFQDN + ':' + $licenseServerPort"))));
            var data = result["Data"];

            // Only a probe that breaks fails the run: stopped services and a closed firewall are findings.
            Assert.True((bool)result["Result"]);
            Assert.Equal(new[] { Failed, Failed }, new[] { (int)data["CheckServiceStatus"], (int)data["CheckFireWallStatus"] });
            Assert.Equal(ports[1] + "," + ports[0], (string)data["AbnormalServicePortList"]);
            Assert.Equal("127.0.0.1:" + ports[0], (string)data["AbnormalPortListInFireWall"]);
            Assert.Equal(Interrupted, (int)data["CheckVendorDaemonStatus"]);
        }

        [Fact]
        public void WithoutALicenceServerInTheSiteNothingElseIsChecked()
        {
            var result = Run(Server(Site("$r['Result'] = 'Success'; $r['LicenseServerName'] = ''; $r['LicenseServerPort'] = '27000'")));
            Assert.False((bool)result["Result"]);
            Assert.Equal(new[] { "Get Config Site Failed:no site" }, Errors(result));
            Assert.Equal(new[] { Failed, Interrupted }, new[] { (int)result["Data"]["GetSiteInfoStatus"], (int)result["Data"]["CheckGracePeriodStatus"] });
            Assert.Equal("", (string)result["Data"]["LSName"]);

            // A script that throws is reported with its message, and the lookup is interrupted.
            Directory.Delete(Path.Combine(root, "module"), true);
            result = Run(Server(Site("throw 'site service down'")));
            Assert.Equal(new[] { "site service down", "Get Config Site Failed: failure while executing Invoke function." }, Errors(result));
            Assert.Equal(Interrupted, (int)result["Data"]["GetSiteInfoStatus"]);
        }
    }
}
