using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Framework.Tests.StoreFrontMultiSiteCmdlets
{
    /// <summary>The StoreFront multi-site cmdlets (090), run in pwsh on the assembly in 090's own bin folder.</summary>
    public class StoreFrontMultiSiteCmdletsTests
    {
        // Runs the script after importing the module, with the platform registry on an empty file-based framework and
        // $s a store service whose Save only counts ($s.Saves). E { ... } prints the first error of a call as
        // "id :: message", and M prints the store's mappings as "name[groups/farm sets]" with the saves.
        private static string RunInPwsh(string script)
        {
            var built = AppDomain.CurrentDomain.BaseDirectory;
            var dir = new DirectoryInfo(built);
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            var module = Path.Combine(dir.FullName, "090_ObrotroStoreFrontStoresMultiSite", "bin", "Debug", "net48", "Obrotro.StoreFront.Stores.MultiSite.dll");
            var folder = Path.Combine(Path.GetTempPath(), "stfmultisite-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "t.ps1"),
                "Import-Module '" + module + "'\n" +
                "Add-Type -Path '" + Path.Combine(built, "Obrotro.DeliveryServices.Framework.FileBased.dll") + "'\n" +
                "$data = New-Object 'Collections.Generic.Dictionary[string,object]'; $data['DirectoryPath'] = '" + folder + "'\n" +
                "$r = New-Object Obrotro.DeliveryServices.Framework.Install.DSRegistry\n" +
                "$r.FrameworkController = New-Object Obrotro.DeliveryServices.Framework.FileBased.FrameworkController $data\n" +
                "$r.Path = New-Object Obrotro.DeliveryServices.Framework.Install.DSPath '" + folder + "'\n" +
                "[Obrotro.DeliveryServices.Framework.Install.DSRegistry]::SetRegistry($r)\n" +
                "iex @'\nclass TestStore : Obrotro.StoreFront.Model.Store.StoreService {\n[int] $Saves = 0\n" +
                "TestStore() : base(1, '/Obrotro/Store', 'Store', [Guid]::Empty) {}\n[void] Save() { $this.Saves++ }\n}\n'@\n" +
                "$s = [TestStore]::new()\n" +
                "function E($b) { $e = & $b 2>&1 | ? { $_ -is [Management.Automation.ErrorRecord] } | select -First 1; " +
                "if (-not $e) { return 'no error' }; $e.FullyQualifiedErrorId + ' :: ' + $e.Exception.Message }\n" +
                "function M { 'maps ' + (($s.UserFarmMappings | % { $_.Name + '[' + (($_.GroupMembers.Keys | sort) -join ',') + '/' + " +
                "(($_.FarmSets | % Name) -join ',') + ']' }) -join ' ') + ' saves ' + $s.Saves }\n" +
                script + "\n");
            var start = new ProcessStartInfo(Path.Combine(dir.FullName, ".tools", "pwsh"),
                "-NoProfile -NonInteractive -OutputFormat Text -File '" + Path.Combine(folder, "t.ps1") + "'")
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

        // New-STFEquivalentFarmset marks farms identical unless told otherwise; New-STFUserFarmMappingGroup gives the
        // all-users or the name/SID table; Add-STFUserFarmMapping merges the tables (first key wins), inserts at an
        // index or appends, saves, and refuses duplicate farm set names unsaved; Get-STFUserFarmMapping and
        // Get-STFEquivalentFarmset filter by name ignoring case.
        [Fact]
        public void NewAddAndGetBuildAndReadTheStoreMappings()
        {
            var output = RunInPwsh(
                "'loaded ' + (Get-Command -Module Obrotro.StoreFront.Stores.MultiSite).Count\n" +
                "$eu = New-STFEquivalentFarmset EU1 EUUsers XA1,XA2 -BackupFarms XB -LoadBalanceMode Failover\n" +
                "$us = New-STFEquivalentFarmset US1 US XA3 -LoadBalanceMode LoadBalanced -FarmsAreIdentical $false\n" +
                "'sets ' + $eu.FarmsAreIdentical + ' ' + ($eu.PrimaryFarms -join ',') + ' ' + ($eu.BackupFarms -join ',') + ' ' + $eu.LoadBalanceMode + ' ' + $us.FarmsAreIdentical\n" +
                "$g = New-STFUserFarmMappingGroup -GroupName EUGroup -AccountSid S-1-5-21-1\n" +
                "Add-STFUserFarmMapping -StoreService $s -Name EUUsers -GroupMembers $g, @{ EUGroup = 'other'; b = 'S-2' } -EquivalentFarmSet $eu\n" +
                "Add-STFUserFarmMapping $s All (New-STFUserFarmMappingGroup -AllUsers) $us, $eu -IndexNumber 0 -PassThru | % { 'passthru ' + $_.Name }\n" +
                "M; 'merged ' + $s.UserFarmMappings[1].GroupMembers['EUGroup']\n" +
                "E { Add-STFUserFarmMapping -StoreService $s -Name Bad -GroupMembers @{a='b'} -EquivalentFarmSet $eu, $eu }; M\n" +
                "'get ' + ((Get-STFUserFarmMapping $s) | % Name) + ' / ' + (Get-STFUserFarmMapping $s -Name euusers).Name + ' / ' + @(Get-STFUserFarmMapping $s -Name none).Count\n" +
                "'farmsets ' + ((Get-STFUserFarmMapping $s all | Get-STFEquivalentFarmset) | % Name) + ' / ' + (Get-STFUserFarmMapping $s all | Get-STFEquivalentFarmset -Name eu1).Name");

            Assert.Contains("loaded 8", output);
            Assert.Contains("sets True XA1,XA2 XB Failover False", output);
            Assert.Contains("passthru All\npassthru EUUsers\nmaps All[everyone/US1,EU1] EUUsers[EUGroup,b/EU1] saves 2\nmerged S-1-5-21-1", output.Replace("\r", ""));
            Assert.Contains("NewStoreUserFarmMapping :: The EquivalentFarmSet contains duplicate EquivalentFarmSet names\nmaps All[everyone/US1,EU1] EUUsers[EUGroup,b/EU1] saves 2", output.Replace("\r", ""));
            Assert.Contains("get All EUUsers / EUUsers / 0", output);
            Assert.Contains("farmsets US1 EU1 / EU1", output);
        }

        // Set-STFUserFarmMapping refuses a mapping without group members and duplicate farm set names, unsaved; it
        // replaces a mapping of the same name (any case) in place, or moves it to an index counted without it, or
        // appends a new one, replacing group members and farm sets as given. Remove-STFUserFarmMapping goes by name
        // (any case) or object, and Clear-STFUserFarmMappings empties the list; each saves.
        [Fact]
        public void SetRemoveAndClearChangeTheMappingsAsTheRulesSay()
        {
            var output = RunInPwsh(
                "$eu = New-STFEquivalentFarmset EU1 EU XA1 -LoadBalanceMode Failover; $us = New-STFEquivalentFarmset US1 US XA2 -LoadBalanceMode Failover\n" +
                "foreach ($n in 'A','B','C') { Add-STFUserFarmMapping -StoreService $s -Name $n -GroupMembers @{ \"g$n\" = 'S' } -EquivalentFarmSet $eu }\n" +
                "function U($n, $g) { $m = New-Object Obrotro.StoreFront.Model.Store.UserFarmMapping; $m.Name = $n; if ($g) { $m.AddGroupMember($g, 'S') }; $m }\n" +
                "$mb = U b; E { Set-STFUserFarmMapping -StoreService $s -UserFarmMapping $mb }\n" +
                "E { Set-STFUserFarmMapping -StoreService $s -UserFarmMapping $mb -GroupMembers @{x='y'} -EquivalentFarmSet $us, $us }; M\n" +
                "Set-STFUserFarmMapping $s $mb @{x='1'}, @{x='2'; y='3'} $us -PassThru | % { 'passthru ' + $_.Name }; M\n" +
                "$a = U a z; Set-STFUserFarmMapping -StoreService $s -UserFarmMapping $a -IndexNumber 2; M\n" +
                "Set-STFUserFarmMapping -StoreService $s -UserFarmMapping $a -GroupMembers @{q='S'} -IndexNumber 7\n" +
                "Set-STFUserFarmMapping -StoreService $s -UserFarmMapping (U D w); M\n" +
                "Remove-STFUserFarmMapping -StoreService $s -Name c -Confirm:$false; Remove-STFUserFarmMapping -StoreService $s -UserFarmMapping $mb -Confirm:$false; M\n" +
                "Clear-STFUserFarmMappings $s -Confirm:$false; M");

            var lines = output.Replace("\r", "");
            Assert.Contains("SetUserFarmMapping :: A UserFarmMapping requires at least one GroupMember\n" +
                "System.Exception,Obrotro.StoreFront.Stores.MultiSite.Cmdlets.SetUserFarmMapping :: The EquivalentFarmSets contains duplicate EquivalentFarmSet names\n" +
                "maps A[gA/EU1] B[gB/EU1] C[gC/EU1] saves 3\n", lines);
            Assert.Contains("passthru b\nmaps A[gA/EU1] b[x,y/US1] C[gC/EU1] saves 4\n", lines);
            Assert.Contains("maps b[x,y/US1] C[gC/EU1] a[z/] saves 5\n", lines);
            Assert.Contains("maps b[x,y/US1] C[gC/EU1] a[q/] D[w/] saves 7\n", lines);
            Assert.Contains("maps a[q/] D[w/] saves 9\nmaps  saves 10", lines);
        }
    }
}
