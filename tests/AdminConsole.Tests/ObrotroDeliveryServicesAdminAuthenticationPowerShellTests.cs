using System;
using System.Diagnostics;
using System.IO;
using Obrotro.DeliveryServices.Framework.Abstractions;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Xunit;

namespace AdminConsole.Tests.AuthenticationPowerShell
{
    /// <summary>
    /// The framework controller as the cmdlet's host would register it; here it only holds classes in memory.
    /// </summary>
    public sealed class ClassListController : FrameworkControllerBase
    {
        public override void Load() { }
        public override void Save() { }
        protected override void CreateInStorage(FeatureClass featureClass) { }
        protected override void DeleteFromStorage(FeatureClass featureClass) { }
        protected override void CreateInStorage(IFeatureInstance instance) { }
        protected override void DeleteFromStorage(IFeatureInstance instance) { }
    }

    /// <summary>
    /// The authentication business layer runs its commands through a runner factory in pwsh (PSObject lives
    /// there only); the runner records each command and answers it as the SDK cmdlet or script module would.
    /// The packages-update cmdlet runs in pwsh from the imported module.
    /// </summary>
    public class AuthenticationPowerShellTests
    {
        const string Setup = @"foreach ($n in 'Microsoft.Practices.Unity', 'Microsoft.Practices.Composite', 'Obrotro.DeliveryServices.CoreUtilities', 'Obrotro.DeliveryServices.Framework',
    'Obrotro.StoreFront.Model', 'Obrotro.DeliveryServices.Admin.Utils', 'Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces', 'Obrotro.DeliveryServices.Admin.Wing.Model',
    'Obrotro.DeliveryServices.Admin.Authentication.Model', 'Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Interfaces', 'Obrotro.DeliveryServices.Admin.Authentication.PowerShell') {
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
$bl = New-Object Obrotro.DeliveryServices.Admin.Authentication.PowerShell.AuthenticationBL $f
$site = [Obrotro.DeliveryServices.Admin.Utils.IIS.IISSiteDetails]@{ Id = 1; VirtualPath = '/Obrotro/StoreAuth' }
";

        static string[] Run(string script)
        {
            var built = AppDomain.CurrentDomain.BaseDirectory;
            var dir = new DirectoryInfo(built);
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            var file = Path.Combine(Path.GetTempPath(), "au-" + Guid.NewGuid().ToString("N") + ".ps1");
            File.WriteAllText(file, script);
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

        // The chosen method's package is installed after the web feature package it needs and deployed with
        // it; the deployed method no longer chosen is retracted with the web feature only it needed, while
        // the shared one and the excluded feature stay. Choosing no known method is reported.
        [Fact]
        public void PackagesUpdateDeploysTheChosenMethodsAndRetractsTheRest()
        {
            var lines = Run(@"Import-Module (Join-Path $env:BUILT 'Obrotro.DeliveryServices.Admin.Authentication.PowerShell.dll')
Add-Type -Path (Join-Path $env:BUILT 'AdminConsole.Tests.dll')
$dir = Join-Path ([IO.Path]::GetTempPath()) ('ap-' + [guid]::NewGuid().ToString('N'))
$controller = [AdminConsole.Tests.AuthenticationPowerShell.ClassListController]::new()
$path = [Obrotro.DeliveryServices.Framework.Install.DSPath]::new($dir)
$null = [IO.Directory]::CreateDirectory($path.PackagesPath)
[Obrotro.DeliveryServices.Framework.Install.DSRegistry]::SetRegistry([Obrotro.DeliveryServices.Framework.Install.DSRegistry]@{ Path = $path; FrameworkController = $controller })
$ids = @{ Forms = '11111111-1111-1111-1111-111111111111'; Basic = '22222222-2222-2222-2222-222222222222'; Web = '33333333-3333-3333-3333-333333333333'
    BasicWeb = '44444444-4444-4444-4444-444444444444'; Skip = 'f6187c57-9ed1-4169-9c81-bfd94c9b1123' }
foreach ($p in @{ $ids.Forms = ""directDependencies=$($ids.Web)""; $ids.Web = '' }.GetEnumerator()) {
    $zip = [System.IO.Packaging.Package]::Open([IO.Path]::Combine($path.PackagesPath, $p.Key + '.zip'), 'Create')
    $zip.PackageProperties.Identifier = $p.Key; $zip.PackageProperties.Keywords = $p.Value; $zip.Close() }
$controller.AddClass([Obrotro.DeliveryServices.Framework.Feature.FeatureClass]@{ Type = $ids.BasicWeb; Name = 'BasicWeb'; DirectoryPath = $dir })
function Pkg($id, $choice, $installed, $deps) {
    [pscustomobject]@{ IsAuthPackage = $true; Identifier = $id; Name = $choice + 'Package'; Location = ""$choice.zip""; Version = '1.0'; IsClassInstalled = $installed
        ParentFeatureId = ''; DirectDependencies = $deps; IndirectDependencies = ''; Localizer = ''; DisplayNameKey = ''; DisplayNameWithAccessModifierKey = ''
        ProtocolChoice = $choice; UsageInformationKey = ''; SelectedByDefault = $false; DisplayInConsole = $true; DisplayIndex = 1; DomainDependant = $false } }
$available = (Pkg $ids.Forms 'ExplicitForms' $false ""$($ids.Web),$($ids.Skip)""), (Pkg $ids.Basic 'HttpBasic' $true ""$($ids.BasicWeb),$($ids.Web)""),
    [pscustomobject]@{ IsAuthPackage = $false; Identifier = $ids.Web; Name = 'WebPackage'; Location = 'Web.zip'; Version = '1.0'; IsClassInstalled = $false; DirectDependencies = ''; IndirectDependencies = '' }
$deployed = [pscustomobject]@{ Choice = 'HttpBasic'; DisplayInConsole = $true; Enabled = [psobject]$true; Dependencies = [object[]]@(); FeatureClass = $ids.Basic; DisplayOrder = 1; NameKey = ''; Localizer = '' }
$r = Get-DSAuthPackagesUpdate -AvailablePackages $available -RequiredMethods 'ExplicitForms' -DeployedAuthMethods $deployed
""install $($r.FeatureClassesToInstall) deploy $($r.AuthFeaturesToDeploy) $($r.WebFeaturesToDeploy)""
""retract $($r.AuthFeaturesToRetract) $($r.WebFeaturesToRetract) $($r.HavePackagesChanged)""
$r = Get-DSAuthPackagesUpdate -AvailablePackages $available -RequiredMethods 'None' -DeployedAuthMethods @() -ErrorVariable e -ErrorAction SilentlyContinue
""$e $($r.HavePackagesChanged)""
& rm -rf $dir
");
            Assert.Equal(new[]
            {
                "install WebPackage ExplicitFormsPackage deploy 11111111-1111-1111-1111-111111111111 33333333-3333-3333-3333-333333333333",
                "retract 22222222-2222-2222-2222-222222222222 44444444-4444-4444-4444-444444444444 True",
                "No specified authentication methods found False",
            }, lines);
        }

        // Each service's summary takes its protocol choices in the installed packages' order, enabled as the
        // service has them; a choice without a package is left out. The packages are read once.
        [Fact]
        public void SummariesCarryTheProtocolsOfTheirServices()
        {
            var lines = Run(Setup + @"
Invoke-Expression @'
class Auth : Obrotro.StoreFront.Model.Authentication.AuthenticationService { Auth() : base(1, '/Obrotro/StoreAuth', 'StoreAuth', [guid]::Empty) {} }
'@
$s = [Auth]::new()
$s.FeatureData['UseHttps'] = 'true'
$s.Routing.HostbaseUrl = [uri]'https://sf.example.com/'
function Pkg($id, $choice, $order, $deps) {
    $p = [Obrotro.DeliveryServices.Framework.Install.ZipPackage.PackageInfo]@{ Identifier = $id; FileLocation = [IO.FileInfo]""/p/$choice.zip""; Title = $choice; Version = '1.0' }
    $p.Properties = [Collections.Generic.Dictionary[string,string]]::new()
    $p.Properties['authProtocol'] = 'true'; $p.Properties['protocolChoice'] = $choice; $p.Properties['authProtocolDisplayIndex'] = ""$order""; $p.Properties['directDependencies'] = $deps
    $p }
$f.Runner.Reply['Get-STFAuthenticationService'] = $s
$f.Runner.Reply['Get-STFPackage'] = (Pkg ([guid]'11111111-1111-1111-1111-111111111111') 'ExplicitForms' 2 'w1'), (Pkg ([guid]'22222222-2222-2222-2222-222222222222') 'HttpBasic' 1 '')
$f.Runner.Reply['Get-STFAuthenticationServiceProtocol'] = foreach ($c in @{ ExplicitForms = $true; HttpBasic = $false; Missing = $true }.GetEnumerator()) {
    [Obrotro.StoreFront.Model.Authentication.AuthenticationProtocolChoice]::new($c.Key, $c.Value, '', '') }
$m = $bl.GetSummaries()[0]
""$($m.Url) $($m.UseHttps) $($m.IISSiteDetails.Id)$($m.IISSiteDetails.VirtualPath)""
foreach ($p in $m.Protocols) { ""$($p.ProtocolChoice) $($p.Enabled) $($p.FeatureClassId) $($p.Dependencies)"" }
$f.Runner.Seen
");
            Assert.Equal(new[]
            {
                "https://sf.example.com/Obrotro/StoreAuth True 1/Obrotro/StoreAuth",
                "HttpBasic False 22222222-2222-2222-2222-222222222222 ",
                "ExplicitForms True 11111111-1111-1111-1111-111111111111 w1",
                "Get-STFAuthenticationService",
                "Get-STFPackage",
                "Get-STFAuthenticationServiceProtocol -AuthenticationService StoreAuth: /Obrotro/StoreAuth",
            }, lines);
        }

        // Deploying sends the selected methods' choices only and tells listeners the protocols the command
        // reported; the app controller farms' servers become token audiences, SSL relay farms left out and
        // repeats dropped.
        [Fact]
        public void ChangesGoToTheScriptCommands()
        {
            var lines = Run(Setup + @"
$agg = [Microsoft.Practices.Composite.Events.EventAggregator]::new()
[Obrotro.DeliveryServices.Admin.Utils.IoC]::SetContainer([Microsoft.Practices.Unity.UnityContainer]::new())
[Obrotro.DeliveryServices.Admin.Utils.IoC]::RegisterInstance[Microsoft.Practices.Composite.Events.IEventAggregator]($agg)
$heard = [Collections.Generic.List[string]]::new()
$null = $agg.GetEvent[Obrotro.DeliveryServices.Admin.Authentication.Model.Events.DeployedProtocolsChangedEvent]().Subscribe([Action[Obrotro.DeliveryServices.Admin.Authentication.Model.Events.DeployedProtocolsChangedEventArgs]]{
    param($a) $heard.Add(""heard $($a.AuthenticationSiteDetails.VirtualPath) $($a.Protocols.ProtocolChoice)"") })
$f.Runner.Reply['Set-DSAuthenticationProtocolsDeployed'] = [pscustomobject]@{ Choice = 'ExplicitForms'; DisplayInConsole = $true; Enabled = [psobject]$true
    Dependencies = [object[]]@(); FeatureClass = 'f1'; DisplayOrder = 1; NameKey = ''; Localizer = '' }
$packages = [Collections.Generic.List[Obrotro.DeliveryServices.Admin.Authentication.Model.Package]]::new()
$packages.Add([Obrotro.DeliveryServices.Admin.Authentication.Model.AuthenticationPackage]@{ ProtocolChoice = 'ExplicitForms'; IsSelected = $true })
$packages.Add([Obrotro.DeliveryServices.Admin.Authentication.Model.AuthenticationPackage]@{ ProtocolChoice = 'HttpBasic' })
$packages.Add([Obrotro.DeliveryServices.Admin.Authentication.Model.Package]@{ FeatureClassId = 'web' })
$bl.UpdateDeployedProtocols($site, $packages)
$heard
$farmset = [Obrotro.DeliveryServices.Admin.Wing.Model.Farmset]::new()
foreach ($t in 'HTTP', 'HTTPS', 'SSL', 'HTTP') {
    $farm = [Obrotro.DeliveryServices.Admin.Wing.Model.FarmSettings]@{ FarmName = $t; Port = '8080'; TransportType = $t; Platform = [Obrotro.DeliveryServices.Admin.Wing.Model.Platform]::XenMobile }
    $farm.Servers.Add('xm.example.com'); $farmset.Farms.Add($farm) }
$farmset.Farms.Add([Obrotro.DeliveryServices.Admin.Wing.Model.FarmSettings]@{ FarmName = 'XA'; TransportType = 'HTTP' })
$farmset.Farms[4].Servers.Add('xa.example.com')
$bl.UpdateTokenValidationServicesForAppController($site, [Collections.Generic.List[Obrotro.DeliveryServices.Admin.Wing.Model.Farmset]]@($farmset))
$f.Runner.Seen
");
            Assert.Equal(new[]
            {
                "heard /Obrotro/StoreAuth ExplicitForms",
                "Set-DSAuthenticationProtocolsDeployed -SiteId 1 -VirtualPath /Obrotro/StoreAuth -Protocols ExplicitForms -ForceEnable False",
                "Update-DSTvsForAppController -SiteId 1 -VirtualPath /Obrotro/StoreAuth -AppControllerHosts http://xm.example.com:8080,https://xm.example.com:8080",
            }, lines);
        }
    }
}
