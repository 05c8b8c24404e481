using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Framework.Tests.StoreFrontStoresCmdlets
{
    /// <summary>The StoreFront Stores cmdlets (280), run in pwsh on the assembly in 280's own bin folder.</summary>
    public class StoreFrontStoresCmdletsTests
    {
        // Runs the script after importing the module, with the platform registry on an empty file-based framework.
        // With a store, $s is a store service whose Save only counts ($s.Saves), and E { ... } prints the first error
        // of a call as "id :: message | inner message".
        private static string RunInPwsh(string script, bool withStore = false)
        {
            var built = AppDomain.CurrentDomain.BaseDirectory;
            var dir = new DirectoryInfo(built);
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            var module = Path.Combine(dir.FullName, "280_ObrotroStoreFrontStores", "bin", "Debug", "net48", "Obrotro.StoreFront.Stores.dll");
            var folder = Path.Combine(Path.GetTempPath(), "stfstores-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "t.ps1"),
                "Import-Module '" + module + "'\n" +
                "Add-Type -Path '" + Path.Combine(built, "Obrotro.DeliveryServices.Framework.FileBased.dll") + "'\n" +
                "$data = New-Object 'Collections.Generic.Dictionary[string,object]'; $data['DirectoryPath'] = '" + folder + "'\n" +
                "$r = New-Object Obrotro.DeliveryServices.Framework.Install.DSRegistry\n" +
                "$r.FrameworkController = New-Object Obrotro.DeliveryServices.Framework.FileBased.FrameworkController $data\n" +
                "$r.Path = New-Object Obrotro.DeliveryServices.Framework.Install.DSPath '" + folder + "'\n" +
                "[Obrotro.DeliveryServices.Framework.Install.DSRegistry]::SetRegistry($r)\n" +
                (withStore
                    ? "iex @'\nclass TestStore : Obrotro.StoreFront.Model.Store.StoreService {\n[int] $Saves = 0\n" +
                      "TestStore() : base(1, '/Obrotro/Store', 'Store', [Guid]::Empty) {}\n[void] Save() { $this.Saves++ }\n}\n'@\n" +
                      "$s = [TestStore]::new()\n" +
                      "function E($b) { $e = & $b 2>&1 | ? { $_ -is [Management.Automation.ErrorRecord] } | select -First 1; " +
                      "if (-not $e) { return 'no error' }; $m = $e.Exception.Message; " +
                      "if ($e.Exception.InnerException) { $m += ' | ' + $e.Exception.InnerException.Message }; $e.FullyQualifiedErrorId + ' :: ' + $m }\n"
                    : "") +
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

        // The STF cmdlets load; with no deployment the store search finds nothing and raises no error; and
        // adding a store with a farm type but no servers is refused as a non-terminating error before IIS.
        [Fact]
        public void CmdletsLoadFindNoStoreAndAddRefusesFarmWithoutServers()
        {
            var output = RunInPwsh(
                "$names = Get-Command -Module Obrotro.StoreFront.Stores | % Name; " +
                "'loaded ' + (@('Get-STFStoreService','Add-STFStoreService','Set-STFStoreService','Remove-STFStoreService','Get-STFStoreFarm') | ? { $names -contains $_ }).Count; " +
                "'found ' + @(Get-STFStoreService).Count + ' errors ' + $Error.Count; " +
                "$e = Add-STFStoreService /Obrotro/Store -Anonymous -FarmName Controller -FarmType XenApp -Confirm:$false 2>&1; " +
                "'refused ' + $e.FullyQualifiedErrorId + ' | ' + $e.Exception.InnerException.Message; 'went on'");

            Assert.Contains("loaded 5", output);
            Assert.Contains("found 0 errors 0", output);
            Assert.Contains("refused System.ArgumentException,Obrotro.StoreFront.Stores.Cmdlets.AddStoreService | The \"Servers\" parameter must be supplied for farms of this type.", output);
            Assert.Contains("went on", output);
        }

        private const string Farm = "Obrotro.StoreFront.Stores.Farms.";

        // New and Add refuse the farm type they don't support and a farm without exactly one of Servers and ServiceUrls,
        // before anything is saved; Servers are canonicalised with a warning and unbound values keep the Farm defaults;
        // a farm object is added as a copy; a clash with another farm's server on the same port only warns and saves.
        [Fact]
        public void NewAndAddStoreFarmApplyTheFarmRules()
        {
            var output = RunInPwsh(
                "E { New-STFStoreFarm F -FarmType AppController -ServiceUrls http://u/ }\n" +
                "E { New-STFStoreFarm F -FarmType XenApp }\n" +
                "E { New-STFStoreFarm F -FarmType XenApp -Servers a -ServiceUrls http://u/ }\n" +
                "$f = New-STFStoreFarm F1 XenApp -Servers a,A,b -Port 8080 3>&1 | % { if ($_ -is [Management.Automation.WarningRecord]) { 'warn ' + $_.Message } else { $_ } }\n" +
                "$f[0]; $f = $f[1]; 'new ' + ($f.Servers -join ',') + ' ' + $f.Port + ' ' + $f.SSLRelayPort + ' ' + $f.BypassDuration\n" +
                "E { Add-STFStoreFarm -StoreService $s -FarmName N -FarmType NFuse -ServiceUrls http://u/ -Confirm:$false }\n" +
                "E { Add-STFStoreFarm -StoreService $s -FarmName N -FarmType XenApp -Servers x -ServiceUrls http://u/ -Confirm:$false }\n" +
                "E { Add-STFStoreFarm -StoreService $s -FarmName N -FarmType XenApp -Confirm:$false }\n" +
                "'refused saves ' + $s.Saves + ' farms ' + $s.FarmsConfiguration.Farms.Count\n" +
                "Add-STFStoreFarm -StoreService $s -Farm $f -Confirm:$false\n" +
                "'copy ' + (-not [object]::ReferenceEquals($s.FarmsConfiguration.Farms[0], $f)) + ' ' + ($null -eq $f.ParentService)\n" +
                "Add-STFStoreFarm -StoreService $s -FarmName F2 -FarmType RalveVan -Servers A -Port 8080 -Confirm:$false 3>&1 | % { 'warn ' + $_ }\n" +
                "'added ' + ($s.FarmsConfiguration.Farms | % FarmName) + ' saves ' + $s.Saves", withStore: true);

            Assert.Contains("System.ArgumentException," + Farm + "NewStoreFarm :: Farms of this type are not supported in the current version.", output);
            Assert.Contains("NewStoreFarm :: The \"Servers\" or \"ServiceUrls\" parameter must be supplied for farms of this type.", output);
            Assert.Contains("NewStoreFarm :: Only one of the parmaters \"Servers\" or \"ServiceUrls\" may be supplied for farms of this type.", output);
            Assert.Contains("warn Ignoring duplicate server names: a", output);
            Assert.Contains("new a,b 8080 443 60", output);
            Assert.Contains("System.ArgumentException," + Farm + "AddStoreFarm :: An error occurred while attempting to add one or more to the specified Store.  Farms that have been added are . Farm failed to add is/are N | Farms of this type are not supported in the current version.", output);
            Assert.Contains("AddStoreFarm :: An error occurred while attempting to add one or more to the specified Store.  Farms that have been added are . Farm failed to add is/are N | Only one of the \"Servers\" or \"ServiceUrls\" parameter may be set for farms of this type.", output);
            Assert.Contains("Farm failed to add is/are N | The \"Servers\" or \"ServiceUrls\" parameter must be supplied for farms of this type.", output);
            Assert.Contains("refused saves 0 farms 0", output);
            Assert.Contains("copy True True", output);
            Assert.Contains("warn Farms contain duplicate uses of server a using port 8080", output);
            Assert.Contains("added F1 F2 saves 2", output);
        }

        // Set refuses a change without Servers, an unknown farm (ObjectNotFound) and the cloud-only Product while its
        // toggle is off, changing nothing; a valid set replaces only the given values; a farm with no store only warns;
        // Remove skips unknown names and removes the named farm.
        [Fact]
        public void SetAndRemoveStoreFarmChangeOnlyWhatTheRulesAllow()
        {
            var output = RunInPwsh(
                "$s.FarmsConfiguration.Farms.Add((New-STFStoreFarm F1 XenApp -Servers a)); $s.FarmsConfiguration.Farms.Add((New-STFStoreFarm F2 RalveVan -Servers b))\n" +
                "E { Set-STFStoreFarm -StoreService $s -FarmName f2 -Port 81 -Confirm:$false }\n" +
                "Set-STFStoreFarm -StoreService $s -FarmName nope -Servers z -Confirm:$false 2>&1 | % { 'missing ' + $_.CategoryInfo.Category }\n" +
                "E { Set-STFStoreFarm -StoreService $s -FarmName f2 -Servers z -Product p -Confirm:$false }\n" +
                "'unchanged ' + $s.FarmsConfiguration.Farms[1].Port + ' ' + ($s.FarmsConfiguration.Farms[1].Servers -join ',') + ' saves ' + $s.Saves\n" +
                "Set-STFStoreFarm -StoreService $s -FarmName f2 -Servers z,y -Port 81 -Confirm:$false\n" +
                "$g = $s.FarmsConfiguration.Farms[1]; 'set ' + ($g.Servers -join ',') + ' ' + $g.Port + ' ' + $g.FarmType + ' ' + $g.BypassDuration + ' saves ' + $s.Saves\n" +
                "Set-STFStoreFarm (New-STFStoreFarm O XenApp -Servers o) -Servers p -Confirm:$false 3>&1 | % { 'warn ' + $_ }\n" +
                "Remove-STFStoreFarm -FarmName nope,F2 -StoreService $s -Confirm:$false\n" +
                "'left ' + ($s.FarmsConfiguration.Farms | % FarmName) + ' saves ' + $s.Saves", withStore: true);

            Assert.Contains("System.ArgumentException," + Farm + "SetStoreFarm :: There was a problem attempting to set store farm configuration.", output);
            Assert.Contains("missing ObjectNotFound", output);
            Assert.Contains("System.Exception," + Farm + "SetStoreFarm :: There was a problem", output);
            Assert.Contains("unchanged 80 b saves 0", output);
            Assert.Contains("set z,y 81 RalveVan 60 saves 1", output);
            Assert.Contains("warn Using the Set-STFStoreFarm command, a new (orphaned) unadvertised farm", output);
            Assert.Contains("left F1 saves 2", output);
        }

        // PNA: a password change needs the Prompt logon; the logon method is refused while PNA is off, sets Kerberos
        // only for the pass-through logons and saves only on a change; smart access trusts are revoked by thumbprint
        // (any case, with every trust of that certificate) or by server name (that trust and its certificate).
        [Fact]
        public void PnaLogonMethodAndSmartAccessTrustsFollowThePnaRules()
        {
            var output = RunInPwsh(
                "E { Enable-STFStorePna $s -AllowUserPasswordChange -LogonMethod SSON -Confirm:$false }\n" +
                "$pm = [Obrotro.StoreFront.Stores.Pna.PnaManagement]::new($null)\n" +
                "try { $pm.UpdatePnaLogonMethod($s, 'SSON') } catch { 'refused ' + $_.Exception.InnerException.Message + ' saves ' + $s.Saves }\n" +
                "$s.PNA.IsEnabled = $true\n" +
                "foreach ($m in 'SSON','Smartcard_SSON','Smartcard_Prompt','Prompt','Prompt') { $pm.UpdatePnaLogonMethod($s, $m); $m + ' kerberos ' + $s.PNA.KerberosEnabled + ' saves ' + $s.Saves }\n" +
                "$pm.TrustSmartAccessCertificate($s, 'AB12', 'gw1'); $pm.TrustSmartAccessCertificate($s, 'CD34', 'gw2'); $pm.TrustSmartAccessCertificate($s, 'AB12', 'gw3')\n" +
                "function Left { ' trusts ' + (($s.PNA.AccessConditionsTrustSettings.AccessConditionsTrusts | % ServerName) -join ',') + ' certs ' + (($s.Certificates | % Thumbprint) -join ',') }\n" +
                "'by thumbprint ' + $pm.RevokeTrustSmartAccessCertificate($s, 'ab12', $null) + (Left)\n" +
                "'by server ' + $pm.RevokeTrustSmartAccessCertificate($s, $null, 'GW2') + (Left)\n" +
                "'none ' + ($null -eq $pm.RevokeTrustSmartAccessCertificate($s, 'zz', $null))", withStore: true);

            Assert.Contains("EnableStorePna :: Problem enabling PNAgent.  No changes will be made. | AllowUserPasswordChange is only compatible with LogonMethod Prompt authentication", output);
            Assert.Contains("refused PNA is not enabled for the Store service saves 0", output);
            Assert.Contains("SSON kerberos True saves 1", output);
            Assert.Contains("Smartcard_SSON kerberos True saves 2", output);
            Assert.Contains("Smartcard_Prompt kerberos False saves 3", output);
            Assert.Contains("Prompt kerberos False saves 4\nPrompt kerberos False saves 4", output.Replace("\r", ""));
            Assert.Contains("by thumbprint AB12 trusts gw2,gw3 certs CD34,AB12", output);
            Assert.Contains("by server CD34 trusts gw3 certs AB12", output);
            Assert.Contains("none True", output);
        }

        // Optimal launch gateway: farms or zones are required, the gateway must be HDX routing capable, and every farm
        // name must be one of the store's. The gateway service is validated before it
        // is saved: enabled without its URLs is refused unsaved, and saved once complete.
        [Fact]
        public void GatewayRegistrationAndGatewayServiceAreCheckedBeforeSaving()
        {
            var output = RunInPwsh(
                "$s.FarmsConfiguration.Farms.Add((New-STFStoreFarm F1 XenApp -Servers a))\n" +
                "$gw = New-Object Obrotro.StoreFront.Model.Roaming.RoamingGateway 'gw'; $gw.Name = 'gw'; $gw.Location = [Uri]'https://gw.example/'\n" +
                "E { Register-STFStoreOptimalLaunchGateway -Gateway $gw -StoreService $s -Confirm:$false }\n" +
                "E { Register-STFStoreOptimalLaunchGateway -Gateway $gw -StoreService $s -FarmName F1 -Confirm:$false }\n" +
                "$gw.SecureTicketAuthorityUrls.Add((New-Object Obrotro.StoreFront.Model.Roaming.SecureTicketAuthorityUrl 'STA1','https://sta.example/scripts/ctxsta.dll'))\n" +
                "'unknown farm ' + (E { Register-STFStoreOptimalLaunchGateway -Gateway $gw -StoreService $s -FarmName f1,F9 -Confirm:$false })\n" +
                "E { Set-STFStoreGatewayService -StoreService $s -Enabled $true -ServiceName svc -PrivateKey k }\n" +
                "'after refusals saves ' + $s.Saves\n" +
                "E { Set-STFStoreGatewayService -StoreService $s -GetGatewayServiceUrl https://g/ -SecureTicketAuthorityUrl https://sta/ -CustomerId c }\n" +
                "'saved ' + $s.Saves + ' ' + $s.GatewayService.Enabled + ' ' + $s.GatewayService.ServiceName", withStore: true);

            const string refused = "RegisterStoreOptimalLaunchGateway :: An error occurred while attempting to register the Gateway with the Store.  No changes were made.";
            Assert.Contains("System.Management.Automation.ParameterBindingException,Obrotro.StoreFront.Stores.Roaming.Cmdlets." + refused, output);
            Assert.Contains("System.Exception,Obrotro.StoreFront.Stores.Roaming.Cmdlets." + refused, output);
            Assert.Contains("unknown farm System.Exception,Obrotro.StoreFront.Stores.Roaming.Cmdlets." + refused, output);
            Assert.Contains("System.Configuration.ConfigurationErrorsException,Obrotro.StoreFront.Stores.NGCS.SetStoreGatewayServiceSettings :: There was a problem attempting to set store configuration.  No changes were made. | No GetGateway Service URL specified", output);
            Assert.Contains("after refusals saves 0", output);
            Assert.Contains("saved 1 True svc", output);
        }

        // Subscriptions database: DocumentDb storage is refused on premises and SQL storage is refused without the
        // subscription store service (not found), both before the store changes; Get reports local storage for any non-SQL factory.
        [Fact]
        public void SubscriptionsDatabaseIsRefusedBeforeTheStoreChanges()
        {
            var output = RunInPwsh(
                "$s.Subscription.FactoryName = 'subscriptionsStoreFactoryFactory'\n" +
                "E { Set-STFStoreSubscriptionsDatabase -StoreService $s -UseDocumentDbStorage }\n" +
                "E { Set-STFStoreSubscriptionsDatabase -StoreService $s -ConnectionString 'Server=x;Database=y' }\n" +
                "'kept ' + $s.Subscription.FactoryName + ' saves ' + $s.Saves\n" +
                "'local ' + (Get-STFStoreSubscriptionsDatabase $s).UseLocalStorage\n" +
                "$s.Subscription.FactoryName = 'adoSubscriptionsFactoryFactory'; 'sql local ' + (Get-STFStoreSubscriptionsDatabase $s).UseLocalStorage", withStore: true);

            const string refused = "Obrotro.StoreFront.Stores.Cmdlets.SetStoreSubscriptionsDatabase :: There was a problem attempting to set store configuration.  No changes were made. | ";
            Assert.Contains("System.Exception," + refused + "Cloud Deployment Parameter Set Specified", output);
            Assert.Contains("FeatureInstanceNotFoundException," + refused + "Unable to find the specified StoreFront feature", output);
            Assert.Contains("kept subscriptionsStoreFactoryFactory saves 0", output);
            Assert.Contains("local True", output);
            Assert.Contains("sql local False", output);
        }
    }
}
