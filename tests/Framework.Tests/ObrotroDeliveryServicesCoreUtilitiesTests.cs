using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Xml;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.CoreUtilities.LockingHelpers;
using Xunit;

namespace Framework.Tests.CoreUtilities
{
    public class CoreUtilitiesHostAndRequestTests
    {
        private sealed class FakeRequest : HttpRequestBase
        {
            private readonly NameValueCollection headers = new NameValueCollection();
            private readonly NameValueCollection serverVariables = new NameValueCollection();

            public FakeRequest(string remoteAddress, params string[] forwardedFor)
            {
                serverVariables["REMOTE_ADDR"] = remoteAddress;
                foreach (var value in forwardedFor)
                {
                    headers.Add("X-Forwarded-For", value);
                }
            }

            public override NameValueCollection Headers { get { return headers; } }
            public override NameValueCollection ServerVariables { get { return serverVariables; } }
        }

        [Theory]
        [InlineData("gw.example.com", "gw.example.com", null)]
        [InlineData("gw.example.com:443", "gw.example.com", 443)]
        [InlineData("[fe80::1]:8080", "fe80::1", 8080)]
        [InlineData("fe80::1", "fe80::1", null)]
        public void TryParseHostAndPort_SplitsHostAndPort(string text, string host, int? port)
        {
            string parsedHost;
            int? parsedPort;
            Assert.True(HostnameUtilities.TryParseHostAndPort(text, out parsedHost, out parsedPort));
            Assert.Equal(host, parsedHost);
            Assert.Equal(port, parsedPort);
            Assert.Equal(text, HostnameUtilities.FormatHostAndPortString(parsedHost, parsedPort));
        }

        [Theory]
        [InlineData("")]
        [InlineData("host:")]
        [InlineData("host:http")]
        [InlineData("host:70000")]
        [InlineData("[fe80::1")]
        [InlineData("[fe80::1]x")]
        [InlineData(":443")]
        public void TryParseHostAndPort_RefusesMalformedText(string text)
        {
            string host;
            int? port;
            Assert.False(HostnameUtilities.TryParseHostAndPort(text, out host, out port));
        }

        [Fact]
        public void GetClientAddress_TakesFirstValidForwardedAddressElseRemoteAddress()
        {
            var proxied = new FakeRequest("10.0.0.1", "unknown, 192.168.1.7:5555", "172.16.0.1");
            Assert.Equal("192.168.1.7", proxied.GetClientAddress());
            Assert.Equal(new[] { "unknown", "192.168.1.7:5555", "172.16.0.1", "10.0.0.1" }, proxied.GetRequestRouteAddresses());

            Assert.Equal("10.0.0.1", new FakeRequest("10.0.0.1", "garbage").GetClientAddress());
            Assert.Equal("::1", new FakeRequest("[::1]:80").GetClientAddress());
        }
    }

    public class CoreUtilitiesValidatorTests
    {
        [Theory]
        [InlineData("https://store.example.com/Citrix/Store", UrlValidatorResultCode.OK)]
        [InlineData("not a url", UrlValidatorResultCode.Invalid)]
        [InlineData("ftp://store.example.com/", UrlValidatorResultCode.InvalidScheme)]
        [InlineData("http://user:pw@store.example.com/", UrlValidatorResultCode.UserInfoNotAllowed)]
        [InlineData("http://st\u00f6re.example.com/", UrlValidatorResultCode.InvalidHost)]
        public void Validate_ChecksSchemeHostAndUserInfo(string url, UrlValidatorResultCode expected)
        {
            Assert.Equal(expected, new UrlValidator().Validate(url));
        }

        [Fact]
        public void Validate_AppliesConfiguredRestrictions()
        {
            var strict = new UrlValidator { AllowQueryString = false, AllowFragment = false, AllowedSchemes = new[] { "https" } };
            Assert.Equal(UrlValidatorResultCode.InvalidScheme, strict.Validate("http://host/"));
            Assert.Equal(UrlValidatorResultCode.QueryStringNotAllowed, strict.Validate("https://host/a?b=c"));
            Assert.Equal(UrlValidatorResultCode.FragmentNotAllowed, strict.Validate("https://host/a#b"));
            Assert.Equal(UrlValidatorResultCode.PathNotAllowed, new UrlValidator { ForceEmptyPath = true }.Validate("http://host/path"));
            Assert.Equal(UrlValidatorResultCode.OK, new UrlValidator { ForceEmptyPath = true }.Validate("http://host"));
        }

