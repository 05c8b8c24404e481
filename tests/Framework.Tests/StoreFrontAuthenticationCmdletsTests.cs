using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Framework.Tests.StoreFrontAuthenticationCmdlets
{
    /// <summary>The StoreFront Authentication service cmdlets (305), run in pwsh on the built assembly.</summary>
    public class StoreFrontAuthenticationCmdletsTests
    {
        // Runs the script after importing the module, with the platform registry on an empty file-based framework.
        private static string RunInPwsh(string script)
        {
            var built = AppDomain.CurrentDomain.BaseDirectory;
            var dir = new DirectoryInfo(built);
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            var folder = Path.Combine(Path.GetTempPath(), "stfauth-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var start = new ProcessStartInfo(Path.Combine(dir.FullName, ".tools", "pwsh"),
                "-NoProfile -NonInteractive -OutputFormat Text -Command \"Import-Module '" + Path.Combine(built, "Obrotro.StoreFront.Authentication.dll") + "'; " +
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

        // With no deployment the search over every site finds no service and reports nothing, and
        // adding a service only warns, before touching IIS.
        [Fact]
        public void CmdletsFindNoServiceAndAddOnlyWarnsWithoutDeployment()
        {
            var output = RunInPwsh(
                "(Get-Command -Module Obrotro.StoreFront.Authentication | % Name | Sort-Object) -join ','; " +
                "'found ' + @(Get-STFAuthenticationService).Count; " +
                "'added ' + @(Add-STFAuthenticationService /Obrotro/Auth -Confirm:$false 3>&1 | % { 'warning ' + $_ }) + ' errors ' + $Error.Count");

            Assert.Contains("Add-STFAuthenticationService,Get-STFAuthenticationService,Remove-STFAuthenticationService,Set-STFClaimsFactoryNames", output);
            Assert.Contains("found 0", output);
            Assert.Contains("added warning No deployment exists. errors 0", output);
        }
    }
}
