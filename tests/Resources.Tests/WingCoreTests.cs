using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using com.obrotro.wi.config;
using com.obrotro.wi.config.auth;
using com.obrotro.wi.types;
using com.obrotro.wing;
using com.obrotro.wing.config;
using com.obrotro.wing.types;
using com.obrotro.wing.util;
using Xunit;

namespace Resources.Tests.WingCore
{
    /// <summary>
    /// Part 322 (com.obrotro.wing.core), the resources library its callers (270, 326, 321...) build on: the site
    /// configuration parser, ICA launch files, the secure object cache and palette icons.
    /// </summary>
    public class WingCoreTests
    {
        private static Dictionary<string, string> Settings(params string[] pairs)
        {
            var settings = new Dictionary<string, string>();
            for (int i = 0; i < pairs.Length; i += 2)
            {
                settings[pairs[i].ToUpperInvariant()] = pairs[i + 1];
            }
            return settings;
        }

        [Fact]
        public void SiteSettingsBuildFarmsRoutingProxyAndSignIn()
        {
            var cfg = ConfigurationParser.buildWIConfiguration(Settings(
                "Farm1", "srv1:8080,srv2,Name=Farm1,Transport=HTTPS,XmlPort=443",
                "AuthenticationPoint", "WebInterface",
                "AuthenticationMethods", "Explicit,Anonymous",
                "AllowUserPasswordChange", "Expired-Only",
                "AlternateAddress", "Mapped",
                "ClientAddressMap", "10.0.0.0/255.0.0.0,Normal,*,Translated",
                "ServerAddressMap", "srv1:1494,gw.example.com:443",
                "ClientProxy", "*,Secure,proxy.example.com:8080",
                "AppAccessMethod", "Remote,Streaming"));

            var farm = cfg.MPSFarmConfigs.Single();
            Assert.Equal("Farm1", farm.Name);
            Assert.Equal(new[] { "srv1:8080", "srv2:443" }, farm.Connections.Select(c => c.Address.ToString()));
            Assert.Same(XMLServiceTransport.HTTPS, farm.Connections[1].Transport);
            Assert.Equal(new[] { ClientType.ICA_30, ClientType.RDP, ClientType.RADE }, cfg.GlobalConfig.ClientTypes);

            Assert.IsType<SimpleConnectionRoute>(cfg.DMZRoutingPolicy.Evaluate("10.1.2.3"));
            cfg.DMZRoutingPolicy.Evaluate("192.168.1.1").GetAddressTranslators(out var ica, out _);
            Assert.Equal(new ServiceAddress("gw.example.com", 443), ica(new ServiceAddress("SRV1", 1494)));
            Assert.Equal(new ServiceAddress("srv3", 1494), ica(new ServiceAddress("srv3", 1494)));

            var proxy = Assert.IsType<DirectProxySpecification>(cfg.ClientProxyPolicy.Default);
            Assert.Same(ProxyType.HTTPS, proxy.ProxyType);
            Assert.Equal(new ServiceAddress("proxy.example.com", 8080), proxy.Address);

            var authPoint = Assert.IsType<WIAuthPoint>(cfg.AuthenticationConfiguration.getAuthPoint());
            var explicitAuth = Assert.IsType<ExplicitUDPAuth>(authPoint.getAuthMethod(WIAuthType.EXPLICIT));
            Assert.Same(AllowChangePassword.EXPIRED_ONLY, explicitAuth.getPasswordChangePolicy());
            Assert.IsType<AnonymousAuth>(authPoint.getAuthMethod(WIAuthType.ANONYMOUS));
        }

        [Fact]
        public void InvalidSettingsFailWithTheirMessage()
        {
            var e = Assert.Throws<ConfigurationException>(() => ConfigurationParser.buildWIConfiguration(Settings(
                "Farm1", "srv1,Name=Farm1", "AuthenticationPoint", "WebInterface", "AddressResolutionType", "bogus")));
            Assert.Contains("bogus", e.Message);

            e = Assert.Throws<ConfigurationException>(() => ConfigurationParser.parseAddressCondition("10.0.0.256/255.0.0.0"));
            Assert.Contains("10.0.0.256/255.0.0.0", e.Message);
            Assert.Throws<ConfigurationException>(() => ConfigurationParser.parseServiceAddress("srv:port"));
            Assert.Equal(new ServiceAddress(443), ConfigurationParser.parseServiceAddress(" :443 "));
        }

        [Fact]
        public void IcaFileSettingsBecomeALaunchOverride()
        {
            var ica = ICAFile.fromReader(new StringReader(
                "[ApplicationServers]\r\nNotepad=\r\n[Notepad]\r\nDesiredColor=8\r\nEncryptionLevelSession=EncRC5-128\r\n"
                + "AudioBandwidthLimit=1\r\nCOMAllowed=Off\r\nTWIDisableSessionSharing=On\r\n"), false);

            var launchOverride = ica.convertToLaunchOverride("Notepad");

            Assert.Same(ColorDepth.COLOR_TRUE, launchOverride.ColorDepth);
            Assert.Same(EncryptionLevel.RC5_128, launchOverride.EncryptionLevel);
            Assert.Same(AudioQuality.MEDIUM, launchOverride.AudioQuality);
            Assert.False(launchOverride.COMPortMappingEnabled);
            Assert.True(launchOverride.TWIDisableSessionSharing);
            Assert.Null(launchOverride.convertToAppLaunchInfo().SpecialFolderRedirectionEnabled);
        }

        [Fact]
        public void SecureObjectCacheGivesOneRandomIdAnObject()
        {
            var cache = new SecureObjectCache(8);
            var stored = new object();

            string id = cache.put(stored);

            Assert.Matches("^[A-P]{16}$", id);
            Assert.Equal(id, cache.put(stored));
            Assert.Same(stored, cache.get(id));
            Assert.Null(cache.get("AAAAAAAAAAAAAAAA"));
        }

        [Fact]
        public void PaletteIconIsWrittenAsGif()
        {
            // 128 bytes of AND mask (all opaque), then 512 bytes of 4-bit pixels: all red (palette index 9).
            var data = Enumerable.Repeat((byte)0, 128).Concat(Enumerable.Repeat((byte)0x99, 512)).ToArray();

            byte[] gif = new PNIcon(data).toGif().getBytes();

            Assert.Equal("GIF8", System.Text.Encoding.ASCII.GetString(gif, 0, 4));
            using (var image = new Bitmap(new MemoryStream(gif)))
            {
                Assert.Equal(32, image.Width);
                Assert.Equal(Color.FromArgb(255, 255, 0, 0).ToArgb(), image.GetPixel(5, 5).ToArgb());
            }
        }
    }
}
