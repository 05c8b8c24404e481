/*
 * Optional WCF throttling limits, where a null value means the host's existing limit is kept.
 */
namespace Obrotro.DeliveryServices.Wcf.Configuration.Abstractions
{
    public class ThrottlingSettings
    {
        public int? MaxConcurrentCalls { get; set; }
        public int? MaxConcurrentInstances { get; set; }
        public int? MaxConcurrentSessions { get; set; }

        public static ThrottlingSettings BuildThrottlingSettings(int maxConcurrentCalls, 
            int maxConcurrentInstances,
            int maxConcurrentSessions)
        {
            // Values below 1 count as unset, so (10, 0, -5) gives MaxConcurrentCalls 10 with the
            // other two null, while (0, 0, 0) produces no object at all.
            if ((maxConcurrentCalls >= 1) ||
                (maxConcurrentInstances >= 1) ||
                (maxConcurrentSessions >= 1))
            {
                return new ThrottlingSettings
                {
                    MaxConcurrentCalls = (maxConcurrentCalls >= 1 ? maxConcurrentCalls : (int?)null),
                    MaxConcurrentInstances = (maxConcurrentInstances >= 1 ? maxConcurrentInstances : (int?)null),
                    MaxConcurrentSessions = (maxConcurrentSessions >= 1 ? maxConcurrentSessions : (int?)null)
                };
            }
            // A null result makes ServiceHostExtensions.ApplyThrottling a no-op.
            return null;
        }
    }
}
