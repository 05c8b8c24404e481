using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Framework.Tests.StoreFrontCmdlets
{
    /// <summary>The StoreFront module's cmdlets (254), run in pwsh on the built assembly.</summary>
    public class StoreFrontCmdletsTests
    {
        // Runs the script after importing the module, with the platform registry on a file-based framework.
        private static string RunInPwsh(string script)
        {
            var built = AppDomain.CurrentDomain.BaseDirectory;
            var dir = new DirectoryInfo(built);
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            var folder = Path.Combine(Path.GetTempPath(), "stf-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var start = new ProcessStartInfo(Path.Combine(dir.FullName, ".tools", "pwsh"),
                "-NoProfile -NonInteractive -OutputFormat Text -Command \"Import-Module '" + Path.Combine(built, "Obrotro.StoreFront.dll") + "'; " +
                "Add-Type -Path '" + Path.Combine(built, "Obrotro.DeliveryServices.Framework.FileBased.dll") + "'; " +
                "$data = New-Object 'Collections.Generic.Dictionary[string,object]'; $data['DirectoryPath'] = '" + folder + "'; " +
                "$r = New-Object Obrotro.DeliveryServices.Framework.Install.DSRegistry; " +
                "$r.FrameworkController = New-Object Obrotro.DeliveryServices.Framework.FileBased.FrameworkController $data; " +
                "$r.Path = New-Object Obrotro.DeliveryServices.Framework.Install.DSPath '" + folder + "'; " +
                "[Obrotro.DeliveryServices.Framework.Install.DSRegistry]::SetRegistry($r); " + script + "\"")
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
                // pwsh writes its log folder under a name with backslashes, which Mono's MONO_IOMAP can't remove.
                Process.Start("rm", "-rf '" + folder + "'").WaitForExit();
            }
        }

        // With no deployment the cmdlets read the framework and report what is missing: the services'
        // readers look for their own feature types, and a diagnostics change runs the framework's
        // trace cmdlet in a new runspace, which needs its snap-in (absent from pwsh).
        [Fact]
        public void CmdletsReadTheFrameworkAndReportWhatIsMissing()
        {
            var output = RunInPwsh(
                "Get-STFDeployment 3>&1; Get-STFDomainService; Get-STFServiceMonitor; Get-STFPeerResolutionService; " +
                "Set-STFDiagnostics -All -TraceLevel Verbose -Confirm:$false; $Error | % { $_.FullyQualifiedErrorId + ' ' + $_.Exception.Message }; 'went on'");

            Assert.Contains("No deployment exists.", output);
            Assert.Contains("GetDomainService The domain service was not found: Unable to find the specified StoreFront feature with Type: 88e61a71-f70a-47b7-85c5-f6ca6f108410", output);
            Assert.Contains("GetServiceMonitor Unable to find the specified StoreFront feature with Type: 1d0e3648-af99-489b-b728-8447cba70bee", output);
            Assert.Contains("GetPeerResolutionService ", output);
            Assert.Contains("030de786-4c97-4dd1-a03a-dcef2bb58e8c", output);
            Assert.Contains("SetDiagnostics The command failed: The term 'Add-PSSnapin'", output);
            Assert.Contains("went on", output);
        }

        // The wait, stop and remove cmdlets stop waiting on the states the services end in: the join
        // service's completed, failed and refused states, the replication service's complete, errored
        // and faulted ones.
        [Fact]
        public void JoinAndReplicationWaitsEndOnTheServicesFinalStates()
        {
            var output = RunInPwsh(
                "$f = [Reflection.BindingFlags]'NonPublic,Static'; " +
                "function Final($type, $states) { $m = $type.GetMethod('IsCompleteState', $f); ($states | % { $m.Invoke($null, @([Enum]::Parse($m.GetParameters()[0].ParameterType, $_))) }) -join ',' }; " +
                "'join ' + (Final ([Obrotro.StoreFront.WindowsServices.Cluster.Cmdlets.ServerGroupJoinCmdletBase]) @('Completed','Failed','JoinError','JoinDisallowed','JoinVersionMismatch','JoinProcessing','JoinAuthorizerConfiguring')); " +
                "$states = @('Complete','Errored','Faulted','Idle','InProgress','Configuration'); " +
                "'publish ' + (Final ([Obrotro.StoreFront.WindowsServices.ConfigurationReplication.Cmdlets.ServerGroupConfigurationCmdletBase]) $states); " +
                "'remove ' + (Final ([Obrotro.StoreFront.ServerGroup.Cmdlets.RemoveServerGroupMember]) $states)");

            Assert.Contains("join True,True,True,True,True,False,False", output);
            Assert.Contains("publish True,True,True,False,False,False", output);
            Assert.Contains("remove True,True,True,False,False,False", output);
        }
    }
}
