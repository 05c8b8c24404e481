using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Framework.Tests.StoreFrontRoamingCmdlets
{
    /// <summary>The StoreFront roaming module's cmdlets (089), run in pwsh on the built assembly.</summary>
    public class StoreFrontRoamingCmdletsTests
    {
        // Runs the script after importing the module, with the platform registry on a file-based framework.
        private static string RunInPwsh(string script)
        {
            var built = AppDomain.CurrentDomain.BaseDirectory;
            var dir = new DirectoryInfo(built);
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            var folder = Path.Combine(Path.GetTempPath(), "stfr-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var start = new ProcessStartInfo(Path.Combine(dir.FullName, ".tools", "pwsh"),
                "-NoProfile -NonInteractive -OutputFormat Text -Command \"Import-Module '" + Path.Combine(built, "Obrotro.StoreFront.Roaming.dll") + "'; " +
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

        // New gateways and ticket authorities are built in memory; a gateway that doesn't authenticate needs
        // ticket authorities, and a validated authority its secret. With no deployment the roaming service
        // lookup finds nothing (the gateway reader fails on it) and the NetScaler reader reports the missing file.
        [Fact]
        public void CmdletsBuildGatewaysAndReportWhatIsMissing()
        {
            var output = RunInPwsh(
                "$sta = New-STFSecureTicketAuthority -StaUrl https://sta.example.com/scripts/ctxsta.dll; 'sta ' + $sta.StaUrl; " +
                "$gw = New-STFRoamingGateway -Name gw1 -LogonType SmartCard -SmartCardFallbackLogonType Domain -GatewayUrl https://gw.example.com/ -SecureTicketAuthorityObjs $sta -Confirm:$false; " +
                "'gw ' + $gw.Name + ' ' + $gw.Logon + ' ' + $gw.SmartCardFallback; " +
                "New-STFRoamingGateway -Name hdx -LogonType UsedForHDXOnly -GatewayUrl https://hdx.example.com/ -Confirm:$false; " +
                "New-STFSecureTicketAuthority -StaUrl https://sta.example.com/ -StaValidationEnabled $true; " +
                "Get-STFRoamingService; Get-STFRoamingGateway; Read-STFNetScalerConfiguration -Path /nonexistent/ns.zip; " +
                "$Error | % { $_.Exception.Message }; 'went on'");

            Assert.Contains("sta https://sta.example.com/scripts/ctxsta.dll", output);
            Assert.Contains("gw gw1 SmartCard Domain", output);
            Assert.Contains("SecureTicketAuthorityUrls are required for non-authenticating optimal HDX gateways", output);
            Assert.Contains("StaValidationSecret are required for endpoint validation enabled STA", output);
            Assert.DoesNotContain("is not recognized", output);
            Assert.Contains("Sequence contains no elements", output);
            Assert.Contains("The NetScaler configuration could not be read: The NetScaler configuration file was not found.", output);
            Assert.Contains("went on", output);
        }
    }
}
