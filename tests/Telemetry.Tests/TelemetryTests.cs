using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel.Composition.Hosting;
using System.IO.Compression;
using System.Linq;
using System.Net;
using Microsoft.Win32;
using Telemetry.Collection;
using Telemetry.HeaderGeneration;
using Telemetry.Tracing;
using Xunit;

namespace Telemetry.Tests.TelemetryLib
{
    /// <summary>
    /// Which collectors a package request runs: call home takes every collector that its
    /// "Collect" JSON leaves on, CEIP only the role collectors and the header.
    /// </summary>
    public class CollectorSelectionTests
    {
        private static PackageContext CallHome(string collect = null)
        {
            var args = new TriggerEventArgs { Collect = collect, Reason = UploadReasonEnum.Manual };
            return args.ToPackageContext();
        }

        [Fact]
        public void CallHomeWithoutCollectRunsEveryCollectorButSfb()
        {
            var context = CallHome();
            Assert.True(CollectorParameterParser.IsCollectorEnabled("wmi", context));
            Assert.True(CollectorParameterParser.IsCollectorEnabled("msi", context));
            Assert.False(CollectorParameterParser.IsCollectorEnabled(LyncRtopLogCollector.CollectorId, context));
        }

        [Fact]
        public void CallHomeFollowsTheCollectSwitches()
        {
            var context = CallHome("{\"wmi\":{\"enabled\":false},\"sfb\":{\"enabled\":true,\"account\":\"DOM\\\\bob\"}}");
            Assert.False(CollectorParameterParser.IsCollectorEnabled("wmi", context));
            Assert.True(CollectorParameterParser.IsCollectorEnabled("process", context));
            // trace and file stay on when their section is missing
            Assert.True(CollectorParameterParser.IsCollectorEnabled("trace", context));
            Assert.True(CollectorParameterParser.IsCollectorEnabled("file", context));
            Assert.True(CollectorParameterParser.IsCollectorEnabled(LyncRtopLogCollector.CollectorId, context));
        }

        [Fact]
        public void SfbWithoutAccountsStaysOff()
        {
            var context = CallHome("{\"sfb\":{\"enabled\":true}}");
            Assert.False(CollectorParameterParser.IsCollectorEnabled(LyncRtopLogCollector.CollectorId, context));
        }

        [Fact]
        public void CeipAlwaysRunsTheHeader()
        {
            var context = new TriggerEventArgs { CollectType = CollectTypeEnum.Ceip }.ToPackageContext();
            Assert.True(CollectorParameterParser.IsCollectorEnabled("header", context));
            // The other CEIP checks ask Windows Installer whether a role is present.
        }

        [Fact]
        public void SfbAccountsAndTraceDurationComeFromCollect()
        {
            var single = CallHome("{\"sfb\":{\"enabled\":true,\"account\":\".\\\\alice\",\"accounts\":[\"x\"]},\"trace\":{\"durationSeconds\":90}}");
            Assert.Equal(new[] { Dns.GetHostName() + "\\alice" }, CollectorParameterParser.GetRtopLogTargetUsers(single));
            Assert.Equal(90, CollectorParameterParser.GetTraceDuration(single));

            var list = CallHome("{\"sfb\":{\"enabled\":true,\"accounts\":[\"a\",\"b\"]}}");
            Assert.Equal(new[] { "a", "b" }, CollectorParameterParser.GetRtopLogTargetUsers(list));
            Assert.Equal(0, CollectorParameterParser.GetTraceDuration(list));

            var off = CallHome("{\"sfb\":{\"enabled\":false,\"account\":\"a\"}}");
            Assert.Empty(CollectorParameterParser.GetRtopLogTargetUsers(off));
        }

    }

    /// <summary>
    /// The request becomes a package context, whose upload parameters are saved in a bundle and
    /// read back when the saved bundle is sent.
    /// </summary>
    public class PackageContextTests
    {
        [Fact]
        public void RequestBecomesUploadParametersAndComesBack()
        {
            var args = new TriggerEventArgs
            {
                Name = "bundle.zip",
                Description = "slow logon",
                SRNumber = "SR-1",
                Reason = UploadReasonEnum.Event,
                ParallelCollection = true,
                UploadHeader = "{\"site\":\"north\"}"
            };
            var context = args.ToPackageContext();

            var saved = context.GetParamDictFromContext(1234);
            Assert.Equal("bundle.zip", saved["name"]);
            Assert.Equal("slow logon", saved["desc"]);
            Assert.Equal("SR-1", saved["sr"]);
            Assert.Equal("Event", saved["reason"]);
            Assert.Equal("true", saved["parallelCollection"]);
            Assert.Equal("1234", saved["size"]);
            Assert.Equal("north", saved["site"]);

            var restored = PackageContext.createContextFromSavedFile(saved);
            Assert.Equal("slow logon", restored["Description"]);
            Assert.True(restored.isParallel);
            Assert.False(restored.ContainsKey("size"));
            var again = restored.GetParamDictFromContext(1234);
            Assert.Equal(saved.OrderBy(p => p.Key), again.OrderBy(p => p.Key));
        }

