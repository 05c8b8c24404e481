using System;
using System.Diagnostics;
using System.IO;
using System.Xml.Linq;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.StoreFront.Authentication.Cloud.Cmdlets.Saml;
using Xunit;

namespace Framework.Tests.StoreFrontAuthenticationCloudCmdlets
{
    /// <summary>The StoreFront cloud authentication cmdlets (180), run in pwsh on the built assembly.</summary>
    public class StoreFrontAuthenticationCloudCmdletsTests
    {
        // An authentication service's web.config with the cloudForms section (242) and two-factor off.
        private const string WebConfig = "<?xml version='1.0'?><configuration><configSections><sectionGroup name='obrotro.deliveryservices'>"
            + "<section name='cloudForms' type='Obrotro.DeliveryServices.Authentication.Cloud.Configuration.CloudAuthenticationSection, Obrotro.DeliveryServices.Authentication.Cloud.Configuration' />"
            + "</sectionGroup><section name='system.webServer' type='System.Configuration.IgnoreSection, System.Configuration.ConfigurationManager' /></configSections>"
            + "<system.webServer /><obrotro.deliveryservices><cloudForms authMethod='usernamePassword'>"
            + "<identityService url='https://identity.test/' ticketingUrl='https://ticketing.test/' />"
            + "<twoFactor enabled='false' waitForReissue='00:01:30' testMode='true' /><routeTable><routes>"
            + "<add name='startCloudFormsAuthentication' url='CloudForms/Start'><defaults><add param='conversationFactory' value='Default' />"
            + "<add param='ClaimsFactoryName' value='cloudClaims' /></defaults></add></routes></routeTable></cloudForms></obrotro.deliveryservices></configuration>";

        // Imports the module with the platform registry on an empty file-based framework, loads the
        // authentication service from the folder's web.config into $s, runs the script and returns its output.
        private static string RunInPwsh(string folder, string script)
        {
            var built = AppDomain.CurrentDomain.BaseDirectory;
            var dir = new DirectoryInfo(built);
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            var start = new ProcessStartInfo(Path.Combine(dir.FullName, ".tools", "pwsh"),
                "-NoProfile -NonInteractive -OutputFormat Text -Command \"Import-Module '" + Path.Combine(built, "Obrotro.StoreFront.Authentication.Cloud.dll") + "'; " +
                "Add-Type -Path '" + Path.Combine(built, "Obrotro.DeliveryServices.Framework.FileBased.dll") + "'; " +
                "Add-Type -Path '" + Path.Combine(built, "Obrotro.StoreFront.Model.dll") + "'; " +
                "Add-Type -Path '" + Path.Combine(built, "Obrotro.DeliveryServices.Authentication.Cloud.Configuration.dll") + "'; " +
                "$data = New-Object 'Collections.Generic.Dictionary[string,object]'; $data['DirectoryPath'] = '" + folder + "'; " +
                "$r = New-Object Obrotro.DeliveryServices.Framework.Install.DSRegistry; " +
                "$r.FrameworkController = New-Object Obrotro.DeliveryServices.Framework.FileBased.FrameworkController $data; " +
                "$r.Path = New-Object Obrotro.DeliveryServices.Framework.Install.DSPath '" + folder + "'; " +
                "[Obrotro.DeliveryServices.Framework.Install.DSRegistry]::SetRegistry($r); " +
                "$m = New-Object System.Configuration.ExeConfigurationFileMap; $m.ExeConfigFilename = '" + Path.Combine(folder, "web.config") + "'; " +
                "$c = [System.Configuration.ConfigurationManager]::OpenMappedExeConfiguration($m, 'None'); " +
                "$s = New-Object Obrotro.StoreFront.Model.Authentication.AuthenticationService 1, '/Obrotro/Auth', 'Auth', $c, ([guid]::NewGuid()), ([guid]::NewGuid()), " +
                "(New-Object 'Collections.Generic.Dictionary[string,string]'); " + script + "\"")
            { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true };
            using (var pwsh = Process.Start(start))
            {
                pwsh.StandardError.ReadToEndAsync();
                var output = pwsh.StandardOutput.ReadToEnd();
                Assert.True(pwsh.WaitForExit(120000));
                return output;
            }
        }

        // Enable-STFCloudTwoFactor saves the flag into the cloudForms section that Get-STFCloudTwoFactor reads;
        // Update-STFCloudSamlIdPFromMetadata refuses both sources at once before starting the updater.
        [Fact]
        public void TwoFactorIsEnabledAndSavedAndMetadataUpdateTakesOneSource()
        {
            var folder = Path.Combine(Path.GetTempPath(), "stfcloud-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                File.WriteAllText(Path.Combine(folder, "web.config"), WebConfig);
                var output = RunInPwsh(folder,
                    "(Get-Command -Module Obrotro.StoreFront.Authentication.Cloud).Count; " +
                    "'before ' + (Get-STFCloudTwoFactor $s); Enable-STFCloudTwoFactor $s; 'after ' + (Get-STFCloudTwoFactor $s); " +
                    "Update-STFCloudSamlIdPFromMetadata $s -Url https://idp.test/metadata -FilePath ./m.xml 2>&1 | % { 'error ' + $_ }");

                Assert.Contains("17", output);
                Assert.Contains("before False", output);
                Assert.Contains("after True", output);
                Assert.Contains("error Specify either the Url or FilePath, but not both.", output);
                var twoFactor = XDocument.Load(Path.Combine(folder, "web.config")).Root.Element("obrotro.deliveryservices").Element("cloudForms").Element("twoFactor");
                Assert.Equal("true", (string)twoFactor.Attribute("enabled"));
            }
            finally
            {
                Process.Start("rm", "-rf '" + folder + "'").WaitForExit();
            }
        }

        // The metadata update starts 127's updater from the module's folder under the install directory
        // and reads its exit code: a missing configuration file comes back as FileToUpdateNotExists.
        [Fact]
        public void MetadataUpdaterIsStartedFromTheInstallDirectoryAndItsExitCodeReturned()
        {
            var folder = Path.Combine(Path.GetTempPath(), "stfcloud-" + Guid.NewGuid().ToString("N"));
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            var modules = Path.Combine(folder, "PowerShellSDK", "Modules", "Obrotro.StoreFront.Authentication.Cloud");
            Directory.CreateDirectory(modules);
            const string updater = "Obrotro.DeliveryServices.Authentication.Saml20.MetadataUpdater.exe";
            File.Copy(Path.Combine(dir.FullName, "127_ObrotroDeliveryServicesAuthentic", "bin", "Debug", "net48", updater), Path.Combine(modules, updater));
            try
            {
                DSRegistry.SetRegistry(new DSRegistry { Path = new DSPath(folder) });
                Assert.Equal(UpdateSamlIdPFromMetadata.FileToUpdateNotExists,
                    UpdateSamlIdPFromMetadata.RunMetadataUpdater("file://" + Path.Combine(folder, "m.xml"), Path.Combine(folder, "web.config")));
            }
            finally
            {
                DSRegistry.SetRegistry(null);
                Process.Start("rm", "-rf '" + folder + "'").WaitForExit();
            }
        }
    }
}
