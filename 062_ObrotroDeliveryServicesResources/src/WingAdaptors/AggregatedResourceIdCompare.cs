using System.Collections.Generic;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    /// <summary>
    /// Grouping key of resources by their aggregation id: two keys are equal when their ids are.
    /// </summary>
    internal sealed class AggregatedResourceIdCompare<T>
    {
        public AggregatedResourceIdCompare(T aggregationId)
        {
            AggregationId = aggregationId;
        }

        public T AggregationId { get; private set; }

        public override bool Equals(object obj)
        {
            var other = obj as AggregatedResourceIdCompare<T>;
            return other != null && EqualityComparer<T>.Default.Equals(AggregationId, other.AggregationId);
        }

        public override int GetHashCode()
        {
            return AggregationId == null ? 0 : EqualityComparer<T>.Default.GetHashCode(AggregationId);
        }
    }
}
