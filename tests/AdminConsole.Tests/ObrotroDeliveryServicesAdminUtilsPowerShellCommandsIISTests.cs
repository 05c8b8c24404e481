using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace AdminConsole.Tests.PowerShellCommandsIIS
{
    /// <summary>
    /// The admin console runs GetWebsitesCommand through its command runner, which hands the pipeline's results to
    /// IPowerShellCommand.SetResult; PSObject lives in pwsh only, so the runner's call is made there, answered with
    /// the IISSites that Get-STFIISSitesInfo writes.
    /// </summary>
    public class GetWebsitesCommandTests
    {
        const string Script = @"
foreach ($n in 'Obrotro.StoreFront.Model', 'Obrotro.DeliveryServices.Admin.Utils', 'Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces',
    'Obrotro.DeliveryServices.Admin.Utils.PowerShell.Commands.IIS') {
    Add-Type -Path (Join-Path $env:BUILT ($n + '.dll')) }
$m = 'Obrotro.StoreFront.Model.ReceiverForWeb'
$key = [System.Security.Cryptography.RSA]::Create(2048)
$cert = [System.Security.Cryptography.X509Certificates.CertificateRequest]::new('CN=sf.example', $key, [System.Security.Cryptography.HashAlgorithmName]::SHA256, [System.Security.Cryptography.RSASignaturePadding]::Pkcs1).CreateSelfSigned([datetime]::Now, [datetime]::Now.AddDays(1))
$site = New-Object ""$m.IISSite"" -Property @{ Name = 'Default Web Site'; Id = 1 }
$site.Applications = New-Object ""System.Collections.ObjectModel.Collection[$m.WebApplication]""; $site.Binding = New-Object ""System.Collections.ObjectModel.Collection[$m.WebSiteBinding]""
$site.Applications.Add((New-Object ""$m.WebApplication"" -Property @{ Name = 'Store'; VirtualPath = '/Citrix/Store'; AppPool = 'Pool'; Folder = 'C:\s' }))
$site.Binding.Add((New-Object ""$m.WebSiteBinding"" -Property @{ Protocol = 'http'; Port = 80; Host = ''; BaseUrl = 'http://sf.example/' }))
$site.Binding.Add((New-Object ""$m.WebSiteBinding"" -Property @{ Protocol = 'HTTPS'; Port = 443; Host = 'sf.example'; BaseUrl = 'https://sf.example/'; Certificate = $cert }))
$site.Binding.Add((New-Object ""$m.WebSiteBinding"" -Property @{ Protocol = 'net.tcp'; Port = 808; Host = ''; BaseUrl = 'net.tcp://sf.example/' }))
$sites = New-Object ""$m.IISSites""; $sites.Add($site)
$cmd = [Obrotro.DeliveryServices.Admin.Utils.PowerShell.Commands.IIS.GetWebsitesCommand]::new()
$results = [System.Collections.ObjectModel.Collection[psobject]]::new(); $results.Add([psobject]$sites)
$setResult = [Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces.IPowerShellCommand].GetMethod('SetResult')
$setResult.Invoke($cmd, @(,$results))
$cmd.CommandText
$s = $cmd.WebSites[0]; ""$($cmd.WebSites.Count) $($s.Id) $($s.Name)""
$s.Applications | ForEach-Object { ""$($_.Name) $($_.VirtualPath) $($_.AppPool) $($_.Folder)"" }
$s.Bindings | ForEach-Object { ""$($_.Protocol) $($_.Port) $($_.Host) $($_.BaseUrl) $($_.Certificate.IssuedTo)"" }
""prefered $($s.GetPreferedBinding().Port)""
$setResult.Invoke($cmd, @(,[System.Collections.ObjectModel.Collection[psobject]]::new()))
""empty $($cmd.WebSites.Count)""
$bad = [System.Collections.ObjectModel.Collection[psobject]]::new(); $bad.Add([psobject]'x')
try { $setResult.Invoke($cmd, @(,$bad)) } catch { ""other $($_.Exception.InnerException.GetType().Name)"" }
";

        static string[] Run(string script)
        {
            var built = AppDomain.CurrentDomain.BaseDirectory;
            var dir = new DirectoryInfo(built);
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            var file = Path.Combine(Path.GetTempPath(), "iis-" + Guid.NewGuid().ToString("N") + ".ps1");
            File.WriteAllText(file, script);
            try
            {
                var start = new ProcessStartInfo(Path.Combine(dir.FullName, ".tools", "pwsh"), "-NoProfile -NonInteractive -File \"" + file + "\"")
                { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true };
                start.EnvironmentVariables["BUILT"] = built;
                using (var pwsh = Process.Start(start))
                {
                    var error = pwsh.StandardError.ReadToEndAsync();
                    var output = pwsh.StandardOutput.ReadToEnd();
                    Assert.True(pwsh.WaitForExit(120000));
                    Assert.True(pwsh.ExitCode == 0 && error.Result == "", output + error.Result);
                    return output.TrimEnd().Split('\n');
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        // The runner's results become admin-side sites: applications copied, every binding kept with its protocol
        // read case-insensitively and its certificate wrapped; an empty answer keeps the sites, any other object fails.
        [Fact]
        public void RunnerResultsBecomeTheSitesWithTheirBindings()
        {
            Assert.Equal(new[]
            {
                "Get-STFIISSitesInfo",
                "1 1 Default Web Site",
                "Store /Citrix/Store Pool C:\\s",
                "HTTP 80  http://sf.example/ ",
                "HTTPS 443 sf.example https://sf.example/ sf.example",
                "Unsupported 808  net.tcp://sf.example/ ",
                "prefered 443",
                "empty 1",
                "other InvalidCastException",
            }, Run(Script));
        }
    }
}
