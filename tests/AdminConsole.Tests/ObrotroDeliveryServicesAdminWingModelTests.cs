using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Wing.Model;
using Xunit;

namespace AdminConsole.Tests.AdminWingModel
{
    public class FarmsetExtensionsTests
    {
        [Fact]
        public void DefaultFarmset_PicksTheGroupNamedDefaultInAnyCase()
        {
            var first = new Farmset { Name = "East" };
            var named = new Farmset { Name = "DEFAULT" };

            Assert.Same(named, new[] { first, named }.DefaultFarmset());
        }

        [Fact]
        public void DefaultFarmset_FallsBackToTheFirstGroup()
        {
            var first = new Farmset { Name = "East" };
            IEnumerable<Farmset> groups = new List<Farmset> { first, new Farmset { Name = "West" } };

            Assert.Same(first, groups.DefaultFarmset());
        }

        [Fact]
        public void DefaultFarmset_IsNullForNoGroups()
        {
            Assert.Null(((IEnumerable<Farmset>)null).DefaultFarmset());
            Assert.Null(new Farmset[0].DefaultFarmset());
        }
    }

    public class PlatformTests
    {
        [Fact]
        public void AvailablePlatforms_OffersRalveVanThenXenApp_WithTheirCaptions()
        {
            var platforms = Platform.AvailablePlatforms;

            Assert.Equal(new List<FarmType> { FarmType.RalveVan, FarmType.XenApp }, platforms.ConvertAll(p => p.FarmType));
            Assert.Equal("RalveVan", platforms[0].Caption);
            Assert.False(string.IsNullOrEmpty(platforms[1].Description));
        }

        [Fact]
        public void ForFarmType_FindsOnlyAvailablePlatforms()
        {
            Assert.Same(Platform.XenApp, Platform.ForFarmType(FarmType.XenApp));
            Assert.Null(Platform.ForFarmType(FarmType.AppController));
        }

        [Fact]
        public void Equals_ComparesFarmTypeOnly()
        {
            Assert.Equal(Platform.XenApp, new Platform { FarmType = FarmType.XenApp, Caption = "other" });
            Assert.NotEqual(Platform.XenApp, Platform.RalveVan);
        }
    }

    public class FarmSettingsTests
    {
        [Fact]
        public void NewFarm_StartsAsRalveVanOverHttps443()
        {
            var farm = new FarmSettings();

            Assert.Equal(FarmType.RalveVan, farm.FarmType);
            Assert.Equal(XmlServiceTransport.HTTPS, farm.TransportType);
            Assert.Equal("443", farm.Port);
            Assert.Equal(60, farm.BypassDuration);
            Assert.Equal(200, farm.TicketTimeToLive);
        }

        [Fact]
        public void Equals_ComparesServersInOrder_AndIgnoresPlatformAndZones()
        {
            var a = new FarmSettings();
            a.Servers.AddRange(new[] { "a", "b" });
            var b = new FarmSettings { Platform = Platform.XenApp };
            b.Servers.AddRange(new[] { "a", "b" });
            b.Zones.Add("z");
            var reversed = new FarmSettings();
            reversed.Servers.AddRange(new[] { "b", "a" });

            Assert.True(a.Equals((object)b));
            Assert.False(a.Equals((object)reversed));
        }

        [Fact]
        public void Equals_SeesATimingChange()
        {
            var a = new FarmSettings();
            var b = new FarmSettings { TicketTimeToLive = 100 };

            Assert.False(a.Equals(b));
        }
    }

    public class TransportTypeTests
    {
        [Fact]
        public void Equals_ComparesTransportOnly()
        {
            var https = new TransportType { Caption = "HTTPS", XmlServiceTransport = XmlServiceTransport.HTTPS };

            Assert.Equal(https, new TransportType { Caption = "secure", XmlServiceTransport = XmlServiceTransport.HTTPS });
            Assert.NotEqual(https, new TransportType { Caption = "HTTPS", XmlServiceTransport = XmlServiceTransport.SSL });
        }
    }
}
