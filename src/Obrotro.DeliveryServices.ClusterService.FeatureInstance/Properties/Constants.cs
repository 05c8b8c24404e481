// The suite's cluster service feature instance (no part holds it), written from its callers: the timeouts
// 191's cmdlets give their client of the local cluster join service.
namespace Obrotro.DeliveryServices.ClusterService.FeatureInstance.Properties
{
    using System;

    public static class Constants
    {
        public static readonly TimeSpan OpenTimeout = TimeSpan.FromMinutes(2);
        public static readonly TimeSpan CloseTimeout = TimeSpan.FromMinutes(2);
        public static readonly TimeSpan SendTimeout = TimeSpan.FromMinutes(10);
    }
}
