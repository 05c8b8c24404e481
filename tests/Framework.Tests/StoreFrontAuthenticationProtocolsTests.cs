using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using Obrotro.DeliveryServices.Framework.FileBased;
using Obrotro.StoreFront.Authentication.Protocols;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.Model.Authentication;
using Xunit;

namespace Framework.Tests.StoreFrontAuthenticationCmdlets
{
    /// <summary>The protocol management of StoreFront Authentication services (305).</summary>
    public class StoreFrontAuthenticationProtocolsTests
    {
        // Names that no installed protocol class or no protocol choice of the service carries are
        // refused before anything changes, all missing names listed.
        [Fact]
        public void UnknownProtocolNamesAreRefused()
        {
            var folder = Path.Combine(Path.GetTempPath(), "stfprot-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var file = Path.Combine(folder, "web.config");
                File.WriteAllText(file, "<?xml version=\"1.0\"?><configuration />");
                var configuration = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = file }, ConfigurationUserLevel.None);
                var service = new AuthenticationService(1, "/Obrotro/Auth", "Auth", configuration, Guid.Empty, Guid.NewGuid(), new Dictionary<string, string>());
                var controller = new FrameworkController(new Dictionary<string, object> { { "DirectoryPath", folder } });
                var protocols = new ProtocolManagement(new FrameworkManagement(controller));

                Assert.Empty(protocols.GetAllAvailableAuthenticationProtocolNames());
                var add = Assert.Throws<Exception>(() => protocols.AddProtocolsToService(service, new List<string> { "forms", "saml" }));
                Assert.Equal("Authentication protocols forms,saml are not installed", add.Message);
                var remove = Assert.Throws<Exception>(() => protocols.RemoveProtocolsFromService(service, new List<string> { "forms" }));
                Assert.Equal("Authentication protocols forms are not installed", remove.Message);
                var enable = Assert.Throws<ArgumentException>(() => protocols.SetAuthenticationProtocolEnabledState(service, new List<string> { "forms" }, true));
                Assert.Equal("Protocol 'forms' does not exist on authentication service '/Obrotro/Auth'", enable.Message);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
