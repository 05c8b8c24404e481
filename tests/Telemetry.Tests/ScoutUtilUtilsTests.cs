using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using ScoutUtil.Utils;
using ScoutUtil.Utils.DataMasking;
using ScoutUtil.Utils.HealthCheck;
using Xunit;
using ScoutZip = ScoutUtil.Utils.ZipFile.ZipFile;

namespace Telemetry.Tests.ScoutUtilUtils
{
    internal sealed class TempFolder : IDisposable
    {
        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "scoututil-" + Guid.NewGuid().ToString("N"));

        public TempFolder() { Directory.CreateDirectory(Path); }

        public string File(string name, string text)
        {
            var path = System.IO.Path.Combine(Path, name);
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            System.IO.File.WriteAllText(path, text);
            return path;
        }

        public void Dispose()
        {
            if (Directory.Exists(Path)) Directory.Delete(Path, true);
        }
    }

    /// <summary>
    /// The health check command line: parsing, validation with the resource messages, the
    /// defaults handed to the handler, and the handler's run over the machine list.
    /// </summary>
    [Collection("ScoutUtil static state")]
    public class HealthCheckCliTests
    {
        private class RecordingHandler : CliUtil.CliHandler
        {
            public List<KeyValuePair<string, string>> Parameters;
            public override string Execute(List<KeyValuePair<string, string>> parameters)
            {
                Parameters = parameters;
                return string.Empty;
            }
        }

        private static string Run(params string[] args)
        {
            var saved = CliUtil.Handler;
            try
            {
                return CliUtil.ExecuteCommandLine(CliUtil.ParseParametersByName(args, 0));
            }
            finally
            {
                CliUtil.Handler = saved;
            }
        }

        [Fact]
        public void ParsingLowersKeysGivesBareSwitchesOneAndExpandsLicenseServer()
        {
            var parsed = CliUtil.ParseParametersByName(new[] { "-MachineFQDN", "Host.Dom.COM", "-SkipAdminCheck", "-MachineType", "ls" }, 0);

            Assert.Equal(new[]
            {
                new KeyValuePair<string, string>("machinefqdn", "host.dom.com"),
                new KeyValuePair<string, string>("skipadmincheck", "1"),
                new KeyValuePair<string, string>("machinetype", "license server"),
            }, parsed);
            // A stray token that is no switch makes the whole line a help request.
            Assert.True(CliUtil.IsHelpCommand(CliUtil.ParseParametersByName(new[] { "-MachineFQDN", "a.b.com", "oops" }, 0)));
        }

        [Fact]
        public void ValidationStopsAtTheFirstBadParameterWithItsMessage()
        {
            Assert.Equal("Unknown parameter -colour.", Run("-MachineFQDN", "a.b.com", "-Colour", "red"));
            Assert.Equal("The value of -MachineFQDN must be one or more fully qualified domain names, separated by commas.", Run("-MachineFQDN", "host"));
            Assert.Equal("The value of -SkipAdminCheck is not valid.", Run("-MachineFQDN", "a.b.com", "-SkipAdminCheck", "2"));
            Assert.Equal("The parameter -MachineFQDN is required.", Run("-ReportName", "r1"));
        }

        [Fact]
        public void ValidLineReachesTheHandlerWithDefaultsAdded()
        {
            var handler = new RecordingHandler();
            var saved = CliUtil.Handler;
            CliUtil.Handler = handler;
            try
            {
                var started = new List<string>();
                CliUtil.LogAction = started.Add;
                Assert.Equal(string.Empty, CliUtil.ExecuteCommandLine(CliUtil.ParseParametersByName(new[] { "-MachineFQDN", "a.b.com", "-ReportName", "mine" }, 0)));
                Assert.Equal("Starting the health check...", Assert.Single(started));
            }
            finally
            {
                CliUtil.Handler = saved;
                CliUtil.LogAction = null;
            }

            var values = handler.Parameters.ToDictionary(p => p.Key, p => p.Value);
            Assert.Equal("a.b.com", values["machinefqdn"]);
            Assert.Equal("mine", values["reportname"]);
            Assert.Equal("WindowsVDA", values["machinetype"]);
            Assert.Equal("0", values["skipadmincheck"]);
            Assert.True(values.ContainsKey("scriptversion"));
        }

        [Fact]
        public void HandlerRunsEachMachineOnceAndReportsItsFailure()
        {
            HealthCheckUtil.CheckStatusCodeDict.Clear();
            var parameters = CliUtil.ParseParametersByName(new[] { "-MachineFQDN", "one.b.com, ONE.b.com,", "-ReportName", "r", "-ScriptVersion", "2020072907" }, 0);
            parameters.Add(new KeyValuePair<string, string>("machinetype", "WindowsVDA"));

            // Here the check scripts can't run, so the one machine fails and stays at ScriptError.
            var error = new HealthCheckCliHandler().Execute(parameters);

            Assert.StartsWith("The check scripts 2020072907 for WindowsVDA failed on one.b.com:", error);
            Assert.Equal(new[] { "one.b.com" }, HealthCheckUtil.CheckStatusCodeDict.Keys);
            Assert.Equal(HealthCheckConstants.HealthCheckScriptResultCode_ScriptError, HealthCheckUtil.CheckStatusCode);
            HealthCheckUtil.CheckStatusCodeDict.Clear();
        }

        [Fact]
        public void HelpListsTheSwitchesAndExitCodes()
        {
            string help = null;
            CliUtil.LogAction = m => help = m;
            try { CliUtil.Help(); } finally { CliUtil.LogAction = null; }

            Assert.StartsWith("Usage:\r\nHealthCheckCLI.exe -MachineFQDN <FQDN> [-MachineType <TYPE>]", help);
            Assert.Contains("MachineType - The type of the machines: WindowsVDA (default) or StoreFront/DDC/LicenseServer.", help);
            Assert.Contains("2 - The tool failed to run the checks.", help);
        }
    }

    /// <summary>
    /// Masking a bundle from the command line: names found in the manifest, the CSV files and
    /// plain text are replaced in contents and file names, and the results land in the output
    /// directory.
    /// </summary>
    [Collection("ScoutUtil static state")]
    public class DataMaskingTests : IDisposable
    {
        private readonly TempFolder temp = new TempFolder();
        private readonly bool hadDataFolder = Directory.Exists(Global.DataMaskingDataPath);

        public DataMaskingTests()
        {
            Directory.CreateDirectory(Global.DataMaskingDataPath);
            File.Delete(Global.MappingTablePath);
        }

        public void Dispose()
        {
            temp.Dispose();
            if (!hadDataFolder && Directory.Exists(Global.DataMaskingDataPath)) Directory.Delete(Global.DataMaskingDataPath, true);
        }

        private string Bundle()
        {
            var source = Path.Combine(temp.Path, "src");
            temp.File("src/Manifest.xml", "<Manifest><ScoutUser>alice</ScoutUser><Computer Name=\"srv01.corp.local\" /></Manifest>");
            temp.File("src/logs/srv01.log", "srv01 connected from 10.1.2.3 as alice");
            var inner = Path.Combine(temp.Path, "inner");
            temp.File("inner/Sids.csv", "Name,UserSid\r\nx,S-1-5-21-1004336348-1177238915-682003330-512");
            Directory.CreateDirectory(Path.Combine(source, "nested"));
            ZipFile.CreateFromDirectory(inner, Path.Combine(source, "nested", "sites.zip"));
            var zip = Path.Combine(temp.Path, "bundle.zip");
            ZipFile.CreateFromDirectory(source, zip);
            return zip;
        }

        private static string ReadAll(ZipArchive archive, string name)
        {
            using (var reader = new StreamReader(archive.GetEntry(name).Open())) return reader.ReadToEnd();
        }

        [Fact]
        public void MaskWritesTheMaskedBundleAndMappingIntoTheOutputDirectory()
        {
            var output = Path.Combine(temp.Path, "out");
            Directory.CreateDirectory(output);

            Assert.Equal(string.Empty, Worker.Mask(new[] { "Scout.exe", "DataMasking", Bundle(), output }));

            var masked = Path.Combine(output, "bundle_masked.zip");
            Assert.True(File.Exists(Path.Combine(output, "bundle_mapping.json")));
            using (var archive = ZipFile.OpenRead(masked))
            {
                var names = archive.Entries.Select(e => e.FullName.Replace('\\', '/')).ToList();
                Assert.Contains("logs/machine0001.log", names);
                var log = ReadAll(archive, names.First(n => n.EndsWith(".log")));
                Assert.DoesNotContain("srv01", log);
                Assert.DoesNotContain("10.1.2.3", log);
                Assert.DoesNotContain("alice", log);
                Assert.Contains("machine0001", log);

                // The nested zip is masked too and packed back under its own name.
                using (var nested = new ZipArchive(archive.GetEntry(names.Single(n => n.EndsWith("sites.zip"))).Open()))
                {
                    Assert.DoesNotContain("S-1-5-21-1004336348", ReadAll(nested, "Sids.csv"));
                }
            }
        }

        [Fact]
        public void MaskRejectsTooFewArgumentsAndAMissingBundle()
        {
            Assert.Equal("Invalid Arguments!", Worker.Mask(new[] { "Scout.exe", "DataMasking" }));
            Assert.StartsWith("Masking failed with exception:", Worker.Mask(new[] { "Scout.exe", "DataMasking", Path.Combine(temp.Path, "none.zip") }));
        }
    }

    /// <summary>
    /// The cancellable zip helper used when a bundle is saved and scripts are unpacked.
    /// </summary>
    public class ScoutZipTests
    {
        [Fact]
        public void CreateReportsProgressAndExtractRestoresTheTree()
        {
            using (var temp = new TempFolder())
            {
                temp.File("src/a.txt", "A");
                temp.File("src/sub/b.txt", "B");
                Directory.CreateDirectory(Path.Combine(temp.Path, "src", "empty"));
                var zip = Path.Combine(temp.Path, "out.zip");
                var reported = new List<int>();

                ScoutZip.CreateFromDirectory(Path.Combine(temp.Path, "src"), zip, CompressionLevel.Optimal, false, CancellationToken.None, new SyncProgress(reported.Add));

                Assert.Equal(100, reported.Last());
                var target = Path.Combine(temp.Path, "dest");
                temp.File("dest/a.txt", "old");
                ScoutZip.ExtractToDirectory(zip, target);
                Assert.Equal("A", File.ReadAllText(Path.Combine(target, "a.txt")));
                Assert.Equal("B", File.ReadAllText(Path.Combine(target, "sub", "b.txt")));
                Assert.True(Directory.Exists(Path.Combine(target, "empty")));
            }
        }

        [Fact]
        public void ExtractRefusesEntriesOutsideTheFolderAndCreateStopsWhenCancelled()
        {
            using (var temp = new TempFolder())
            {
                var zip = Path.Combine(temp.Path, "evil.zip");
                using (var archive = ZipFile.Open(zip, ZipArchiveMode.Create))
                using (var writer = new StreamWriter(archive.CreateEntry("../escaped.txt").Open()))
                {
                    writer.Write("x");
                }
                Assert.Throws<IOException>(() => ScoutZip.ExtractToDirectory(zip, Path.Combine(temp.Path, "dest")));
                Assert.False(File.Exists(Path.Combine(temp.Path, "escaped.txt")));

                temp.File("src/a.txt", "A");
                Assert.Throws<OperationCanceledException>(() => ScoutZip.CreateFromDirectory(Path.Combine(temp.Path, "src"),
                    Path.Combine(temp.Path, "c.zip"), CompressionLevel.Fastest, false, new CancellationToken(true), null));
            }
        }

        private class SyncProgress : IProgress<int>
        {
            private readonly Action<int> report;
            public SyncProgress(Action<int> report) { this.report = report; }
            public void Report(int value) { report(value); }
        }
    }

    /// <summary>
    /// Scheduled runs: the overall status of a run, the machines it missed, the status file and
    /// the default trigger script.
    /// </summary>
    public class HealthCheckScheduleTests
    {
        private static HealthCheckMachineReport Report(string fqdn, int status)
        {
            return new HealthCheckMachineReport { Machine = new HealthCheckMachine { MachineFqdn = fqdn }, Status = status };
        }

        [Fact]
        public void ErrorsOutrankIssuesAndMissedMachinesAreListed()
        {
            var report = new HealthCheckReport { MachineReports = new List<HealthCheckMachineReport> { Report("a", 0), Report("b", 3) } };
            report.CorrectStatusCode();
            Assert.Equal(1, report.StatusCode);

            report.MachineReports.Add(Report("c", -2));
            report.CorrectStatusCode();
            Assert.Equal(2, report.StatusCode);

            var missed = report.GetUnexcutedCheckMachine(new List<HealthCheckMachine> { new HealthCheckMachine { MachineFqdn = "a" }, new HealthCheckMachine { MachineFqdn = "d" } });
            Assert.Equal("d", Assert.Single(missed).Machine.MachineFqdn);
            Assert.Equal(-3, missed[0].Status);
        }

        [Fact]
        public void StatusFileRoundTripsAndTriggerScriptTakesTheReportPath()
        {
            using (var temp = new TempFolder())
            {
                var statusPath = Path.Combine(temp.Path, "status.json");
                Assert.Null(HealthCheckScheduleUtil.GetScheduleResultInfoFromFile(statusPath));
                HealthCheckScheduleUtil.SaveScheduleResultInfo(new HealthCheckScheduleUtil.ScheduleResultInfo { ScheduleStatus = HealthCheckScheduleUtil.ScheduleStatus.Error, ScheduleResultPath = "r1" }, statusPath);
                var info = HealthCheckScheduleUtil.GetScheduleResultInfoFromFile(statusPath);
                Assert.Equal(HealthCheckScheduleUtil.ScheduleStatus.Error, info.ScheduleStatus);
                Assert.Equal("r1", info.ScheduleResultPath);

                var trigger = Path.Combine(temp.Path, "trigger.ps1");
                HealthCheckScheduleUtil.SaveDefaultTriggerFile(trigger);
                Assert.Contains("param([string]$JsonReportPath)", File.ReadAllText(trigger));
                // A trigger script the user edited is kept.
                File.WriteAllText(trigger, "# mine");
                HealthCheckScheduleUtil.SaveDefaultTriggerFile(trigger);
                Assert.Equal("# mine", File.ReadAllText(trigger));
            }
        }
    }

    [CollectionDefinition("ScoutUtil static state", DisableParallelization = true)]
    public class ScoutUtilStaticState { }
}
