using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Framework.Tests.StoreFrontGallaVikCmdlets
{
    /// <summary>The StoreFront GallaVik options cmdlets (258), run in pwsh on the built assembly.</summary>
    public class StoreFrontGallaVikCmdletsTests
    {
        // Runs the script after importing the module, with the platform registry on an empty file-based
        // framework and $s an authentication service on a web.config of its own.
        private static string RunInPwsh(string script)
        {
            var built = AppDomain.CurrentDomain.BaseDirectory;
            var dir = new DirectoryInfo(built);
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            var folder = Path.Combine(Path.GetTempPath(), "stfgallavik-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "web.config"), "<?xml version=\"1.0\"?><configuration><configSections>" +
                "<section name=\"system.webServer\" type=\"System.Configuration.IgnoreSection\" /></configSections><system.webServer /></configuration>");
            var start = new ProcessStartInfo(Path.Combine(dir.FullName, ".tools", "pwsh"),
                "-NoProfile -NonInteractive -OutputFormat Text -Command \"Import-Module '" + Path.Combine(built, "Obrotro.StoreFront.Authentication.GallaVik.dll") + "'; " +
                "Add-Type -Path '" + Path.Combine(built, "Obrotro.DeliveryServices.Framework.FileBased.dll") + "'; " +
                "$data = New-Object 'Collections.Generic.Dictionary[string,object]'; $data['DirectoryPath'] = '" + folder + "'; " +
                "$r = New-Object Obrotro.DeliveryServices.Framework.Install.DSRegistry; " +
                "$r.FrameworkController = New-Object Obrotro.DeliveryServices.Framework.FileBased.FrameworkController $data; " +
                "$r.Path = New-Object Obrotro.DeliveryServices.Framework.Install.DSPath '" + folder + "'; " +
                "[Obrotro.DeliveryServices.Framework.Install.DSRegistry]::SetRegistry($r); " +
                "$m = New-Object Configuration.ExeConfigurationFileMap; $m.ExeConfigFilename = '" + Path.Combine(folder, "web.config") + "'; " +
                "$c = [Configuration.ConfigurationManager]::OpenMappedExeConfiguration($m, 'None'); " +
                "$s = New-Object Obrotro.StoreFront.Model.Authentication.AuthenticationService -ArgumentList 1,'/Auth','Auth',$c,([guid]::Empty),([guid]::NewGuid()),(New-Object 'Collections.Generic.Dictionary[string,string]'),$false; " +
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

        // Get fails on a service without GallaVik settings; Set maps the legacy -PasswordRequired $false
        // to Kerberos and takes a mode as given, and Get then shows it.
        [Fact]
        public void GetFailsWithoutSettingsAndSetChangesTheMode()
        {
            var output = RunInPwsh(
                "Get-STFGallaVikOptions $s -ErrorVariable e; 'error ' + $e[0].Exception.Message; " +
                "$s.AuthenticationSettings.Add('gallaVik', (New-Object Obrotro.StoreFront.Model.Authentication.NetscalerAuthentication)); " +
                "'first ' + (Get-STFGallaVikOptions $s).CredentialValidationMode; " +
                "Set-STFGallaVikOptions $s -PasswordRequired $false -Confirm:$false; 'legacy ' + (Get-STFGallaVikOptions $s).CredentialValidationMode; " +
                "Set-STFGallaVikOptions $s Auto -Confirm:$false; 'mode ' + ($s | Get-STFGallaVikOptions).CredentialValidationMode + ' errors ' + $Error.Count");

            Assert.Contains("error Authentication method not supported", output);
            Assert.Contains("first Password", output);
            Assert.Contains("legacy Kerberos", output);
            Assert.Contains("mode Auto errors 1", output);
        }
    }
}
