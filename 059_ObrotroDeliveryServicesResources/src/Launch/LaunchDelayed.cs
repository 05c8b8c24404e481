/*
 * Result of a delayed launch: a retry hint, key and reason, plus settings for retrying an
 * aggregated resource.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Models.Launch
{
    public class LaunchDelayed : LaunchResult
    {
        public int RetryHint { get; set; }

        public string RetryKey { get; set; }

		public string RetryReason { get; set; }

        public bool AggregatedResourceRetry { get; set; }

        public string AggregatedResourceRetryIdHint { get; set; }
    }
}
