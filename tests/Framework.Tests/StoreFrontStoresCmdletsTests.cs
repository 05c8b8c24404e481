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
        private static string RunInPwsh(string script)
        {
            var built = AppDomain.CurrentDomain.BaseDirectory;
            var dir = new DirectoryInfo(built);
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            var module = Path.Combine(dir.FullName, "280_ObrotroStoreFrontStores", "bin", "Debug", "net48", "Obrotro.StoreFront.Stores.dll");
            var folder = Path.Combine(Path.GetTempPath(), "stfstores-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var start = new ProcessStartInfo(Path.Combine(dir.FullName, ".tools", "pwsh"),
                "-NoProfile -NonInteractive -OutputFormat Text -Command \"Import-Module '" + module + "'; " +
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
    }
}
