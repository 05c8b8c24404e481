using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Configuration;
using Obrotro.StoreFront.Model.Authentication;
using Xunit;

namespace Authentication.Tests.ExplicitFormsCommonConfiguration
{
    /// <summary>
    /// Part 153: the common explicit forms section of the web application's configuration, read and written by the
    /// authentication service's model through the change password factories of its "StartChangePassword" route.
    /// </summary>
    public class ExplicitFormsCommonConfigurationTests : IDisposable
    {
        private const string StartRoute = "<add name='StartChangePassword' url='ExplicitForms/StartChangePassword'><defaults>"
            + "<add param='controller' value='ChangePassword' /><add param='ConversationFactory' value='changePasswordConversation' />"
            + "<add param='claimsFactoryName' value='standardClaimsFactory' /></defaults></add>";

        private readonly string path = Path.Combine(Path.GetTempPath(), "formscommon-" + Guid.NewGuid().ToString("N") + ".config");

        private Configuration Open(string routes)
        {
            File.WriteAllText(path, "<?xml version='1.0'?><configuration><configSections>"
                + "<sectionGroup name='obrotro.deliveryservices'><section name='commonExplicitEndpoints' type='"
                + typeof(ExplicitFormsCommonSection).AssemblyQualifiedName + "' /></sectionGroup></configSections>"
                + "<obrotro.deliveryservices><commonExplicitEndpoints><routeTable><routes>" + routes
                + "</routes></routeTable></commonExplicitEndpoints></obrotro.deliveryservices></configuration>");
            return ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = path }, ConfigurationUserLevel.None);
        }

        private ExplicitFormsCommonSection Section(string routes)
        {
            return (ExplicitFormsCommonSection)Open(routes).GetSection("obrotro.deliveryservices/commonExplicitEndpoints");
        }

        private string Value(string param)
        {
            return XDocument.Load(path).Descendants("add").Single(a => (string)a.Attribute("param") == param).Attribute("value").Value;
        }

        public void Dispose()
        {
            File.Delete(path);
        }

        [Fact]
        public void AuthenticationServiceReadsAndSavesTheChangePasswordFactories()
        {
            var configuration = Open("<add name='other' url='a' />" + StartRoute);
            var service = new AuthenticationService(1, "/Obrotro/Authentication", "Auth", configuration, Guid.NewGuid(), Guid.NewGuid(), new Dictionary<string, string>());

            var settings = (CommonFormsAuthentication)service.AuthenticationSettings["commonExplicitEndpoints"];
            Assert.Equal("changePasswordConversation", settings.ChangePassword.ConversationFactoryName);
            Assert.Equal("standardClaimsFactory", settings.ChangePassword.ClaimsFactoryName);

            settings.ChangePassword.ConversationFactoryName = "customConversation";
            settings.ChangePassword.ClaimsFactoryName = "customClaimsFactory";
            service.Save();

            Assert.Equal("customConversation", Value("ConversationFactory"));
            Assert.Equal("customClaimsFactory", Value("claimsFactoryName"));
        }

        [Fact]
        public void MissingChangePasswordLeavesTheRouteAlone()
        {
            var section = Section(StartRoute);
            section.Set(new CommonFormsAuthentication { ChangePassword = null });

            var settings = (CommonFormsAuthentication)section.Get();
            Assert.Equal("changePasswordConversation", settings.ChangePassword.ConversationFactoryName);
            Assert.Equal("standardClaimsFactory", settings.ChangePassword.ClaimsFactoryName);
        }

        [Fact]
        public void OtherSettingsOrMissingRouteOrDefaultAreRefused()
        {
            var section = Section("<add name='StartChangePassword' url='s'><defaults><add param='conversationFactoryName' value='c' />"
                + "<add param='claimsFactoryName' value='x' /></defaults></add>");

            Assert.Throws<ArgumentNullException>(() => section.Set(null));
            Assert.Throws<NullReferenceException>(() => section.Set(new HttpBasicAuthentication()));
            Assert.Throws<InvalidOperationException>(() => section.Get());
            Assert.Throws<InvalidOperationException>(() => Section("<add name='authenticate' url='s' />").Get());
        }
    }
}
