using System;
using System.IO;
using Obrotro.DeliveryServices.Authentication.Saml20.MetadataUpdater;
using Xunit;

namespace Authentication.Tests
{
    // Mono's System.IdentityModel lacks the metadata classes (MetadataSerializer, EntityDescriptor,
    // RoleDescriptor), which the updater's reading and rewriting steps load, so only its checks of the
    // arguments and of the file to update run here.
    public class Saml20MetadataUpdaterTests
    {
        [Fact]
        public void Main_RefusesBadArgumentsAndAMissingFileToUpdate()
        {
            Assert.Equal(Program.InvalidArguments, Program.Main(new[] { "file://m.xml", "c.xml" }));
            Assert.Equal(Program.InvalidArguments, Program.Main(new[] { "file://m.xml", " ", "/x" }));
            var missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".config");
            Assert.Equal(Program.FileToUpdateNotExists, Program.Main(new[] { "https://idp/metadata", missing, "/x" }));
        }
    }
}
