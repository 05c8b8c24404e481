using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Framework.Tests.StoreFrontAccountSelfServiceCmdlets
{
    /// <summary>The StoreFront Account self-service cmdlets (085), run in pwsh on the built assembly.</summary>
    public class StoreFrontAccountSelfServiceCmdletsTests
    {
        // Imports the module with the platform registry set, and $s an Authentication service on a
        // plain web.config holding the given explicit settings ('e' ExplicitAuthentication with
        // factory 'pm', 'b' ExplicitBL), before running the script.
        private static string RunInPwsh(string settings, string script)
        {
            var built = AppDomain.CurrentDomain.BaseDirectory;
            var dir = new DirectoryInfo(built);
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            var folder = Path.Combine(Path.GetTempPath(), "stfass-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "web.config"), "<configuration><configSections><section name=\"system.webServer\" " +
                "type=\"System.Configuration.IgnoreSection, System.Configuration.ConfigurationManager\" /></configSections><system.webServer /></configuration>");
            var start = new ProcessStartInfo(Path.Combine(dir.FullName, ".tools", "pwsh"),
                "-NoProfile -NonInteractive -OutputFormat Text -Command \"Import-Module '" + Path.Combine(built, "Obrotro.StoreFront.Authentication.AccountSelfService.dll") + "'; " +
                "Add-Type -Path '" + Path.Combine(built, "Obrotro.DeliveryServices.Framework.FileBased.dll") + "'; " +
                "Add-Type -Path '" + Path.Combine(built, "Obrotro.StoreFront.Model.dll") + "'; " +
                "$data = New-Object 'Collections.Generic.Dictionary[string,object]'; $data['DirectoryPath'] = '" + folder + "'; " +
                "$r = New-Object Obrotro.DeliveryServices.Framework.Install.DSRegistry; " +
                "$r.FrameworkController = New-Object Obrotro.DeliveryServices.Framework.FileBased.FrameworkController $data; " +
                "$r.Path = New-Object Obrotro.DeliveryServices.Framework.Install.DSPath '" + folder + "'; " +
                "[Obrotro.DeliveryServices.Framework.Install.DSRegistry]::SetRegistry($r); " +
                "$m = New-Object System.Configuration.ExeConfigurationFileMap; $m.ExeConfigFilename = '" + Path.Combine(folder, "web.config") + "'; " +
                "$c = [System.Configuration.ConfigurationManager]::OpenMappedExeConfiguration($m, 'None'); " +
                "$s = New-Object Obrotro.StoreFront.Model.Authentication.AuthenticationService 1, '/Obrotro/Auth', 'Auth', $c, ([guid]::NewGuid()), ([guid]::NewGuid()), (New-Object 'Collections.Generic.Dictionary[string,string]'); " +
                "$e = New-Object Obrotro.StoreFront.Model.Authentication.ExplicitAuthentication; $e.AccountManagerFactoryName = 'pm'; " +
                "$b = New-Object Obrotro.StoreFront.Model.Authentication.ExplicitBL; $b.AccountManagementPolicy.AllowUnlockAccount = $true; " +
                settings + script + "\"")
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

        private const string Summary = "function sum { $a = Get-STFAccountSelfService $s; 'summary ' + $a.AccountSelfServiceFactoryName + ',' + $a.AllowResetPassword + ',' + $a.AllowUnlockAccount }; ";

        // Set changes only what is passed and Get reads it back; -DefaultManagerFactory clears the factory.
        [Fact]
        public void SetChangesPassedSettingsAndGetReportsThem()
        {
            var output = RunInPwsh("$s.AuthenticationSettings.Add('explicitAuthentication', $e); $s.AuthenticationSettings.Add('explicitBL', $b); ", Summary +
                "sum; Set-STFAccountSelfService $s -ManagerFactoryName sspr -AllowResetPassword $true -Confirm:$false; sum; " +
                "Set-STFAccountSelfService $s -DefaultManagerFactory -AllowUnlockAccount $false -Confirm:$false; sum; 'errors ' + $Error.Count");

            Assert.Contains("summary pm,False,True", output);
            Assert.Contains("summary sspr,True,True", output);
            Assert.Contains("summary ,True,False", output);
            Assert.Contains("errors 0", output);
        }

        // Without the ExplicitBL setting both cmdlets report the missing configuration, and Set
        // leaves the factory name untouched.
        [Fact]
        public void MissingExplicitSettingIsReportedAndNothingChanges()
        {
            var output = RunInPwsh("$s.AuthenticationSettings.Add('explicitAuthentication', $e); ",
                "Get-STFAccountSelfService $s 2>&1 | % { 'get ' + $_ }; Set-STFAccountSelfService $s -ManagerFactoryName sspr -Confirm:$false 2>&1 | % { 'set ' + $_ }; " +
                "'factory ' + $e.AccountManagerFactoryName");

            Assert.Contains("get The explicit authentication configuration was not found.", output);
            Assert.Contains("set The explicit authentication configuration was not found.", output);
            Assert.Contains("factory pm", output);
        }
    }
}
