using System;
using System.IO;
using System.IO.Compression;
using Xunit;

namespace Tools.Tests
{
    public class ConfigurationZipManagerTests : IDisposable
    {
        readonly string root = Path.Combine(Path.GetTempPath(), "czm-" + Guid.NewGuid().ToString("N"));

        public ConfigurationZipManagerTests() => Directory.CreateDirectory(root);

        public void Dispose() => Directory.Delete(root, true);

        [Fact]
        public void PacksAFolderAndUnpacksIt()
        {
            var source = Directory.CreateDirectory(Path.Combine(root, "src")).FullName;
            File.WriteAllText(Path.Combine(source, "web.config"), "<configuration />");
            Directory.CreateDirectory(Path.Combine(source, "sub"));
            File.WriteAllText(Path.Combine(source, "sub", "a.txt"), "alpha");
            var zip = Path.Combine(root, "out.zip");

            Assert.Equal(0, ConfigurationZipManager.Program.Main(new[] { "-Folder", source, "-TargetZipPath", zip }));
            using (var archive = ZipFile.OpenRead(zip))
                Assert.Equal(2, archive.Entries.Count);

            var target = Path.Combine(root, "dst");
            Assert.Equal(0, ConfigurationZipManager.Program.Main(new[] { "-ZipToExtract", zip, "-Folder", target }));
            Assert.Equal("alpha", File.ReadAllText(Path.Combine(target, "sub", "a.txt")));
            Assert.Equal("<configuration />", File.ReadAllText(Path.Combine(target, "web.config")));
        }

        [Theory]
        [InlineData("-Folder")]
        [InlineData("-Folder", "d", "-ZipToExtract", "config.ctxzip")]
        [InlineData("-Folder", "d", "-TargetZipPath", "t.zip", "-ZipToExtract", "x.zip")]
        public void RefusesBadArguments(params string[] args)
        {
            var error = new StringWriter();
            var old = Console.Error;
            Console.SetError(error);
            try
            {
                Assert.Equal(-1, ConfigurationZipManager.Program.Main(args));
            }
            finally
            {
                Console.SetError(old);
            }
            Assert.NotEqual("", error.ToString());
            Assert.False(File.Exists("t.zip"));
        }
    }
}