        [Fact]
        public void ManualCallHomeGetsADefaultNameAndCeipNone()
        {
            var callHome = new TriggerEventArgs { Reason = UploadReasonEnum.Manual }.ToPackageContext();
            var parameters = callHome.GetParamDictFromContext(0);
            Assert.False(parameters.ContainsKey("reason"));
            Assert.False(parameters.ContainsKey("size"));
            Assert.StartsWith("Obrotro-Call-Home-", parameters["name"]);

            var ceip = new TriggerEventArgs { CollectType = CollectTypeEnum.Ceip }.ToPackageContext();
            Assert.False(ceip.GetParamDictFromContext(0).ContainsKey("name"));
        }

        [Fact]
        public void ScheduledCeipCoversTheWindowSinceTheLastUpload()
        {
            var last = new DateTime(2024, 3, 5, 1, 2, 3, DateTimeKind.Utc);
            using (new RegistryValue(Registry.CurrentUser, @"Software\Obrotro\Telemetry\Ceip", "LastVdaCEIPUptoTime", "x"))
            {
                CeipUserConfiguration.LastVdaCEIPUptoTime = last;
                var context = new TriggerEventArgs { CollectType = CollectTypeEnum.Ceip, Reason = UploadReasonEnum.Scheduled }.ToPackageContext();
                Assert.Equal(last, context.VdaCeipFrom);
                Assert.True(context.VdaCeipUpto > last);
            }
        }
    }

    public class HeaderTests
    {
        [Fact]
        public void HeaderTakesTheRequestAndOneEntryPerAppendedArrayItem()
        {
            var context = new TriggerEventArgs
            {
                Description = "disk full",
                UploadHeader = "{\"site\":\"north\"}",
                AppendHeaders = "{\"tag\":[\"a\",\"b\",\"a\"],\"owner\":\"ops\"}"
            }.ToPackageContext();
            var container = new CompositionContainer(new TypeCatalog(typeof(HeaderGenerator)));
            var header = container.GetExportedValue<HeaderGenerator>().CreateHeader(context);

            Assert.Equal("disk full", header["Description"]);
            Assert.False(header.ContainsKey("UploadHeader"));
            Assert.False(header.ContainsKey("AppendHeaders"));
            Assert.Equal("ops", header["owner"]);
            Assert.Equal(new object[] { "a", "b" }, (IEnumerable<object>)header["tag"]);
        }

        [Fact]
        public void RoleProvidersNameTheirRoleForTheScoutManifest()
        {
            var header = new Header();
            new RalveVanDdcCollector().PopulateHeader(header, new PackageContext());
            new RalveVanVdaCollector().PopulateHeader(header, new PackageContext());
            Assert.Equal(new object[] { "DDC", "VDA" }, (IEnumerable<object>)header["XD.Role"]);
            Assert.True(HeaderCatalog.EnabledInCeip(new RalveVanStoreFrontCollector()));
            Assert.False(HeaderCatalog.EnabledInCeip(new EnvironmentHeaderProvider()));
            Assert.True(HeaderCatalog.EnabledInCallHome(new EnvironmentHeaderProvider()));
        }
    }

    /// <summary>
    /// Settings live in the registry (Mono keeps it in files); each test restores what it set.
    /// </summary>
    internal sealed class RegistryValue : IDisposable
    {
        private readonly RegistryKey _root;
        private readonly string _key;
        private readonly string _name;

        public RegistryValue(RegistryKey root, string key, string name, object value, RegistryValueKind kind = RegistryValueKind.Unknown)
        {
            _root = root;
            _key = key;
            _name = name;
            using (var k = root.CreateSubKey(key))
            {
                if (kind == RegistryValueKind.Unknown) k.SetValue(name, value); else k.SetValue(name, value, kind);
            }
        }

        public void Dispose()
        {
            using (var k = _root.OpenSubKey(_key, true))
            {
                k?.DeleteValue(_name, false);
            }
        }
    }