        [Fact]
        public void Validate_RefusesDuplicatesButNotTheUrlBeingEdited()
        {
            var validator = new UrlValidator { InvalidUrls = new[] { "http://a.example.com/", "http://b.example.com" } };
            Assert.Equal(UrlValidatorResultCode.AlreadyInTheList, validator.Validate("HTTP://A.example.com"));

            validator.InitialUrl = "http://a.example.com";
            Assert.Equal(UrlValidatorResultCode.OK, validator.Validate("http://a.example.com/"));
            Assert.Equal(UrlValidatorResultCode.AlreadyInTheList, validator.Validate("http://b.example.com/"));
        }

        [Theory]
        [InlineData("Farm 1", true)]
        [InlineData("  ", false)]
        [InlineData(null, false)]
        [InlineData("a/b", false)]
        [InlineData("a:b", false)]
        [InlineData("tab\tname", false)]
        public void IsPathNameValid_RefusesBlankAndPathCharacters(string name, bool expected)
        {
            Assert.Equal(expected, PathUtilities.IsPathNameValid(name));
        }

        [Theory]
        [InlineData("corp.example.com", true)]
        [InlineData("CORP", true)]
        [InlineData("-corp.com", false)]
        [InlineData("corp..com", false)]
        [InlineData("corp_1.com", false)]
        public void IsValidDomainName_ChecksLabels(string name, bool expected)
        {
            Assert.Equal(expected, DomainNameValidator.IsValidDomainName(name));
        }
    }

    public class CoreUtilitiesEncodingTests
    {
        [Fact]
        public void WebsafeBase64_RoundTripsWithoutPaddingOrUnsafeCharacters()
        {
            var data = new byte[] { 0xfb, 0xff, 0xbf, 0x01 };
            string encoded = data.ToWebsafeBase64();
            Assert.Equal("-_-_AQ", encoded);
            Assert.Equal(data, encoded.FromWebsafeBase64());
            Assert.Equal("-_-_AQ**", data.ToWebsafeBase64(false));
            Assert.Equal(data, "-_-_AQ**".FromWebsafeBase64());
            Assert.Equal("h\u00e9llo", "h\u00e9llo".ToWebsafeBase64().StringFromWebsafeBase64());
        }

        [Fact]
        public void UrlPathSafeBase64_DecodesItsOwnOutputAndRefusesOtherText()
        {
            var bytes = Encoding.UTF8.GetBytes("id/with+chars?");
            Assert.Equal(bytes, UrlPathSafeBase64.ToBytes(UrlPathSafeBase64.FromBytes(bytes)));
            Assert.Null(UrlPathSafeBase64.ToBytes("not base64!"));
            Assert.Null(UrlPathSafeBase64.ToBytes(null));
        }

        [Fact]
        public void HexAndCompression_RoundTrip()
        {
            Assert.Equal("00FF10", new byte[] { 0, 255, 16 }.ToHex());
            Assert.Equal(new byte[] { 0, 255, 16 }, "00ff10".FromHex());
            string text = string.Concat(Enumerable.Repeat("compress me \u00e9 ", 500));
            byte[] compressed = text.Compress();
            Assert.True(compressed.Length < text.Length);
            Assert.Equal(text, compressed.Decompress());
        }

        [Fact]
        public void GetCRC32Hash_GivesTheStandardChecksum()
        {
            Assert.Equal("cbf43926", CRC32Calculator.GetCRC32Hash("123456789"));
            Assert.Equal("00000000", CRC32Calculator.GetCRC32Hash(""));
            Assert.Null(CRC32Calculator.GetCRC32Hash(null));
        }

        [Fact]
        public void TrimStringAndEnd_RemoveRepeatedOccurrencesOnly()
        {
            Assert.Equal("path/", "//path/".TrimStartString("/"));
            Assert.Equal("a.b", "a.b.x.X".TrimEndString(".x", StringComparison.OrdinalIgnoreCase));
            Assert.Equal("abab", "abab".TrimStartString(""));
        }
    }

    public class CoreUtilitiesCollectionTests
    {
        [Fact]
        public void IsEqualTo_ComparesInOrderWithComparer()
        {
            Assert.True(new[] { "a", "B" }.IsEqualTo(new[] { "A", "b" }, StringComparer.OrdinalIgnoreCase));
            Assert.False(new[] { "a", "b" }.IsEqualTo(new[] { "b", "a" }));
            Assert.False(new[] { "a" }.IsEqualTo(new[] { "a", "a" }));
            Assert.False(new[] { "a" }.IsEqualTo(null));
        }

