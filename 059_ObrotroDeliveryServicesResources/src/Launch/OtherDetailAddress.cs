namespace Obrotro.DeliveryServices.ResourcesCommon.Models.Launch
{
    /// <summary>
    /// Represents an address in resource details.
    /// </summary>
    public class OtherDetailAddress
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OtherDetailAddress" /> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        public OtherDetailAddress(string name, string value)
        {
            // Neither argument is checked, so Name and Value may be null. The private setters keep
            // both fixed after construction.
            Name = name;
            Value = value;
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the value.
        /// </summary>
        public string Value { get; private set; }
    }
}
