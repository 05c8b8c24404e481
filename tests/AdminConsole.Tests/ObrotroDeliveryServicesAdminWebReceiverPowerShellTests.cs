using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Obrotro.DeliveryServices.Admin.Exceptions;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Registry;
using Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell;
using Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Extensions;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Xunit;

namespace AdminConsole.Tests.WebReceiverPowerShell
{
    /// <summary>
    /// The web sites business layer runs its commands through a runner factory in pwsh (PSObject lives there
    /// only); the runner records each command and answers it as the script module or the SDK cmdlet would.
    /// </summary>
    public class WebReceiversBLTests
    {
        const string Setup = @"$b = [AppDomain]::CurrentDomain.BaseDirectory
foreach ($n in 'Obrotro.DeliveryServices.CoreUtilities', 'Obrotro.DeliveryServices.Framework', 'Obrotro.StoreFront.Model', 'Obrotro.DeliveryServices.Admin.Utils',
    'Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces', 'Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces',
    'Obrotro.DeliveryServices.Admin.WebReceiver.Model', 'Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell') {
    Add-Type -Path (Join-Path $env:BUILT ($n + '.dll')) }
Invoke-Expression @'
using namespace Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces
using namespace System.Collections.ObjectModel
using namespace System.Management.Automation
class Runner : ICommandRunner {
    [hashtable]$Reply = @{}
    [System.Collections.Generic.List[string]]$Seen = [System.Collections.Generic.List[string]]::new()
    [void] RunCommand([IPowerShellCommand]$command) {
        $line = $command.CommandText
        foreach ($k in $command.Parameters.Keys) { $line += ' -' + $k + ' ' + ($command.Parameters[$k] -join ',') }
        $this.Seen.Add($line)
        $results = [Collection[PSObject]]::new()
        foreach ($o in @($this.Reply[$command.CommandText])) { if ($null -ne $o) { $results.Add([psobject]$o) } }
        $command.SetResult($results)
    }
}
class Factory : ICommandRunnerFactory {
    [string]$Folder
    [bool]$IsUsableProcessExecutionPolicy
    [bool]$CanVerifySigningBlock
    [Runner]$Runner = [Runner]::new()
    [bool] CheckPowerShellUsability() { return $true }
    [bool] CheckPowerShellUsability([string]$psPath) { return $true }
    [ICommandRunner] Create() { return $this.Runner }
    [ICommandRunner] Create([bool]$forceNewRunspace) { return $this.Runner }
    [void] RegisterModule([IPowerShellModuleProvider]$module) {}
    [void] RegisterSnapin([string]$snapinName) {}
    [void] Dispose() {}
}
'@
$f = [Factory]::new()
$ns = 'Obrotro.DeliveryServices.Admin.WebReceiver'
$bl = New-Object ""$ns.PowerShell.WebReceiversBL"" $f
$site = [Obrotro.DeliveryServices.Admin.Utils.IIS.IISSiteDetails]@{ Id = 1; VirtualPath = '/Obrotro/StoreWeb'; FriendlyName = 'StoreWeb' }
";

