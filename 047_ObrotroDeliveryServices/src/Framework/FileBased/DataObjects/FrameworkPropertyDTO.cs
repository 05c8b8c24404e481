namespace Obrotro.DeliveryServices.Framework.FileBased.DataObjects
{
    using System;

    using System.Xml.Serialization;

    /// <summary>
    /// Data transport object for a single named framework property.
    /// </summary>
    [Serializable]
    public class FrameworkPropertyDTO
    {
        /// <summary>
        /// Name of the name element
        /// </summary>
        public const string NameElement = "name";

        /// <summary>
        /// Name of the value element
        /// </summary>
        public const string ValueElement = "value";

        /// <summary>
        /// Starts empty rather than null because the setter refuses null and empty values, so Name
        /// is never null.
        /// </summary>
        private string name = string.Empty;

        /// <summary>
        /// Gets or sets the Name 
        /// </summary>
        [XmlElement(ElementName = NameElement, IsNullable = false)]
        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                // Deserialising a property with an empty name element throws here, and
                // XmlSerializer then reports it as InvalidOperationException.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException();
                }

                name = value;
            }
        }

        /// <summary>
        /// Gets or sets the Value. The value of the property. Can be null.
        /// </summary>
        [XmlElement(ElementName = ValueElement, IsNullable = true)]
        public string Value { get; set; }
    }
}
