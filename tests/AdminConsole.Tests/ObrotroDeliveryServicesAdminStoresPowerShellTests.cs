using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace AdminConsole.Tests.StoresPowerShell
{
    /// <summary>
    /// The store business layers run their commands through a runner factory in pwsh (PSObject lives there
    /// only); the runner records each command and answers it as the script module or the SDK cmdlet would.
    /// </summary>
    public class StoresBLTests
    {
        const string Setup = @"$b = [AppDomain]::CurrentDomain.BaseDirectory
foreach ($n in 'Microsoft.Practices.Unity', 'Obrotro.DeliveryServices.CoreUtilities', 'Obrotro.DeliveryServices.Framework', 'Obrotro.StoreFrontConfiguration', 'Obrotro.StoreFront.Model',
    'Obrotro.DeliveryServices.Admin.Utils', 'Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces', 'Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces',
    'Obrotro.DeliveryServices.Admin.Wing.Model', 'Obrotro.DeliveryServices.Admin.Wing.PowerShell', 'Obrotro.DeliveryServices.Admin.Stores.Model',
    'Obrotro.DeliveryServices.Admin.Stores.PowerShell.Interfaces', 'Obrotro.DeliveryServices.Admin.Stores.PowerShell') {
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
$ns = 'Obrotro.DeliveryServices.Admin'
$bl = New-Object ""$ns.Stores.PowerShell.StoresBL"" $f
$site = [Obrotro.DeliveryServices.Admin.Utils.IIS.IISSiteDetails]@{ Id = 1; VirtualPath = '/Obrotro/Store'; FriendlyName = 'Store' }
";

        static string[] Run(string script)
        {
            var built = AppDomain.CurrentDomain.BaseDirectory;
            var dir = new DirectoryInfo(built);
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            var file = Path.Combine(Path.GetTempPath(), "st-" + Guid.NewGuid().ToString("N") + ".ps1");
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

        // A new store is installed, its summary read back, the requested farms written over its default farm
        // set, then the app controller's endpoints set and the optimal gateways kept for those farms.
        [Fact]
        public void CreateStoreWritesItsFarmsAndEndpoints()
        {
            var lines = Run(@"
$farm = [ordered]@{ FarmName = 'Default'; Servers = @('old.example.com'); ServicePort = 80; SslRelayPort = 443; TransportType = 'HTTP'; FarmType = 'XenApp'
    LoadBalance = $true; AllFailedBypassDuration = 0; BypassDuration = 60; MaxFailedServersPerRequest = 0; TicketTimeToLive = 200 }
$summary = [ordered]@{ Url = 'https://sf.example.com/Obrotro/Store'; SiteId = 1; VirtualPath = '/Obrotro/Store'; FriendlyName = 'Store'; ServiceId = 's1'
    ServiceTokenCertificate = $null; IISCertificate = $null; ServiceTokenCertificateId = ''; GatewayKeys = @('gw1'); IsSecureAccessEnabled = $true
    SecureAccessAddress = 'ag.example.com'; SecureAccessPort = 443; SecureAccessSTAUrls = @('https://sta.example.com/scripts/ctxsta.dll')
    AuthServiceSiteId = 1; AuthServiceVirtualPath = '/Obrotro/StoreAuth'; Farmsets = @([pscustomobject]@{ Name = 'Default'; Farms = @([pscustomobject]$farm) }) }
foreach ($n in 'IsApplicationSyncEnabled', 'IsGoToMeetingEnabled', 'IsGoToTrainingEnabled', 'IsGoToWebinarEnabled', 'UseHttps', 'IsPNASupportEnabled',
    'IsKerberosDelegationEnabled', 'IsLockedDown', 'IsAnonymous') { $summary[$n] = $true }
foreach ($n in 'GoToMeeting', 'GoToTraining', 'GoToWebinar') { $summary[$n + 'DeliveryOption'] = 'FreeTrial' }
$f.Runner.Reply['Get-DSStoreServiceSummary'] = [pscustomobject]$summary
$xm = [Obrotro.DeliveryServices.Admin.Wing.Model.FarmSettings]@{ FarmName = 'XM'; Platform = [Obrotro.DeliveryServices.Admin.Wing.Model.Platform]::XenMobile }
$xm.Servers.Add('xm.example.com')
$info = New-Object ""$ns.Stores.Model.CreateStoreInfo"" 'https://sf.example.com/', ([Obrotro.DeliveryServices.Admin.Utils.IIS.IISSite]@{ Id = 1 })
$info.IISSiteDetails = $site; $info.AuthVirtualPath = '/Obrotro/StoreAuth'; $info.WebReceiverVirtualPath = '/Obrotro/StoreWeb'
$info.Farmset = [Obrotro.DeliveryServices.Admin.Wing.Model.Farmset]::new(); $info.Farmset.Farms.Add($xm)
$bl.CreateStore($info)
foreach ($c in $f.Runner.Seen) { $c }
$m = $bl.GetSummary($site)
$d = $m.GetDefaultFarmSet().Farms[0]
""$($m.IISSiteDetails.Id)$($m.IISSiteDetails.VirtualPath) $($m.UseHttps) $($m.GatewayKeys) $($m.AuthServiceVirtualPath) $($m.GenericApplicationsOptions.GoToWebinar.DeliveryOption)""
""$($m.SecureAccessOptions.Address):$($m.SecureAccessOptions.Port) $($m.SecureAccessOptions.STAUrls) $($d.FarmName) $($d.Servers) $($d.Port) $($d.TransportType) $($d.FarmType)""
");
            Assert.Equal(new[]
            {
                "Install-DSStoreService2 -FriendlyName Store -SiteId 1 -StoreVirtualPath /Obrotro/Store -AuthVirtualPath /Obrotro/StoreAuth -WebReceiverVirtualPath /Obrotro/StoreWeb -IsAnonymous False -IsWebReceiverDefaultSite False -FarmName XM -Servers xm.example.com -TransportType HTTPS -ServicePort 443 -SSLRelayPort 443 -UseHttps True -FarmType AppController -LoadBalance True -AllFailedBypassDuration 0 -BypassDuration 60 -MaxFailedServersPerRequest 0 -TicketTimeToLive 200",
                "Get-DSStoreServiceSummary -SiteId 1 -VirtualPath /Obrotro/Store",
                "Update-DSFarmSet -SiteId 1 -ResourcesVirtualPath /Obrotro/Store -FarmsetName Default -FarmsetSettings [EnableFileTypeAssociation: False][PooledSockets: False][ServerCommunicationAttempts:0][CommunicationTimeout: 0][ConnectionTimeout:0][MultiFarmAuthenticationMode: ] -Farms FarmName: XM",
                "Set-DSCGEEndpoints -StoreServiceSiteId 1 -StoreServiceVirtualPath /Obrotro/Store -AppControllerUrl https://xm.example.com:443",
                "Sync-DSOptimalGatewaysForFarms -SiteId 1 -ResourcesVirtualPath /Obrotro/Store -FarmsToKeep XM",
                "1/Obrotro/Store True gw1 /Obrotro/StoreAuth FreeTrial",
                "ag.example.com:443 https://sta.example.com/scripts/ctxsta.dll Default old.example.com 80 HTTP XenApp",
            }, lines);
        }

        // A store's own configuration becomes its summary: farms with their StoreFront transports and
        // platforms, the WebUI endpoint's site, the online applications and whether it is the default PNA store.
        [Fact]
        public void StoreObjectsBecomeSummaries()
        {
            var lines = Run(@"
Invoke-Expression @'
class Iis : Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces.IiisBL {
    [System.Collections.Generic.IList[Obrotro.DeliveryServices.Admin.Utils.IIS.IISSite]] GetWebSites() {
        return [System.Collections.Generic.List[Obrotro.DeliveryServices.Admin.Utils.IIS.IISSite]]@([Obrotro.DeliveryServices.Admin.Utils.IIS.IISSite]@{ Id = 1; Name = 'Default Web Site' }) }
    [bool] GetCanInstallServiceToSite([Obrotro.DeliveryServices.Admin.Utils.IIS.IISSiteDetails]$s) { return $true }
}
[Obrotro.DeliveryServices.Admin.Utils.IoC]::SetContainer([Microsoft.Practices.Unity.UnityContainer]::new())
[Obrotro.DeliveryServices.Admin.Utils.IoC]::RegisterInstance[Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces.IiisBL]([Iis]::new())
[Obrotro.DeliveryServices.Admin.Utils.IoC]::RegisterInstance[Obrotro.DeliveryServices.Admin.Stores.PowerShell.Interfaces.IStoresBL]($bl)
[Obrotro.DeliveryServices.Admin.Utils.IoC]::RegisterInstance[Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces.ICertificateBL]($null)
class Store : Obrotro.StoreFront.Model.Store.StoreService { Store() : base(1, '/Obrotro/Store', 'Store', [guid]::Empty) {} }
'@
$s = [Store]::new()
$s.StoreResources.CommonData = [Obrotro.StoreFrontConfiguration.Model.Common.ObjectDatas]::new()
$s.Routing.HostbaseUrl = [uri]'https://sf.example.com/'
$s.Routing.ExternalEndpoints.Add([Obrotro.StoreFront.Model.WebServices.ExternalEndpoint]@{ Id = 'WebUI'; Url = [uri]'https://sf.example.com/Obrotro/StoreWeb/resources/v2' })
$s.FeatureData['UseHttps'] = 'true'
$s.PNA.IsEnabled = $true
foreach ($t in 'Https', 'Ssl') {
    $farm = [Obrotro.StoreFront.Model.Store.Farm]::new($t); $farm.TransportType = $t; $farm.FarmType = @{ Https = 'RalveVan'; Ssl = 'XenApp' }[$t]
    $farm.Servers.Add($t.ToLower() + '.example.com'); $s.FarmsConfiguration.Farms.Add($farm) }
foreach ($a in 'GoToMeeting', 'GoToWebinar', 'GoToTraining') { $s.GotoApplications.AddGotoApplication($a, $a, '') }
$s.GotoApplications[0].Source.Enabled = $true
$f.Runner.Reply['Get-STFStoreService'] = $s
$f.Runner.Reply['Get-STFStorePna'] = New-Object Obrotro.StoreFront.Model.Store.Summary.StorePnaSummary $s, $true, $true
$m = $bl.GetStores()[0]
""$($m.Url) $($m.UseHttps) $($m.IISSiteDetails.SiteName) $($m.X1NativeEndpointSite) $($m.IsPnaSupportEnabled) $($m.IsDefaultStoreForPnaService) $($m.Endpoints[0].Id)""
foreach ($d in $m.Farmsets[0].Farms) { ""$($d.FarmName) $($d.Servers) $($d.TransportType) $($d.Platform.FarmType)"" }
$g = $m.GenericApplicationsOptions
""$($g.GoToMeeting.Enabled) $($g.GoToMeeting.DeliveryOption) $($g.GoToWebinar.Enabled)""
");
            Assert.Equal(new[]
            {
                "https://sf.example.com/Obrotro/Store True Default Web Site /Obrotro/StoreWeb/resources True True WebUI",
                "Https https.example.com HTTPS RalveVan",
                "Ssl ssl.example.com SSL XenApp",
                "True FreeTrial False",
            }, lines);
        }

        // The SDK's StoreFront and stores modules lie under the install folder that the registry names;
        // without one the console refuses rather than look in the current folder.
        [Fact]
        public void ModulesLieUnderTheInstallFolder()
        {
            var lines = Run(@"
Invoke-Expression @'
class Registry : Obrotro.DeliveryServices.Admin.Utils.Registry.IRegistryHelper {
    [string]$InstallDir = '/opt/ds'
    [string] GetStringFromLocalMachine([string]$k, [string]$v) { if ($k -eq 'SOFTWARE\Obrotro\DeliveryServices' -and $v -eq 'InstallDir') { return $this.InstallDir }; return $null }
    [Nullable[int]] GetIntFromLocalMachine([string]$k, [string]$v) { return $null }
    [bool] GetBoolFromLocalMachine([string]$k, [string]$v, [bool]$d) { return $d }
    [System.Collections.Generic.IList[string]] GetSubKeyNamesFromLocalMachine([string]$k) { return [System.Collections.Generic.List[string]]::new() }
    [System.Collections.Generic.IList[string]] GetValueNamesFromLocalMachine([string]$k) { return [System.Collections.Generic.List[string]]::new() }
}
'@
$r = [Registry]::new()
[Obrotro.DeliveryServices.Admin.Utils.IoC]::SetContainer([Microsoft.Practices.Unity.UnityContainer]::new())
[Obrotro.DeliveryServices.Admin.Utils.IoC]::RegisterInstance[Obrotro.DeliveryServices.Admin.Utils.Registry.IRegistryHelper]($r)
$modules = (New-Object ""$ns.Stores.PowerShell.StoreFrontObjectPowerShell"" $f), (New-Object ""$ns.Stores.PowerShell.StoresObjectPowerShell"" $f)
foreach ($m in $modules) { $m.GetModulePath() }
$r.InstallDir = ''
foreach ($m in $modules) { try { $m.GetModulePath() } catch { $_.Exception.InnerException.GetType().Name } }
");
            Assert.Equal(new[]
            {
                @"/opt/ds/PowerShellSDK\Modules\Obrotro.StoreFront/Obrotro.StoreFront.psd1",
                @"/opt/ds/PowerShellSDK\Modules\Obrotro.StoreFront.Stores/Obrotro.StoreFront.Stores.psd1",
                "DeliveryServicesAdminException",
                "DeliveryServicesAdminException",
            }, lines);
        }

        // The console's store and PNA settings go to the script module's commands under the names and forms
        // those commands take; a farm set without an app controller removes the store's app controller endpoints.
        [Fact]
        public void SettingsGoToTheScriptCommands()
        {
            var lines = Run(@"
$legacy = New-Object ""$ns.Stores.PowerShell.LegacySupportBL"" $f
$legacy.EnablePnaSupport($site, $true, $true)
$legacy.SetDefaultPnaStore(1, 'https://sf.example.com/Obrotro/Store/PNAgent/config.xml')
$f.Runner.Reply['Get-DSDefaultPnaConfigUrl'] = [pscustomobject]@{ PnaConfigUrl = 'https://sf.example.com/Obrotro/Store/PNAgent/config.xml' }
""url $($legacy.GetDefaultPnaConfigUrl(1))""
$sa = New-Object ""$ns.Stores.Model.SecureAccessOptions"" -Property @{ EnableSecureGateway = $true; Address = 'ag.example.com'; Port = 443 }
$sa.STAUrls.Add('https://sta1.example.com'); $sa.STAUrls.Add('https://sta2.example.com')
$bl.UpdateSecureAccess($site, $sa)
$ga = New-Object ""$ns.Stores.Model.GenericApplicationsOptions""
$ga.GoToMeeting.Enabled = $true; $ga.GoToMeeting.DeliveryOption = 'FreeTrial'
$bl.UpdateGenericApplications($site, $ga)
$fs = [Obrotro.DeliveryServices.Admin.Wing.Model.Farmset]@{ Name = 'Default' }; $fs.Farms.Add([Obrotro.DeliveryServices.Admin.Wing.Model.FarmSettings]@{ FarmName = 'XA' })
$bl.UpdateFarmSet($site, $fs)
$bl.SetFarmsWithNullOptimalGateway($site, $null, [Collections.Generic.List[string]]@('Internal'))
$f.Runner.Reply['Get-DSUserFarmMappings'] = [pscustomobject]@{ Name = 'm1' }
""mappings $($bl.GetHasUserMappings($site))""
foreach ($c in $f.Runner.Seen) { $c }
");
            Assert.Equal(new[]
            {
                "url https://sf.example.com/Obrotro/Store/PNAgent/config.xml",
                "mappings True",
                "Enable-DSPnaSupport -siteId 1 -virtualPath /Obrotro/Store -allowUserPasswordChange True -logonMethod anonymous",
                "Set-DSDefaultPnaStore -siteId 1 -pnaConfigUrl https://sf.example.com/Obrotro/Store/PNAgent/config.xml",
                "Get-DSDefaultPnaConfigUrl -siteId 1",
                "Update-DSSecureAccess -StoreServiceSiteId 1 -StoreServiceVirtualPath /Obrotro/Store -SecureAccessEnabled True -SecureAccessAddress ag.example.com -SecureAccessPort 443 -SecureAccessSTAUrls https://sta1.example.com,https://sta2.example.com",
                "Update-DSGenericApplications -StoreServiceSiteId 1 -StoreServiceVirtualPath /Obrotro/Store -GoToMeetingEnabled True -GoToMeetingDeliveryOption FreeTrial -GoToWebinarEnabled False -GoToWebinarDeliveryOption Auto -GoToTrainingEnabled False -GoToTrainingDeliveryOption Auto",
                "Update-DSFarmSet -SiteId 1 -ResourcesVirtualPath /Obrotro/Store -FarmsetName Default -FarmsetSettings [EnableFileTypeAssociation: False][PooledSockets: False][ServerCommunicationAttempts:0][CommunicationTimeout: 0][ConnectionTimeout:0][MultiFarmAuthenticationMode: ] -Farms FarmName: XA",
                "Remove-DSCGEEndpoints -StoreServiceSiteId 1 -StoreServiceVirtualPath /Obrotro/Store",
                "Sync-DSOptimalGatewaysForFarms -SiteId 1 -ResourcesVirtualPath /Obrotro/Store -FarmsToKeep XA",
                "Set-DSFarmsWithNullOptimalGateway -SiteId 1 -ResourcesVirtualPath /Obrotro/Store -Zones Internal",
                "Get-DSUserFarmMappings -SiteId 1 -ResourcesVirtualPath /Obrotro/Store",
            }, lines);
        }
    }
}
