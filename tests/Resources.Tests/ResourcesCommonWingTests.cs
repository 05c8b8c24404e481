using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Web;
using com.obrotro.authentication;
using com.obrotro.authentication.tokens;
using com.obrotro.wing;
using com.obrotro.wing.core;
using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.facadesupport;
using com.obrotro.wing.types;
using InternalAPI.MPSSourceApi;
using Obrotro.DeliveryServices.ResourcesCommon.Models.Images;
using Obrotro.DeliveryServices.ResourcesCommon.Models.Launch;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Web.Helpers;
using Xunit;
using DsImageFormat = Obrotro.DeliveryServices.ResourcesCommon.Models.ImageFormat;

namespace Resources.Tests.ResourcesCommonWing
{
    /// <summary>
    /// Part 062 (Obrotro.DeliveryServices.ResourcesCommon.Wing): ICA launches of WING resources, ICA
    /// templates, icon conversion and the grouping of aggregated resources.
    /// </summary>
    [Collection("HttpContextBaseUtilities")] // tests that set the static CachedContext don't run side by side
    public class ResourcesCommonWingTests : IDisposable
    {
        private readonly CommonServiceLocator.IServiceLocator otherTestsLocator =
            CommonServiceLocator.ServiceLocator.IsLocationProviderSet ? CommonServiceLocator.ServiceLocator.Current : null;

        // The launches look up optional components (launch defaults, customizations, the ICA file signer) through the
        // service locator; other tests leave theirs set, so these run with none and give it back afterwards.
        public ResourcesCommonWingTests()
        {
            CommonServiceLocator.ServiceLocator.SetLocatorProvider(null);
        }

        public void Dispose()
        {
            var locator = this.otherTestsLocator;
            CommonServiceLocator.ServiceLocator.SetLocatorProvider(locator == null ? null : (CommonServiceLocator.ServiceLocatorProvider)(() => locator));
        }

        /// <summary>The farm's answer to a launch: where to connect, with a logon ticket.</summary>
        private sealed class FarmLaunch : MPSLaunch
        {
            public AppLaunchParams Params;

            public CommonAppLaunchInfo Launch(Dictionary<object, object> launchParams, Context env, AppLaunchParams appLaunchParams)
            {
                Params = appLaunchParams;
                var info = appLaunchParams.LaunchOverride.convertToAppLaunchInfo();
                info.InternalName = "Calc";
                info.FriendlyName = "Calculator";
                info.ServerAddress = new ServiceAddress("10.1.2.3", 1494);
                info.DisplaySize = AppDisplaySize.fromPixels(1024, 768);
                info.ColorDepth = com.obrotro.wing.types.ColorDepth.COLOR_TRUE;
                info.AccessToken = new MPSAuthTicket("TKT123", new AccountIdentity("alice", "EXAMPLE", null)) { TicketType = "CtxLogon" };
                return info;
            }
        }

        private sealed class TestContext : Context
        {
            private readonly ConcurrentDictionary<string, object> operationCache = new ConcurrentDictionary<string, object>();
            public AccessToken getDefaultAccessToken() => null;
            public AccessToken getAccessToken(string sourceName) => null;
            public string GetAggregationGroup(string sourceName) => null;
            public bool IsBackupFarm(string sourceName) => false;
            public AccessConditions AccessConditions { get; set; }
            public GenericIdentity UserIdentity => null;
            public IClaimsPrincipal ClaimsPrincipal => null;
            public DeviceInfo ClientDeviceInfo { get; set; }
            public AccessPrefs AccessPrefs { get; } = new AccessPrefsImpl();
            public UserEnvironmentAdaptor UserEnvironment => null;
            public ConcurrentDictionary<string, object> getCache(CacheType type) => operationCache;
            public ConcurrentDictionary<string, object> OperationCache => operationCache;
            public ConcurrentDictionary<string, object> ScreenCache => null;
            public string ScopeInfo { get; set; }
            public Context Copy() => this;
        }

        private sealed class TestRequest : IRequestWrapper
        {
            public Context Context { get; } = new TestContext();
            public bool IsSmartcard => false;
            public IProvider Engine => null;
            public List<string> GetAggregationFarmNames(string aggregationGroup) => new List<string>();
            public List<string> GetAggregationPrimaryFarmNames(string aggregationGroup) => new List<string>();
            public bool IsPassthrough => false;
            public string RADESessionUrl => null;
        }

        private sealed class AppServer : HttpServerUtilityBase
        {
            private readonly string root;
            public AppServer(string root) { this.root = root; }
            public override string MapPath(string path) => Path.Combine(root, path.TrimStart('~', '/'));
        }

        private sealed class AppContext : HttpContextBase
        {
            private readonly HttpServerUtilityBase server;
            public AppContext(string root) { server = new AppServer(root); }
            public override HttpServerUtilityBase Server => server;
            public override HttpRequestBase Request => null;
            public override System.Collections.IDictionary Items { get; } = new System.Collections.Hashtable();
        }

        private static Resource FarmResource(MPSLaunch launch)
        {
            var resource = new ResourceImpl();
            resource.SetId("Farm1.Calc");
            resource.SetNameOfSource("Farm1");
            resource.SetResourceTypes(new[] { "Obrotro.MPS.Application" });
            resource.SetLaunch(launch);
            return resource;
        }

