using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Obrotro.StoreFront.Model.ReceiverForWeb;
using Obrotro.Web.DeliveryServicesProxy.Config;
using Obrotro.Web.DeliveryServicesProxy.Config.Server;
using Xunit;

namespace Web.Tests.DeliveryServicesProxyConfig
{
    public class ObrotroWebDeliveryServicesProxyCTests
    {
        private const string Plugins = "<plugins><clear /><plugin name='analytics' source='/plugins/a.js'>"
            + "<scripts><script source='/plugins/b.js' /></scripts><parameters><parameter name='id' value='42' /></parameters></plugin></plugins>";

        // The web front end's section (obrotro.deliveryservices/webReceiver), in its plainest complete form.
        private static string Section(string uiViews = null, string authMethods = null, string bundles = null)
        {
            uiViews = uiViews ?? "showDesktopsView='true' showAppsView='true' defaultView='Apps'";
            authMethods = authMethods ?? "<add method='ExplicitForms' /><add method='Forms-Saml' />";
            return "<?xml version='1.0'?><configuration><configSections><sectionGroup name='obrotro.deliveryservices'>"
                + "<section name='webReceiver' type='" + typeof(WebReceiverConfigSection).AssemblyQualifiedName + "' />"
                + "</sectionGroup></configSections><obrotro.deliveryservices><webReceiver>"
                + "<serverSettings>"
                + "<authentication tokenLifeTime='00:20:00' locationURL='Authentication/GetAuthMethods'><authMethods>" + authMethods + "</authMethods></authentication>"
                + "<communication attempts='2' timeout='00:01:00' loopback='On' loopbackPortUsingHttp='80'><proxy enabled='false' processName='Fiddler' port='8888' /></communication>"
                + "<discoveryService url='http://127.0.0.1/Citrix/Store/discovery' />"
                + "<resourcesService persistentIconCacheEnabled='true' icaFileCacheExpiry='60' iconSize='128' showDesktopViewer='true' />"
                + "<appShortcuts promptForUntrustedShortcuts='true'><trustedUrls /><gatewayUrls /></appShortcuts>"
                + "<bundles>" + bundles + "</bundles>"
                + "<strictTransportSecurity enabled='false' policyDuration='90.00:00:00' />"
                + "<csrfProtection excludedUserAgents='' />"
                + "</serverSettings><clientSettings>"
                + "<authManager getUsernameURL='Authentication/GetUserName' logoffURL='Authentication/Logoff' changeCredentialsURL='ExplicitAuth/GetChangeCredentialForm' loginFormTimeout='5' webviewReturnURL='' webviewResumeURL='' allowSelfServiceAccountManagementURL='' />"
                + "<storeProxy keepAliveURL='Home/KeepAlive'><sessionsProxy listAvailableURL='Sessions/ListAvailable' disconnectURL='Sessions/Disconnect' logoffURL='Sessions/Logoff' />"
                + "<resourcesProxy listURL='Resources/List' resourceDetails='default' /></storeProxy>"
                + "<pluginAssistant enabled='true' upgradeAtLogin='false' showAfterLogin='false'><win32 path='' /><macOS path='' />"
                + "<html5 enabled='Off' launchURL='' /><protocolHandler enabled='true' /></pluginAssistant>"
                + "<userInterface autoLaunchDesktop='true' multiClickTimeout='3' enableAppsFolderView='true'>"
                + "<workspaceControl enabled='true' autoReconnectAtLogon='true' logoffAction='disconnect' showReconnectButton='false' showDisconnectButton='false' />"
                + "<receiverConfiguration enabled='true' /><uiViews " + uiViews + " /><appShortcuts enabled='false' allowSessionReconnect='false' /></userInterface>"
                + Plugins
                + "</clientSettings></webReceiver></obrotro.deliveryservices></configuration>";
        }

