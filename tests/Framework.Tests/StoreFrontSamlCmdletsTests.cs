using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Framework.Tests.StoreFrontSamlCmdlets
{
    /// <summary>The StoreFront SAML cmdlets (195), run in pwsh on the built assembly.</summary>
    public class StoreFrontSamlCmdletsTests
    {
        // Imports the module, sets the platform registry on an install folder whose module folder starts the
        // built metadata updater under Mono, loads $s, an authentication service on a web.config there, and runs the script.
        private static string RunInPwsh(string script)
        {
            var built = AppDomain.CurrentDomain.BaseDirectory;
            var dir = new DirectoryInfo(built);
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            var folder = Path.Combine(Path.GetTempPath(), "stfsaml-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "web.config"), "<configuration><configSections><section name=\"system.webServer\" " +
                "type=\"System.Configuration.IgnoreSection, System.Configuration.ConfigurationManager\" /></configSections><system.webServer /></configuration>");
            // pwsh keeps the backslashes of the module path, so the updater is one file name in the install folder;
            // mv writes it, as MONO_IOMAP would turn the backslashes into folders.
            File.WriteAllText(Path.Combine(folder, "updater"), "#!/bin/sh\nexec mono '" + Path.Combine(built, "Obrotro.DeliveryServices.Authentication.Saml20.MetadataUpdater.exe") + "' \"$@\"\n");
            Process.Start("chmod", "+x '" + folder + "/updater'").WaitForExit();
            Process.Start("mv", "'" + folder + "/updater' '" + folder + @"/PowerShellSDK\Modules\Obrotro.StoreFront.Authentication.Saml\Obrotro.DeliveryServices.Authentication.Saml20.MetadataUpdater.exe'").WaitForExit();
            var start = new ProcessStartInfo(Path.Combine(dir.FullName, ".tools", "pwsh"),
                "-NoProfile -NonInteractive -OutputFormat Text -Command \"Import-Module '" + Path.Combine(built, "Obrotro.StoreFront.Authentication.Saml.dll") + "'; " +
                "Add-Type -Path '" + Path.Combine(built, "Obrotro.StoreFront.Model.dll") + "'; " +
                "[Obrotro.DeliveryServices.Framework.Install.DSRegistry]::SetRegistry([Obrotro.DeliveryServices.Framework.Install.DSRegistry]@{ Path = [Obrotro.DeliveryServices.Framework.Install.DSPath]::new('" + folder + "/') }); " +
                "$m = New-Object System.Configuration.ExeConfigurationFileMap; $m.ExeConfigFilename = '" + folder + "/web.config'; " +
                "$c = [System.Configuration.ConfigurationManager]::OpenMappedExeConfiguration($m, 'None'); " +
                "$s = New-Object Obrotro.StoreFront.Model.Authentication.AuthenticationService 1,'/Auth','Auth',$c,([guid]::Empty),([guid]::NewGuid()),(New-Object 'Collections.Generic.Dictionary[string,string]'),$false; " +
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

        // The update starts the helper from the install folder's module path; its exit code for a missing
        // configuration file becomes the error. Without a source the helper is not started.
        [Fact]
        public void UpdateFromMetadataRunsTheHelperAndReportsItsExitCode()
        {
            var output = RunInPwsh(
                "Remove-Item $s.ConfigurationFile; " +
                "Update-STFSamlIdPFromMetadata $s -FilePath /tmp/none.xml 2>&1 | % { 'error ' + $_ }; " +
                "Update-STFSamlIdPFromMetadata $s 2>&1 | % { 'error ' + $_ }");

            Assert.Contains("error The configuration file does not exist: ", output);
            Assert.Contains("error Either the Url or FilePath must be specified.", output);
        }

        // Requiring artifact resolution needs SAML settings, request signing and its certificate; exporting needs a
        // marked certificate.
        [Fact]
        public void RequireArtifactResolutionAndExportCheckTheServiceProvider()
        {
            var output = RunInPwsh(
                "(Get-Command -Module Obrotro.StoreFront.Authentication.Saml).Count; " +
                "Set-STFSamlRequireArtifactResolution $s $true 2>&1 | % { 'error ' + $_ }; " +
                "$s.AuthenticationSettings['samlForms'] = [Obrotro.StoreFront.Model.Authentication.SamlFormsAuthentication]@{ SamlSettings = New-Object Obrotro.StoreFront.Model.Authentication.SAML20.Saml }; " +
                "$p = $s.AuthenticationSettings['samlForms'].SamlSettings.ServiceProvider; " +
                "Set-STFSamlRequireArtifactResolution $s $true 2>&1 | % { 'error ' + $_ }; " +
                "$p.RequestSigning.Enabled = $true; Set-STFSamlRequireArtifactResolution $s $true 2>&1 | % { 'error ' + $_ }; " +
                "$p.RequestSigning.SigningCertificateId = 'c1'; Set-STFSamlRequireArtifactResolution $s $true; 'required ' + $p.RequireArtifactResolution; " +
                "Export-STFSamlEncryptionCertificate $s /tmp/e.cer 2>&1 | % { 'error ' + $_ }");

            Assert.Contains("9\n", output);
            Assert.Contains("error The SAML Forms settings were not found.", output);
            Assert.Contains("error SAML Request Signing must be enabled, before Artifact Resolution can be required.", output);
            Assert.Contains("error A SAML Request Signing certificate must be configured, before Artifact Resolution can be required.", output);
            Assert.Contains("required True", output);
            Assert.Contains("error There is no encryption certificate marked for export.", output);
        }
    }
}
