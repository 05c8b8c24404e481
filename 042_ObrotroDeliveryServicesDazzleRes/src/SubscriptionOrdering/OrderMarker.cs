namespace Obrotro.DeliveryServices.DazzleResources.Web.SubscriptionOrdering
{
    using System;
    using System.Globalization;

    /// <summary>
    /// A resource's place in the user's subscription order (the "dazzle:position" value): a whole number,
    /// where zero, or a value that is no number, means "not placed".
    /// </summary>
    public class OrderMarker : IComparable<OrderMarker>
    {
        public static readonly OrderMarker Zero = new OrderMarker(0);

        private readonly int value;

        public OrderMarker(string marker)
        {
            int.TryParse(marker, NumberStyles.Integer, CultureInfo.InvariantCulture, out this.value);
        }

        private OrderMarker(int value)
        {
            this.value = value;
        }

        public OrderMarker Next => new OrderMarker(this.value + 1);

        public int CompareTo(OrderMarker other) => this.value.CompareTo(other.value);

        public override string ToString() => this.value.ToString(CultureInfo.InvariantCulture);
    }
}