        static string[] Run(string script)
        {
            var built = AppDomain.CurrentDomain.BaseDirectory;
            var dir = new DirectoryInfo(built);
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            var file = Path.Combine(Path.GetTempPath(), "wr-" + Guid.NewGuid().ToString("N") + ".ps1");
            File.WriteAllText(file, Setup + script);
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

        // The sites list reads each web site object of the SDK cmdlet into a summary; a site without a web
        // site gives null, and the site's own read names its id and path.
        [Fact]
        public void SummariesComeFromTheWebSiteObjects()
        {
            var lines = Run(@"
$cfg = [System.Configuration.ConfigurationManager]::OpenMappedExeConfiguration([System.Configuration.ExeConfigurationFileMap]@{ ExeConfigFilename = 'none.config' }, 'None')
$s = New-Object Obrotro.StoreFront.Model.ReceiverForWeb.WebReceiverService 1, '/Obrotro/StoreWeb', 'StoreWeb', $cfg, ([guid]::NewGuid()), ([guid]::NewGuid()), ([Collections.Generic.Dictionary[string,string]]::new()), $false, $false
$s.Routing.HostbaseUrl = [uri]'https://sf.example.com/'
$w = $s.WebReceiver
$w.ServerSettings.DiscoveryService.Url = [uri]'https://sf.example.com/Obrotro/Store/discovery'
$w.ServerSettings.Authentication.Methods.AddRange([string[]]@('ExplicitForms', 'CitrixAGBasic'))
$w.ServerSettings.Communication.Timeout = [timespan]'00:01:30'
$w.ClientSettings.PluginAssistant.Html5.Enabled = 'Fallback'
$w.ClientSettings.UserInterface.UIViews.ShowAppsView = $true
$w.ClientSettings.UserInterface.UIViews.DefaultView = 'Apps'
$w.ClientSettings.UserInterface.WorkspaceControl.LogoffAction = 'Terminate'
$w.ClassicReceiverExperience = $true
$f.Runner.Reply['Get-STFWebReceiverService'] = $s
$m = $bl.GetSummary()[0]
""$($m.Url) $($m.UseHttps) $($m.StoreUrl) $($m.IISSiteDetails.Id)$($m.IISSiteDetails.VirtualPath)""
""$($m.AuthenticationMethodNamesList -join ',') $($m.CommTimeout) $($m.HTML5Setting) $($m.ViewOption) $($m.DefaultView) $($m.LogoffAction) $($m.WebsiteType)""
$f.Runner.Reply.Clear()
""none $($null -eq $bl.GetSummary($site))""
$f.Runner.Seen
");
            Assert.Equal(new[]
            {
                "https://sf.example.com/Obrotro/StoreWeb True https://sf.example.com/Obrotro/Store 1/Obrotro/StoreWeb",
                "ExplicitForms,CitrixAGBasic 90 Preferred Apps Apps Terminate Classic",
                "none True",
                "Get-STFWebReceiverService",
                "Get-STFWebReceiverService -SiteId 1 -VirtualPath /Obrotro/StoreWeb",
            }, lines);
        }

        // Each setting the console changes goes to the script module's command for the site, under the
        // parameter names and forms that command takes.
        [Fact]
        public void SettingsGoToTheScriptCommands()
        {
            var lines = Run(@"
$bl.SetAuthenticationMethods($site, [Collections.Generic.List[string]]@('CustomForms', 'IntegratedWindows'))
$bl.UpdateWorkspaceControlSettings($site, $true, $false, 'Terminate', $true, $false)
$bl.SetClientInterfaceSettings($site, $true, $false, $true, 'Apps', 'Apps', 500)
$bl.SetWebsiteType($site, 'Classic')
$bl.SetCustomStyle($site, [Obrotro.DeliveryServices.Admin.WebReceiver.Model.StyleInfo]@{ LinkColor = '#02A1C1' })
$bl.ClearCustomStyle($site)
$bl.UpdateHTML5Config($site, 'Full', 'w.exe', 'm.dmg', $true, $false, $true)
$bl.RemoveAssociatedSites($site)
foreach ($c in $f.Runner.Seen) { $c }
");
            Assert.Equal(new[]
            {
                "Set-DSWebReceiverAuthenticationMethods -SiteId 1 -VirtualPath /Obrotro/StoreWeb -AuthenticationMethods IntegratedWindows,ExplicitForms",
                "Update-DSWorkspaceControlSettings -SiteId 1 -VirtualPath /Obrotro/StoreWeb -IsWorkspaceControlEnabled True -AutoReconnectAtLogon False -LogoffAction terminate -ShowReconnectButton True -ShowDisconnectButton False",
                "Set-DSClientInterfaceSettings -SiteId 1 -VirtualPath /Obrotro/StoreWeb -AutoLaunchDesktop True -ShowDesktopsViewer False -NativeConfig True -ShowApps True -ShowDesktops False -DefaultView Apps -MultiClickTimeout 500",
                "Set-DSClassicSiteExperience -SiteId 1 -VirtualPath /Obrotro/StoreWeb -ClassicEnabled True",
                "Set-DSSiteStyle -SiteId 1 -VirtualPath /Obrotro/StoreWeb -HeaderLogoPath  -LogonLogoPath  -HeaderBackgroundColor  -HeaderForegroundColor  -LinkColor #02A1C1",
                "Clear-DSSiteStyle -SiteId 1 -VirtualPath /Obrotro/StoreWeb",
                "Update-DSWebReceiverHTML5Config -SiteId 1 -VirtualPath /Obrotro/StoreWeb -HTML5Set Full -Win32 w.exe -MacOS m.dmg -UpdateAtLogin True -SingleTabLaunch False -EnabledHDX True",
                "Remove-DSWebReceiverForStore -SiteId 1 -StoreVirtualPath /Obrotro/StoreWeb",
            }, lines);
        }
        // A summary object of the script module: each option is read by its name and text form, and a text
        // that no option names falls back to that option's default.
        [Fact]
        public void LegacySummaryReadsTheScriptObject()
        {
            var lines = Run(@"
$o = [ordered]@{ SiteId = 1; VirtualPath = '/Obrotro/StoreWeb'; Url = 'https://sf.example.com/Obrotro/StoreWeb'; HTML5Configuration = 'full'
    InstallerWindowsSourceType = 'googledrive'; InstallerMacSourceType = ''; LogoffAction = 'none'; CommunicationTimeout = '00:01:30'
    ShowApps = $false; ShowDesktops = $true; DefaultView = 'desktops'; ClassicEnabled = $false; AllowedAuthMethods = @('ExplicitForms', 'Certificate') }
foreach ($n in 'UseHttps', 'UpgradeAtLogin', 'SingleTabLaunch', 'EnabledHDXPlugin', 'IsAnonymousStore', 'SessionStateTimeout', 'CommunicationAttempts',
    'LoginFormTimeout', 'CategoryViewCollapsed', 'MoveAppToUncategorized', 'IsWorkspaceControlEnabled', 'AutoReconnectAtLogon', 'ShowReconnectButton',
    'ShowDisconnectButton', 'AutoLaunchDesktop', 'ShowDesktopsViewer', 'NativeConfig', 'MultiClickTimeout') { $o[$n] = 0 }
$f.Runner.Reply['Get-DSWebReceiversSummary'] = [pscustomobject]$o
$c = New-Object ""$ns.PowerShell.Commands.Legacy.GetSitesSummaryCommand""
$f.Runner.RunCommand($c)
$m = $c.SiteSummaries[0]
""$($m.IISSiteDetails.Id)$($m.IISSiteDetails.VirtualPath) $($m.HTML5Setting) $($m.InstallerWindowsSourceType) $($m.InstallerMacSourceType) $($m.LogoffAction)""
""$($m.CommTimeout) $($m.ViewOption) $($m.DefaultView) $($m.WebsiteType) $($m.AuthenticationMethodNamesList -join ',') $($null -eq $m.IISCertificate)""
");
            Assert.Equal(new[]
            {
                "1/Obrotro/StoreWeb Full GoogleDrive ExternalUrlLocation RedirectToPostLogoffPage",
                "90 Desktops Desktops Modern ExplicitForms,Certificate True",
            }, lines);
        }
    }

    public class WebReceiverObjectPowerShellTests : IDisposable
    {
        class Factory : ICommandRunnerFactory
        {
            public string Folder { get; set; }
            public bool IsUsableProcessExecutionPolicy => true;
            public bool CanVerifySigningBlock => true;
            public bool CheckPowerShellUsability() => true;
            public bool CheckPowerShellUsability(string psPath) => true;
            public ICommandRunner Create() => null;
            public ICommandRunner Create(bool forceNewRunspace) => null;
            public void RegisterModule(IPowerShellModuleProvider module) { }
            public void RegisterSnapin(string snapinName) { }
            public void Dispose() { }
        }

        class Registry : IRegistryHelper
        {
            public string InstallDir;
            public string GetStringFromLocalMachine(string keyPath, string valueName) =>
                keyPath == @"SOFTWARE\Obrotro\DeliveryServices" && valueName == "InstallDir" ? InstallDir : null;
            public int? GetIntFromLocalMachine(string keyPath, string valueName) => null;
            public bool GetBoolFromLocalMachine(string keyPath, string valueName, bool defaultValue) => defaultValue;
            public IList<string> GetSubKeyNamesFromLocalMachine(string keyPath) => new List<string>();
            public IList<string> GetValueNamesFromLocalMachine(string keyPath) => new List<string>();
        }

        public void Dispose() { IoC.SetContainer(null); }

        // The SDK's web site module lies under the install folder that the registry names; without one
        // the console refuses rather than look in the current folder.
        [Fact]
        public void ModuleLiesUnderTheInstallFolder()
        {
            var registry = new Registry { InstallDir = "/opt/ds" };
            IoC.SetContainer(new Microsoft.Practices.Unity.UnityContainer());
            IoC.RegisterInstance<IRegistryHelper>(registry);
            var module = new WebReceiverObjectPowerShell(new Factory());

            Assert.Equal("Obrotro.StoreFront.WebReceiver", module.Name);
            Assert.Equal(Path.Combine(Path.Combine("/opt/ds", @"PowerShellSDK\Modules\Obrotro.StoreFront.WebReceiver"), "Obrotro.StoreFront.WebReceiver.psd1"), module.GetModulePath());
            registry.InstallDir = "";
            Assert.Throws<DeliveryServicesAdminException>(() => module.GetModulePath());
        }
    }

    public class CssParserTests : IDisposable
    {
        readonly string web = Path.Combine(Path.GetTempPath(), "rfweb-" + Guid.NewGuid().ToString("N"));

        public void Dispose() { Directory.Delete(web, true); }

        // The default style is read from the newest large-ui sheet, with built-in values for what it lacks;
        // a custom style reads the hdpi logo rules of custom/style.css and leaves the rest unset. App group
        // tiles come from the bundle backgrounds of the small-ui sheet.
        [Fact]
        public void StylesAndTilesComeFromTheSiteSheets()
        {
            var css = Directory.CreateDirectory(Path.Combine(web, "receiver", "css")).FullName;
            File.WriteAllText(Path.Combine(css, "ctxs.large-ui.min_1.css"),
                ".theme-header-bgcolor{background-color:#112233}.logo-container{background-image:url('../images/logo.png')}");
            File.WriteAllText(Path.Combine(css, "ctxs.small-ui.min_1.css"), ".appBundle1{background-image:url('../images/bundle_background1.png')}");
            Directory.CreateDirectory(Path.Combine(web, "custom"));
            File.WriteAllText(Path.Combine(web, "custom", "style.css"),
                ".is-hdpi .logon-logo-container{background-image:url('2x/mine.png')}.theme-highlight-color{color:#ABCDEF}");

            var style = CssParser.GetStyleInformation(web);
            Assert.Equal(new[] { "#112233", "#FFFFFF", "#02A1C1", Path.Combine(web, "receiver", "images", "logo.png") },
                new[] { style.HeaderBackgroundColor, style.HeaderForegroundColor, style.LinkColor, style.HeaderLogoPath });

            var custom = CssParser.GetStyleInformation(web, false);
            Assert.Equal(new[] { Path.Combine(web, "custom", "2x", "mine.png"), "#ABCDEF", "" },
                new[] { custom.LogonLogoPath, custom.LinkColor, custom.HeaderBackgroundColor });

            var tile = Assert.Single(CssParser.GetAppGroupsTiles(web));
            Assert.Equal("appBundle1", tile.Key);
            Assert.Equal(Path.Combine(web, "receiver", "images", "bundle_background1.png"), tile.Value);
        }
    }
}
