using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace AdminConsole.Tests.ClusterPowerShell
{
    /// <summary>
    /// The cluster business layer runs its commands through a runner factory in pwsh (PSObject lives there
    /// only); the runner answers each command text as the cluster script module would.
    /// </summary>
    public class ClusterConfigurationBLTests
    {
        const string Setup = @"$b = [AppDomain]::CurrentDomain.BaseDirectory
foreach ($n in 'Microsoft.Practices.Unity', 'Obrotro.DeliveryServices.Admin.Utils', 'Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces',
    'Obrotro.DeliveryServices.ClusterService.Contract', 'Obrotro.DeliveryServices.ConfigurationReplication.Contract', 'Obrotro.DeliveryServices.Framework',
    'Obrotro.DeliveryServices.Admin.Cluster.Model', 'Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Interfaces', 'Obrotro.DeliveryServices.Admin.Cluster.PowerShell') {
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
        $r = $this.Reply[$command.CommandText]
        if ($r -is [scriptblock]) { $r = & $r $command.Parameters }
        $results = [Collection[PSObject]]::new()
        foreach ($o in @($r)) { if ($null -ne $o) { $results.Add([psobject]$o) } }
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
$ns = 'Obrotro.DeliveryServices.Admin.Cluster.PowerShell'
[Obrotro.DeliveryServices.Admin.Utils.IoC]::SetContainer([Microsoft.Practices.Unity.UnityContainer]::new())
[Obrotro.DeliveryServices.Admin.Utils.IoC]::RegisterInstance[Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces.ICommandRunnerFactory]($f)
$bl = New-Object ""$ns.ClusterConfigurationBL"" $f
";

        static string[] Run(string script)
        {
            var built = AppDomain.CurrentDomain.BaseDirectory;
            var dir = new DirectoryInfo(built);
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            var file = Path.Combine(Path.GetTempPath(), "cl-" + Guid.NewGuid().ToString("N") + ".ps1");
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

        // The summary takes each member's state from the replication BL in the container; an unreachable
        // member keeps no state, and the source counts only members that name it and are in sync.
        [Fact]
        public void SummaryWorksOutTheSourceFromEachMembersState()
        {
            var lines = Run(@"
[Obrotro.DeliveryServices.Admin.Utils.IoC]::RegisterType[Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Interfaces.IConfigurationReplicationBL, Obrotro.DeliveryServices.Admin.Cluster.PowerShell.ConfigurationReplicationBL]()
$f.Runner.Reply['Get-DSClusterSummary'] = @(
    [pscustomobject]@{ Hostname = 'a.example.com'; MachineName = 'A'; SyncStatus = 'InSync' },
    [pscustomobject]@{ Hostname = 'b.example.com'; MachineName = 'B'; SyncStatus = 'InSync' },
    [pscustomobject]@{ Hostname = 'c.example.com'; MachineName = 'C'; SyncStatus = 'InSync' })
$f.Runner.Reply['Get-DSClusterMemberConfigurationUpdateState'] = { param($p)
    if ($p['hostName'] -eq 'c.example.com') { throw 'Access is denied' }
    [Obrotro.DeliveryServices.ConfigurationReplication.Contract.ServiceStatus.SynchronisationState]::new($p['hostName'], 'Idle', 100, 'Complete', 'A.example.com',
        [datetime]::Now, [datetime]::Now, '', [guid]::Empty, $null, 100, [datetime]::Now) }
foreach ($m in $bl.GetSummary().Members) { ""$($m.ServerInfo.Hostname) $($m.IsSourceServer) $($m.SyncStatus) $($null -eq $m.SyncState)"" }
$f.Runner.Seen
");
            Assert.Equal(new[]
            {
                "a.example.com True PartiallySynchronized False",
                "b.example.com False InSync False",
                "c.example.com False InSync True",
                "Get-DSClusterSummary",
                "Get-DSClusterMemberConfigurationUpdateState -hostName \"a.example.com\"",
                "Get-DSClusterMemberConfigurationUpdateState -hostName \"b.example.com\"",
                "Get-DSClusterMemberConfigurationUpdateState -hostName \"c.example.com\"",
            }, lines);
        }

        // The join calls pass their arguments and read the service's answers back from the result objects.
        [Fact]
        public void JoinCallsSendTheirArgumentsAndReadTheAnswers()
        {
            var lines = Run(@"
$c = 'Obrotro.DeliveryServices.ClusterService.Contract'
$f.Runner.Reply['Start-DSClusterJoinService'] = [pscustomobject]@{ IsServiceRunning = $true }
$f.Runner.Reply['Get-DSClusterJoinServicePasscode'] = [pscustomobject]@{ Response = [psobject](New-Object ""$c.ClusterPasscodeResponse"" 'ready', 'Success', '1234') }
$f.Runner.Reply['Start-DSClusterMemberJoin'] = [pscustomobject]@{ Response = [psobject](New-Object ""$c.ClusterResponse"" -Property @{ Status = 'JoinOk' }) }
$f.Runner.Reply['Get-DSClusterJoinServiceStatus'] = [pscustomobject]@{ Status = [psobject](New-Object ""$c.ClusterJoinResponse"" 'joined', 'JoinSuccess', 'auth.example.com') }
""running $($bl.StartJoinService())""
$p = $bl.GetLocalPasscode(); ""passcode $($p.Status) $($p.Passcode)""
""join $($bl.InitiateClusterJoin('auth.example.com', '1234').Status)""
$s = $bl.GetLocalJoinServiceStatus(); ""status $($s.Status) $($s.RemoteServer) $($s.StatusMessage)""
$f.Runner.Seen[2]
");
            Assert.Equal(new[]
            {
                "running True",
                "passcode Success 1234",
                "join JoinOk",
                "status JoinSuccess auth.example.com joined",
                "Start-DSClusterMemberJoin -authorizerHostName \"auth.example.com\" -authorizerPasscode \"1234\"",
            }, lines);
        }

        // Unreadable versions count as unknown and never as older; a repeated host fails the read, which
        // then reports no members.
        [Fact]
        public void OlderMembersSkipUnknownVersionsAndAFailedReadGivesNone()
        {
            var lines = Run(@"
$f.Runner.Reply['Get-DSClusterMemberVersions'] = @(
    [pscustomobject]@{ Hostname = 'a'; Version = '3.0.0.0' }, [pscustomobject]@{ Hostname = 'b'; Version = 'bad' },
    [pscustomobject]@{ Hostname = 'c'; Version = '1.5.0.0' })
""older $($bl.GetClusterMembersWithVersionsOlderThan([version]'2.0') -join ',') $($bl.GetClusterMemberVersions()['b'])""
$f.Runner.Reply['Get-DSClusterMemberVersions'] = @([pscustomobject]@{ Hostname = 'a'; Version = '1.0' }, [pscustomobject]@{ Hostname = 'a'; Version = '1.0' })
""failed $($bl.GetClusterMemberVersions().Count) $($bl.GetClusterMembersWithVersionsOlderThan([version]'2.0').Count)""
");
            Assert.Equal(new[] { "older c 0.0.0.0", "failed 0 0" }, lines);
        }
    }
}
