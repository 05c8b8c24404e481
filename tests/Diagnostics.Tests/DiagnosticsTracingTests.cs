using System;
using System.IO;
using Obrotro.Diagnostics.Tracing;
using Xunit;

namespace Diagnostics.Tests.DiagnosticsTracing
{
    public class TraceModuleTests
    {
        [Fact]
        public void TraceModuleWritesThroughLogFileProvider()
        {
            string folder = Path.Combine(Path.GetTempPath(), "diag-tracing-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string baseFile = Path.Combine(folder, "module.log");

            var provider = LogFileProvider.Create("Tests.LogFileModule", baseFile);
            var module = new TraceModule(provider);
            module.TraceError("something failed {0}", 42);
            provider.Flush();
            provider.Dispose();

            string written = string.Concat(Array.ConvertAll(Directory.GetFiles(folder), File.ReadAllText));
            Assert.Contains("something failed 42", written);
        }

        [Fact]
        public void SettingsChooseProviderAndFilterCategories()
        {
            string folder = Path.Combine(Path.GetTempPath(), "diag-tracing-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            SettingGetter settings = (context, key) =>
            {
                if (key.EndsWith("Type", StringComparison.OrdinalIgnoreCase)) return "LogFileProvider";
                if (key.EndsWith("CategoryFilter", StringComparison.OrdinalIgnoreCase)) return "Error";
                if (key.EndsWith("baseFilename", StringComparison.OrdinalIgnoreCase)) return Path.Combine(folder, "filtered.log");
                return null;
            };

            var module = new TraceModule("Tests.FilteredModule", settings);
            Assert.IsType<LogFileProvider>(module.TraceProvider);
            module.TraceInformation("left out");
            module.TraceError("kept");
            ((LogFileProvider)module.TraceProvider).Dispose();

            string written = string.Concat(Array.ConvertAll(Directory.GetFiles(folder), File.ReadAllText));
            Assert.Contains("kept", written);
            Assert.DoesNotContain("left out", written);
        }

        [Fact]
        public void InMemoryModuleGuidIsDerivedFromItsName()
        {
            Assert.Equal(new Guid("d69f5129-ac3b-5800-fbf9-570be5f6f5cd"), Rfc4122.GenerateGuidFromName("Diagnostics.Tracing.InMemory"));
        }
    }

    public class CdfAutoLogTests
    {
        [Fact]
        public void PrivateInProcWithoutProvidersIsRejected()
        {
            var options = new CdfCaptureOptions { PrivateInProc = true };
            var ex = Assert.Throws<ArgumentException>(() => CdfAutoLog.Start(captureOptions: options));
            Assert.Contains("PrivateInProc", ex.Message);
        }

        [Fact]
        public void AppendNeedsSequentialLog()
        {
            var options = new CdfCaptureOptions();
            Assert.Throws<ArgumentException>(() => options.AppendToExistingFile = true);

            options.FileMode = CdfCaptureFileMode.SequentialLog;
            options.AppendToExistingFile = true;
            Assert.Equal(CdfCaptureClockType.SystemTime, options.ClockType);
        }
    }
}