    public class TraceStreamTests
    {
        private static TraceItem Item(DateTime time, byte payload)
        {
            var record = new byte[88];
            BitConverter.GetBytes(time.ToFileTimeUtc()).CopyTo(record, 16);
            BitConverter.GetBytes((ushort)1).CopyTo(record, 86);
            return new TraceItem { EventRecordContents = record, UserDataContents = new[] { payload } };
        }

        [Fact]
        public void ItemsComeBackAcrossSegmentsWithinTheSizeLimit()
        {
            // Without a persist directory the slices stay in memory; a 2000-byte limit makes
            // each slice close after a few items and drops the oldest slices.
            using (new RegistryValue(Registry.LocalMachine, @"Software\Obrotro\Telemetry", "DefaultListen", "{\"trace\":{\"maxSizeBytes\":2000}}"))
            {
                var stream = new CompressedTraceStream();
                stream.SetConfiguration();
                Assert.False(stream.IsCachingEnabled());

                var start = DateTime.UtcNow;
                for (int i = 0; i < 200; i++)
                {
                    stream.AddTraceItem(Item(start.AddMilliseconds(i), (byte)i));
                }

                var items = new List<TraceItem>();
                var e = stream.GetEnumerator();
                while (e.MoveNext()) items.Add(e.Current);

                Assert.NotEmpty(items);
                Assert.True(items.Count < 200);
                // the newest items survive, in order, with their payload
                Assert.Equal(199, items.Last().UserDataContents[0]);
                Assert.Equal(items.Select(x => x.TimeStamp).OrderBy(x => x), items.Select(x => x.TimeStamp));
            }
        }

