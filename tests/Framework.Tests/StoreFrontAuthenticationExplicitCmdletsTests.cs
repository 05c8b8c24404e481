using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Framework.Tests.StoreFrontAuthenticationExplicitCmdlets
{
    /// <summary>The StoreFront explicit authentication cmdlets (086), run in pwsh on the built assembly.</summary>
    public class StoreFrontAuthenticationExplicitCmdletsTests
    {
        // Runs the script after importing the module from its own output (its System.Web.Extensions stand-in stays out of this one), with the platform registry on an empty file-based framework
        // and $a an Authentication service read from a bare web.config in the same folder.
        private static string RunInPwsh(string script)
        {
            var built = AppDomain.CurrentDomain.BaseDirectory;
            var dir = new DirectoryInfo(built);
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            var folder = Path.Combine(Path.GetTempPath(), "stfexp-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "web.config"),
                "<?xml version=\"1.0\"?><configuration><configSections><section name=\"system.webServer\" type=\"System.Configuration.IgnoreSection\" /></configSections></configuration>");
            var start = new ProcessStartInfo(Path.Combine(dir.FullName, ".tools", "pwsh"),
                "-NoProfile -NonInteractive -OutputFormat Text -Command \"Import-Module '" + Path.Combine(dir.FullName, "086_ObrotroStoreFrontAuthenticationE", "bin", "Debug", "net48", "Obrotro.StoreFront.Authentication.Explicit.dll") + "'; " +
                "Add-Type -Path '" + Path.Combine(built, "Obrotro.DeliveryServices.Framework.FileBased.dll") + "'; " +
                "$data = New-Object 'Collections.Generic.Dictionary[string,object]'; $data['DirectoryPath'] = '" + folder + "'; " +
                "$r = New-Object Obrotro.DeliveryServices.Framework.Install.DSRegistry; " +
                "$r.FrameworkController = New-Object Obrotro.DeliveryServices.Framework.FileBased.FrameworkController $data; " +
                "$r.Path = New-Object Obrotro.DeliveryServices.Framework.Install.DSPath '" + folder + "'; " +
                "[Obrotro.DeliveryServices.Framework.Install.DSRegistry]::SetRegistry($r); " +
                "$m = New-Object System.Configuration.ExeConfigurationFileMap; $m.ExeConfigFilename = '" + Path.Combine(folder, "web.config") + "'; " +
                "$a = New-Object Obrotro.StoreFront.Model.Authentication.AuthenticationService 1,'/Obrotro/Auth','Auth',([System.Configuration.ConfigurationManager]::OpenMappedExeConfiguration($m, 'None')),([guid]::NewGuid()),([guid]::NewGuid()),(New-Object 'Collections.Generic.Dictionary[string,string]'); " +
                script + "\"")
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

        // With no deployment the JSON cmdlets find no store or service; a service without explicit settings is
        // refused, and Set changes only the options given, on the settings Get then returns.
        [Fact]
        public void CmdletsListEndpointsAndCeipAndSetOnlyTheGivenOptions()
        {
            var output = RunInPwsh(
                "(Get-Command -Module Obrotro.StoreFront.Authentication.Explicit | % Name | Sort-Object) -join ','; " +
                "'endpoints ' + @(Get-STFExplictJsonEndPoints | % { $_ }).Count; Get-STFExplictJsonAuthCEIP; " +
                "Get-STFExplicitCommonOptions $a 2>&1 | % { 'error ' + $_ }; " +
                "$e = New-Object Obrotro.StoreFront.Model.Authentication.ExplicitBL; $e.PasswordExpiryWarningPeriod = 7; $a.AuthenticationSettings['explicitBL'] = $e; " +
                "Set-STFExplicitCommonOptions $a -Domains a,b -DefaultDomain a -HideDomainField $true -AllowUserPasswordChange Always -Confirm:$false; " +
                "$o = Get-STFExplicitCommonOptions $a; 'options ' + (@(($o.DomainSelection -join '+'), $o.DomainSelection.DefaultDomain, $o.HideDomainField, $o.AllowUserPasswordChange, $o.ShowPasswordExpiryWarning, $o.PasswordExpiryWarningPeriod) -join '|'); " +
                "'errors ' + $Error.Count");

            Assert.Contains("Get-STFExplicitCommonOptions,Get-STFExplictJsonAuthCEIP,Get-STFExplictJsonEndPoints,Set-STFExplicitCommonOptions", output);
            Assert.Contains("endpoints 0", output);
            Assert.Contains("{\"JSONExplicitAuthCEIP\":[]}", output);
            Assert.Contains("error Authentication method not supported", output);
            Assert.Contains("options a+b|a|True|Always|Never|7", output);
            Assert.Contains("errors 1", output);
        }
    }
}
