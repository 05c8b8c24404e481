using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using AdminConsole.Tests.AdminAuthInterfaces;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.Model;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.Powershell.Commands;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.Authentication.Model.Events;
using Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.RoamingModel.Events;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Xunit;

namespace AdminConsole.Tests.GallaVik
{
    /// <summary>
    /// The gateway extension registers its BL in the console's container; the BL runs its commands through the
    /// runner factory, in pwsh (PSObject lives there only); the runner records each command and answers it as the
    /// script module would. The dialogs are WPF, and the context actions need WMI and the Windows service manager:
    /// none runs here.
    /// </summary>
    public class GallaVikExtensionTests
    {
        const string Setup = @"
foreach ($n in 'Microsoft.Practices.Unity', 'Microsoft.Practices.Composite', 'Obrotro.DeliveryServices.Admin.Utils', 'Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces',
    'Obrotro.DeliveryServices.Admin.Authentication.Model',
    'Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension') {
    Add-Type -Path (Join-Path $env:BUILT ($n + '.dll')) }
Invoke-Expression @'
using namespace Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces
using namespace System.Collections.ObjectModel
using namespace System.Management.Automation
class Runner : ICommandRunner {
    [hashtable]$Reply = @{}
    [System.Collections.Generic.List[string]]$Seen = [System.Collections.Generic.List[string]]::new()
    [void] RunCommand([IPowerShellCommand]$command) {
        $this.Seen.Add($command.CommandText + $command.ParametersText)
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
$IoC = [Obrotro.DeliveryServices.Admin.Utils.IoC]
$IoC::SetContainer([Microsoft.Practices.Unity.UnityContainer]::new())
$IoC::RegisterInstance[Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces.ICommandRunnerFactory]($f)
$events = [Microsoft.Practices.Composite.Events.EventAggregator]::new()
$IoC::RegisterInstance[Microsoft.Practices.Composite.Events.IEventAggregator]($events)
$ns = 'Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension'
$ext = New-Object ""$ns.GallaVikExtension""
$ext.InitializeExtension()
$bl = $IoC::Resolve[Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.BL.IGallaVikBL]()
$site = [Obrotro.DeliveryServices.Admin.Utils.IIS.IISSiteDetails]@{ Id = 1; VirtualPath = '/Citrix/Auth' }
$summary = [Obrotro.DeliveryServices.Admin.Authentication.Model.AuthenticationSiteSummary]::new(); $summary.IISSiteDetails = $site
function Protocol($id, $enabled) { [Obrotro.DeliveryServices.Admin.Authentication.Model.AuthenticationProtocol]@{ FeatureClassId = $id; Enabled = $enabled } }
";

        static string[] Run(string script)
        {
            var built = AppDomain.CurrentDomain.BaseDirectory;
            var dir = new DirectoryInfo(built);
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            var file = Path.Combine(Path.GetTempPath(), "gallavik-" + Guid.NewGuid().ToString("N") + ".ps1");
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

        // The BL reads each site's summary and a site's setting (none when the module answers nothing); the delegated authentication action
        // saves only a confirmed change; an enabled protocol with no gateways to find warns in the summary pane.
        [Fact]
        public void SiteSettingsActionAndStatus()
        {
            var lines = Run(@"
$f.Runner.Reply['Get-DSGallaVikAuthenticationSummaries'] = @([pscustomobject]@{ SiteId = 1; VirtualPath = '/Citrix/A'; PasswordRequired = $true; GatewayIds = @('g1', 'g2') },
    [pscustomobject]@{ SiteId = 2; VirtualPath = '/Citrix/B'; PasswordRequired = $false; GatewayIds = @('g3') })
$bl.GetSummaries() | ForEach-Object { ""$($_.IisSiteDetails.Id) $($_.IisSiteDetails.VirtualPath) $($_.PasswordRequired) $($_.GatewayIds -join ',')"" }
$f.Runner.Reply['Get-DSGallaVikDataModel'] = [pscustomobject]@{ SiteId = 1; VirtualPath = '/Citrix/Auth'; PasswordRequired = $true }
$m = $bl.GetDataModel($site); ""read $($m.PasswordRequired) $($m.IisSiteDetails.VirtualPath)""
$f.Runner.Reply.Clear(); ""none $($null -eq $bl.GetDataModel($site))""
$a = New-Object ""$ns.Actions.ConfigureDelegatedAuthentication""; $a.AuthenticationSiteSummary = $summary
$a.SaveChanges(); $a.IsModified = $true; $a.Enabled = $true; $a.SaveChanges()
""$($ext.GetStatusMessages().Count)""
$summary.Protocols.Add((Protocol 'eb6311c8-3627-4df4-9b22-df66ebbbb492' $true)); $ext.AuthenticationSiteSummary = $summary
$ext.GetStatusMessages() | ForEach-Object { ""$($_.StatusType) $($_.Text.Substring(0, 30))"" }
$f.Runner.Seen
");
            Assert.Equal(new[]
            {
                "1 /Citrix/A True g1,g2",
                "2 /Citrix/B False g3",
                "read True /Citrix/Auth",
                "none True",
                "0",
                "Warning No access gateways have been a",
                "Get-DSGallaVikAuthenticationSummaries",
                "Get-DSGallaVikDataModel -SiteID \"1\" -VirtualPath \"/Citrix/Auth\"",
                "Get-DSGallaVikDataModel -SiteID \"1\" -VirtualPath \"/Citrix/Auth\"",
                "Update-DSGallaVikPasswordRequired -SiteId \"1\" -VirtualPath \"/Citrix/Auth\" -PasswordRequired \"True\"",
            }, lines);
        }
        // The password validation action offers the methods of the loaded console extensions (the XML service one
        // here) and saves the chosen one for the site and its stores once the change is confirmed.
        [Fact]
        public void PasswordValidationActionSavesTheChosenMethod()
        {
            var lines = Run(@"
foreach ($n in 'Obrotro.DeliveryServices.Admin.Stores.Model', 'Obrotro.DeliveryServices.Admin.Wing.Model', 'Obrotro.DeliveryServices.Admin.Wing.PowerShell',
    'Obrotro.DeliveryServices.Admin.Authentication.PasswordValidation.Extension', 'Obrotro.DeliveryServices.Admin.Authentication.PasswordValidation.XmlService') {
    Add-Type -Path (Join-Path $env:BUILT ($n + '.dll')) }
$IoC::RegisterType[Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces.IPowerShellModuleProvider, Obrotro.DeliveryServices.Admin.Wing.PowerShell.FarmsPowerShellModule]('FarmsModule')
[Obrotro.DeliveryServices.Admin.Authentication.PasswordValidation.XmlService.XmlServiceConsoleExtension]::new().InitializeExtension()
$store = [Obrotro.DeliveryServices.Admin.Stores.Model.StoreSiteSummary]::new()
$store.IISSiteDetails = [Obrotro.DeliveryServices.Admin.Utils.IIS.IISSiteDetails]@{ Id = 1; VirtualPath = '/Citrix/Store' }
$a = [Obrotro.DeliveryServices.Admin.Authentication.PasswordValidation.Extension.PasswordValidationAction]::new()
$a.AuthenticationSiteSummary = $summary; $a.StoresUsingAuth = [System.Collections.Generic.List[Obrotro.DeliveryServices.Admin.Stores.Model.StoreSiteSummary]]@($store)
$a.Methods | ForEach-Object { ""$($_.Name) $($_.IisSiteDetails.VirtualPath)"" }
$a.SelectedMethod = $a.Methods[0]; $a.IsModified = $true; $a.SaveChanges()
$a.Enabled = $true; $a.SaveChanges(); ""$($a.IsModified)""
$f.Runner.Seen
");
            Assert.Equal(new[]
            {
                "xmlServiceAuthenticator /Citrix/Auth",
                "False",
                "Set-DSXmlServiceAuthentication -SiteId \"1\" -VirtualPath \"/Citrix/Auth\"",
                "Set-DSXmlServiceAuthentication -SiteId \"1\" -VirtualPath \"/Citrix/Store\"",
            }, lines);
        }
    }

    /// <summary>
    /// The extension's reactions to the console's events, in-process (the gateway objects need WPF's dispatcher,
    /// which Mono has and pwsh lacks); the runner records each command and answers the two reads as the script
    /// module would, through the commands' own result properties (PSObject lives in pwsh only).
    /// </summary>
    [Collection("AdminUtil statics")]
    public class GallaVikEventTests : ICommandRunnerFactory, ICommandRunner, IDisposable
    {
        const string Id = "eb6311c8-3627-4df4-9b22-df66ebbbb492";
        readonly List<string> seen = new List<string>();
        readonly List<DataModel> summaries = new List<DataModel>();
        readonly RecordingAuthenticationBL authentication = new RecordingAuthenticationBL();
        readonly EventAggregator events = new EventAggregator();
        readonly IISSiteDetails site = new IISSiteDetails { Id = 1, VirtualPath = "/Citrix/Auth" };

        public GallaVikEventTests()
        {
            Logger.SetLogger(new NullLogger());
            IoC.SetContainer(new UnityContainer());
            IoC.RegisterInstance<ICommandRunnerFactory>(this);
            IoC.RegisterInstance<IEventAggregator>(events);
            IoC.RegisterInstance<IAuthenticationBL>(authentication);
            new Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.GallaVikExtension().InitializeExtension();
        }

        public void Dispose() { IoC.SetContainer(null); }

        public void RunCommand(IPowerShellCommand command)
        {
            var gateways = command.Parameters.TryGetValue("Gateways", out var g) ? " [" + string.Join(",", ((List<GatewayDTO>)g).Select(x => x.ID)) + "]" : "";
            seen.Add(command.CommandText + " " + (command.Parameters.TryGetValue("VirtualPath", out var path) ? path : "") + gateways + (command.Parameters.TryGetValue("PasswordRequired", out var p) ? " " + p : ""));
            (command as GetGallaVikSummariesCommand)?.Summaries.AddRange(summaries);
            if (command is GetGallaVikDataModelCommand read) read.DataModel = new DataModel { IisSiteDetails = site, PasswordRequired = true };
        }

        static ExtendedGatewayDTO Gateway(string id, LogonType logon) { return new ExtendedGatewayDTO { ID = id, Name = id, Logon = logon }; }

        static DataModel Summary(string path, bool passwordRequired, params string[] ids)
        {
            return new DataModel { IisSiteDetails = new IISSiteDetails { Id = 1, VirtualPath = path }, PasswordRequired = passwordRequired, GatewayIds = ids.ToList() };
        }

        // A change of the gateways service pushes to each site the changed gateways it already uses, and a smart
        // card gateway turns the password requirement off; other services are ignored; a deployment of the
        // protocol (any letter case) pushes the last gateways again, another protocol's does not.
        [Fact]
        public void GatewayChangesReachEachSite()
        {
            summaries.Add(Summary("/Citrix/A", true, "g1", "g2"));
            summaries.Add(Summary("/Citrix/B", true, "g3", "g9"));
            var gateways = new List<ExtendedGatewayDTO> { Gateway("g1", LogonType.SmartCard), Gateway("g3", LogonType.Domain) };
            events.GetEvent<ServiceChangedNotificationEvent>().Publish(new ServiceChangedEventArgs("Stores", gateways));
            events.GetEvent<ServiceChangedNotificationEvent>().Publish(new ServiceChangedEventArgs("Gateways", gateways));
            summaries.RemoveAt(1);
            var deployed = events.GetEvent<DeployedProtocolsChangedEvent>();
            deployed.Publish(new DeployedProtocolsChangedEventArgs { Protocols = new List<AuthenticationProtocol> { new AuthenticationProtocol { FeatureClassId = "other" } } });
            deployed.Publish(new DeployedProtocolsChangedEventArgs { Protocols = new List<AuthenticationProtocol> { new AuthenticationProtocol { FeatureClassId = Id.ToUpperInvariant() } } });
            Assert.Equal(new[]
            {
                "Get-DSGallaVikAuthenticationSummaries ",
                "Update-DSGallaVikGateways /Citrix/A [g1]", "Update-DSGallaVikPasswordRequired /Citrix/A False",
                "Update-DSGallaVikGateways /Citrix/B [g3]",
                "Get-DSGallaVikAuthenticationSummaries ",
                "Update-DSGallaVikGateways /Citrix/A [g1]",
            }, seen);
        }

        // Gateways chosen for a site enable the deployed protocol, go to the site, and a smart card gateway turns its
        // password requirement off; an empty choice removes the site's gateways and leaves the protocol alone.
        [Fact]
        public void ChosenGatewaysConfigureTheSite()
        {
            var summary = new AuthenticationSiteSummary { IISSiteDetails = site };
            authentication.ProtocolReads.Enqueue(new List<AuthenticationProtocol> { new AuthenticationProtocol { FeatureClassId = Id, ProtocolChoice = "GallaVik" } });
            var chosen = events.GetEvent<GatewaysAssociationChangedEvent>();
            chosen.Publish(new GatewaysAssociationChangedEventArgs { AuthSummary = summary, Gateways = new List<ExtendedGatewayDTO> { Gateway("g1", LogonType.SmartCard) } });
            chosen.Publish(new GatewaysAssociationChangedEventArgs { AuthSummary = summary, Gateways = new List<ExtendedGatewayDTO>() });
            Assert.Equal("GallaVik True", string.Join(",", authentication.EnabledUpdates.Single().Item2) + " " + authentication.EnabledUpdates.Single().Item3);
            Assert.Equal(new[]
            {
                "Update-DSGallaVikGateways /Citrix/Auth [g1]", "Get-DSGallaVikDataModel /Citrix/Auth", "Update-DSGallaVikPasswordRequired /Citrix/Auth False",
                "Update-DSGallaVikGateways /Citrix/Auth []",
            }, seen);
        }

        string ICommandRunnerFactory.Folder { get; set; }
        bool ICommandRunnerFactory.IsUsableProcessExecutionPolicy => true;
        bool ICommandRunnerFactory.CanVerifySigningBlock => true;
        bool ICommandRunnerFactory.CheckPowerShellUsability() => true;
        bool ICommandRunnerFactory.CheckPowerShellUsability(string psPath) => true;
        ICommandRunner ICommandRunnerFactory.Create() => this;
        ICommandRunner ICommandRunnerFactory.Create(bool forceNewRunspace) => this;
        void ICommandRunnerFactory.RegisterModule(IPowerShellModuleProvider module) { }
        void ICommandRunnerFactory.RegisterSnapin(string snapinName) { }
    }
}
