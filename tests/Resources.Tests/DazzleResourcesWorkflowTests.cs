using System.Collections.Generic;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.DazzleResources.Workflow;
using Xunit;

namespace Resources.Tests.DazzleResourcesWorkflow
{
    /// <summary>
    /// The fallback adaptor the subscriptions controller adds after every configured one.
    /// </summary>
    public class DefaultWorkflowAdaptorTests
    {
        [Theory]
        [InlineData(true, "subscribed")]
        [InlineData(false, "unsubscribed")]
        public void HandlesAnyResourceAndReturnsACopyWithTheNewStatus(bool subscribe, string expectedStatus)
        {
            var properties = new SubscriptionProperties();
            properties.AddProperty("dazzle", new List<string> { "a" });
            var subscription = new SubscriptionInfo { SubscriptionId = "s1", ResourceId = "r1", Status = "pending", Properties = properties };
            IWorkflowAdaptor adaptor = new DefaultWorkflowAdaptor();

            Assert.True(adaptor.HandlesResource(null));
            SubscriptionResult result = subscribe
                ? adaptor.HandleSubscribe(null, null, subscription)
                : adaptor.HandleUnsubscribe(null, null, subscription);

            Assert.Equal(expectedStatus, result.Subscription.Status);
            Assert.Equal("s1", result.Subscription.SubscriptionId);
            Assert.Equal("r1", result.Subscription.ResourceId);
            Assert.Equal(new[] { "a" }, result.Subscription.Properties.GetValue("dazzle"));
            Assert.NotSame(properties, result.Subscription.Properties);
            Assert.Empty(result.ClientProperties.Properties);
            Assert.Equal("pending", subscription.Status);
        }
    }
}