        private static Dictionary<string, string> IcaValues(LaunchResult result)
        {
            var ica = Assert.IsType<IcaLaunchSuccessful>(result).IcaFile;
            return ica.Split('\n').Select(l => l.Trim()).Where(l => l.Contains("="))
                .GroupBy(l => l.Substring(0, l.IndexOf('=')))
                .ToDictionary(g => g.Key, g => g.Last().Substring(g.Key.Length + 1));
        }

        [Fact]
        public void IcaLaunchWritesTheFarmsAddressAndTicketIntoTheIcaFile()
        {
            var values = IcaValues(LaunchUtilities.IcaLaunch(new TestRequest(), FarmResource(new FarmLaunch()), new LaunchSettings(), null));

            Assert.Equal("10.1.2.3:1494", values["Address"]);
            Assert.Equal("#Calc", values["InitialProgram"]);
            Assert.Equal("Calculator", values["Title"]);
            Assert.Equal("TKT123", values["LogonTicket"]);
            Assert.Equal("CtxLogon", values["LogonTicketType"]);
            Assert.Equal("EXAMPLE", values["Domain"]);
            Assert.Equal("1024", values["DesiredHRES"]);
            Assert.Equal("Off", values["TWIMode"]);
            Assert.Equal("8", values["DesiredColor"]);
            Assert.Equal("Off", values["SSLEnable"]);
            Assert.StartsWith("-", values["SessionsharingKey"]);

            // A resource without a launch behaviour fails instead of producing a file.
            Assert.IsType<LaunchFailed>(LaunchUtilities.IcaLaunch(new TestRequest(), FarmResource(null), new LaunchSettings(), null));
        }

        [Fact]
        public void IcaTemplateNamedByTheLaunchOverridesTheFileAndUnknownNamesFallBackToDefaultIca()
        {
            var root = Path.Combine(Path.GetTempPath(), "ds062-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "App_Data", "templates"));
            File.WriteAllText(Path.Combine(root, "App_Data", "default.ica"), "[WFClient]\r\nVersion=2\r\n[ApplicationServers]\r\n[Application]\r\nTitle=Default\r\n");
            File.WriteAllText(Path.Combine(root, "App_Data", "templates", "Kiosk.ica"), "[WFClient]\r\nVersion=2\r\n[ApplicationServers]\r\n[Application]\r\nTitle=Kiosk\r\n");
            HttpContextBaseUtilities.CachedContext = new AppContext(root);
            try
            {
                var generator = new TemplateIcaFileGenerator();
                LaunchResult Launch(string template) => LaunchUtilities.IcaLaunch(new TestRequest(),
                    FarmResource(new OverrideIcaFileLaunch(generator, "Calc", new FarmLaunch())), new LaunchSettings { Template = template }, null);

                Assert.Equal("Kiosk", IcaValues(Launch("kiosk"))["Title"]);
                Assert.Equal("Default", IcaValues(Launch("missing"))["Title"]);
                Assert.Equal("2", IcaValues(Launch(null))["Version"]);
            }
            finally
            {
                HttpContextBaseUtilities.CachedContext = null;
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void IcoWithAPngEntryListsItsSizeAndConvertsIt()
        {
            byte[] png;
            using (var bitmap = new Bitmap(16, 16))
            using (var stream = new MemoryStream())
            {
                bitmap.SetPixel(3, 3, Color.Red);
                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                png = stream.ToArray();
            }

            // ICONDIR (reserved, type 1, one image) and one 16-byte entry pointing at the PNG.
            var ico = new MemoryStream();
            var writer = new BinaryWriter(ico);
            writer.Write((ushort)0); writer.Write((ushort)1); writer.Write((ushort)1);
            writer.Write((byte)16); writer.Write((byte)16); writer.Write((byte)0); writer.Write((byte)0);
            writer.Write((ushort)1); writer.Write((ushort)32); writer.Write((uint)png.Length); writer.Write((uint)22);
            writer.Write(png);

            var resource = new ResourceImpl();
            resource.SetFullIconData(new IcoData(ico.ToArray()));
            var images = resource.GetImageCollection();

            var meta = Assert.Single(images.MetaData);
            Assert.Equal(16, meta.Size);
            Assert.Equal(32, meta.ColorDepth);
            var image = images.GetImage(DsImageFormat.Png, 16, null);
            using (var converted = new Bitmap(new MemoryStream(image.Content)))
            {
                Assert.Equal(16, converted.Width);
                Assert.Equal(Color.Red.ToArgb(), converted.GetPixel(3, 3).ToArgb());
            }
        }

        [Fact]
        public void ResourcesSharingAnAggregationIdAreWrappedAsOne()
        {
            Resource Make(string id, string aggregationId)
            {
                var r = new ResourceImpl();
                r.SetId(id);
                if (aggregationId != null) r.SetAggregationId(aggregationId);
                return r;
            }

            var wrapped = ResourceUtilities.WrapResources(new List<Resource>
            {
                Make("Farm1.Calc", "Agg.Calc"), Make("Farm2.Calc", "Agg.Calc"), Make("Farm1.Notepad", null), Make("Farm1.Notepad", null)
            });

            Assert.Equal(2, wrapped.Count);
            Assert.Single(wrapped, w => w.Id == "Agg.Calc");
            Assert.Single(wrapped, w => w.Id == "Farm1.Notepad");
        }
    }
}
