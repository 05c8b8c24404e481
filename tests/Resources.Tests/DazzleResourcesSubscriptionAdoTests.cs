using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces.Exceptions;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Models;
using Obrotro.DeliveryServices.DazzleResources.SubscriptionAdo.Models.Data;
using Xunit;

namespace Resources.Tests.DazzleResourcesSubscriptionAdo
{
    /// <summary>
    /// Part 117: the ADO.NET (Entity Framework) subscriptions manager. Its object context can't run here
    /// (no SQL Server, and Mono's System.Data.Entity lacks its EDM schemas), so only the stored metadata format is tried.
    /// </summary>
    public class AdoSubscriptionsManagerTests
    {
        [Fact]
        public void MetadataRoundTripKeepsOnlyPropertiesWithValues()
        {
            var properties = new SubscriptionProperties();
            properties.AddProperty("kept", new List<string> { "a", "b" });
            properties.Properties.Add(new SubscriptionProperty { Key = "empty", Values = new List<string>() });

            string metadata = AdoSubscriptionsManager.SerializeMetaData(properties);

            Assert.DoesNotContain("\n", metadata);
            Assert.DoesNotContain("<?xml", metadata);
            SubscriptionProperties read = AdoSubscriptionsManager.DeserializeMetaData(metadata);
            Assert.Equal(new[] { "kept" }, read.Properties.Select(p => p.Key));
            Assert.Equal(new[] { "a", "b" }, read.GetValue("kept"));
            Assert.Empty(AdoSubscriptionsManager.DeserializeMetaData(null).Properties);
        }

        [Fact]
        public void MetadataOverSizeLimitIsRejectedAsConflict()
        {
            var properties = new SubscriptionProperties();
            properties.AddProperty("big", new string('x', 5000));

            var e = Assert.Throws<SubscriptionConflictReasonException>(() => AdoSubscriptionsManager.SerializeMetaData(properties));
            Assert.Equal(ConflictReasons.PropertiesSizeLimitExceeded, e.ConflictReason);
        }
    }
}
