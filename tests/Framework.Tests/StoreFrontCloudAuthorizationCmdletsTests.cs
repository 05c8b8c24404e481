using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Framework.Tests.StoreFrontCloudAuthorizationCmdlets
{
    /// <summary>The StoreFront Cloud Service Authorization cmdlets (249), run in pwsh on the built assembly.</summary>
    public class StoreFrontCloudAuthorizationCmdletsTests
    {
        // Runs the script after importing the module, with the platform registry on an empty file-based framework.
        private static string RunInPwsh(string script)
        {
            var built = AppDomain.CurrentDomain.BaseDirectory;
            var dir = new DirectoryInfo(built);
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            var folder = Path.Combine(Path.GetTempPath(), "stfcloud-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var start = new ProcessStartInfo(Path.Combine(dir.FullName, ".tools", "pwsh"),
                "-NoProfile -NonInteractive -OutputFormat Text -Command \"Import-Module '" + Path.Combine(built, "Obrotro.StoreFront.Cloud.Authorization.dll") + "'; " +
                "Add-Type -Path '" + Path.Combine(built, "Obrotro.DeliveryServices.Framework.FileBased.dll") + "'; " +
                "$data = New-Object 'Collections.Generic.Dictionary[string,object]'; $data['DirectoryPath'] = '" + folder + "'; " +
                "$r = New-Object Obrotro.DeliveryServices.Framework.Install.DSRegistry; " +
                "$r.FrameworkController = New-Object Obrotro.DeliveryServices.Framework.FileBased.FrameworkController $data; " +
                "$r.Path = New-Object Obrotro.DeliveryServices.Framework.Install.DSPath '" + folder + "'; " +
                "[Obrotro.DeliveryServices.Framework.Install.DSRegistry]::SetRegistry($r); " + script + "\"")
            { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true };
            try
            {
                using (var pwsh = Process.Start(start))
                {
                    pwsh.StandardError.ReadToEndAsync();
                    var output = pwsh.StandardOutput.ReadToEnd();
                    Assert.True(pwsh.WaitForExit(120000));
                    return output;
                }
            }
            finally
            {
                Process.Start("rm", "-rf '" + folder + "'").WaitForExit();
            }
        }

        // With no deployment Get finds nothing, Add only warns and Remove warns that the web application is unknown.
        [Fact]
        public void CmdletsFindNothingAndOnlyWarnWithoutDeployment()
        {
            var output = RunInPwsh(
                "(Get-Command -Module Obrotro.StoreFront.Cloud.Authorization | % Name | Sort-Object) -join ','; " +
                "'found ' + @(Get-STFCloudServiceAuthorization 1 /Obrotro/Store).Count; " +
                "'added ' + @(Add-STFCloudServiceAuthorization 1 /Obrotro/Store $true https://the.cloud.service/path Name YWJj -Confirm:$false 3>&1 | % { 'warning ' + $_ }); " +
                "'removed ' + @(Remove-STFCloudServiceAuthorization 1 /Obrotro/Store -Confirm:$false 3>&1 | % { 'warning ' + $_ }) + ' errors ' + $Error.Count");

            Assert.Contains("Add-STFCloudServiceAuthorization,Get-STFCloudServiceAuthorization,Remove-STFCloudServiceAuthorization,Set-STFCloudServiceAuthorization", output);
            Assert.Contains("found 0", output);
            Assert.Contains("added warning There is no deployment configured.", output);
            Assert.Contains("removed warning The web application which matches the specified criteria was not found", output);
            Assert.Contains("errors 0", output);
        }

        // Only https service urls with a path and Base64 private keys pass the parameter validators.
        [Fact]
        public void AddRefusesNonHttpsUrlAndNonBase64Key()
        {
            var output = RunInPwsh(
                "foreach ($a in @('http://the.cloud.service/path', 'YWJj'), @('https://the.cloud.service/path', 'a!')) { " +
                "try { Add-STFCloudServiceAuthorization 1 /Obrotro/Store $true $a[0] Name $a[1] -Confirm:$false -ErrorAction Stop } catch { 'refused ' + $_.Exception.ParameterName } }");

            Assert.Contains("refused ServiceUrl", output);
            Assert.Contains("refused PrivateKey", output);
        }
    }
}