        [Fact]
        public void RemoveAllAndExtendArray_ChangeTheCollectionInPlace()
        {
            ICollection<int> numbers = new HashSet<int> { 1, 2, 3, 4, 5, 6 };
            numbers.RemoveAll(n => n % 2 == 0);
            Assert.Equal(new[] { 1, 3, 5 }, numbers.OrderBy(n => n));

            var array = new[] { 1 };
            CollectionUtils.ExtendArray(ref array, 2, 3);
            Assert.Equal(new[] { 1, 2, 3 }, array);
            Assert.Throws<ArgumentNullException>(() => CollectionUtils.ConvertArray(new[] { 1 }, (Func<int, int>)null));
        }

        [Fact]
        public void SequenceHelpers_KeepOrderAndBounds()
        {
            Assert.Equal(new[] { "b", "A", "c" }, new[] { "b", "A", "a", "c", "B" }.DistinctPreservingOrder(StringComparer.OrdinalIgnoreCase));
            var chunks = Enumerable.Range(1, 5).ChunkToArrays(2);
            Assert.Equal(new[] { new[] { 1, 2 }, new[] { 3, 4 }, new[] { 5 } }, chunks);
            Assert.Throws<ArgumentOutOfRangeException>(() => new[] { 1 }.ChunkToArrays(0));
            Assert.Equal(new[] { 1, 2, 3 }, new[] { 1, 2, 3, 4 }.TakeUntil(n => n == 3));
            Assert.Equal("a,,b", new[] { "a", null, "b" }.ToArrayString());
            Assert.Equal("[a,]", CollectionUtils.ToArrayString(new[] { "a", null }));
            Assert.Throws<ArgumentNullException>(() => ((string[])null).SelectIgnoringNulls(s => s).ToList());
        }

        [Fact]
        public void DictionaryHelpers_FallBackAndCreateOnce()
        {
            var map = new Dictionary<string, object> { { "a", 1 } };
            Assert.Equal(false, DictionaryExtensions.GetOrDefault(map, "missing", false));
            int created = 0;
            map.GetOrCreate("b", () => ++created);
            map.GetOrCreate("b", () => ++created);
            Assert.Equal(1, created);
        }

        [Fact]
        public void GetNestedExceptionOfType_FollowsInnerChain()
        {
            var root = new InvalidOperationException("outer", new AggregateException(new ArgumentException("inner")));
            Assert.Equal("inner", root.GetNestedExceptionOfType<ArgumentException>().Message);
            Assert.Null(root.GetNestedExceptionOfType<InvalidOperationException>());
            Assert.Same(root, root.GetNestedExceptionOfType<InvalidOperationException>(true));
        }

        [Fact]
        public void GetGroupValues_ReturnsEveryCapture()
        {
            var match = Regex.Match("a=1;a=2;", "(?:(?<v>\\w)=\\d;)+");
            Assert.Equal(new[] { "a", "a" }, match.GetGroupValues("v"));
            Assert.Null(match.GetGroupValue("missing"));
        }
    }

    public class CoreUtilitiesConcurrencyTests
    {
        [Fact]
        public void ConcurrentDictionary35_AddUpdateAndRemoveFollowTheirRules()
        {
            var dictionary = new ConcurrentDictionary35<string, string>();
            Assert.True(dictionary.TryAdd("k", "v1"));
            Assert.False(dictionary.TryAdd("k", "v2"));
            Assert.Throws<ArgumentException>(() => dictionary.Add("k", "v3"));
            Assert.False(dictionary.TryUpdate("k", "v2", "other"));
            Assert.True(dictionary.TryUpdate("k", "v2", "v1"));
            Assert.Equal("v2", dictionary.GetOrAdd("k", _ => "unused"));
            Assert.True(dictionary.TryRemove("k"));
            Assert.False(dictionary.TryRemove("k"));
            Assert.Throws<KeyNotFoundException>(() => dictionary["k"]);
            Assert.Throws<ArgumentNullException>(() => dictionary.TryAdd(null, "v"));
        }