        [Fact]
        public void PersistedSlicesAreFoundByAge()
        {
            var dir = Path.Combine(Path.GetTempPath(), "telemetry-traces-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                var listen = "{\"trace\":{\"persistDirectory\":\"" + dir.Replace("\\", "\\\\") + "\",\"sliceDurationSeconds\":1}}";
                using (new RegistryValue(Registry.LocalMachine, @"Software\Obrotro\Telemetry", "DefaultListen", listen))
                {
                    var stream = new CompressedTraceStream();
                    stream.SetConfiguration();
                    Assert.True(stream.IsCachingEnabled());

                    var start = DateTime.UtcNow;
                    stream.AddTraceItem(Item(start, 1));
                    stream.AddTraceItem(Item(start.AddSeconds(2), 2)); // a new slice: the first is saved
                    var files = stream.GetTraceFilesByTime(3600);
                    Assert.Single(files);
                    var text = File.ReadAllText(files[0].FullName);
                    Assert.Contains("\"U\":\"01\"", text);
                    Assert.DoesNotContain("\"U\":\"02\"", text);

                    Assert.True(stream.IsValidTraceItem(60, start));
                    Assert.False(stream.IsValidTraceItem(60, start.AddHours(-1)));
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void HexFormRoundTrips()
        {
            var item = Item(new DateTime(2024, 1, 2, 3, 4, 5, DateTimeKind.Utc), 0xAB);
            var copy = new TraceItem { EventRecordString = item.EventRecordString, UserDataString = item.UserDataString };
            Assert.Equal("AB", copy.UserDataString);
            Assert.Equal(item.Time, copy.Time);
            Assert.Equal(1, copy.UserDataLength);
        }
    }

    public class CollectorTests
    {
        private sealed class ZipWriter : IDisposable
        {
            private readonly MemoryStream _stream = new MemoryStream();
            public readonly ZipArchive Archive;
            public ZipWriter() { Archive = new ZipArchive(_stream, ZipArchiveMode.Create, true); }
            public Dictionary<string, string> Entries()
            {
                Archive.Dispose();
                _stream.Position = 0;
                using (var read = new ZipArchive(_stream, ZipArchiveMode.Read))
                {
                    return read.Entries.ToDictionary(x => x.FullName, x => new StreamReader(x.Open()).ReadToEnd());
                }
            }
            public void Dispose() { _stream.Dispose(); }
        }

        [Fact]
        public void SysinfoReadsTheProfileManagerIdFromTheAgentsIniFile()
        {
            var installDir = Path.Combine(Path.GetTempPath(), "vda-" + Guid.NewGuid().ToString("N"));
            var iniDir = Path.Combine(installDir, "User Profile Manager", "CEIP");
            Directory.CreateDirectory(iniDir);
            File.WriteAllText(Path.Combine(iniDir, "CEIPConfig.ini"),
                "; profile manager\n[Other]\nUpmUid=wrong\n[Config]\n UpmUid = 1234-abcd ; set at install\n");
            try
            {
                using (new RegistryValue(Registry.LocalMachine, @"Software\Obrotro\Obrotro Virtual Desktop Agent", "InstallDir", installDir))
                using (var zip = new ZipWriter())
                {
                    var context = new PackageContext();
                    new SysinfoCollector().Collect(new PackageArchiveWriter(zip.Archive), context);
                    var entries = zip.Entries();
                    Assert.Equal("{\"UpmUid\":\"1234-abcd\"}", entries["sysinfo.json"]);
                }
            }
            finally
            {
                Directory.Delete(installDir, true);
            }
        }

        /// <summary>Leaves out the registry export, which runs through PowerShell.</summary>
        private sealed class MsiLogs : MsiLogsCollector
        {
            public override void WriteMetaInstallReg(StreamWriter writer, PackageContext context) { }
        }

        [Fact]
        public void FailedInstallerLogsAreBundledOnceAndTheirListCleared()
        {
            var dir = Path.Combine(Path.GetTempPath(), "msi-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "a"));
            Directory.CreateDirectory(Path.Combine(dir, "b"));
            var first = Path.Combine(dir, "a", "setup.log");
            var second = Path.Combine(dir, "b", "Setup.log");
            File.WriteAllText(first, "one");
            File.WriteAllText(second, "two");
            try
            {
                using (new RegistryValue(Registry.LocalMachine, @"Software\Obrotro\MetaInstall", "FailedLogs", new[] { first, "", second, first }, RegistryValueKind.MultiString))
                using (var zip = new ZipWriter())
                {
                    var collector = new MsiLogs();
                    var context = new PackageContext();
                    Assert.True(collector.HaveDataAvailable(context));
                    collector.Collect(new PackageArchiveWriter(zip.Archive), context);

                    var entries = zip.Entries();
                    Assert.Equal("one", entries["MSI Logs/setup.log"]);
                    Assert.Equal("two", entries["MSI Logs/Setup-1.log"]);
                    using (var key = Registry.LocalMachine.OpenSubKey(@"Software\Obrotro\MetaInstall"))
                    {
                        Assert.Null(key.GetValue("FailedLogs"));
                    }
                    using (var key = Registry.LocalMachine.OpenSubKey(@"Software\Obrotro\Telemetry"))
                    {
                        Assert.Null(key?.GetValue("FailedToDeleteMetainstallRegValues"));
                    }
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void VdaCeipFilesAreTakenFromTheWindowOnly()
        {
            var dir = Path.Combine(Path.GetTempPath(), "vdaceip-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var old = Path.Combine(dir, "old.dat");
            var fresh = Path.Combine(dir, "new.dat");
            File.WriteAllText(old, "o");
            File.WriteAllText(fresh, "n");
            File.SetLastWriteTimeUtc(old, DateTime.UtcNow.AddDays(-10));
            try
            {
                using (new RegistryValue(Registry.LocalMachine, @"Software\Obrotro\VdaCeip", "OutputFolder", dir))
                using (var zip = new ZipWriter())
                {
                    var collector = new VdaCeipCollector();
                    var context = new PackageContext { VdaCeipFrom = DateTime.UtcNow.AddDays(-1) };
                    Assert.True(collector.HaveDataAvailable(context));
                    collector.Collect(new PackageArchiveWriter(zip.Archive), context);
                    Assert.Equal(new[] { "VdaCEIP/new.dat" }, zip.Entries().Keys);

                    var empty = new PackageContext { VdaCeipFrom = DateTime.UtcNow, VdaCeipUpto = DateTime.UtcNow.AddDays(-1) };
                    Assert.False(collector.HaveDataAvailable(empty));
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }

    public class TokenTests
    {
        [Fact]
        public void SignatureVerifiesOnlyItsOwnTokenWhileAlive()
        {
            string token;
            using (var signature = new TokenSignature())
            {
                token = signature.Token;
                Assert.True(TokenSignature.Verify(token));
                Assert.False(TokenSignature.Verify(token + "x"));
            }
            Assert.False(TokenSignature.Verify(token));
        }

        [Fact]
        public void TokenChainStopsWithoutCallingTheService()
        {
            // Already at or above the target: returned as it is.
            Assert.Equal("grant", TelemetryCoordinator.NewCISToken("grant", TokenTypeEnum.UploadGrant, TokenTypeEnum.Identity));
            Assert.Equal("up", TelemetryCoordinator.NewCISToken("up", TokenTypeEnum.Upload, TokenTypeEnum.Upload));
            // Nothing to exchange.
            Assert.Null(TelemetryCoordinator.NewCISToken("", TokenTypeEnum.Identity, TokenTypeEnum.Upload));
            TelemetryCoordinator.RevokeToken(null);
        }
    }
}
