namespace Framework.Tests.ClusterManagementConfiguration
{
    using System;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using Obrotro.DeliveryServices.Features.ClusterManagement.Configuration;
    using Obrotro.StoreFront.Model.Cluster;
    using Xunit;

    /// <summary>
    /// The cluster management feature's feature.config: its "clusterInformation" section (186) read and
    /// saved through the server group model (163's ClusterManagement).
    /// </summary>
    public sealed class ClusterManagementConfigurationTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "cluster-" + Guid.NewGuid().ToString("N"));
        private readonly string file;

        public ClusterManagementConfigurationTests()
        {
            Directory.CreateDirectory(folder);
            file = Path.Combine(folder, "feature.config");
            File.WriteAllText(file, "<?xml version='1.0' encoding='utf-8'?><configuration><configSections><sectionGroup name='obrotro.deliveryservices'>"
                + "<section name='clusterInformation' type='" + typeof(SectionHandler).AssemblyQualifiedName + "' /></sectionGroup></configSections>"
                + "<obrotro.deliveryservices><clusterInformation><cluster><members>"
                + "<member hostname='sf1.example.com' servername='SF1' certificateThumbprint='AB12' />"
                + "<member hostname='sf2.example.com' servername='SF2' certificateThumbprint='CD34' isLive='false' />"
                + "</members></cluster></clusterInformation></obrotro.deliveryservices></configuration>");
        }

        public void Dispose() => Directory.Delete(folder, true);

        private Configuration Open() => ConfigurationManager.OpenMappedExeConfiguration(
            new ExeConfigurationFileMap { ExeConfigFilename = file }, ConfigurationUserLevel.None);

        [Fact]
        public void ServerGroupReadsItsMembersFromTheSection()
        {
            var members = new ClusterManagement(Open(), Guid.Empty, Guid.NewGuid()).ClusterMembers;

            Assert.Equal(new[] { "sf1.example.com, SF1", "sf2.example.com, SF2" }, members.Select(m => m.ToString()));
            Assert.Equal("CD34", members[1].CertificateThumbprint);
            Assert.True(members[0].IsLive);
            Assert.False(members[1].IsLive);
        }

        [Fact]
        public void SavingTheServerGroupReplacesTheMemberList()
        {
            var management = new ClusterManagement(Open(), Guid.Empty, Guid.NewGuid());
            management.ClusterMembers.RemoveAt(0);
            management.ClusterMembers.Add(new ClusterMember { Hostname = "sf3.example.com", Server = "SF3", CertificateThumbprint = "EF56", IsLive = false });

            management.Save();

            var xml = new XmlDocument();
            xml.Load(file);
            var saved = xml.SelectNodes("/configuration/obrotro.deliveryservices/clusterInformation/cluster/members/member").Cast<XmlElement>();
            Assert.Equal(new[] { "sf2.example.com/SF2/CD34", "sf3.example.com/SF3/EF56" },
                saved.Select(m => m.GetAttribute("hostname") + "/" + m.GetAttribute("servername") + "/" + m.GetAttribute("certificateThumbprint")));
        }

        [Fact]
        public void SectionRefusesOtherObjectsInvalidNamesAndRepeatedHosts()
        {
            var section = (SectionHandler)Open().GetSection(Constants.DeliveryServicesClusterSection);
            Func<string, string, ClusterMember> member = (host, server) => new ClusterMember { Hostname = host, Server = server, CertificateThumbprint = "EF56" };

            Assert.Throws<NullReferenceException>(() => section.Set(member("sf3.example.com", "SF3")));
            Assert.Throws<ConfigurationErrorsException>(() => section.Set(new ClusterMembers { member("bad host!", "SF3") }));
            Assert.Throws<ConfigurationErrorsException>(() => section.Set(new ClusterMembers { member("sf3.example.com", "sf3.example.com") }));
            Assert.Throws<ConfigurationErrorsException>(() => section.Set(new ClusterMembers { member("sf3.example.com", "SF3"), member("sf3.example.com", "SF4") }));
        }
    }
}