        [Fact]
        public void TimedSet_ForgetsItemsOnceExpired()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => new TimedSet<string>(TimeSpan.Zero));
            var set = new TimedSet<string>(TimeSpan.FromHours(1));
            set.Add("a");
            set.Add("b");
            set.Remove("b");
            Assert.True(set.Contains("a"));
            Assert.False(set.Contains("b"));
            set.ReduceTimeout(TimeSpan.Zero);
            Assert.False(set.Contains("a"));
        }

        [Fact]
        public void TimedCache_EntriesExpireAfterTheirOwnPeriod()
        {
            var cache = new TimedCache<string, int>(TimeSpan.FromHours(1));
            cache.Set("short", 1, TimeSpan.FromMilliseconds(1));
            cache.Set("long", 2);
            Thread.Sleep(30);
            int value;
            Assert.False(cache.TryGetValue("short", out value));
            Assert.Equal("not cached", cache.GetExpiryTraceDescription("short"));
            Assert.True(cache.TryGetValue("long", out value));
            Assert.Equal(2, value);
        }

        [Fact]
        public void WriteLocker_TimesOutWhileAnotherThreadReads()
        {
            var rwLock = new ReaderWriterLockSlim();
            var reading = new ManualResetEventSlim();
            var release = new ManualResetEventSlim();
            var reader = Task.Run(() =>
            {
                using (var locker = new ReadLocker(rwLock))
                {
                    locker.EnterReadLock();
                    reading.Set();
                    release.Wait();
                }
            });
            reading.Wait();
            using (var writer = new WriteLocker(rwLock))
            {
                Assert.False(writer.TryEnterWriteLock(TimeSpan.FromMilliseconds(50)));
            }
            release.Set();
            reader.Wait();
            using (var writer = new WriteLocker(rwLock))
            {
                Assert.True(writer.TryEnterWriteLock(TimeSpan.FromSeconds(5)));
            }
            Assert.False(rwLock.IsWriteLockHeld);
        }

        [Fact]
        public void GetSyncResult_RethrowsTheCallsOwnException()
        {
            Assert.Equal(42, AsyncUtilities.GetSyncResult(() => Task.FromResult(42)));
            Assert.Throws<InvalidOperationException>(() => AsyncUtilities.GetSyncResult<int>(async () => { await Task.Yield(); throw new InvalidOperationException(); }));
        }
    }

    public class CoreUtilitiesXmlAndRegistryTests
    {
        public class Record
        {
            public string Name { get; set; }
        }

        [Fact]
        public void XmlNodeExtensions_SelectFormatAndImportElements()
        {
            var target = new XmlDocument();
            target.LoadXml("<configuration><gateways/><certs><add id='c1' thumb='t1'/></certs></configuration>");
            var source = new XmlDocument();
            source.LoadXml("<configuration><gateways><gateway id='g1'/><gateway id='g2'/></gateways></configuration>");

            var gateways = target.SelectElement("/configuration/gateways");
            gateways.AppendForeignChildren(source.SelectElements("/configuration/gateways/gateway"));
            Assert.Equal(new[] { "g1", "g2" }, target.SelectAttributes("//gateway/@id").Select(a => a.Value));

            var certs = target.SelectElement("/configuration/certs");
            Assert.True(certs.HasElement("add[@id='{0}']", "c1"));
            Assert.False(certs.HasElement("add[@id='{0}']", "c2"));
            Assert.Equal("t1", target.SelectText("//add[@id='{0}']/@thumb", "c1"));
            Assert.Null(target.SelectText("//missing"));
            certs.CreateChildElement("add").SetAttribute("id", "c2");
            Assert.True(certs.HasElement("add[@id='c2']"));
        }

        [Fact]
        public void XmlFormatter_WritesXmlThatParsesBack()
        {
            string xml = XmlFormatter<Record>.Format(new Record { Name = "a&b" });
            var document = new XmlDocument();
            document.LoadXml(xml);
            Assert.Equal("a&b", document.SelectText("/Record/Name"));
            Assert.Null(XmlFormatter<Record>.Format(null));
        }

        [Fact]
        public void PlatformProperty_IsWrittenAndReadUnderThePlatformKey()
        {
            string name = "CoreUtilitiesTest" + Guid.NewGuid().ToString("N");
            Assert.Null(StoreFrontRegistry.GetPlatformProperty(name));
            StoreFrontRegistry.SetPlatformProperty(name, "value");
            try
            {
                Assert.Equal("value", StoreFrontRegistry.GetPlatformProperty(name));
                using (var key = StoreFrontRegistry.GetPlatformKey(false))
                {
                    Assert.Equal("value", StoreFrontRegistry.GetProperty(key, name));
                }
                Assert.Null(StoreFrontRegistry.GetProperty(null, name));
            }
            finally
            {
                using (var key = StoreFrontRegistry.GetPlatformKey(true))
                {
                    key.DeleteValue(name);
                }
            }
        }
    }
}
