using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace AdminConsole.Tests.UtilsPowerShellInterfaces
{
    /// <summary>Reads a site from a script's output object through IISUtils in pwsh, on the built assembly.</summary>
    public class IISUtilsTests
    {
        static string Pwsh(string commands)
        {
            var built = AppDomain.CurrentDomain.BaseDirectory;
            var dir = new DirectoryInfo(built);
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            var start = new ProcessStartInfo(Path.Combine(dir.FullName, ".tools", "pwsh"),
                "-NoProfile -NonInteractive -Command \"Import-Module '" +
                Path.Combine(built, "Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces.dll") + "'; " + commands + "\"")
            { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true };
            using (var pwsh = Process.Start(start))
            {
                var error = pwsh.StandardError.ReadToEndAsync();
                var output = pwsh.StandardOutput.ReadToEnd();
                Assert.True(pwsh.WaitForExit(120000));
                Assert.True(pwsh.ExitCode == 0 && error.Result == "", error.Result);
                return output.Trim();
            }
        }

        [Fact]
        public void TheScriptsSiteIdBecomesTheSitesId()
        {
            Assert.Equal("Default (Id: 3, VirtualPath: /Obrotro/Store) Web Site",
                Pwsh("$d = [Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces.IISUtils]::GetIISSiteDetails(" +
                     "[pscustomobject]@{ FriendlyName = 'Default'; Id = 9; SiteId = '3'; SiteName = 'Web Site'; VirtualPath = '/Obrotro/Store' }); " +
                     "$d.ToString() + ' ' + $d.SiteName"));
        }
    }
}
