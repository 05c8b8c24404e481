using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Framework.Tests.StoreFrontSubscriptionsStore
{
    /// <summary>The subscriptions store module's cmdlets (091), run in pwsh on the built assembly.</summary>
    public class StoreFrontSubscriptionsStoreCmdletsTests
    {
        // Runs the script after importing the module, with the platform registry on a file-based framework.
        private static string RunInPwsh(string script)
        {
            var built = AppDomain.CurrentDomain.BaseDirectory;
            var dir = new DirectoryInfo(built);
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            var folder = Path.Combine(Path.GetTempPath(), "sfs-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var start = new ProcessStartInfo(Path.Combine(dir.FullName, ".tools", "pwsh"),
                "-NoProfile -NonInteractive -OutputFormat Text -Command \"Import-Module '" + Path.Combine(built, "Obrotro.StoreFront.SubscriptionsStore.dll") + "'; " +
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

        // The module offers its fourteen cmdlets; with no subscriptions store deployed they read the
        // framework and report the missing feature, and a schedule change asks before it saves.
        [Fact]
        public void CmdletsReadTheFrameworkAndReportWhatIsMissing()
        {
            var output = RunInPwsh(
                "'count ' + (Get-Command -Module Obrotro.StoreFront.SubscriptionsStore).Count; " +
                "Get-STFSubscriptionStoreService; Get-STFSubscriptionSynchronizationSchedule; Clear-STFSubscriptionSynchronizationSource -Confirm:$false; " +
                "Add-STFSubscriptionSynchronizationSchedule -RecurringStartTime 06:00 -RecurringInterval 60 -WhatIf; " +
                "$Error | % { $_.FullyQualifiedErrorId + ' ' + $_.CategoryInfo.Category + ' ' + $_.Exception.Message }; 'went on'");

            Assert.Contains("count 14", output);
            Assert.Contains("GetSubscriptionStoreService ObjectNotFound Subscription Store Service not found", output);
            Assert.Contains("GetSubscriptionSynchronizationSchedule NotSpecified Unable to find the specified StoreFront feature with Type:", output);
            Assert.Contains("60 minute recurring interval", output);
            Assert.Contains("went on", output);
        }
    }
}
