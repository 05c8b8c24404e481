using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using com.obrotro.authentication.tokens;
using com.obrotro.wing;
using com.obrotro.wing.core;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.GenericApplications;
using Obrotro.DeliveryServices.GenericApplications.Wing;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
using Obrotro.DeliveryServices.ResourcesCommon.WingWeb.WingAdaptors;
using Obrotro.DeliveryServices.Web.Helpers;
using Xunit;

namespace Resources.Tests.GenericApplications
{
    /// <summary>
    /// Part 232 (Obrotro.DeliveryServices.GenericApplications): the WING source and transformer factories
    /// built from the genericApplications section, and the section's lookup.
    /// </summary>
    [Collection("HttpContextBaseUtilities")] // tests that set the static CachedContext don't run side by side
    public class GenericApplicationsTests : IDisposable
    {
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
        }

        private sealed class ListProvider : IProvider
        {
            private readonly List<Resource> resources;
            public ListProvider(params Resource[] resources) { this.resources = resources.ToList(); }
            public Task<QueryResult> findResourcesAsync(Query query, Context env) => Task.FromResult(findResources(query, env));
            public QueryResult findResources(Query query, Context env) => new QueryResult(resources, QueryStatus.FULL);
            public void Dispose() { }
        }

        private readonly string folder = Path.Combine(Path.GetTempPath(), "ds232-" + Guid.NewGuid().ToString("N"));

        public GenericApplicationsTests()
        {
            Directory.CreateDirectory(Path.Combine(folder, "images"));
            File.WriteAllBytes(Path.Combine(folder, "images", "app.ico"), Ico());
            File.WriteAllBytes(Path.Combine(folder, "images", "bad.ico"), new byte[] { 1, 2, 3 });
            var file = Path.Combine(folder, "web.config");
            File.WriteAllText(file,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><configSections><sectionGroup name=\"obrotro.deliveryservices\">" +
                "<section name=\"genericApplications\" type=\"Obrotro.DeliveryServices.GenericApplications.Configuration.GenericApplicationsSection, Obrotro.DeliveryServices.GenericApplications.Configuration\" />" +
                "<section name=\"other\" type=\"System.Configuration.AppSettingsSection, System.Configuration, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a\" />" +
                "</sectionGroup></configSections><obrotro.deliveryservices><other /><genericApplications>" +
                "<application name=\"Notes\" clientType=\"notes\"><source enabled=\"true\" resourceId=\"Generic.Notes\" title=\"Notes\" summary=\"Take notes\" imageLocation=\"images/app.ico\">" +
                "<keywords><add value=\"Office\" /></keywords><properties><property key=\"Mode\"><add value=\"full\" /></property></properties></source>" +
                "<transform enabled=\"true\" markerKeyword=\"NotesApp\" /></application>" +
                "<application name=\"Broken\" clientType=\"broken\"><source enabled=\"true\" resourceId=\"Generic.Broken\" title=\"Broken\" summary=\"\" imageLocation=\"images/bad.ico\" /></application>" +
                "<application name=\"Off\" clientType=\"off\"><source enabled=\"false\" resourceId=\"Generic.Off\" title=\"Off\" summary=\"\" imageLocation=\"images/app.ico\" />" +
                "<transform enabled=\"false\" markerKeyword=\"OffApp\" /></application>" +
                "</genericApplications></obrotro.deliveryservices></configuration>");
            ConfigurationUtil.ReadConfigurationFromFile(file);
            HttpContextBaseUtilities.CachedContext = new AppContext(folder);
        }

        public void Dispose()
        {
            HttpContextBaseUtilities.CachedContext = null;
            ConfigurationUtil.OverrideConfiguration = null;
            Directory.Delete(folder, true);
        }

        /// <summary>A 16x16, 32-bit ico with one bitmap entry.</summary>
        private static byte[] Ico()
        {
            var ico = new MemoryStream();
            var writer = new BinaryWriter(ico);
            writer.Write((ushort)0); writer.Write((ushort)1); writer.Write((ushort)1);
            writer.Write((byte)16); writer.Write((byte)16); writer.Write((byte)0); writer.Write((byte)0);
            writer.Write((ushort)1); writer.Write((ushort)32); writer.Write((uint)(40 + 1024 + 64)); writer.Write((uint)22);
            writer.Write(40); writer.Write(16); writer.Write(32); writer.Write((ushort)1); writer.Write((ushort)32);
            writer.Write(0); writer.Write(1024 + 64); writer.Write(0); writer.Write(0); writer.Write(0); writer.Write(0);
            writer.Write(Enumerable.Repeat((byte)0xFF, 1024).ToArray());
            writer.Write(new byte[64]);
            return ico.ToArray();
        }

        private static Context Env(string scope = null)
        {
            return new ServicesContextImpl(new GuestToken(), null, null, null, null) { ScopeInfo = scope };
        }

        [Fact]
        public void SourceFactoryListsEachEnabledApplicationWithAReadableIconAndNoneForPrelaunch()
        {
            var source = (GenericApplicationsSource)Assert.Single(new GenericApplicationsSourcesFactory().BuildSources(null, null, null));
            Assert.Equal(GenericApplicationsSource.GenericSourceName, source.Name);

            var resource = Assert.Single(source.findResources(new Query(), Env()).Resources);
            Assert.Equal("Generic.Notes", resource.GetId());
            Assert.Equal("Notes", resource.GetDisplayName());
            Assert.Equal(new[] { "notes" }, resource.GetExtendedClientTypes());
            Assert.True(resource.HasKeyword("Office"));
            Assert.True(resource.GetEnabled());
            Assert.NotNull(resource.GetFullIconData());

            // Each query gets its own copy: a caller's change does not reach the next query.
            resource.SetDisplayName("Changed");
            Assert.Equal("Notes", source.findResourcesAsync(new Query(), Env()).Result.Resources.Single().GetDisplayName());
            Assert.Empty(source.findResources(new Query(), Env("$Prelaunch$")).Resources);
        }

        [Fact]
        public void TransformerFactoryGivesResourcesWithAnEnabledMarkerKeywordTheirClientType()
        {
            var marked = new ResourceImpl();
            marked.SetKeywords(new[] { "NotesApp" });
            var off = new ResourceImpl();
            off.SetKeywords(new[] { "OffApp" });
            var parameters = new Dictionary<string, object> { { GenericApplicationsFactoryBase.ConfigurationSectionKey, "obrotro.deliveryservices/genericApplications" } };

            var transformer = new GenericApplicationsTransformerFactory().CreateTransformer(null, new ListProvider(marked, off), null, parameters);
            var resources = transformer.findResources(new Query(), Env()).Resources;

            Assert.Equal(2, resources.Count);
            Assert.Equal(new[] { "notes" }, marked.GetExtendedClientTypes());
            Assert.True(marked.GetEnabled());
            Assert.Empty(off.GetExtendedClientTypes() ?? new string[0]);
        }

        [Fact]
        public void MissingOrWrongSectionsThrowConfigurationErrors()
        {
            var missing = Assert.Throws<ConfigurationErrorsException>(() => GenericApplicationsManager.GetConfiguration("obrotro.deliveryservices/absent"));
            Assert.Equal("SectionMissing", missing.Message);
            var wrong = Assert.Throws<ConfigurationErrorsException>(() => GenericApplicationsManager.GetConfiguration("obrotro.deliveryservices/other"));
            Assert.Equal("InvalidConfigurationElement", wrong.Message);
        }
    }
}
