using System;
using System.IO;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.PnaProtocol.Authentication.Configuration;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Xunit;

namespace Authentication.Tests
{
    public class PnaAuthenticationSectionTests
    {
        private sealed class OtherConfig : IConfigObject
        {
        }

        // The section as the PNA authentication parser (276) reads it from the web application's configuration.
        private static PnaAuthenticationSection Load(string routes)
        {
            string path = Path.Combine(Path.GetTempPath(), "pnaauth-" + Guid.NewGuid().ToString("N") + ".config");
            File.WriteAllText(path, "<?xml version='1.0'?><configuration><configSections><sectionGroup name='obrotro.deliveryservices'>"
                + "<section name='pnaProtocolAuthentication' type='" + typeof(PnaAuthenticationSection).AssemblyQualifiedName + "' />"
                + "</sectionGroup></configSections><obrotro.deliveryservices><pnaProtocolAuthentication changePasswordEnabled='true'>"
                + "<routeTable><routes>" + routes + "</routes></routeTable></pnaProtocolAuthentication></obrotro.deliveryservices></configuration>");
            try
            {
                ConfigurationUtil.ReadConfigurationFromFile(path);
                return (PnaAuthenticationSection)ConfigurationUtil.GetSection("obrotro.deliveryservices/pnaProtocolAuthentication");
            }
            finally
            {
                ConfigurationUtil.OverrideConfiguration = null;
                File.Delete(path);
            }
        }

        [Fact]
        public void Get_TakesFlagFromSectionAndUrlFromFirstChangePasswordRoute()
        {
            var section = Load("<add name='auth' url='PNAgent/auth'><data><add name='endpointId' value='PNA' /></data></add>"
                + "<add name='cp' url='PNAgent/ChangePassword'><data><add name='endpointId' value='PNA.ChangePassword' /></data></add>"
                + "<add name='cp2' url='PNAgent/other'><data><add name='endpointId' value='PNA.ChangePassword' /></data></add>");

            var auth = (PnaAuthentication)section.Get();

            Assert.True(auth.IsEnabled);
            Assert.True(auth.ChangePasswordEnabled);
            Assert.Equal("PNAgent/ChangePassword", auth.ChangePasswordUrl);
            Assert.Equal("pnaProtocolAuthentication", section.SectionName);
            Assert.Null(((PnaAuthentication)Load("<add name='auth' url='PNAgent/auth' />").Get()).ChangePasswordUrl);
        }

        [Fact]
        public void Set_TakesPnaAuthenticationOnly()
        {
            var section = Load("");

            section.Set(new PnaAuthentication { ChangePasswordEnabled = false });

            Assert.False(section.ChangePasswordEnabled);
            Assert.Throws<ArgumentNullException>(() => section.Set(null));
            Assert.Throws<NullReferenceException>(() => section.Set(new OtherConfig()));
        }
    }
}
