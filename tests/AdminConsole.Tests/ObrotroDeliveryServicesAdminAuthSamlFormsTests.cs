using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace AdminConsole.Tests.SamlForms
{
    /// <summary>
    /// The SAML extension reads the site's authentication service through the authentication BL, which runs its
    /// commands through the runner factory, in pwsh (PSObject lives there only); the runner records each command.
    /// The dialogs and their view models are WPF and don't run here.
    /// </summary>
    public class SamlFormsExtensionTests
    {
        const string Setup = @"
foreach ($n in 'Microsoft.Practices.Unity', 'Microsoft.Practices.Composite', 'Obrotro.DeliveryServices.Framework', 'Obrotro.DeliveryServices.Admin.Utils',
    'Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces', 'Obrotro.DeliveryServices.Admin.Authentication.Model',
    'Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Interfaces', 'Obrotro.DeliveryServices.Admin.Authentication.PowerShell',
    'Obrotro.DeliveryServices.Admin.Authentication.Extensions.SamlForms') {
    Add-Type -Path (Join-Path $env:BUILT ($n + '.dll')) }
Invoke-Expression @'
using namespace Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces
using namespace System.Collections.ObjectModel
using namespace System.Management.Automation
class Runner : ICommandRunner {
    [System.Collections.Generic.List[string]]$Seen = [System.Collections.Generic.List[string]]::new()
    [void] RunCommand([IPowerShellCommand]$command) {
        $this.Seen.Add($command.CommandText + $command.ParametersText)
        $command.SetResult([Collection[PSObject]]::new())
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
$IoC::RegisterInstance[Microsoft.Practices.Composite.Events.IEventAggregator]([Microsoft.Practices.Composite.Events.EventAggregator]::new())
$IoC::RegisterInstance[Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces.ICommandRunnerFactory]($f)
$IoC::RegisterType[Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Interfaces.IAuthenticationBL, Obrotro.DeliveryServices.Admin.Authentication.PowerShell.AuthenticationBL]()
$ns = 'Obrotro.DeliveryServices.Admin.Authentication.Extensions.SamlForms'
";

        static string[] Run(string script)
        {
            var built = AppDomain.CurrentDomain.BaseDirectory;
            var dir = new DirectoryInfo(built);
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            var file = Path.Combine(Path.GetTempPath(), "saml-" + Guid.NewGuid().ToString("N") + ".ps1");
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

        // The extension serves the Authentication service; each view reads the site's authentication service and
        // replaces its two actions; the custom forms notice shows only while SAML (matched by id, any case) is
        // enabled beside a protocol named CustomForms.
        [Fact]
        public void ExtensionOffersTheSiteActionsAndTheCustomFormsNotice()
        {
            var lines = Run(@"
$ext = New-Object ""$ns.SamlFormsExtension""; $ext.InitializeExtension()
""$($ext.ServiceName) $($ext.FeatureClassId) $($null -ne $ext.EventAggregator)""
$summary = [Obrotro.DeliveryServices.Admin.Authentication.Model.AuthenticationSiteSummary]::new()
$summary.IISSiteDetails = [Obrotro.DeliveryServices.Admin.Utils.IIS.IISSiteDetails]@{ Id = 1; VirtualPath = '/Citrix/Auth' }
$null = $ext.CreateAuthenticationContextActions($summary, $null)
$ext.CreateAuthenticationContextActions($summary, $null) | % { ""$($_.Id) $($_.DisplayName)"" }
function Proto($id, $name) { [Obrotro.DeliveryServices.Admin.Authentication.Model.AuthenticationProtocol]@{ FeatureClassId = $id; DisplayName = $name; Enabled = $true } }
$summary.Protocols.Add((Proto '54176b65-16f4-42e0-820d-0a80c0d72fd7' 'SAML')); $ext.AuthenticationSiteSummary = $summary
""alone $($ext.GetStatusMessages().Count)""
$summary.Protocols.Add((Proto 'other' 'CustomForms'))
$ext.GetStatusMessages() | % { ""$($_.StatusType) $($_.Text)"" }
$summary.Protocols[0].Enabled = $false; ""off $($ext.GetStatusMessages().Count)""
$f.Runner.Seen
");
            Assert.Equal(new[]
            {
                "Authentication 54176B65-16F4-42E0-820D-0A80C0D72FD7 True",
                "ShowSamlInfo Identity Provider",
                "ShowExportCerts Service Provider",
                "alone 0",
                "Information SAML authentication is enabled together with custom forms authentication.",
                "off 0",
                "Get-STFAuthenticationService -SiteId \"1\" -VirtualPath \"/Citrix/Auth\"",
                "Get-STFAuthenticationService -SiteId \"1\" -VirtualPath \"/Citrix/Auth\"",
            }, lines);
        }

        // The console names the SAML package's texts through the localizer its package properties name.
        [Fact]
        public void PackageTextsComeFromTheLocalizer()
        {
            var lines = Run(@"
$p = [Obrotro.DeliveryServices.Framework.Install.ZipPackage.PackageInfo]@{ Identifier = [guid]::NewGuid(); FileLocation = [IO.FileInfo]'saml.zip' }
$p.Properties = [System.Collections.Generic.Dictionary[string,string]]::new()
@{ authProtocol = 'true'; authProtocolLocalizer = ""$ns.SamlFormsLocalizer, $ns""; authProtocolDisplayNameKey = 'DisplayName'
    authProtocolUsageInformationKey = 'UsageInformation'; protocolChoice = 'Saml' }.GetEnumerator() | % { $p.Properties[$_.Key] = $_.Value }
$pk = [Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Extensions.PackageInfoExtension]::ToPackage($p)
""$($pk.ProtocolDisplayName) | $($pk.ProtocolDisplayNameWithAccessModifier) | $($pk.UsageInformation)""
");
            Assert.Equal(new[] { "SAML Authentication | SAML Authentication | Users sign in at a SAML identity provider." }, lines);
        }
    }
}
