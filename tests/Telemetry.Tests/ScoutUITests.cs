using System;
using System.IO;
using System.IO.Compression;
using System.Threading;
using ScoutUI.ViewModels;
using ScoutUtil.Utils.DataMasking;
using ScoutUtil.Utils.DataMasking.Business;
using ScoutUtil.Utils.TelemetryService;
using Xunit;

namespace Telemetry.Tests.ScoutUI
{
    /// <summary>
    /// Re-masking a saved bundle (Scout.exe DataMasking bundle.zip): the save page's view model masks
    /// the existing bundle and reports the result through its callbacks.
    /// </summary>
    [Collection("ScoutUtil static state")]
    public class SaveProgressViewModelTests : IDisposable
    {
        private readonly string temp = Path.Combine(Path.GetTempPath(), "scoutui-" + Guid.NewGuid().ToString("N"));
        private readonly bool hadDataFolder = Directory.Exists(Global.DataMaskingDataPath);

        public SaveProgressViewModelTests()
        {
            Directory.CreateDirectory(temp);
            Directory.CreateDirectory(Global.DataMaskingDataPath);
            File.Delete(Global.MappingTablePath);
        }

        public void Dispose()
        {
            Global.ExistingScoutBundlePath = null;
            UploadContext.DataMaskingArguments = null;
            Directory.Delete(temp, true);
            if (!hadDataFolder && Directory.Exists(Global.DataMaskingDataPath)) Directory.Delete(Global.DataMaskingDataPath, true);
        }

        private string Write(string name, string text)
        {
            var path = Path.Combine(temp, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void SavingAnExistingBundleMasksItAndKeepsTheCollectionFolder()
        {
            // The bundle holds logs.zip beside a logs folder, so the nested archive unpacks into a
            // folder that is already there.
            Write("src/Manifest.xml", "<Manifest><Computer Name=\"srv01.corp.local\" /></Manifest>");
            Write("src/logs/old.txt", "old");
            Write("inner/srv01.log", "srv01 connected from 10.1.2.3");
            ZipFile.CreateFromDirectory(Path.Combine(temp, "inner"), Path.Combine(temp, "src", "logs.zip"));
            var bundle = Path.Combine(temp, "bundle.zip");
            ZipFile.CreateFromDirectory(Path.Combine(temp, "src"), bundle);
            var collected = Write("collection/journal.json", "{}");

            UploadContext.collectionFolder = Path.GetDirectoryName(collected);
            UploadContext.CollectedMachines = new System.Collections.Generic.HashSet<string> { "srv01" };
            UploadContext.DataMaskingArguments = Arguments.GetDefaultArguments();
            Global.ExistingScoutBundlePath = bundle;

            string saved = null, error = null;
            int progress = 0;
            var done = new ManualResetEventSlim();
            var vm = new SaveProgressViewModel(bundle)
            {
                OnSaveBundleSuccess = a => { saved = a.SaveBundlePath; done.Set(); },
                OnSaveBundleFailure = a => { error = "save failed"; done.Set(); },
                OnMaskBundleFailure = a => { error = a.ErrorString; done.Set(); },
                OnMaskBundleProgress = () => Interlocked.Increment(ref progress)
            };
            Assert.Equal("bundle.zip", vm.BundleName);

            vm.SaveBundleCommand.Execute(null);

            Assert.True(done.Wait(TimeSpan.FromMinutes(1)));
            Assert.Null(error);
            Assert.Equal(bundle, saved);
            Assert.True(progress > 0);
            Assert.True(File.Exists(collected));
            using (var archive = ZipFile.OpenRead(Path.Combine(temp, "bundle_masked.zip")))
            using (var nested = new ZipArchive(archive.GetEntry("logs.zip").Open()))
            {
                Assert.Single(nested.Entries);
                using (var reader = new StreamReader(nested.Entries[0].Open()))
                {
                    Assert.DoesNotContain("srv01", reader.ReadToEnd());
                }
            }
        }
    }
}