        // Opens the section from a file as the front end's ConfigLoader.ReadConfigurationFromFile does.
        private static WebReceiverConfigSection Load(string xml)
        {
            string path = Path.Combine(Path.GetTempPath(), "webreceiver-" + Guid.NewGuid().ToString("N") + ".config");
            File.WriteAllText(path, xml);
            try
            {
                var configuration = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = path }, ConfigurationUserLevel.None);
                return (WebReceiverConfigSection)configuration.GetSection("obrotro.deliveryservices/webReceiver");
            }
            finally
            {
                File.Delete(path);
            }
        }

        // The front end loads the section at start, checks it, reads the allowed sign-in methods and
        // hands the client settings to the browser as XML (plugins with the <clear/> it removes).
        [Fact]
        public void LoadedSection_PassesTheCheck_ParsesAuthMethods_AndWritesClientXml()
        {
            var section = Load(Section());

            section.CheckConfigurationConsistency();
            Assert.Equal(new[] { AuthenticationMethod.ExplicitForms, AuthenticationMethod.FormsSaml },
                section.ServerSettings.Authentication.AuthMethods.ToAuthMethodList().ToArray());
            // Mono serializes an element only inside a save; its own save preparation stands in here.
            typeof(ConfigurationElement).GetMethod("PrepareSave", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(section.ClientSettings, new object[] { null, ConfigurationSaveMode.Full });
            var plugins = XElement.Parse(section.ClientSettings.Xml).Element("plugins");
            Assert.NotNull(plugins.Element("clear"));
            Assert.Equal("analytics", plugins.Element("plugin").Attribute("name").Value);
            Assert.Equal("/plugins/b.js", plugins.Element("plugin").Element("scripts").Element("script").Attribute("source").Value);
        }

        // The store's configuration reads the section into its model and writes a model back: the
        // URLs the model sets internally, the plugins and the featured groups (ids hashed from titles).
        [Fact]
        public void GetThenSet_CarriesTheModelThrough()
        {
            var source = Load(Section());
            var model = (WebReceiver)source.Get();
            Assert.Equal("Sessions/Logoff", model.ClientSettings.StoreProxy.SessionsProxy.LogoffUrl);
            Assert.Equal("Home/KeepAlive", model.ClientSettings.StoreProxy.KeepAliveUrl);
            Assert.Equal("42", model.ClientSettings.Plugins.Single().Parameters.Single().Value);

            var group = new FeaturedAppGroup("Office") { Description = "d", TileId = "t", ContentType = FeaturedAppContentType.AppName };
            group.Contents.Add("Word");
            model.ServerSettings.FeaturedAppGroups.Add(group);
            model.ClientSettings.Plugins.Single().Scripts.Clear();

            var target = Load(Section());
            target.Set(model);

            var bundle = target.ServerSettings.Bundles.ToList().Single();
            Assert.Equal("AppName", bundle.ContentType);
            Assert.Equal(Convert.ToBase64String(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("office"))).Replace("/", "#"), bundle.Id);
            var back = (WebReceiver)target.Get();
            Assert.Equal(FeaturedAppContentType.AppName, back.ServerSettings.FeaturedAppGroups.Single().ContentType);
            Assert.Empty(back.ClientSettings.Plugins.Single().Scripts);
            Assert.Equal("ExplicitAuth/GetChangeCredentialForm", back.ClientSettings.AuthManager.ChangeCredentialsUrl);
        }

        // Sections that break a rule fail to load or fail the start-up check.
        [Theory]
        [InlineData("showDesktopsView='false' showAppsView='false' defaultView='auto'", null, null)]
        [InlineData("showDesktopsView='true' showAppsView='false' defaultView='apps'", null, null)]
        [InlineData(null, "<add method='Kerberos' />", null)]
        [InlineData(null, null, "<bundle Id='k' title='k' description='' tileId='' contentType='Keyword'><contents><add content='a' /><add content='b' /></contents></bundle>")]
        [InlineData(null, null, "<bundle Id='e' title='e' description='' tileId='' contentType='AppName'><contents /></bundle>")]
        public void BrokenSections_AreRefused(string uiViews, string authMethods, string bundles)
        {
            string xml = Section(uiViews, authMethods, bundles);

            Assert.ThrowsAny<ConfigurationException>(() => Load(xml).CheckConfigurationConsistency());
        }
    }
}
