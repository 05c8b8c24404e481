using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Framework.Tests.StoreFrontSubscriptionsStore
{
    /// <summary>The DSStoreSubscriptions cmdlets (069), run in pwsh on the built assembly.</summary>
    public class SubscriptionsManagementCommandsTests
    {
        // Runs the script after importing the cmdlets, with the platform registry on an empty file-based framework.
        private static string RunInPwsh(string script)
        {
            var built = AppDomain.CurrentDomain.BaseDirectory;
            var dir = new DirectoryInfo(built);
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            var folder = Path.Combine(Path.GetTempPath(), "dss-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var start = new ProcessStartInfo(Path.Combine(dir.FullName, ".tools", "pwsh"),
                "-NoProfile -NonInteractive -OutputFormat Text -Command \"Import-Module '" + Path.Combine(built, "Obrotro.DeliveryServices.SubscriptionsManagement.Commands.dll") + "'; " +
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

        // The four cmdlets load; an upgrade gives one status per named store and goes on past each
        // failure: a missing store warns; the second lookup finds no registry (each lookup closes the
        // one set here) and becomes an error. An export by an unknown store name stops before it starts.
        [Fact]
        public void UpgradeReportsEachStoreAndExportStopsOnAnUnknownStore()
        {
            var output = RunInPwsh(
                "'count ' + (Get-Command -Module Obrotro.DeliveryServices.SubscriptionsManagement.Commands).Count; " +
                "Update-DSStoreSubscriptions -StoreNames A,B -WarningVariable w -WarningAction SilentlyContinue | % { $_ } | % { 'status ' + $_.StoreName + ' ' + $_.Status }; " +
                "'warnings ' + $w.Count; " +
                "'errors ' + $Error.Count; [Obrotro.DeliveryServices.Framework.Install.DSRegistry]::SetRegistry($r); " +
                "try { Export-DSStoreSubscriptions -StoreName A -FilePath x.txt -ErrorAction Stop } catch { 'export ' + $_.Exception.GetType().Name }");

            Assert.Contains("count 4", output);
            Assert.Contains("status A CouldNotFindStore", output);
            Assert.Contains("status B Failure", output);
            Assert.Contains("warnings 1", output);
            Assert.Contains("errors 1", output);
            Assert.Contains("export StoreNotFoundException", output);
        }
    }
}
