using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Obrotro.DeliveryServices.GenericApplications.Configuration;
using Obrotro.StoreFront.Model.Store;
using Xunit;

namespace Web.Tests.GenericApplicationsConfiguration
{
    /// <summary>
    /// Part 320: the store's generic applications section (obrotro.deliveryservices/genericApplications), which the
    /// store service's model reads and saves.
    /// </summary>
    public class GenericApplicationsConfigurationTests : IDisposable
    {
        private readonly string path = Path.Combine(Path.GetTempPath(), "genericapps-" + Guid.NewGuid().ToString("N") + ".config");

        private static string App(string name, bool sourceOn, string resourceId, bool transformOn, string marker)
        {
            return "<application name='" + name + "' clientType='g2m'><source enabled='" + sourceOn.ToString().ToLower() + "' resourceId='" + resourceId
                + "' title='" + name + "' summary='Meetings' imageLocation='App_Data/resources/g2m.ico'>"
                + "<keywords><add value='Online' /><add value='Meetings' /></keywords>"
                + "<properties><property key='ObrotroOnlinePromptMode'><add value='FreeTrial' /><add value='Paid' /></property></properties></source>"
                + "<transform enabled='" + transformOn.ToString().ToLower() + "' markerKeyword='" + marker + "' /></application>";
        }

        private Configuration Open(params string[] apps)
        {
            File.WriteAllText(path, "<?xml version='1.0'?><configuration><configSections><sectionGroup name='obrotro.deliveryservices'>"
                + "<section name='genericApplications' type='" + typeof(GenericApplicationsSection).AssemblyQualifiedName + "' /></sectionGroup></configSections>"
                + "<obrotro.deliveryservices><genericApplications>" + string.Concat(apps) + "</genericApplications></obrotro.deliveryservices></configuration>");
            return ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = path }, ConfigurationUserLevel.None);
        }

        private GenericApplicationsSection Section(params string[] apps)
        {
            return (GenericApplicationsSection)Open(apps).GetSection("obrotro.deliveryservices/genericApplications");
        }

        public void Dispose()
        {
            File.Delete(path);
        }

        [Fact]
        public void StoreServiceReadsAndSavesTheApplications()
        {
            var service = new StoreService(1, "/Obrotro/Store", "Store", Open(App("GotoMeeting", true, "GotoMeetingId", true, "IsGotoMeeting")),
                Guid.NewGuid(), Guid.NewGuid(), new Dictionary<string, string>());

            var app = service.GotoApplications.Single();
            Assert.Equal("g2m", app.Client);
            Assert.Equal(new[] { "Online", "Meetings" }, app.Source.Keywords);
            Assert.Equal(new[] { "FreeTrial", "Paid" }, app.Source.PropertyValues["ObrotroOnlinePromptMode"]);
            Assert.True(app.Transform.Enabled);
            Assert.Equal("IsGotoMeeting", app.Transform.MarkerKeyword);

            service.GotoApplications.Clear();
            service.GotoApplications.AddGotoApplication("GoToWebinar", "g2w", "Webinars");
            service.Save();

            var saved = XDocument.Load(path).Descendants("application").Single();
            Assert.Equal("g2w", saved.Attribute("clientType").Value);
            Assert.Equal("GoToWebinarId", saved.Element("source").Attribute("resourceId").Value);
            Assert.Equal("FreeTrial", saved.Descendants("property").Single().Element("add").Attribute("value").Value);
            Assert.Equal("IsGoToWebinar", saved.Element("transform").Attribute("markerKeyword").Value);
        }

        [Fact]
        public void DuplicateEnabledMarkersOrResourceIdsStopTheLoad()
        {
            var ex = Assert.Throws<ConfigurationErrorsException>(() => Section(App("A", false, "A", true, "IsX"), App("B", false, "B", true, "IsX")));
            Assert.Contains("IsX", ex.Message);
            Assert.Throws<ConfigurationErrorsException>(() => Section(App("A", true, "Id", false, "IsA"), App("B", true, "Id", false, "IsB")));

            // Disabled parts may share their values.
            Assert.Equal(2, ((GotoApplications)Section(App("A", false, "Id", false, "IsX"), App("B", false, "Id", false, "IsX")).Get()).Count);
        }

        [Fact]
        public void SetRefusesMissingOrOtherObjects()
        {
            var section = Section();
            Assert.Throws<ArgumentNullException>(() => section.Set(null));
            Assert.Throws<NullReferenceException>(() => section.Set(new GotoApplicationTransform()));
            Assert.Throws<NullReferenceException>(() => new GenericApplicationElement().Set(new GotoApplications()));
        }
    }
}
