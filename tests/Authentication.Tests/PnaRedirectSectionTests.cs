using System;
using System.Configuration;
using System.IO;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.PnaProtocol.Redirect.Configuration;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Xunit;

namespace Authentication.Tests
{
    public class PnaRedirectSectionTests
    {
        private sealed class OtherConfig : IConfigObject
        {
        }

        // The section as the PNA redirect parser (054) reads it from the web application's configuration.
        private static PnaRedirectSection Load(string attributes)
        {
            string path = Path.Combine(Path.GetTempPath(), "pnaredir-" + Guid.NewGuid().ToString("N") + ".config");
            File.WriteAllText(path, "<?xml version='1.0'?><configuration><configSections><sectionGroup name='obrotro.deliveryservices'>"
                + "<section name='pnaRedirect' type='" + typeof(PnaRedirectSection).AssemblyQualifiedName + "' />"
                + "</sectionGroup></configSections><obrotro.deliveryservices><pnaRedirect " + attributes + ">"
                + "<routeTable><routes /></routeTable></pnaRedirect></obrotro.deliveryservices></configuration>");
            try
            {
                ConfigurationUtil.ReadConfigurationFromFile(path);
                return (PnaRedirectSection)ConfigurationUtil.GetSection("obrotro.deliveryservices/pnaRedirect");
            }
            finally
            {
                ConfigurationUtil.OverrideConfiguration = null;
                File.Delete(path);
            }
        }

        [Fact]
        public void Get_MapsXmlConfigUrlToUriOrNull()
        {
            var section = Load("xmlConfigUrl='https://host/Citrix/PNAgent/config.xml'");

            Assert.Equal(new Uri("https://host/Citrix/PNAgent/config.xml"), ((PnaRedirect)section.Get()).XmlConfigUrl);
            Assert.Equal("pnaRedirect", section.SectionName);
            Assert.Null(((PnaRedirect)Load("").Get()).XmlConfigUrl);
            Assert.ThrowsAny<ConfigurationException>(() => Load("xmlConfigUrl='ftp://host/config.xml'").XmlConfigUrl);
        }

        [Fact]
        public void Set_TakesPnaRedirectOnly()
        {
            var section = Load("xmlConfigUrl='https://old/config.xml'");

            section.Set(new PnaRedirect { XmlConfigUrl = new Uri("HTTP://New:80/a/../config.xml") });
            Assert.Equal("http://new/config.xml", section.XmlConfigUrl);

            section.Set(new PnaRedirect());
            Assert.Null(section.XmlConfigUrl);
            Assert.Throws<ArgumentNullException>(() => section.Set(null));
            Assert.Throws<NullReferenceException>(() => section.Set(new OtherConfig()));
        }
    }
}
