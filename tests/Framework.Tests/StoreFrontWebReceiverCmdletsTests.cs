using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Framework.Tests.StoreFrontWebReceiverCmdlets
{
    /// <summary>The Receiver for Web cmdlets (198), run in pwsh on the assembly in 198's own bin folder.</summary>
    public class StoreFrontWebReceiverCmdletsTests
    {
        // A Receiver for Web site's web.config in its plainest complete form (the webReceiver section of 122,
        // the default document and session state the service reads).
        private const string WebConfig = "<?xml version='1.0'?><configuration><configSections><sectionGroup name='obrotro.deliveryservices'>"
            + "<section name='webReceiver' type='Obrotro.Web.DeliveryServicesProxy.Config.WebReceiverConfigSection, Obrotro.Web.DeliveryServicesProxy.Config' />"
            + "</sectionGroup><section name='system.webServer' type='System.Configuration.IgnoreSection' />"
            + "<sectionGroup name='system.web'><section name='sessionState' type='System.Configuration.IgnoreSection' /></sectionGroup></configSections>"
            + "<obrotro.deliveryservices><webReceiver><serverSettings>"
            + "<authentication tokenLifeTime='00:20:00' locationURL='Authentication/GetAuthMethods'><authMethods><add method='ExplicitForms' /></authMethods></authentication>"
            + "<communication attempts='2' timeout='00:01:00' loopback='On' loopbackPortUsingHttp='80'><proxy enabled='false' processName='Fiddler' port='8888' /></communication>"
            + "<discoveryService url='http://127.0.0.1/Obrotro/Store/discovery' />"
            + "<resourcesService persistentIconCacheEnabled='true' icaFileCacheExpiry='60' iconSize='128' showDesktopViewer='true' />"
            + "<appShortcuts promptForUntrustedShortcuts='true'><trustedUrls /><gatewayUrls /></appShortcuts><bundles />"
            + "<strictTransportSecurity enabled='false' policyDuration='90.00:00:00' /><csrfProtection excludedUserAgents='' />"
            + "</serverSettings><clientSettings>"
            + "<authManager getUsernameURL='Authentication/GetUserName' logoffURL='Authentication/Logoff' changeCredentialsURL='ExplicitAuth/GetChangeCredentialForm' loginFormTimeout='5' webviewReturnURL='' webviewResumeURL='' allowSelfServiceAccountManagementURL='' />"
            + "<storeProxy keepAliveURL='Home/KeepAlive'><sessionsProxy listAvailableURL='Sessions/ListAvailable' disconnectURL='Sessions/Disconnect' logoffURL='Sessions/Logoff' />"
            + "<resourcesProxy listURL='Resources/List' resourceDetails='default' /></storeProxy>"
            + "<pluginAssistant enabled='true' upgradeAtLogin='false' showAfterLogin='false'><win32 path='' /><macOS path='' />"
            + "<html5 enabled='Off' launchURL='' /><protocolHandler enabled='true' /></pluginAssistant>"
            + "<userInterface autoLaunchDesktop='true' multiClickTimeout='3' enableAppsFolderView='true'>"
            + "<workspaceControl enabled='true' autoReconnectAtLogon='true' logoffAction='disconnect' showReconnectButton='false' showDisconnectButton='false' />"
            + "<receiverConfiguration enabled='true' /><uiViews showDesktopsView='true' showAppsView='true' defaultView='Apps' /><appShortcuts enabled='false' allowSessionReconnect='false' /></userInterface>"
            + "<plugins />"
            + "</clientSettings></webReceiver></obrotro.deliveryservices>"
            + "<system.web><sessionState mode='InProc' timeout='20' /></system.web>"
            + "<system.webServer><defaultDocument><files><add value='index.html' /></files></defaultDocument></system.webServer></configuration>";

        // The setting cmdlets on a site read from its web.config, as Get-STFWebReceiverService hands it on: only the
        // parameters given change and are saved; unknown sign-in methods are refused, leaving the methods as they were;
        // a featured app group made by New- is added and saved; with no deployment the site search finds none, quietly.
        [Fact]
        public void SettingCmdletsSaveOnlyWhatIsGivenAndRefuseUnknownMethods()
        {
            var built = AppDomain.CurrentDomain.BaseDirectory;
            var dir = new DirectoryInfo(built);
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            var folder = Path.Combine(Path.GetTempPath(), "stfrfw-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var config = Path.Combine(folder, "web.config");
            File.WriteAllText(config, WebConfig);
            File.WriteAllText(Path.Combine(folder, "t.ps1"),
                "Import-Module '" + Path.Combine(dir.FullName, "198_ObrotroStoreFrontWebReceiver", "bin", "Debug", "net48", "Obrotro.StoreFront.WebReceiver.dll") + "'\n" +
                "Add-Type -Path '" + Path.Combine(dir.FullName, "122_ObrotroWebDeliveryServicesProxyC", "bin", "Debug", "net48", "Obrotro.Web.DeliveryServicesProxy.Config.dll") + "'\n" +
                "Add-Type -Path '" + Path.Combine(built, "Obrotro.DeliveryServices.Framework.FileBased.dll") + "'\n" +
                "$data = New-Object 'Collections.Generic.Dictionary[string,object]'; $data['DirectoryPath'] = '" + folder + "'\n" +
                "$r = New-Object Obrotro.DeliveryServices.Framework.Install.DSRegistry\n" +
                "$r.FrameworkController = New-Object Obrotro.DeliveryServices.Framework.FileBased.FrameworkController $data\n" +
                "$r.Path = New-Object Obrotro.DeliveryServices.Framework.Install.DSPath '" + folder + "'\n" +
                "[Obrotro.DeliveryServices.Framework.Install.DSRegistry]::SetRegistry($r)\n" +
                "$map = New-Object System.Configuration.ExeConfigurationFileMap; $map.ExeConfigFilename = '" + config + "'\n" +
                "$c = [System.Configuration.ConfigurationManager]::OpenMappedExeConfiguration($map, 'None')\n" +
                "$s = New-Object Obrotro.StoreFront.Model.ReceiverForWeb.WebReceiverService 1, '/Obrotro/StoreWeb', 'Store Web', $c, ([guid]::Empty), ([guid]::NewGuid()), (New-Object 'Collections.Generic.Dictionary[string,string]'), $true, $false\n" +
                "Set-STFWebReceiverCommunication $s -Attempts 3 -Confirm:$false\n" +
                "$e = Set-STFWebReceiverAuthenticationMethods $s -AuthenticationMethods ExplicitForms,Bogus -Confirm:$false 2>&1\n" +
                "'refused ' + $e.Exception.Message + ' | ' + ($s.WebReceiver.ServerSettings.Authentication.Methods -join ',')\n" +
                "Set-STFWebReceiverAuthenticationMethods $s -AuthenticationMethods ExplicitForms,Forms-Saml -Confirm:$false\n" +
                "Add-STFWebReceiverFeaturedAppGroup $s (New-STFWebReceiverFeaturedAppGroup Office -TileId appBundle1 -ContentType Keyword -Contents Word)\n" +
                "'found ' + @(Get-STFWebReceiverService).Count + ' errors ' + $Error.Count\n");
            var start = new ProcessStartInfo(Path.Combine(dir.FullName, ".tools", "pwsh"),
                "-NoProfile -NonInteractive -OutputFormat Text -File '" + Path.Combine(folder, "t.ps1") + "'")
            { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true };
            try
            {
                string output;
                using (var pwsh = Process.Start(start))
                {
                    pwsh.StandardError.ReadToEndAsync();
                    output = pwsh.StandardOutput.ReadToEnd();
                    Assert.True(pwsh.WaitForExit(120000));
                }

                Assert.Contains("refused The following values are not valid authentication methods, Bogus | ExplicitForms", output);
                Assert.Contains("found 0 errors 1", output);
                var server = XDocument.Load(config).Descendants("serverSettings").Single();
                var communication = server.Element("communication");
                Assert.Equal("3", (string)communication.Attribute("attempts"));
                Assert.Equal("00:01:00", (string)communication.Attribute("timeout"));
                Assert.Equal(new[] { "ExplicitForms", "Forms-Saml" }, server.Element("authentication").Element("authMethods").Elements("add").Select(a => (string)a.Attribute("method")).ToArray());
                var bundle = server.Element("bundles").Element("bundle");
                Assert.Equal("Office", (string)bundle.Attribute("title"));
                Assert.Equal("Keyword", (string)bundle.Attribute("contentType"));
            }
            finally
            {
                Process.Start("rm", "-rf '" + folder + "'").WaitForExit();
            }
        }
    }
}
