using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces.Exceptions;
using Xunit;

namespace Resources.Tests.DazzleResourcesSubscriptionInterfaces
{
    /// <summary>
    /// The export/import file lines, written and read as the store subscription cmdlets do.
    /// </summary>
    public class SubscriptionLineTests
    {
        [Fact]
        public void ExportedLineImportsBackWithAllValues()
        {
            var properties = new SubscriptionProperties();
            properties.AddProperty("dazzle", new List<string> { "a", "b" });
            properties.AddProperty("other", "c");
            var source = new SubscriptionInfo { SubscriptionId = "s1", ResourceId = "r1", Status = SubscriptionStatus.Subscribed, Properties = properties };

            string line = new SubscriptionInfoWithUserName(source, @"DOM\user").Serialize();
            Assert.Equal("DOM\\user\tr1\ts1\tsubscribed\tdazzle\ta\tdazzle\tb\tother\tc", line);

            var read = SubscriptionInfoWithUserName.Deserialize(line, id => Assert.Fail(id), (id, key) => Assert.Fail(key));
            Assert.Equal(@"DOM\user", read.UserName);
            Assert.Equal("r1", read.ResourceId);
            Assert.Equal("s1", read.SubscriptionId);
            Assert.Equal("subscribed", read.Status);
            Assert.Equal(new[] { "a", "b" }, read.Properties.GetValue("dazzle"));
            Assert.Equal(new[] { "c" }, read.Properties.GetValue("other"));
        }

        [Theory]
        [InlineData("u\tr\ts", "s")]
        [InlineData("u\tr", "")]
        public void ShortLineReportsInvalidStatus(string line, string expectedId)
        {
            string reported = null;
            Assert.Null(SubscriptionInfoWithUserName.Deserialize(line, id => reported = id, (id, key) => { }));
            Assert.Equal(expectedId, reported);
        }

        [Fact]
        public void TrailingKeyIsKeptEmptyAndReported()
        {
            var missing = new List<string>();
            var read = SubscriptionInfoWithUserName.Deserialize("u\tr\ts\tpending\tk\tv\tlast", id => { }, (id, key) => missing.Add(id + "/" + key));
            Assert.Equal(new[] { "s/last" }, missing);
            Assert.Equal(new[] { "" }, read.Properties.GetValue("last"));
            Assert.Equal(new[] { "v" }, read.Properties.GetValue("k"));
            Assert.Null(SubscriptionInfoWithUserName.Deserialize("", id => Assert.Fail(id), (id, key) => { }));
        }
    }

    public class SubscriptionPropertiesTests
    {
        [Fact]
        public void XmlRoundTripAsTheStoreSavesThem()
        {
            var serializer = new XmlSerializer(typeof(SubscriptionProperties));
            var properties = new SubscriptionProperties(new Dictionary<string, List<string>> { { "k", new List<string> { "1", "2" } }, { "j", new List<string> { "x" } } });
            var writer = new StringWriter();
            serializer.Serialize(writer, properties);
            Assert.Contains("<property key=\"k\">", writer.ToString());

            var read = (SubscriptionProperties)serializer.Deserialize(new StringReader(writer.ToString()));
            Assert.Equal(properties.ToDictionary(), read.ToDictionary());
        }

        [Fact]
        public void DuplicateKeysAreRejectedByName()
        {
            var list = new[] { "a", "b", "a", "c", "b" }
                .Select(key => new SubscriptionProperty { Key = key, Values = new List<string> { "v" } }).ToList();
            var error = Assert.Throws<ArgumentException>(() => new SubscriptionProperties(list));
            Assert.StartsWith("a,b", error.Message);
        }

        [Fact]
        public void AddReplacesSameKeyAndEmptyValuesRemove()
        {
            var properties = new SubscriptionProperties();
            properties.AddProperty("a", "1");
            properties.AddProperty("b", "2");
            properties.AddProperty(new SubscriptionProperty { Key = "a", Values = new List<string> { "3" } });
            Assert.Equal(new[] { "b", "a" }, properties.Properties.Select(p => p.Key));
            Assert.Equal(new[] { "3" }, properties.GetValue("a"));

            properties.AddProperty("b", new List<string>());
            Assert.False(properties.HasProperty("b"));
            Assert.Null(properties.GetValue("b"));
        }

        [Fact]
        public void CloneIsIndependentButUserNameCopySharesProperties()
        {
            var original = new SubscriptionInfo { SubscriptionId = "s", Properties = new SubscriptionProperties() };
            original.Properties.AddProperty("k", "1");
            var clone = original.Clone();
            clone.Properties.GetValue("k").Add("2");
            clone.Properties.AddProperty("n", "x");
            Assert.Equal(new[] { "1" }, original.Properties.GetValue("k"));
            Assert.False(original.Properties.HasProperty("n"));

            var withUser = new SubscriptionInfoWithUserName(original, "u");
            Assert.Same(original.Properties, withUser.Properties);
        }

        [Fact]
        public void InvalidPropertyAndConflictReasonAreRefused()
        {
            Assert.Throws<ArgumentNullException>(() => new SubscriptionProperty { Key = "" });
            Assert.Throws<ArgumentOutOfRangeException>(() => new SubscriptionProperty { Key = "k", Values = new List<string> { "v", null } });
            Assert.Throws<ArgumentOutOfRangeException>(() => new SubscriptionConflictReasonException(""));
            Assert.Equal("TooLarge", new SubscriptionConflictReasonException("TooLarge", new Exception()).ConflictReason);
        }
    }
}
